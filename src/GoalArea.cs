/*
 * Detects the player reaching the goal and tells the car and the game manager that play has
 * finished. After 5 seconds it stops all sound effects and switches to the result scene.
 */
using UnityEngine;

public class GoalArea : MonoBehaviour {

	// ゲームマネージャ
	private GameManager gameManager;

	private GameObject gobjPlayerCar;

	// ゴール後のシーン遷移
	private bool bGoal = false;
	private float fNextSceneWait = 0.0f;

	// Use this for initialization
	void Start () {
		if (GameObject.Find ("GameManager") != null) {
			gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		}

		// プレイヤー取得
		gobjPlayerCar = GameObject.Find ("PlayerCar").gameObject;
	}

	// Update is called once per frame
	void Update () {
		GoalWait (5.0f);
	}

	// ゴール後、指定秒数待ってからリザルトへ遷移する
	void GoalWait( float fNextWait )
	{
		if (bGoal) {
			fNextSceneWait += Time.deltaTime;
			// Time accumulates only after the goal; clearing bGoal makes the scene change request
			// happen once.
			if( fNextSceneWait > fNextWait ){
				gameManager.GetSeManager().StopAllSe();
				gameManager.SceneChange(GameSetting.SceneName.RESULT);
				bGoal = false;
			}
		}
	}

	//　当たり判定
	void OnTriggerEnter(Collider other) {
		// Without a GameManager object found in Start, goal entries are ignored entirely.
		if (gameManager != null && bGoal == false && other.tag == "Player") {
			bGoal = true;

			// プレイヤーのカーコン取得
			if (gobjPlayerCar.GetComponent<CarController> () != null) {
				// プレイヤーはプレイ終わり
				gobjPlayerCar.GetComponent<CarController> ().Finish ();
				// 終了を教える
				gameManager.GetGameManager ().FinishInGame();
			}
		}
	}
}

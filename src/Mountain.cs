using UnityEngine;

/// <summary>
/// Keeps the scenery 30 units below the player car every frame so it always appears beneath it.
/// </summary>
public class Mountain : MonoBehaviour {
	// プレイヤーの車ゲームオブジェクト
	GameObject gobjPlayerCar;

	// Use this for initialization
	void Start () {
		// プレイヤーの車
		gobjPlayerCar = GameObject.Find("PlayerCar");
	}
	
	// Update is called once per frame
	void Update () {
		//毎フレーム 位置情報の取得及び、操作
		// プレイヤーの車の位置から下に一定以下にした場所に山を置くようにする
		transform.position = new Vector3 (gobjPlayerCar.transform.position.x, gobjPlayerCar.transform.position.y - 30.0f, gobjPlayerCar.transform.position.z);
	}
}

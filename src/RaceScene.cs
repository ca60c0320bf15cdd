using UnityEngine;

//Raceシーンを制御する
public class RaceScene : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        //ゲームマネージャーの初期化
        EnemyManager manager = GameObject.Find("GameManager").GetComponent<EnemyManager>();
        // When GameManager has no EnemyManager, enemies are left untouched.
        if (manager != null)
        {
            manager.Initialize();       //敵の初期化
            manager.SetActive(true);    //敵の描画
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}

using UnityEngine;

/// <summary>
/// One-way barrier: the player passing through enables the solid wall behind, which stays on from
/// then on.
/// </summary>
public class WrongWayBlock : MonoBehaviour {
	GameObject gobjWall;

	// Use this for initialization
	void Start () {
		// 壁 取得
		gobjWall = transform.Find("BlockWall").gameObject;

		// コライダー 取得
		gobjWall.gameObject.GetComponent<BoxCollider>().enabled = false;
		// The wall starts hidden and non-solid so the first pass is not blocked.
		gobjWall.SetActive (false);

	}

	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter(Collider other) 
	{
		if (other.tag == "Player") {
			// オブジェクト判定
			if (gobjWall.activeSelf == false) {
				gobjWall.SetActive (true);
				gobjWall.gameObject.GetComponent<BoxCollider>().enabled = true;
			}
		}
	}
}

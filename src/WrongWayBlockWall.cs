/*
 * While the wrong-way UI is visible, plays the wrong-way wall sound once per second; fSeWait
 * starts at 1.0, so the first visible frame plays it immediately.
 */
using UnityEngine;

public class WrongWayBlockWall : MonoBehaviour {

	private GameManager gameManager;
	// UI
	private UI_WrongWay	uiWrongWay;
	private float fSeWait = 1.0f;
	
	// Use this for initialization
	void Start () {
		uiWrongWay = GameObject.Find ("WrongWay").GetComponent<UI_WrongWay>();
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
	}
	
	// Update is called once per frame
	void Update () {
		// 壁の中にいるならSEを鳴らす
		if (uiWrongWay.IsVisible ()) {
			fSeWait += Time.deltaTime;
			if (fSeWait > 1.0f) {
				fSeWait = 0.0f;
				gameManager.GetSeManager().PlaySe(GameSetting.SeName.WRONG_WAY_WALL);
			}
		}
	}

	// UIの表示・非表示
	public void SetUIVisible(bool bFlag)
	{
		uiWrongWay.SetVisible (bFlag);
	}
}

using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// On-screen log in the lower-left half of the screen, newest line on top.
/// </summary>
public class DrawDebugCode : MonoBehaviour {
	List <string> listDebugLog = new List<string>();

	// OnGUI で表示するサイン
	private bool bDebugCodeDisp = true;

	// Use this for initialization
	void Start () {
		// Start turns the display off, so Output only gathers lines unless the flag is set again.
		bDebugCodeDisp = false;
	}
	
	// Update is called once per frame
	void Update () {
	}

	// 文字列格納（表示は都度表示されるようにしておけばOK
	public void Output( string strInString ){
		// Entries are never removed, so the list grows for the whole session.
		listDebugLog.Add (strInString);
	}

	// 文字列表示（画面描画の度に描画される）
	void OnGUI()
	{
		if (bDebugCodeDisp == false) {
			return;
		}

		float padding = 16.0f;
		float areaHeight = 320.0f;

		// 表示する矩形の設定
		// Rectは矩形の初期位置、サイズを決める構造体
		// Rect(float x, float y, float width, float height);
		Rect myRect = new Rect(padding, (Screen.height - areaHeight) - padding,
			Screen.width * 0.5f, areaHeight);


		// 背景描画
		GUI.Box(myRect, string.Empty);

		// 矩形内に正規化領域を作成
		GUILayout.BeginArea(myRect);

		// 文字色・背景色の設定格納用
		GUIStyle labelStyle = new GUIStyle();
		GUIStyleState labelState = new GUIStyleState();
		labelState.textColor = Color.white;
		labelStyle.wordWrap = true;
		labelStyle.normal = labelState;

		// 文字列表示
		for( int i = listDebugLog.Count - 1; i >= 0; i-- ){
			GUILayout.Label(listDebugLog[i], labelStyle);
		}

		GUILayout.EndArea();
	}
}

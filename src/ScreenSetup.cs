/*
 * Sets the window resolution from command-line arguments as the runtime loads, through
 * RuntimeInitializeOnLoadMethod. An argument containing resolution_width or resolution_height
 * takes the next argument as an integer. An argument containing full selects full screen at the
 * monitor's current resolution; otherwise the window is 960×540. The public helpers repeat the
 * same substring scan for callers that only need the size or the full-screen flag.
 */
using UnityEngine;

public class ScreenSetup {

	// メインのエントリ ポイント
	[RuntimeInitializeOnLoadMethod()]
	static void OnRuntimeMethodLoad()
	{
		// テスト用
		int nWidth = 960;
		int nHeight = 540;
		bool bFullScreenFlag = false;

		// コマンドライン引数の解析
		string[] aStrCommandlineArgs = System.Environment.GetCommandLineArgs ();
		for ( int iIndex = 0; iIndex < aStrCommandlineArgs.Length; iIndex++ ) {
			//検査対象リストが無い場合は無視
			if ( aStrCommandlineArgs[iIndex] == null ) {
				continue;
			}
			//横解像度
			if ( aStrCommandlineArgs [iIndex].IndexOf ("resolution_width") != -1) {
				// The option must be followed by a numeric argument; for example, resolution_width
				// 1280 gives 1280. Without one, the index or int.Parse throws.
				nWidth = int.Parse(aStrCommandlineArgs [iIndex+1]);
			}
			//縦解像度
			if ( aStrCommandlineArgs [iIndex].IndexOf ("resolution_height") != -1) {
				nHeight = int.Parse(aStrCommandlineArgs [iIndex+1]);
			}
			//フルスクリーン機能
			if ( aStrCommandlineArgs [iIndex].IndexOf ("full") != -1) {
				// IndexOf matches anywhere in an argument, so any argument that contains the text
				// full turns this on.
				bFullScreenFlag = true;
			}
		}

		//解像度の変更
		SetResolution (nWidth, nHeight, bFullScreenFlag);
	}

	//コマンドライン引数から解像度を大雑把に取得する
	public static Vector2 GetCommandLineArgsResolution (){

		Vector2 v2Result = new Vector2 (960.0f, 540.0f);

		//コマンドライン引数の解析
		string[] aStrCommandlineArgs = System.Environment.GetCommandLineArgs ();
		for ( int iIndex = 0; iIndex < aStrCommandlineArgs.Length; iIndex++ ) {
			//検査対象リストが無い場合は無視
			if ( aStrCommandlineArgs[iIndex] == null ) {
				continue;
			}
			//横解像度
			if ( aStrCommandlineArgs [iIndex].IndexOf ("resolution_width") != -1) {
				v2Result.x = int.Parse(aStrCommandlineArgs [iIndex+1]);
			}
			//縦解像度
			if ( aStrCommandlineArgs [iIndex].IndexOf ("resolution_height") != -1) {
				v2Result.y = int.Parse(aStrCommandlineArgs [iIndex+1]);
			}
		}

		return v2Result;
	}


	//コマンドライン引数からフルスクリーンかどうかをを大雑把に取得する
	public static bool GetCommandLineArgsFullScreen (){
		return IsCommandLineArgsFindString ("full");
	}

	//コマンドライン引数から指定した文字列が見つかるかどうか
	public static bool IsCommandLineArgsFindString (string strCheck){

		bool bResult = false;

		//コマンドライン引数の解析
		string[] aStrCommandlineArgs = System.Environment.GetCommandLineArgs ();
		for ( int iIndex = 0; iIndex < aStrCommandlineArgs.Length; iIndex++ ) {
			//検査対象リストが無い場合は無視
			if ( aStrCommandlineArgs[iIndex] == null ) {
				continue;
			}
			//指定した文字列が見つかったならtrueを返す
			if ( aStrCommandlineArgs [iIndex].IndexOf (strCheck) != -1) {
				// The loop doesn't stop at the first match, which leaves the result unchanged.
				bResult = true;
			}
		}

		return bResult;
	}

	//解像度の変更
	public static void SetResolution ( int nWidth, int nHeight, bool bFullScreenFlag ){

		//フルスクリーン
		if (bFullScreenFlag) {
			//フルスクリーンの解像度を使用する
			Screen.SetResolution (Screen.currentResolution.width, Screen.currentResolution.height, true);
		} else {
			//指定された解像度を使用する
			Screen.SetResolution(nWidth, nHeight, false);
		}
	}

}

/*
 * Persistent central manager that resolves the save location, keeps one instance across scene
 * loads, sets up the scene, sound, voice, BGM and effect managers, and guards quitting. Awake
 * picks the save folder from a flag file beside the game folder, destroys any later duplicate, and
 * caches sibling components. Start runs only on the surviving instance and registers scenes,
 * weather, volumes, sounds, voices, BGM, effects and the save file, then prepares the quit dialog.
 * OnApplicationQuit cancels quit requests and turns them into a confirmation dialog unless
 * GameQuit has raised bForceQuit. Pause freezes game time and records how long the pause lasted.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

//! @brief ゲーム全体のマネージャー
public class GameManager : MonoBehaviour {
	public float playSoundLength;

	/// <summary>
	/// SetSoundVolumeCommandLineArgs can replace these defaults with launch arguments before
	/// InitScene passes them to the managers.
	/// </summary>
	public int nMasterVolume = 100;//!< マスターボリューム（0〜100）
	public int nBgmVolume = 60;//!< BGMボリューム（0〜100）
	public int nSeVolume = 20;//!< SEボリューム（0〜100）
	public int nVoiceVolume = 100;//!< 音声ボリューム（0〜100）

	/// <summary>
	/// Set in Awake when another GameManager already exists; Start then skips all setup.
	/// </summary>
	private bool bDuplicate;						//!< シーン重複時のフラグ
	/// <summary>
	/// Raised by GameQuit so that OnApplicationQuit allows the quit instead of cancelling it.
	/// </summary>
	private bool bForceQuit;						//!< 強制的に終了するフラグ
	private bool bPause;							//!< ポーズフラグ
	private GameObject gobjGameManager;				//!< ゲームマネージャーの親オブジェクト
	private SceneManager cmpSceneManager;			//!< シーンマネージャーのポインタ
	private BgmManager cmpBgmManager;				//!< BGMマネージャーのポインタ
	private SeManager cmpSeManager;					//!< SEマネージャーのポインタ
	private VoiceManager cmpVoiceManager;			//!< 音声マネージャー
	private EffectManager cmpEffectManager;			//!< エフェクトマネージャーのポインタ
	private SaveManager cmpSaveManager;				//!< セーブマネージャーのポインタ
	private EnemyManager cmpEnemyManager;			//!< エネミーマネージャーのポインタ
	private GameObject gobjCameraRoot;				//!< カメラ制御用オブジェクト
	private GameObject gobjQuitDialog;				//!< ゲーム終了ダイアログ
	private DrawDebugCode cmpDrawDebugCode;			//!< デバッグ表示クラス
	private DialogBoxYesNoController cmpQuitDialog;	//!< ゲーム終了ダイアログ
	
	public	string	pathCurrent;				//!< データパス取得
	public	string	pathParent;					//!< 実行ファイルパス取得
 	/// <summary>
 	/// Stays -1 until SetResultTime is called.
 	/// </summary>
 	private float fResultTime = -1;					//!< リザルト処理
	public  string pathSave;						//!< セーブファイルパス
	public  string pathOnly;						//!< セーブフォルダパス
	/// <summary>
	/// Length in real seconds of the most recent finished pause, set by Pause(false).
	/// </summary>
	public float pauseTimer;
	private float pauseStartTime;
	private float pauseEndTime;
	/// <summary>
	/// Appended to the user's Documents folder when save.dat selects the alternate location.
	/// </summary>
	private string SavePathConst = "/PRILABEX/ノラと皇女と野良猫ハート２/save/";


	//! @brief 親フォルダのパスを返す
	public string GetParentPath( string pathStr )
	{
		string strResult = string.Empty;
		char[] delimiter = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
		string[] pathArray = pathStr.Split( delimiter );
		
		// This drops the last segment and rejoins with '/'. "C:/Game/Game_Data" gives "C:/Game/".
		// A single segment gives an empty string.
		for( int i = 0 ; i < pathArray.Length - 1 ; i++ )
			strResult += pathArray[i] + Path.AltDirectorySeparatorChar;

		return strResult;
	}

	//! @brief セーブパス変更判定
	private bool GetSavePath()
	{
		string strData;
		// セーブパス変更チェック
		FileInfo altFile = new FileInfo( pathParent + "save.dat" );
		// Any failure, such as save.dat being absent from the parent folder, means the default
		// location is used.
		try
		{
			using ( StreamReader sr = new StreamReader( altFile.OpenRead(), Encoding.UTF8 ) )
			{
				strData = sr.ReadToEnd();
			}

			// A '1' anywhere in the file selects the Documents location, so both "1" and "flag=1"
			// count.
			if( strData.Contains( "1" ) ) {
				return true;
			}
		} 
		catch( Exception ) 
		{
			return false;
		}
		
		return false;
	}

	//! @brief ディレクトリが無ければ作成する
	public static DirectoryInfo SafeCreateDirectory( string path )
	{
		// Returns null when the folder already exists, otherwise the DirectoryInfo of the folder
		// just created.
		if ( Directory.Exists( path ) ) {
			// 既に存在するので、処理完了
			return null;
		}
		return Directory.CreateDirectory( path );
	}

	//! @brief Awake関数
	void Awake()
	{
		//! セーブパスをデータフォルダの相対パス解決
		pathCurrent = Application.dataPath;
		// Example: a dataPath of "C:/Game/Game_Data" gives "C:/Game/", where save.dat and the
		// default save folder are looked up.
		pathParent = GetParentPath( pathCurrent );

		if( GetSavePath() ) {
			// 変更アリ
			pathSave = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + SavePathConst + "TimeData.sav";
			pathOnly = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + SavePathConst;
			
		} else {
			// 変更ナシ
			pathSave = pathParent + "save/TimeData.sav";
			pathOnly = pathParent + "save/";
		}

		//セーブファイル用フォルダの存在確認
		Debug.Log( pathSave );
		// Runs on duplicates too, since the duplicate check comes afterwards.
		SafeCreateDirectory( pathOnly );

		// 同じタグのオブジェクトの数を確認する
		if ( GameObject.FindGameObjectsWithTag( "GameManager" ).Length == 1 ) {
			// @note 起動時のみ これが呼ばれたGameManager以外はなくなっていく
			DontDestroyOnLoad( this );
		}
		else
		{
			// Destroy is deferred to the end of the frame, so the component lookups below still
			// run on this copy; bDuplicate keeps Start from initializing it.
			bDuplicate = true;
			Destroy( gameObject );
		}
		
		// 参照用のポインタ取得
		cmpSceneManager		= gameObject.GetComponent<SceneManager>();		// シーンマネージャー取得
		cmpSeManager		= gameObject.GetComponent<SeManager>();			// SEマネージャー取得
		cmpBgmManager		= gameObject.GetComponent<BgmManager>();		// BGMマネージャー取得
		cmpEffectManager	= gameObject.GetComponent<EffectManager>();		// エフェクトマネージャー取得
		cmpSaveManager		= gameObject.GetComponent<SaveManager>();		// セーブマネージャー取得
		cmpVoiceManager		= gameObject.GetComponent<VoiceManager>();		// 音声マネージャー取得
		cmpEnemyManager		= gameObject.GetComponent<EnemyManager>();		// エネミーマネージャー取得
		cmpDrawDebugCode	= gameObject.GetComponent<DrawDebugCode>();		// デバッグ表示マネージャー取得
	}

	//! @brief Start関数
	void Start()
	{
		// 重複しない場合はシーン追加を行う
		if ( !bDuplicate ) {
			// Only the first instance registers scenes and managers, so the copy brought in by a
			// reloaded scene does not set them up a second time.
			InitScene();

			// ゲーム終了ダイアログを初期化
			gobjQuitDialog = GameObject.Find( "QuitDialog" );
			// GameObject.Find does not return inactive objects, so the dialog must be found before
			// it is hidden below.
			cmpQuitDialog = gobjQuitDialog.transform.Find( "QuitDialogboxYesNo" ).gameObject.GetComponent<DialogBoxYesNoController>();
			cmpQuitDialog.Init();
			gobjQuitDialog.SetActive( false );

			// Launching without "/args" ends the game here; GameQuit raises bForceQuit so
			// OnApplicationQuit lets the quit through.
			if ( IsCommandLineArgsAuth() )
			{
				Application.Quit();
				GameQuit();
			}

		}
		// 重複するのなら
		else {
			// シーン再ロードにて重複GameManagerのStartからInitialize_Scene()が二度来て
			// GameManager destroyed error が発生
		}
	}

	//! @brief シーンリスト初期化
	private void InitScene()
	{
		Debug.Log( "InitScene" );

		cmpSceneManager.Initialize();
		cmpSceneManager.AddSceneList( "Scene/Start" );
		cmpSceneManager.AddSceneList( "Scene/Loading" );
		cmpSceneManager.AddSceneList( "Scene/Ingame_Race04" );
		
		cmpSceneManager.AddSceneList( "Scene/Result" );
		cmpSceneManager.AddSceneList( "Scene/CheckModel" );
		cmpSceneManager.AddSceneList( "Scene/Movie" );
		cmpSceneManager.AddSceneList( "Scene/Ingame_CourseEdit" );
		cmpSceneManager.AddSceneList( "Scene/Ingame_CourseEditAdd" );

		// 日中モード
		if ( ScreenSetup.IsCommandLineArgsFindString( "day" ) )
		{
			// Weather codes used here are 2 for day, 1 for evening and 0 for night and the
			// default. The arguments are checked in this order, so "day" wins if several are
			// given.
			cmpSceneManager.SetStageWeather( 2 );
		}

		// マジックアワー
		else if ( ScreenSetup.IsCommandLineArgsFindString( "evening" ) )
		{
			cmpSceneManager.SetStageWeather( 1 );
		}

		// 夜モード
		else if ( ScreenSetup.IsCommandLineArgsFindString( "night" ) )
		{
			cmpSceneManager.SetStageWeather( 0 );
		}

		// どれでもないなら夜モード
		else
		{
			cmpSceneManager.SetStageWeather( 0 );
		}
	
		// Must run before the SetVolume calls below so that the volumes from launch arguments are
		// the ones applied.
		SetSoundVolumeCommandLineArgs();

		////////////////////////////
		// SE
		cmpSeManager.Initialize();
		cmpSeManager.AddSeList( GameSetting.SeName.ENGINE_IDLING, "Sound/SE/dump-truck-idling1", true );	// エンジン音
		cmpSeManager.AddSeList( GameSetting.SeName.HANDLE_MOVING, "Sound/SE/car-brake1", true );			// ブレーキ音
		cmpSeManager.AddSeList( GameSetting.SeName.WALL_HIT, "Sound/SE/kick", false );			// 警笛
		cmpSeManager.AddSeList( GameSetting.SeName.ARRIVAL, "Sound/SE/arrival02", false );			// ドッスン
		cmpSeManager.AddSeList( GameSetting.SeName.DIALOG_OPEN, "Sound/SE/dialog_open", false );			// ダイアログ開く音
		cmpSeManager.AddSeList( GameSetting.SeName.DIALOG_BUTTON_PUSH, "Sound/SE/button_push", false );			// 枠決め後開始ボタン
		// EnemyManager picks between EXPLOSION_A and EXPLOSION_B for explosions.
		cmpSeManager.AddSeList( GameSetting.SeName.EXPLOSION_A, "Sound/SE/NearExplosionA", false );
		cmpSeManager.AddSeList( GameSetting.SeName.EXPLOSION_B, "Sound/SE/NearExplosionB", false );
		cmpSeManager.SetVolume( nSeVolume, nMasterVolume );					// Seボリューム調整 0〜100
		//
		////////////////////////////

		////////////////////////////
		// 音声ファイルの登録
		cmpVoiceManager.Initialize();
		if( cmpVoiceManager )
		{
			// Voice clips share one flat index space, and each request records where its clips
			// start. Example: clip counts of 3 and 2 give offsets 0 and 3 and indices 0 through 4.
			int nIndex = 0;
			for( int i = 0 ; i < cmpVoiceManager.voiceList.Length ; i++ )
			{
				// 各VOICEREQのオフセットを登録
				cmpVoiceManager.voiceList[ i ].offset = nIndex;
				
				// オフセットごとにさらに配列になる音声ファイルを登録する
				for( int j = 0 ; j < cmpVoiceManager.voiceList[ i ].voice.Length ; j++ )
				{	
					cmpVoiceManager.AddSeList( nIndex, cmpVoiceManager.voiceList[ i ].voice[ j ], false );
					nIndex++;
				}
			}
		}
		
		cmpVoiceManager.SetVolume( nVoiceVolume, nMasterVolume );					// 音声ボリューム調整 0〜100

		//
		////////////////////////////


		////////////////////////////
		// BGM
		cmpBgmManager.Initialize();
		cmpBgmManager.SetLyricAndBgmData( "Csv/OpCrying", "Sound/BGM/OpCryingTrue" );
		cmpBgmManager.SetVolume( nBgmVolume, nMasterVolume );//ボリューム制御要素追加
		//
		////////////////////////////
		// エフェクトの登録
		cmpEffectManager.Initialize();
		cmpEffectManager.AddList( 0, "Effect/BrakeSmoke" );			// ブレーキエフェクト
		cmpEffectManager.AddList( 1, "Effect/WallHit" );	// 当たったとき
		cmpEffectManager.AddList( 2, "Effect/WallSpark" );	// 当たったとき
		cmpEffectManager.AddList( EffectManager.CRUSH_EFFECT_TYPE.BOMS_00, "Effect/ETF_Explosion" );		// 撃たれたときの爆発
		cmpEffectManager.AddList( EffectManager.CRUSH_EFFECT_TYPE.CRUSH_00, "Effect/CrushSmoke" );
		//
		////////////////////////////
		// セーブファイルのロード
		if ( !cmpSaveManager.SaveFileInitialize() )
		{
			// A failed save-file setup ends the game.
			GameQuit();
		}
		// Launch arguments and the final screen and volume settings are written to the debug
		// display.
		string[] CommandLineArgs = Environment.GetCommandLineArgs();
		foreach( string args in CommandLineArgs )
		{
			cmpDrawDebugCode.Output( args );
		}
		cmpDrawDebugCode.Output( "ScreenWidth:"		+ Screen.width.ToString() );
		cmpDrawDebugCode.Output( "ScreenHeight:"	+ Screen.height.ToString() );
		cmpDrawDebugCode.Output( "FullScreen:"		+ Screen.fullScreen.ToString() );
		cmpDrawDebugCode.Output( "MasterVolume:"	+ nMasterVolume.ToString() );
		cmpDrawDebugCode.Output( "BgmVolume:"		+ nBgmVolume.ToString() );
		cmpDrawDebugCode.Output( "SeVolume:"		+ nSeVolume.ToString() );
		cmpDrawDebugCode.Output( "VoiceVolume:"		+ nVoiceVolume.ToString() );
	}
	
	//! @brief 必要な機能を返す
	public GameManager GetGameManager() 
	{
		return this;
	}

	//! @brief シーンマネージャーのポインタを返す
	public SceneManager GetSceneManager()
	{
		return cmpSceneManager;
	}
	
	//! @brief シーンをロードさせる
	//! @param nScnID ロードするシーンのインデックス
	public void SceneChange( int nScnID )
	{
		cmpSceneManager.LoadScene( nScnID );
	}
	

	
	//! @brief SEマネージャーのポインタを返す
	public SeManager GetSeManager()
	{
		return cmpSeManager;
	}
	
	//! @brief 音声マネージャーのポインタを返す
	public VoiceManager GetVoiceManager()
	{
		return cmpVoiceManager;
	}
	
	//! @brief BGMマネージャーのポインタを返す
	public BgmManager GetBgmManager()
	{
		return cmpBgmManager;
	}
	
	//! @brief エフェクトマネージャーのポインタを返す
	public EffectManager GetEffectManager()
	{
		return cmpEffectManager;
	}
	
	//! @brief セーブマネージャーのポインタを返す
	public SaveManager GetSaveManager()
	{
		return cmpSaveManager;
	}
	
	//! @brief エネミーマネージャーのポインタを返す
	public EnemyManager GetEnemyManager()
	{
		return cmpEnemyManager;
	}
	
	//! @brief リザルトタイムをセットする
	public void SetResultTime( float fResTime )
	{
		fResultTime = fResTime;
	}
	
	//! @brief リザルトタイムを取得
	public float GetResultTime()
	{
		return fResultTime;
	}

	//! @brief 更新処理
	void Update()
	{
		CheckQuitDialog();

		TestFunction();
	}

	//! @brief ゲーム終了ダイアログの状態確認
	void CheckQuitDialog()
	{
		// While the dialog is shown, this waits for its window to close, then quits on yes, or
		// unpauses and hides the dialog on no.
		if ( gobjQuitDialog != null && gobjQuitDialog.activeSelf )
		{
			if ( !cmpQuitDialog.getWindowOpen() ) {
				if ( cmpQuitDialog.getAnswer() ) {
					bForceQuit = true;
					GameQuit();
				}
				else {
					// ダイアログを閉じてポーズ解除
					Pause( false );
					gobjQuitDialog.SetActive( false );
				}
			}
		} else {
			// With the dialog hidden, holding the right mouse button requests a quit, which
			// OnApplicationQuit turns into the confirmation dialog.
			if ( Input.GetMouseButton( 1 ) && !gobjQuitDialog.activeSelf ) {
				Application.Quit();
			}
		}
	}

	//! @brief ゲーム終了イベント防止
	void OnApplicationQuit()
	{
		// 強制終了フラグが立っている場合
		if( bForceQuit ) {
			// A quit started by GameQuit, or made after bForceQuit was set, is allowed through.
			return;
		}
		
		if( gobjQuitDialog != null )
		{
			// ダイアログが表示されてないとき
			if( !gobjQuitDialog.activeSelf ) {
				// ダイアログを表示してポーズ
				gobjQuitDialog.SetActive( true );
				Pause( true );
				cmpQuitDialog.open( "ゲームを終了しますか？" );
				// Cancelling keeps the application running while the dialog asks; a second request
				// made while it is shown is also cancelled.
				Application.CancelQuit();
			}
			else
			{
				Application.CancelQuit();
			}
		}
		else
		{
			// Without a dialog object every quit that reaches this point is cancelled.
			Application.CancelQuit();
		}
	}
	
	//! @brief ゲーム終了処理
	public void GameQuit()
	{
		// Must be set before Application.Quit so that OnApplicationQuit does not cancel this quit.
		bForceQuit = true;

		Application.Quit();
	}
	
	//! @brief ゲーム終了ダイアログが表示されているかを返す。
	public bool IsQuitDialogOpen()
	{
		return gobjQuitDialog.activeSelf;
	}

	//! @brief 起動引数に"/args"が無ければtrueを返す
	bool IsCommandLineArgsAuth()
	{
		string[] CommandLineArgs = Environment.GetCommandLineArgs();
		bool bFlag = true;
		for( int i = 0 ; i < CommandLineArgs.Length ; i++ ) {
			if( CommandLineArgs[i] == "/args" ) {
				bFlag = false;
			}
		}

		// True means no argument equals "/args" exactly; Start then quits.
		return bFlag;
	}
	
	//! @brief ゲーム終了シーケンス
	public void FinishInGame()
	{
		gobjCameraRoot = GameObject.Find( "CameraRoot" );
		gobjCameraRoot.GetComponent<AutoCameraRotate>().Play();
		cmpSceneManager.SetCinemaMode( true );
		// Stops enemy spawning, culling and queued destructions, because EnemyManager.Update
		// returns early while inactive.
		cmpEnemyManager.SetActive( false );
	}
	
	//! @brief 起動引数でボリューム調整付与
	void SetSoundVolumeCommandLineArgs()
	{
		// 起動引数をチェック
		string[] CommandLineArgs = Environment.GetCommandLineArgs();
		// 起動引数ごとの処理
		for ( int i = 0; i < CommandLineArgs.Length; i++ ) {
			// マスターボリュームアリ
			if ( CommandLineArgs[ i ].IndexOf( "mstvol" ) != -1 ) {
				// Each key takes the following argument as its value, so "mstvol 80" sets the
				// master volume to 80. Matching is by substring, so "-mstvol" also matches.
				nMasterVolume = int.Parse( CommandLineArgs[ i + 1 ] );
			}
			// bgmアリ
			if ( CommandLineArgs[ i ].IndexOf( "bgmvol" ) != -1 ) {
				nBgmVolume = int.Parse( CommandLineArgs[ i + 1 ] );
			}
			// seアリ
			if ( CommandLineArgs[ i ].IndexOf( "sevol" ) != -1 ) {
				nSeVolume = int.Parse( CommandLineArgs[ i + 1 ] );
			}
			// voiceアリ
			if ( CommandLineArgs[ i ].IndexOf( "vovol" ) != -1 ) {
				nVoiceVolume = int.Parse( CommandLineArgs[ i + 1 ] );
			}
		}
	}
	
	//! @brief デバッグ用の出力を行う
	//! @param strCode 出力する文字列
	public void OutputDebugCode( string strCode )
	{
		if ( cmpDrawDebugCode != null ) {
			cmpDrawDebugCode.Output( strCode );
		}
	}
	
	//! @brief マスターボリュームを返す
	public int GetMasterVolume()
	{
		return nMasterVolume;
	}
	
	//! @brief Bgmのボリュームを取得する
	//! @return Bgmのボリューム
	public int GetBgmVolume()
	{
		return nBgmVolume;
	}
	
	//! @brief ポーズのオンオフ
	//! @param bFlag ポーズフラグ（true：ポーズON、false：ポーズOFF）
	public void Pause( bool bFlag )
	{
		OutputDebugCode( "TimeScaleSet" );
		if ( bFlag ) {
			if( bPause )
			{
				return;
			}
			bPause = true;
			Time.timeScale = 0;
			// realtimeSinceStartup is used because timeScale 0 stops scaled time. A repeated
			// Pause(true) returns at the check above, so the first start time is kept.
			pauseStartTime = Time.realtimeSinceStartup;
		}
		else {
			if( !bPause )
			{
				return;
			}
			bPause = false;
			Time.timeScale = 1;
			pauseEndTime = Time.realtimeSinceStartup;
			// Example: pausing at 10.0 and resuming at 12.5 real seconds gives a pauseTimer of
			// 2.5.
			pauseTimer = pauseEndTime - pauseStartTime;
		}
	}
	
	//! @brief ポーズしていればtrue
	public bool IsPause()
	{
		return bPause;		
	}

	//! @brief テスト関数
	void TestFunction()
	{
	}
}

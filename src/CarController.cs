/*
 * Drives the player truck each frame. A speed value eases up toward a slowly rising cap and moves
 * the car forward. Keyboard input read through WinInput brakes the car and steers the body,
 * container and cab. A forward raycast turns walls into a short backward push. Start finds scene
 * objects by name, collects emissive materials, lights and sounds, and starts the audio; Update
 * then runs one of four phases: paused, a timed intro with auto-drive and a rear camera, post-goal
 * after Finish, or normal driving. Other objects affect it through Deceleration, SetBombAttack,
 * SetBlinkLight and collisions with objects tagged Enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WindowsInput;

public class CarController : MonoBehaviour
{
	private GameManager gameManager;//ゲームマネージャー
	private VoiceManager voiceManager;//ボイスマネージャー

	bool stopFlag;//停止こだわり版Flag
	float stopTime;//停止こだわり時間

	bool bPlayerControl;//操作許可

	bool bInGameFinish;//ゴール後の進行

	/// <summary>
	/// Cap on fMoveSpeed. While speed is pinned at it, it rises by deltaTime/400 per frame up to 1,
	/// so going from 0.8 to 1 takes 80 seconds at the cap. An Enemy collision sets it back to 0.8.
	/// </summary>
	public float fMoveSpeedLimmiter=0.8f;//最大速度（加速制限用）
	float fMoveSpeedMax=1f;//最大速度
	/// <summary>
	/// Update keeps this between 0 and fMoveSpeedMax, except after a wall hit, which briefly sets
	/// -0.3 for one backward Translate. Acceleration only moves the car while it is positive.
	/// </summary>
	float fMoveSpeed;//移動スピード
	public float parTireAngle=2.5f;//タイヤ角度
	/// <summary>
	/// Set by Deceleration. Update moves it toward zero by 1 per second without crossing zero, and
	/// Acceleration adds it as sideways movement.
	/// </summary>
	float fWallEscapeSpeed;//壁擦りスピード
	float fAcceleration=8f;//加速力係数
	/// <summary>
	/// Changes by fHandleMove per frame. The right-turn check allows one step past the limit: 12.75
	/// &lt; 13 gives 13.5. Because 0.75 is exact in binary, stepping back returns it to exactly 0.
	/// </summary>
	float fMoveHandleAngle;//ハンドル角度計算用
	/// <summary>
	/// Counts tilt steps of 0.1. Each step rotates the container 0.3 degrees, and tilting stops
	/// once the count passes ±0.6.
	/// </summary>
	float fContainerAngle;//コンテナ角度計算用
	float fDriftDeceleration=0.5f;//ドリフト減速力係数
	float fMoveBrake=0.7f;//摩擦
	float fHandleMove=0.75f;//ハンドル切れ（移動速度に対する補正値）
	/// <summary>
	/// Multiplies the per-frame yaw applied to the root transform while the handle angle is
	/// non-zero.
	/// </summary>
	float hPac=1f;//パクリパクリ
	float parMoveHandleAngleLimit=13f;//タイヤの角度制限値
	/// <summary>
	/// Seconds of intro countdown. Player control starts once it drops below zero.
	/// </summary>
	float fFirstWait=3f;//初動待ち時間

	/// <summary>
	/// Cleared if M is held during the intro. After that SetUIVisible keeps the minimap off for the
	/// rest of the run.
	/// </summary>
	bool bMiniMapEnable=true;//ミニマップ使用可能

    //各種オブジェクト・コンポーネント宣言
    GameObject gobjCarBody;//車本体（大枠）
	GameObject gobjTruck;//トレーラー部分
	GameObject gobjContainer;//コンテナ
	GameObject gobjSpeedMeter;//スピードメーター
	GameObject gobjTimeCounter;//タイマーカウンター
	GameObject gobjTimeCounterBg;//タイマーカウンター枠
	GameObject gobjMiniMap;//ミニマップ
	GameObject gobjWheelLeft;//左履帯
	GameObject gobjWheelRight;//右履帯
	GameObject gobjTrailTireResource;//ブレーキ痕跡
	GameObject gobjTrailTireL;//ブレーキ痕跡：左
	GameObject gobjTrailTireR;//ブレーキ痕跡:右
	/// <summary>
	/// Braking and both drift paths decrement this shared countdown. Whichever takes it below zero
	/// spawns smoke on both wheels and resets it to 0.1 seconds.
	/// </summary>
	float fTireSmokeInterval;//タイヤスモーク出現間隔

	RawImage cmpUiMiniMap;//ミニマップ
	MeterController uiMeterControl;//スピードメーター
	DisplayTimeController uiTimeControl;//タイマーカウンター

	GameObject gobjCameraRoot;//カメラホルダー
	GameObject gobjMainCamera;//カメラ
	GameObject gobjBackCamera;//カメラ
	Camera cmpMainCamera;//カメラ
	Camera cmpBackCamera;//カメラ
	Cameramove cmpCameraMove;//カメラ追従
	AutoCameraRotate cmpCameraRotate;//カメラ自動旋回
	CameraShake cmpCameraShake;//カメラ震動

	Material matBrakeLight;//ブレーキライトマテリアル
	Color colBrakeLightDefault;//ブレーキライトデフォルト発光カラー
	bool bLightBlink;//ライトのブリンクON/OFF
	/// <summary>
	/// Grows every frame, even while blinking is off. BlinkLight resets it each time it acts.
	/// </summary>
	float fLightBlinkWait;//ライトのブリンクウェイト

	bool bBombAttack;//爆撃アクションON/OFF
	/// <summary>
	/// Decreases only while bombing is active, so the first explosion comes about one second after
	/// bombing is switched on.
	/// </summary>
	float fBombAttackWait=1f;//爆撃アクションウェイト

	/// <summary>
	/// Index-aligned with listMaterialColor. Each material is added together with its emission
	/// colour as read in Start.
	/// </summary>
	List<Material> listMaterial = new List<Material>();//車体エミテーションマテリアルリスト
	List<Color> listMaterialColor = new List<Color>();//車体エミテーションイニシャライザカラーリスト

    /// <summary>
    /// Filled in Start in the order front, rear, left, right.
    /// </summary>
    List<Light> listPlayerLight = new List<Light>();//車体周囲ライトリスト
    GameObject gobjExplosion;//爆発エフェクト
    GameObject gobjHeadLight;//ブレーキライトマテリアル

	int nBgmID;//再生BGM

	float fTotalTime;//トータルタイム
	bool bBrakeMark;//ブレーキマーク残す
	/// <summary>
	/// Last pose in which the car was close to upright. RunSafe restores it after the car has been
	/// tipped for 0.1 seconds.
	/// </summary>
	Vector3 keepPos;//安全な位置
	Vector3 keepRot;//安全な角度
	float keepTimer;//姿勢復元タイマー

	void Start()
    {
		// Without a GameManager object, Start returns before any lookup, so every reference stays
		// null.
		if (GameObject.Find("GameManager") == null)
		{
			return;
		}
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();//ゲームマネージャー取得
		voiceManager = GameObject.Find("GameManager").GetComponent<VoiceManager>();//ボイスマネージャー取得

		//オブジェクトとコンポーネントの初期化
		gobjCarBody = this.gameObject.transform.Find("CarBody").gameObject;
		// Found scene-wide by name, not under this object. It is both the tilted cab and the
		// source of the cab materials.
		gobjTruck = GameObject.Find ("car_head").gameObject;
		gobjContainer = gobjCarBody.transform.Find("CarContainer").gameObject;
		gobjSpeedMeter = GameObject.Find ("MeterBase");
		gobjTimeCounter = GameObject.Find ("TimerBase");
		gobjTimeCounterBg = GameObject.Find ("TruckTimerBase");
		gobjWheelLeft = GameObject.Find("tire_FL");
		gobjWheelRight= GameObject.Find("tire_FR");
		
		//カメラコンポーネント取得
		gobjCameraRoot = GameObject.Find ("CameraRoot");
		gobjMainCamera = GameObject.Find ("Main Camera");
		gobjBackCamera = GameObject.Find ("Back Camera");
		cmpMainCamera = gobjMainCamera.GetComponent<Camera> ();
		cmpBackCamera = gobjBackCamera.GetComponent<Camera>();

		//ミニマップ
		cmpUiMiniMap = GameObject.Find("RenderTexture").gameObject.GetComponent<RawImage>();

		//ブレーキ痕リソース読み込み
		gobjTrailTireResource = Resources.Load("Effect/TireTrail") as GameObject;

		//車体マテリアル取得:梱包材
		foreach (Material mat in GameObject.Find("car_bed").gameObject.GetComponent<Renderer>().materials) {
			string strName = mat.name;
			// A material whose name contains "em_brake" becomes the brake light, and the last such
			// match wins. Other names containing "em_" join the emissive list that blinking and
			// brightness changes act on.
			if (strName.IndexOf("em_brake") != -1) {
				matBrakeLight = mat;//ブレーキライトのマテリアル取得
				colBrakeLightDefault = matBrakeLight.GetColor("_EmissionColor");//初期カラー取得
				BrakeLightSwitch (false);//ブレーキスイッチオフ
			} else if (strName.IndexOf("em_") != -1) {
				//発光するマテリアル配列に登録
				listMaterial.Add(mat);
				listMaterialColor.Add(mat.GetColor("_EmissionColor"));
			}
		}

		//車体マテリアル取得:運転席
		foreach (Material mat in GameObject.Find("car_head").gameObject.GetComponent<Renderer>().materials) {
			string strName = mat.name;

			// On the cab, brake materials are skipped, and only names containing "em_body" join
			// the emissive list.
			if (strName.IndexOf("em_brake") != -1) {
				continue;
			} else if (strName.IndexOf("em_body") != -1) {
				//発光するマテリアル配列に登録
				listMaterial.Add(mat);
				listMaterialColor.Add(mat.GetColor("_EmissionColor"));
			}
		}

		//タイマーとスピードメーター取得
		uiMeterControl = gobjSpeedMeter.GetComponent<MeterController>();
		uiTimeControl = gobjTimeCounter.GetComponent<DisplayTimeController>();

		//SE再生
		gameManager.GetSeManager().PlaySe(GameSetting.SeName.ENGINE_IDLING);
		gameManager.GetSeManager().PlaySe(GameSetting.SeName.HANDLE_MOVING);
		// The steering sound plays from the start but at pitch 0. SeEngineSoundValue raises the
		// pitch only near full lock.
		gameManager.GetSeManager().SetSePitch(GameSetting.SeName.HANDLE_MOVING, 0f);//回転音停止

        //BGM再生
        gameManager.GetBgmManager().PlayBgm();

        // Speed starts at 1, above the 0.8 limiter. The first Update therefore clamps it to 0.8
        // and starts raising the limiter.
        fMoveSpeed=fMoveSpeedMax;

		//ライト光量初期化
		ChangeEmissionColor (0.5f);

		//カメラ追従制御コンポーネント
		cmpCameraMove = gobjCameraRoot.GetComponent<Cameramove>();
		cmpCameraRotate = gobjCameraRoot.GetComponent<AutoCameraRotate>();
		cmpCameraShake = gobjCameraRoot.GetComponent<CameraShake>();

		//爆発エフェクト取得
		gobjExplosion = Resources.Load ("Detonator-Base") as GameObject;

        //車体周囲のライト取得取得
        listPlayerLight.Add(GameObject.Find("Directional_PlayerCar_Front").GetComponent<Light>());
        listPlayerLight.Add(GameObject.Find("Directional_PlayerCar_Rear").GetComponent<Light>());
        listPlayerLight.Add(GameObject.Find("Directional_PlayerCar_Left").GetComponent<Light>());
        listPlayerLight.Add(GameObject.Find("Directional_PlayerCar_Right").GetComponent<Light>());

        // The engine and handle sounds must already be playing here, because later frames only
        // change their pitch.
        gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.START1);
	}

	void Update()
	{
		// While paused, the timer UI is stopped and nothing else runs, so speed and pose stay
		// frozen.
		if (gameManager.IsPause()) {
			//制限時間停止
			SetTimerUI(false);
			return;
		}
		//制限時間稼働
		SetTimerUI(true);

		// Cleared every frame. Braking or drifting sets it again, and the end of Update uses it to
		// attach or detach the tire trails.
		bBrakeMark = false;//ブレーキマーク一旦リセット

		//車体の安定
		if(fMoveSpeed>0){
			// Pushes the body down along its own up axis at 100 units/s² while moving, to keep it
			// on the track.
			Rigidbody rb = this.gameObject.GetComponent<Rigidbody> ();
			Vector3 downForce = this.transform.up * -100;
			rb.AddForce(downForce, ForceMode.Acceleration);
		}

		//加速処理（急激に速度が上昇する部分を和らげる）
		fMoveSpeed+=Time.deltaTime/fAcceleration*(1+Mathf.Sin((float)((Mathf.PI*0.5)*(fMoveSpeedLimmiter-fMoveSpeed)))*1);

		//加速制限
		if(fMoveSpeed>fMoveSpeedLimmiter){
			fMoveSpeed=fMoveSpeedLimmiter;
			//速度制限が徐々に解除される
			fMoveSpeedLimmiter+=Time.deltaTime/400;
			if(fMoveSpeedLimmiter>1){
				fMoveSpeedLimmiter=1;
			}
		}

		//最大値を方向ボタンで超えることの無いように
		if(fMoveSpeed>fMoveSpeedMax){
			fMoveSpeed=fMoveSpeedMax;
		}
		//バック出来ないように
		else if(fMoveSpeed<0){
			fMoveSpeed=0;
		}

		//壁擦り制御
		if(fWallEscapeSpeed>0){
			// Wall-scrape drift fades at 1 unit per second toward zero from either sign and stops
			// exactly at zero.
			fWallEscapeSpeed-=Time.deltaTime;
			if(fWallEscapeSpeed<0){
				fWallEscapeSpeed=0;
			}
		}else if(fWallEscapeSpeed<0){
			fWallEscapeSpeed+=Time.deltaTime;
			if(fWallEscapeSpeed>0){
				fWallEscapeSpeed=0;
			}
		}

		//爆撃ふり撒き
		BombAttack ();

		//被弾点滅
		BlinkLight ();

		//初動時間の制限
		if (!bPlayerControl)
		{
			// Each intro frame shows the rear camera, hides the UI, auto-drives, moves and shakes
			// the camera, and then returns. Timing, steering, braking, raycast and RunSafe do not
			// run until the countdown ends. The end of the countdown reverses all of this once.
			fFirstWait-=Time.deltaTime;
			if(fFirstWait<0f){
				bPlayerControl=true;//操作許可

				//UI表示
				SetUIVisible(true);

				//デモ解除
				SetAutoDrive(false);

				//シネマモード解除
				gameManager.GetSceneManager().SetCinemaMode(false);

				//ボイス再生
				gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.START2);
			}else{
				//この時は逆カメラに切り替える
				cmpBackCamera.enabled = true;
				cmpMainCamera.enabled = false;

				//ミニマップ初期化
				if(WinInput.GetKey(KeyCode.M))
				{
					// Holding M at any point during the intro turns the minimap off for the whole
					// run.
					bMiniMapEnable = false;
				}

				//UI非表示
				SetUIVisible(false);

				//デモ運転
				SetAutoDrive(true);

				//カメラ震わせ
				ShakeCarCamera(0.1f,1.0f);

				//シネマモード
				gameManager.GetSceneManager().SetCinemaMode(true);

				//加速
				Acceleration ();

				//カメラ追従
				cmpCameraMove.CameraMoveUpdate ();
				cmpCameraShake.CameraShakeUpdate ();

				//エンジン音同期
				SeEngineSoundValue(fMoveSpeed, fMoveHandleAngle);

				//フレーム終了
				return;
			}
		}

		//ゴール後の処理
		if (bInGameFinish) {
			//UI非表示
			SetUIVisible (false);

			//ブレーキ痕跡離す
			gobjTrailTireL = DetachBrakeMark (gobjTrailTireL);
			// After the goal, any trails in progress are released into the world. The early return
			// then skips input, timing, the raycast and RunSafe.
			gobjTrailTireR = DetachBrakeMark (gobjTrailTireR);

			//歌詞非表示
			gameManager.GetBgmManager().SetLyricVisible (false);

			//ハンドルまっすぐに
			gobjWheelLeft.transform.localRotation= Quaternion.Euler(-90, 0, 0);
			// Resets the front wheels to their rest pose. The steering rotations from SetTireAngle
			// are incremental, so this clears any leftover angle.
			gobjWheelRight.transform.localRotation= Quaternion.Euler(-90, 0, -180);
			
			//車の挙動（加速）
			Acceleration();
			
			//カメラ旋回
			cmpCameraRotate.AutoRotateCameraUpdate();

			return;
		}

		//カメラ表
		cmpMainCamera.enabled = true;
		// The main camera is restored here each frame. fTotalTime grows only in this driving
		// phase, not while paused, in the intro or after the goal.
		cmpBackCamera.enabled = false;

		//時間の計算
		fTotalTime+=Time.deltaTime;

		//ブレーキ方向ボタンが押されたら
		if(WinInput.GetKey(KeyCode.Space) || WinInput.GetKey(KeyCode.S) || WinInput.GetKey(KeyCode.DownArrow)){
			// Braking removes 0.7 per second, so stopping from 1.0 takes about 1.43 seconds.
			// Negative values are clamped to 0 right away.
			fMoveSpeed-=Time.deltaTime*fMoveBrake;

			// ブレーキライトをオン
			BrakeLightSwitch (true);

			//戻り速度調整
			if(fMoveSpeed<0){
				fMoveSpeed=0;
			}
			// On the first frame at standstill only stopTime is reset. Later frames ask
			// TimePassCheck whether a voice threshold was crossed in this frame, then advance
			// stopTime. Rolling again clears stopFlag.
			if(fMoveSpeed==0){
				//停止こだわり反応
				if(!stopFlag){
					stopFlag=true;
					stopTime=0;
				}else{
					//時間が超えたら停止カウント音声を再生
					switch(TimePassCheck(stopTime)){
					case 0:
						voiceManager.VoiceReq(VoiceManager.VOICEREQ.STOP1);
						break;
					case 1:
						voiceManager.VoiceReq(VoiceManager.VOICEREQ.STOP2);
						break;
					case 2:
						voiceManager.VoiceReq(VoiceManager.VOICEREQ.STOP3);
						break;
					default:
						break;
					}

					stopTime+=Time.deltaTime;
				}
			}else{
				stopFlag= false;
			}

			// タイヤ打痕
			if (fMoveSpeed > 0.5f) {
				// Smoke and trails are only produced while braking above half speed.
				fTireSmokeInterval-=Time.deltaTime;
				if(fTireSmokeInterval<0){
					fTireSmokeInterval=0.1f;
					//エフェクト左
					GenerateEffect(gobjWheelLeft);
					//エフェクト右
					GenerateEffect(gobjWheelRight);
				}
				bBrakeMark = true;// ブレーキマーク残す
			}
		} else {
			// ブレーキライトをオフ
			BrakeLightSwitch (false);
		}

		//スピードメーター針
		if(uiMeterControl!=null){
			// The meter gets the speed clamped at zero. The engine sound then gets the handle
			// angle divided by 1.3 during normal driving, but the full angle during the intro.
			if (fMoveSpeed > 0) {
				uiMeterControl.setNeedle (fMoveSpeed);
			} else {
				uiMeterControl.setNeedle (0f);
			}
		}

		//エンジン音同期
		SeEngineSoundValue(fMoveSpeed, fMoveHandleAngle / 1.3f);

		//左右方向ボタンが押されたら
		if(WinInput.GetKey(KeyCode.D) || WinInput.GetKey(KeyCode.RightArrow)){
			// ハンドルを右へ切る
			if(fMoveHandleAngle<parMoveHandleAngleLimit){
				// Steering right turns the car body and both front wheels one step per frame, not
				// scaled by frame time.
				fMoveHandleAngle+=fHandleMove;
				gobjCarBody.transform.Rotate(0,fHandleMove*1,0);
				SetTireAngle(parTireAngle);
			}

			// ドリフト走行中の車体の傾き具合
			if(fMoveHandleAngle>5 && fMoveSpeed>0.5f){
				// A drift needs more than 5 of handle angle and more than half speed. It slows the
				// car by 0.5 per second and leaves smoke and trails.
				fTireSmokeInterval-=Time.deltaTime;
				if(fTireSmokeInterval<0){
					fTireSmokeInterval=0.1f;
					//エフェクト左
					GenerateEffect(gobjWheelLeft);
					//エフェクト右
					GenerateEffect(gobjWheelRight);
				}

				fMoveSpeed-=Time.deltaTime*fDriftDeceleration;

				bBrakeMark = true;// ブレーキマーク残す
			}
		}else if(WinInput.GetKey(KeyCode.A) || WinInput.GetKey(KeyCode.LeftArrow)){
			// ハンドルを左へ切る
			if(fMoveHandleAngle>-parMoveHandleAngleLimit){
				fMoveHandleAngle-=fHandleMove;
				gobjCarBody.transform.Rotate(0,fHandleMove*-1,0);
				SetTireAngle(-parTireAngle);
			}

			// ドリフト走行中の車体の傾き具合
			if(fMoveHandleAngle<-5f && fMoveSpeed>0.5f){
				fTireSmokeInterval-=Time.deltaTime;
				if(fTireSmokeInterval<0){
					fTireSmokeInterval=0.1f;
					//エフェクト左
					GenerateEffect(gobjWheelLeft);
					//エフェクト右
					GenerateEffect(gobjWheelRight);
				}

				fMoveSpeed-=Time.deltaTime*fDriftDeceleration;

				bBrakeMark = true;// ブレーキマーク残す
			}
		}else{
			// タイヤを元に戻す
			if(fMoveHandleAngle<-0f){
				// With no steering key held, the handle angle, body and wheels move back one step
				// per frame toward center.
				fMoveHandleAngle+=fHandleMove;
				gobjCarBody.transform.Rotate(0,fHandleMove,0);
				SetTireAngle(parTireAngle);
			}else if(fMoveHandleAngle>0f){
				fMoveHandleAngle-=fHandleMove;
				gobjCarBody.transform.Rotate(0,fHandleMove*-1,0);
				SetTireAngle(-parTireAngle);
			}
		}




		//ハンドル方向による車体そのものの回転と傾き
		if(fMoveHandleAngle<0f){
			//左
			transform.Rotate(0,fHandleMove*-1*hPac,0);
			// The root transform yaws 0.75 degrees per frame toward the steer side. The container
			// leans and the cab counter-turns until the tilt count passes 0.6.
			if(fContainerAngle<0.6){
				fContainerAngle+=0.1f;
				gobjContainer.transform.Rotate(0,0,0.3f);
				gobjTruck.transform.Rotate(0,-0.3f,-0.3f);
			}
		}
		else if(fMoveHandleAngle>0f){
			//右
			transform.Rotate(0,fHandleMove*hPac,0);
			if(fContainerAngle>-0.6){
				fContainerAngle-=0.1f;
				gobjContainer.transform.Rotate(0,0,-0.3f);
				gobjTruck.transform.Rotate(0,0.3f,0.3f);
			}
		}else{
			//タイヤ角度を元に
			if(fMoveHandleAngle<0f){
				fMoveHandleAngle+=fHandleMove;
				SetTireAngle(parTireAngle);
			}else if(fMoveHandleAngle>0f){
				fMoveHandleAngle-=fHandleMove;
				SetTireAngle(-parTireAngle);
			}

			//傾き初期化
			if(fContainerAngle<0){
				// At zero handle angle the lean is undone one 0.1 step per frame, using the same
				// 0.3 degree rotations in reverse.
				fContainerAngle+=0.1f;
				gobjContainer.transform.Rotate(0,0,+0.3f);
				gobjTruck.transform.Rotate(0,-0.3f,-0.3f);
			}
			else if(fContainerAngle>0){
				fContainerAngle-=0.1f;
				gobjContainer.transform.Rotate(0,0,-0.3f);
				gobjTruck.transform.Rotate(0,0.3f,0.3f);
			}
		}
		
		// AttachBrakeMark keeps one trail per wheel across frames while marking continues.
		// Detaching releases it, so the next skid starts a new trail.
		if(bBrakeMark==true){
			// ブレーキマーク作成 
			gobjTrailTireL = AttachBrakeMark(gobjWheelLeft, gobjTrailTireL);
			gobjTrailTireR = AttachBrakeMark(gobjWheelRight, gobjTrailTireR);
		}else{
			// ブレーキマークを消す 
			gobjTrailTireL = DetachBrakeMark(gobjTrailTireL);
			gobjTrailTireR = DetachBrakeMark(gobjTrailTireR);
		}

		//衝突判定
		Transform rayObj = GameObject.Find ("RayPoint").transform;
		RaycastHit hit;

		if(Physics.Raycast(rayObj.position, rayObj.forward, out hit, 5f)) {
			//プレイヤーの場合はスルー
			if (hit.collider.tag == "Player") {

			//逆走防止壁の場合は可視化警告
			}else if (hit.collider.tag == "WrongWayBlock") {
				// A wrong-way wall shows its own warning UI while the ray hits it. The car does
				// not move this frame.
				hit.collider.gameObject.GetComponent<WrongWayBlockWall>().SetUIVisible(true);

			//フィニッシュタグは無視
			}else if (hit.collider.tag == "Finish") {
				//加速
				Acceleration ();

			//相手方の場合は無視
			}else if (hit.collider.tag == "Enemy") {
				//加速
				Acceleration ();

			}else {
				// バック音声再生
				voiceManager.VoiceReq(VoiceManager.VOICEREQ.WALL);

				// 壁衝突判定
				fMoveSpeed = -0.3f;

				//バック
				transform.Translate(Vector3.forward *(1 * fMoveSpeed), Space.Self);
			}
		}else{
			//加速
			Acceleration ();
		}

		// 前方宙返り、後方宙返りを防ぐ
		RunSafe();

		//カメラ追従
		cmpCameraMove.CameraMoveUpdate ();
		// Camera follow and shake run last, after RunSafe may have moved the car back.
		cmpCameraShake.CameraShakeUpdate ();
	}

	//減速処理（ゼロに向けて挙動を制限
	float Dec2Zero(float num, float dec)
	{
		// Moves num toward zero by dec without passing it. With dec 0.75, 1.0 becomes 0.25 and
		// then 0, and -0.5 becomes 0 in one call.
		if (num > 0f)
		{
			if (num <= dec)
			{
				return 0f;
			}
			return num - dec;
		}
		else if(num < 0f)
		{
			if (-(num) <= dec)
			{
				return 0f;
			}
			return num + dec;
		}
		return 0f;
	}

	//ハンドル制御
	void HandleController()
	{
		// フレーム内の経過秒数に基づくスケール（基準を60FPS想定とする）
		float fTimeScale = Time.deltaTime / 0.016f; // 約60FPS換算

		// 入力の方向（ハンドルの制御は変更しない）
		float hand_Input = 0f;
		// Time-scaled steering. fTimeScale is deltaTime/0.016, so at 30 fps (deltaTime ≈ 0.033)
		// each step is about 2.08 times the 60 fps step.
		if (WinInput.GetKey(KeyCode.D) || WinInput.GetKey(KeyCode.RightArrow))
		{
			hand_Input = 1f;
		}
		else if (WinInput.GetKey(KeyCode.A) || WinInput.GetKey(KeyCode.LeftArrow))
		{
			hand_Input = -1f;
		}

		//左右方向ボタンが押されたら
		if (hand_Input != 0f)
		{
			// ハンドル切りはタイミングにより調整する（fTimeScale による補正を適用）
			fMoveHandleAngle = Mathf.Clamp (fMoveHandleAngle + (fHandleMove * hand_Input * fTimeScale), -parMoveHandleAngleLimit, parMoveHandleAngleLimit);
			// ハンドルによる車体の横方向回転への制限
			if (Mathf.Abs (gobjCarBody.transform.localEulerAngles.y - 180f) < parMoveHandleAngleLimit) {
				// The handle angle is clamped to the limit. The body yaw is assumed to rest at 180
				// local degrees and only turns while it is within the limit of 180.
				gobjCarBody.transform.Rotate(0, ((fHandleMove * hand_Input * 0.5f) + fMoveHandleAngle * 0.15f) * fTimeScale, 0);
			}

			// ドリフト走行中の車体の傾き具合
			if (Mathf.Abs (fMoveHandleAngle) > 4 && fMoveSpeed > 0.5f) {
				fTireSmokeInterval -= Time.deltaTime;
				if (fTireSmokeInterval < 0) {
					fTireSmokeInterval = 0.1f;
					//エフェクト左
					GenerateEffect (gobjWheelLeft);
					//エフェクト右
					GenerateEffect (gobjWheelRight);
				}

				fMoveSpeed -= Time.deltaTime * fDriftDeceleration;

				bBrakeMark = true; // ブレーキマーク残す
			}
		}
		else
		{
			//左右方向ボタンが押されていない場合、ハンドルが元に戻る処理
			float f_HandleRestoreDirection=0f;//ハンドルの戻り方向

			//ハンドルの傾きから戻る方向を決め、ハンドルの値を減算して限りなくゼロにしていく。
			if (fMoveHandleAngle < 0f){
				f_HandleRestoreDirection = 1f;
			}else if (fMoveHandleAngle > 0f){
				f_HandleRestoreDirection = -1f;
			}else{
				f_HandleRestoreDirection = 0f;
			}
			
			//直進状態に戻す

			//車体のロテーションのY（ロール回転）を取り出す。
            float fYRotationValue = 0f;
            fYRotationValue = gobjCarBody.transform.localEulerAngles.y;

			//車体回転デフォルト位置以内は
			if (fYRotationValue > 180f)
			{
				// On release, the body yaw moves back toward 180 by at most fHandleMove, scaled by
				// frame time. It moves down when above 180 and up when below.
				float fHandleRoundRestore = Mathf.Clamp (fYRotationValue - 180f, 0f, fHandleMove) * fTimeScale;//ハンドル戻し
				gobjCarBody.transform.Rotate (0, -fHandleRoundRestore, 0);
            }
			else if(fYRotationValue <180f)
			{
				float fHandleRoundRestore = Mathf.Clamp (180f - fYRotationValue, 0f, fHandleMove) * fTimeScale;//ハンドル戻し
				gobjCarBody.transform.Rotate (0, fHandleRoundRestore, 0);
            }


			//ハンドルの角度を徐々に戻していく。
			if (f_HandleRestoreDirection != 0f)
			{
				// The handle angle returns to zero through Dec2Zero, so a time-scaled step cannot
				// overshoot past center.
				fMoveHandleAngle = Dec2Zero (fMoveHandleAngle, fHandleMove * fTimeScale);
			}
		}

		//ハンドル方向による車体そのものの回転と傾き
		if(fMoveHandleAngle<0f){
			//左
			transform.Rotate(0,fHandleMove*-1*hPac * fTimeScale,0);
			if(fContainerAngle<0.6){
				fContainerAngle+=0.1f;
				gobjContainer.transform.Rotate(0,0,0.3f);
			}
		}
		else if(fMoveHandleAngle>0f){
			//右
			transform.Rotate(0,fHandleMove*hPac * fTimeScale,0);
			if(fContainerAngle>-0.6){
				fContainerAngle-=0.1f;
				gobjContainer.transform.Rotate(0,0,-0.3f);
			}
		}else{
			//タイヤ角度を元に
			if(fMoveHandleAngle<0f){
				fMoveHandleAngle+=fHandleMove * fTimeScale;
				SetTireAngle(parTireAngle);
			}else if(fMoveHandleAngle>0f){
				fMoveHandleAngle-=fHandleMove * fTimeScale;
				SetTireAngle(-parTireAngle);
			}

			//コンテナ傾き初期化
			float rot_z = gobjContainer.transform.localEulerAngles.z;
			float rot_truck_y = gobjTruck.transform.localEulerAngles.y;

			if (fContainerAngle < 0)
			{
				// The tilt count goes back toward zero by a time-scaled 0.1. When the next step
				// would cross zero, the container is instead rotated by its full local z angle to
				// land exactly upright.
				float residual = fContainerAngle + 0.1f * fTimeScale;
				if (residual > 0f)
				{
					residual = 0f;
					gobjContainer.transform.Rotate (0, 0, -rot_z);
				} else {
					gobjContainer.transform.Rotate (0, 0, +0.3f * fTimeScale);
				}
				fContainerAngle = residual;
			}
			else if (fContainerAngle > 0)
			{
				float residual = fContainerAngle - 0.1f * fTimeScale;
				if (residual < 0f)
				{
					residual = 0f;
					gobjContainer.transform.Rotate (0, 0, -rot_z);
				} else {
					gobjContainer.transform.Rotate (0, 0, -0.3f * fTimeScale);
				}
				fContainerAngle = residual;
			}
		}

		//X軸滑り防止機能追加
		float fXRotationValue = 0f;
		// Euler angles are reported in the 0–360 range. A small left roll such as 359 is undone by
		// rotating −359, which ends at the same upright pose.
		fXRotationValue=transform.localEulerAngles.z;
		if(Mathf.Abs(fXRotationValue)>0.6f){
			transform.Rotate(0,0,-fXRotationValue*1.0f);
		}
	}

	/// <summary>
	/// Records the pose while pitch is within 10 degrees and roll within 5 degrees of level, with
	/// the 0–360 wrap checked on both sides. After 0.1 seconds outside that range, the car is put
	/// back at the last recorded pose each frame until it reads as level again.
	/// </summary>
	void RunSafe()
	{
		//車体が回転しすぎた場合は安全な姿勢に戻す
		Vector3 carangle = transform.localRotation.eulerAngles;
		Vector3 cargpos = transform.position;

		//車体の回転が一定角度以下なら
		if (Mathf.Abs (carangle.x) < 10 || Mathf.Abs (carangle.x) > 350) {
			if (Mathf.Abs (carangle.z) < 5 || Mathf.Abs (carangle.z) > 355) {
				//位置情報
				keepPos = cargpos;
				keepRot = carangle;
				keepTimer = 0;
			}else{
				keepTimer += Time.deltaTime;
			}
		} else {
			keepTimer += Time.deltaTime;
		}

		//一定角度を超えたら、位置情報を復元
		if (keepTimer >= 0.1f) {
			transform.position = keepPos;
			transform.rotation = Quaternion.Euler(keepRot);
		}
	}

    //---------------------------------------------
    // 操作オブジェクトの挙動管理
    //---------------------------------------------
    public void SetAutoDrive(bool bFlag)
	{
		// Looks up CarAutoDrive on this object each call, so that component must exist whenever
		// intro or finish code runs.
		this.gameObject.GetComponent<CarAutoDrive> ().SetAutoDrive (bFlag);
	}

	//---------------------------------------------
	// タイムチェック（停止こだわり専用）
	//---------------------------------------------
	int TimePassCheck(float tim)
	{
		// Returns the index of the first threshold crossed between tim and tim+deltaTime. With
		// thresholds 1, 3, 5, tim 0.98 and deltaTime 0.03, it returns 0. Each voice therefore
		// fires once, on the frame its threshold is crossed, and -1 means none was crossed.
		if (voiceManager.timePassList.Length <= 0) {
			return -1;
		}
		for(int cnt=0; cnt<voiceManager.timePassList.Length; cnt++){
			if (tim < voiceManager.timePassList [cnt] && tim+Time.deltaTime >= voiceManager.timePassList [cnt]) {
				//今回のフレームのみ判定
				//ここで指定時間を超えていればタイムインデックスを返す
				return cnt;
			}
		}
		return -1;
	}

	//---------------------------------------------
	// ゴール
	//---------------------------------------------	
	public void Finish()
	{
		// Update switches to the post-goal branch from its next frame. The elapsed time is saved
		// and handed to the result screen before all sounds stop and the music fades out.
		bInGameFinish=true;//ゴール処理

		cmpCameraMove.SetCameraMove (false);

		//以降は自動運転
		SetAutoDrive(true);


		//爆撃停止
		SetBombAttack(false);

		//ゴールメッセージ表示
		GameObject.Find("ArrivalBase").gameObject.GetComponent<ArrivalAnimationController>().play();

		//リザルトへ時刻書き込み
		gameManager.GetSaveManager().SetTime(fTotalTime);
		gameManager.SetResultTime(fTotalTime);

		//SE全停止
		gameManager.GetSeManager().StopAllSe();

		//BGMフェードアウト
		gameManager.GetBgmManager().StartFadeOut();

		//ボイス再生
		gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.FINISH);
	}

	//---------------------------------------------
	//加速処理
	//---------------------------------------------
	void Acceleration()
	{
        // Movement is in local space: forward by 60 × deltaTime × speed, so speed 1 gives 60 units
        // per second. Sideways movement is twice the wall-scrape value per frame, not scaled by
        // frame time.
        if (fMoveSpeed > 0)
        {
            // 移動速度（前進方向）に壁擦りの値を加算して、次フレームの移動位置を計算
            Vector3 moveVec = Vector3.forward * (Time.deltaTime * 60 * fMoveSpeed) + Vector3.right * fWallEscapeSpeed * 2f;
            transform.Translate(moveVec);
        }
    }

	//---------------------------------------------
	//減速処理
	//---------------------------------------------
	public void Deceleration(float fDecelerationValue, float fWallHitDecelerationValue)
	{
		//現在の速度と、壁擦りを引き渡す
		fMoveSpeed = fMoveSpeed * fDecelerationValue;
		// Speed is multiplied by the factor, so 0.5 halves it. The scrape value is replaced, not
		// added, and then fades in Update.
		fWallEscapeSpeed = fWallHitDecelerationValue;
	}

	//---------------------------------------------
	// プレイヤーの移動スピードを外部参照（相手側の車で挙動を読んで影響を与えます）
	//---------------------------------------------
	public float GetMoveSpeed()
	{
		// Returns the raw speed, which is normally 0–1 but -0.3 during the frame of a wall bounce.
		return fMoveSpeed;
	}

	//---------------------------------------------
	//カメラ震動
	//---------------------------------------------
	public void ShakeCarCamera(float fTime, float fPower)
	{
		// Looks up CameraShake on the camera root each call instead of using the cached reference.
		gobjCameraRoot.GetComponent<CameraShake> ().Play (fTime, fPower);
	}
	
	//---------------------------------------------
	// ブレーキ痕エフェクト
	//---------------------------------------------

	//タイヤの煙出現
	void GenerateEffect(GameObject gobjTarget)
	{
		// Smoke is spawned at the wheel's current world position and is not attached to the wheel.
		gameManager.GetEffectManager().GenerateEffect (0, gobjTarget.transform.position, false, null);
	}

	//タイヤの角度を変えるメソッド
	void SetTireAngle(float fAngle)
	{
		// Adds fAngle to each wheel's current local z rotation. Steering code calls it once per
		// handle step so the wheels track the handle angle.
		if (gobjWheelLeft != null && gobjWheelRight != null) {
			gobjWheelLeft.transform.Rotate (0, 0, fAngle);
			gobjWheelRight.transform.Rotate (0, 0, fAngle);
		}
	}

	//地面に付ける爪痕
	GameObject AttachBrakeMark(GameObject gobjTarget, GameObject gobjTrail)
	{
		// ブレーキマークがなかったら
		GameObject trailBuf = null;

		// A new trail is placed 0.25 below the wheel and parented to it so it follows while
		// skidding. An existing trail is returned unchanged, so each wheel has at most one active
		// trail.
		if (gobjTrail == null) {
			// ブレーキマーク作る
			Vector3 trail_pos = new Vector3 (gobjTarget.transform.position.x, gobjTarget.transform.position.y - 0.25f, gobjTarget.transform.position.z);//タイヤブレーキの位置
			trailBuf = Instantiate(gobjTrailTireResource, trail_pos, Quaternion.identity);
			trailBuf.transform.parent = gobjTarget.transform;
			
			return trailBuf;
		} else {
			return gobjTrail;
		}
	}

	//地面に付けた痕跡の削除
	GameObject DetachBrakeMark(GameObject gobjTrail)
	{
		// ブレーキマークがあったら
		if (gobjTrail != null) {
			// Unparenting leaves the finished mark in the world. Returning null makes the next
			// AttachBrakeMark create a fresh one.
			gobjTrail.transform.parent=null;
			return null;
		} else {
			return gobjTrail;
		}
	}

	//---------------------------------------------
	// ブレーキランプ
	//---------------------------------------------
	void BrakeLightSwitch(bool bLightFlag)
	{
		//ブレーキライトがあればマテリアル操作
		if (matBrakeLight != null) {
			// On means full white emission. Off means the Start-time colour scaled to 20%. Nothing
			// happens if no brake material was found.
			Color setCol;
			float param = 0.2f;//光量抑制値

			if (bLightFlag) {
				setCol = new Color (1f, 1f, 1f);
			} else {
				setCol = new Color (colBrakeLightDefault.r*param, colBrakeLightDefault.g*param, colBrakeLightDefault.b*param);
			}
			matBrakeLight.SetColor ("_EmissionColor", setCol);
		}
	}

	//---------------------------------------------
	// 車体光量変化
	//---------------------------------------------
	void ChangeEmissionColor(float fColorValue)
	{
		// Sets every collected emissive material to the same grey. For example, 0.5 gives (0.5,
		// 0.5, 0.5).
		foreach (Material mat in listMaterial) {
			Color newCol = new Color(fColorValue, fColorValue, fColorValue);
			mat.SetColor("_EmissionColor",newCol);
		}
	}

	//---------------------------------------------
	// 爆撃アクション
	//---------------------------------------------
	public void SetBombAttack(bool bFlag)
	{
		// Calling it while bombing is on always turns bombing off, whatever the flag.
		// SetBombAttack(true) twice turns it on and then off.
		if(bBombAttack){
			bBombAttack = false;
		}else{
			bBombAttack = bFlag;
		}
	}
	void BombAttack()
	{
		if (!bBombAttack) {
			return;
		}

		//爆発エフェクトをランダムに撒き散らしていく
		fBombAttackWait -= Time.deltaTime;
		if (fBombAttackWait < 0) {
			// The next explosion comes 0–0.5 seconds later. The integer Random.Range(0, 2) returns
			// 0 or 1, which picks the side. The explosion is placed 0–3 up, 2–30 ahead and 0.3–10
			// to that side.
			fBombAttackWait = Random.Range (0f, 0.5f);

			Vector3 explosionPos;
			int xEx = 0;
			if ((Random.Range (0, 2)) == 0) {
				xEx = 1;
			} else {
				xEx = -1;
			}
			explosionPos = this.transform.position + this.transform.up * Random.Range (0f, 3f) + this.transform.forward * Random.Range (2f, 30f) + this.transform.right * xEx * Random.Range (0.3f, 10f);

			if (gobjExplosion != null) {
				Instantiate (gobjExplosion, explosionPos, Quaternion.identity);
				if (Random.Range (0, 2) == 0) {
					gameManager.GetSeManager().PlaySe(GameSetting.SeName.EXPLOSION_A);
				} else {
					gameManager.GetSeManager().PlaySe(GameSetting.SeName.EXPLOSION_B);
				}
			}

			//カメラシェイク
			ShakeCarCamera (0.2f, 4.0f);
		}
	}

	//---------------------------------------------
	// 被弾点滅
	//---------------------------------------------
	public void SetBlinkLight(bool bFlag)
	{
		// Turning blinking off stops BlinkLight from changing materials. It does not restore their
		// brightness.
		bLightBlink = bFlag;
	}
	void BlinkLight()
	{
		fLightBlinkWait+=Time.deltaTime;

		//被弾用点滅
		if (bLightBlink) {
			//フレーム完了毎に制御
			if(fLightBlinkWait>0.5f){
				fLightBlinkWait=0;
			}else{
				return;
			}

			float colArg = 1f;

			foreach (Material mat in listMaterial) {

				// ランダムに明るさを変える
				float rand=Random.Range(0f, 100f);
				// For each material independently, the roll picks 1.0 with 15% chance, 0.8 with
				// 25% chance and 0.3 otherwise. Materials are updated at most every 0.5 seconds.
				if (rand < 15) {
					colArg = 1f;//ほぼ電灯切れた
				} else if (rand < 40) {
					colArg = 0.8f;//ちょい暗い
				} else {
					colArg = 0.3f;//かなり暗い
				}

				Color newCol = new Color(colArg, colArg, colArg);
				mat.SetColor("_EmissionColor",newCol);
			}
		}
	}

	//---------------------------------------------
	// エンジン音制御
	//SE index 0:車内より側面から：アイドリング
	//SE index 1:車外より：回転音
	//---------------------------------------------
	void SeEngineSoundValue(float fPitchValue, float fHandlePitchValue)
	{
		if (gameManager == null) {
			return;
		}

		float parIdlingPitchNoise = Random.Range (0, 0.2f);//ピッチ差異
		// Engine pitch is (speed + noise 0–0.2) × 2 + 1. At speed 0.8 this gives 2.6–3.0, and at
		// standstill 1.0–1.4.
		float putPitch = ((fPitchValue+parIdlingPitchNoise) * 2) + 1;//ピッチ値へ反映
		gameManager.GetSeManager().SetSePitch (GameSetting.SeName.ENGINE_IDLING, putPitch);

		if (fHandlePitchValue < 0) {
			fHandlePitchValue *= -1;
		}
		// Handle pitch is |angle|/20, and values under 0.5 become 0. With the 1.3 divisor in
		// normal driving, full lock 13.5 gives about 0.52, so the sound plays only near full lock.
		float putHandlePitch = fHandlePitchValue / 20;
		if (putHandlePitch < 0.5f) {
			putHandlePitch = 0;
		}
		gameManager.GetSeManager().SetSePitch (GameSetting.SeName.HANDLE_MOVING, putHandlePitch);
	}

	//---------------------------------------------
	// UI制御
	//---------------------------------------------
	void SetUIVisible(bool bFlag)
	{
		//メーター群表示有無
		gobjSpeedMeter.SetActive(bFlag);
		gobjTimeCounter.SetActive(bFlag);
		gobjTimeCounterBg.SetActive(bFlag);

		//ミニマップ描画のON/OFF
		if (bMiniMapEnable) {
			// The minimap follows the UI only while still enabled; once M disabled it, it stays
			// off.
			cmpUiMiniMap.enabled = bFlag;
		}
		else {
			cmpUiMiniMap.enabled = false;
		}
	}

	//---------------------------------------------
	// タイマーカウンターUI制御
	//---------------------------------------------
	void SetTimerUI(bool bFlag)
	{
		if (uiTimeControl != null) {
			uiTimeControl.setTimerWorking (bFlag);
		}
	}

    private void OnCollisionEnter(Collision collision)
    {
        // The enemy's position in local space gives a bearing where 0 is ahead and ±180 is behind.
        // A hit within 10 degrees of straight behind plays the KAMA voice, and any other hit plays
        // HITCAR. Voices play only after the intro and only if voiceManager.hitCar is non-empty.
        if (collision.gameObject.tag == "Enemy")
        {

			//Xz方向ベクトル変換
			Vector3 ToOtherLocalVec = this.transform.InverseTransformPoint(collision.transform.position);
			float otherDirection = Mathf.Atan2(ToOtherLocalVec.x, ToOtherLocalVec.z) * Mathf.Rad2Deg;

			//加速をゆるめる
			fMoveSpeedLimmiter = 0.8f;

			//ボイス再生
			if(bPlayerControl){
				if(voiceManager.hitCar.Length>0){
					if(Mathf.Abs(Mathf.Abs(otherDirection)-180f)<10f){
						voiceManager.VoiceReq(VoiceManager.VOICEREQ.KAMA);
					}else{
						voiceManager.VoiceReq(VoiceManager.VOICEREQ.HITCAR);
					}
				}
			}
        }
    }

	//---------------------------------------------
	// 車体周囲のライト調整
	//---------------------------------------------
	public void SetPlayerCarLight(Color colorValue)
	{
		// Applies one colour to all four surrounding lights collected in Start.
		foreach (Light light in listPlayerLight) {
			light.color = colorValue;
		}
	}

  //---------------------------------------------
	// 車速変動処理
	//---------------------------------------------
	void SetVelocity()
	{
	}
}

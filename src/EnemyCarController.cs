/*
 * Drives an enemy car in one of two modes. In lane-drive mode, iTween moves a separate target
 * object along named paths, and Update snaps the car onto that target, lowered onto whatever lies
 * below it; the paths run one after another through OnCompleteTween. Otherwise AutoDrive steers by
 * comparing forward and diagonal raycasts, re-randomizes speed and ray lengths every 5 to 10
 * seconds, and moves forward only while a downward ray finds something. Hitting the player or
 * another enemy starts a crash that blows the car away, spawns effects and hands the car to the
 * enemy manager for destruction, while Update waits for it to stop.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleRayCaster;

public class EnemyCarController : MonoBehaviour {

	GameObject gobjRayPointMR;
	GameObject gobjRayPointML;
	/// <summary>
	/// Distance moved along local forward on each AutoDrive frame; it is not multiplied by frame
	/// time.
	/// </summary>
	float fMoveSpeed = 0.1f;
	/// <summary>
	/// Forward ray length used for steering. This and the two side lengths are overwritten by
	/// ChangeEnemyAIParam.
	/// </summary>
	float fCheckHitDistanceF = 30.0f;
	float fCheckHitDistanceL = 15.0f;
	float fCheckHitDistanceR = 15.0f;
	/// <summary>
	/// Seconds until AI parameters are re-randomized; Start calls ChangeEnemyAIParam, which resets
	/// it to 5–10.
	/// </summary>
	float fParamChangeWait = 5.0f;

	/// <summary>
	/// Helper object that iTween actually moves. It is created in LaneDrive at the car's pose and
	/// destroyed in OnDestroy.
	/// </summary>
	GameObject gobjLaneDriveTarget;

	GameManager gameManager;

    // レーンドライブを完走した回数
    int nLanePathCount = 0;

	// レーンドライブフラグ
	bool bLaneDrive = false;
	// リスト
	List<string>	listLaneName = new List<string>();
	// レーンドライブの時間
	int nLaneDriveTime = 0;

	// ポーズ
	bool bPause = false;

	// 衝突（クラッシュ）
	bool bCrush = false;
	/// <summary>
	/// Crash countdown; a collision sets it to 0.2 s before Update starts checking whether the car
	/// has stopped.
	/// </summary>
	float fCrushWait = 1.0f;
	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		ChangeEnemyAIParam();
		gobjRayPointMR = gameObject.transform.Find("RayPointMR").gameObject;
		gobjRayPointML = gameObject.transform.Find("RayPointML").gameObject;

		BodyColorChange ();
	}

	void BodyColorChange()
	{
		// 色の取得と適用
		Color col;
		// The integer Random.Range excludes its maximum, so this yields 0 to 4.
		int nRand = Random.Range(0,5);
		switch(nRand){
		case 0:
            // #E7081A
            col = new Color(0.9f, 0.03f, 0.1f, 1.0f);
			break;
		case 1:
            // #EDEDED
            col = new Color(0.93f, 0.93f, 0.93f, 1.0f);
			break;
		case 2:
            // #66afca
            col = new Color(0.4f, 0.69f, 0.8f, 1.0f);
			break;
		case 3:
            // #CFDD91
            col = new Color(0.81f, 0.87f, 0.57f, 1.0f);
			break;
		case 4:
            // #F5B54D
            col = new Color(0.96f, 0.71f, 0.3f, 1.0f);
			break;
		default:
            // #EDEDED
            col = new Color(0.93f, 0.93f, 0.93f, 1.0f);
			break;
		}

		// Requires the child chain EnemyCarModel/ene_body with a Renderer.
		Transform tfModel = this.gameObject.transform.Find("EnemyCarModel").gameObject.transform.Find("ene_body");
		Renderer r = tfModel.gameObject.GetComponent<Renderer>();
		// Renderer.materials returns per-renderer material instances, so the recolor affects only
		// this car.
		foreach (Material targetMaterial in r.materials) {
            if( targetMaterial != null )
            {
                // Body だけ
                string strMaterialName = targetMaterial.name;
                // Recolors any material whose name contains enemy_body anywhere, including
                // instance names with a suffix.
                int nLength = strMaterialName.IndexOf("enemy_body");
                if( nLength != -1 )
                {
                    // _Color の値変更
                    targetMaterial.SetColor("_Color", col);
                }
            }
		}
	}

	// Update is called once per frame
	void Update () {
		// 衝突からの回復を待つ
		if (bCrush) {

			// After the countdown the car is reset only once its velocity reads zero. It then sets
			// bPause, which stays set, so Update returns early from then on.
			fCrushWait -= Time.deltaTime;
			if (fCrushWait < 0.0f) {
				Rigidbody rb = this.GetComponent<Rigidbody> ();

				// 速度が0なら初期化
				if (rb.velocity == Vector3.zero) {
					bCrush = false;
					bPause = true;
					fCrushWait = 0.0f;
				}
			}

			// Returning here keeps both lane driving and AutoDrive from moving the car while it is
			// crashed.
			return;
		}	

		if (bPause) {
			return;
		}

		if( bLaneDrive )
		{
			if( gobjLaneDriveTarget != null)
			{
				// Finds the distance from the target down to the first hit within 20 units. Larger
				// values are zeroed, and so is a hit on a Ground-tagged collider, so only a
				// non-ground object lowers the car.
				float fDistance = SimpleRayCaster.RayCaster.CheckRayCastDistance(gobjLaneDriveTarget.transform.position, -transform.up, 20.0f);
				if (fDistance > 20.0f) {
					fDistance = 0.0f;
				}
				string strName = SimpleRayCaster.RayCaster.CheckRayCastColliderTag(gobjLaneDriveTarget.transform.position, -transform.up, 20.0f);
				if(strName == "Ground"){
					fDistance = 0.0f;
				}
				// Example: target at y 50 with a non-ground hit 4 units below puts the car at y
				// 46, with the same x and z as the target.
				gameObject.transform.position = new Vector3 (gobjLaneDriveTarget.transform.position.x, gobjLaneDriveTarget.transform.position.y - fDistance, gobjLaneDriveTarget.transform.position.z);
				gameObject.transform.rotation = gobjLaneDriveTarget.transform.rotation;
			}
		}
		else
		{
            // ポーズ中は処理しない
            if (true == gameManager.IsPause())
            {
                return;
            }
			// 自動走行処理
			AutoDrive();
		}
	}

	void AutoDrive()
	{
		// Countdown uses real frame time; when it expires, ChangeEnemyAIParam picks new values and
		// a new wait.
		fParamChangeWait -= Time.deltaTime;
		if (fParamChangeWait < 0.0f) {
			ChangeEnemyAIParam ();
		}

		// 前方壁判定
		bool bFrontDetect = false;

		// 前方の距離
		float fPlayerCheckDistanceL = RayCaster.CheckRayCastDistance (gobjRayPointML.transform.position, transform.forward, fCheckHitDistanceF);
		// Both forward rays use the same length from the left and right ray points; their
		// difference drives the turning below.
		float fPlayerCheckDistanceR = RayCaster.CheckRayCastDistance (gobjRayPointMR.transform.position, transform.forward, fCheckHitDistanceF);

		string strColliderTagL = RayCaster.CheckRayCastColliderTag (gobjRayPointML.transform.position, transform.forward, fCheckHitDistanceF);
		// If either forward ray hits an Enemy-tagged collider, speed becomes 0.1 when that car is
		// within 5 units, or else 0.8–0.95. The value persists until the next parameter change.
		string strColliderTagR = RayCaster.CheckRayCastColliderTag (gobjRayPointMR.transform.position, transform.forward, fCheckHitDistanceF);
		// 前方にエネミーがいる場合は速度を調整する
            if(strColliderTagL == "Enemy" || strColliderTagR == "Enemy")
            {
                // 近い
                if (fPlayerCheckDistanceL < 5.0f || fPlayerCheckDistanceR < 5.0f)
                {
                    // やや低スピード
                    fMoveSpeed = 0.1f;
                }
                else
                {
                    // 通常スピード
                    fMoveSpeed = Random.Range(0.8f, 0.95f);
                }
            }

        // 方向転換
		if( fPlayerCheckDistanceL > fPlayerCheckDistanceR){
			// Turns 1° toward the side whose ray sees farther, e.g. left 30 and right 12 yaws left
			// by 1°; equal distances leave the heading alone.
			transform.Rotate(0.0f, -1.0f, 0.0f);
		}
		if( fPlayerCheckDistanceL < fPlayerCheckDistanceR){
			transform.Rotate(0.0f, 1.0f, 0.0f);
		}

		// 前方が壁
		if (RayCaster.CheckRayCastHit(gobjRayPointMR.transform.position, transform.forward + transform.right, fCheckHitDistanceR))
		{
			// フラグを立てておく
			bFrontDetect = true;

			// 事前に回避しておく
			transform.Rotate(0.0f, -1.0f, 0.0f);
		}
		// A hit by the diagonal forward-right ray turns the car left, and one by the forward-left
		// ray turns it right. Either hit marks a wall ahead, which enables the extra side-ray
		// turns below.
		if (RayCaster.CheckRayCastHit(gobjRayPointML.transform.position, transform.forward + (transform.right * -1.0f), fCheckHitDistanceL))
		{
			// フラグを立てておく
			bFrontDetect = true;

			// 事前に回避しておく
			transform.Rotate(0.0f, 1.0f, 0.0f);
		}

		// 判定用
		if (RayCaster.CheckRayCastHit(gobjRayPointMR.transform.position, transform.right, fCheckHitDistanceR) && bFrontDetect)
		{
			// 進もうとしている方向の横にレイを出して壁判定とる
			transform.Rotate(0.0f, -1.0f, 0.0f);
		}

		// 判定用
		if (RayCaster.CheckRayCastHit(gobjRayPointML.transform.position, (transform.right * -1.0f), fCheckHitDistanceL) && bFrontDetect)
		{
			// 進もうとしている方向の横にレイを出して壁判定とる
			transform.Rotate(0.0f, 1.0f, 0.0f);
		}

        // 地面から空中に出ていきなり落ちないようにする対策
		RaycastHit hit;

		// The car advances only when a downward ray from the right ray point hits something at any
		// distance; with nothing below, it stays put.
		bool bRayHit = false;
        // フラグで初期化
		if (Physics.Raycast(gobjRayPointMR.transform.position, -transform.up, out hit, Mathf.Infinity))
        {
			// Above 1 unit of height the car drops by the gravity magnitude times frame time,
			// about 0.16 units at 60 fps, and pitches 0.5° per frame so it lands nose-level.
			bRayHit = true;

			// 下方向は落下させておく
			if(hit.distance > 1.0f){
                // y軸にのみ適用されるので重力はそのままにして下に落とす
				transform.Translate(-transform.up * Physics.gravity.magnitude * Time.deltaTime, Space.Self);

				// 空中なので正面向く処理も追加
				// 着地しにくい場合は数値を高くする
				transform.Rotate( 0.5f, 0.0f, 0.0f);
			}
		}
		if (bRayHit) {
			// Moves fMoveSpeed units per frame, e.g. 0.6 gives 36 units per second at 60 fps.
			transform.Translate(Vector3.forward * fMoveSpeed, Space.Self);
		}
	}

	// AI のパラメータを変更
	void ChangeEnemyAIParam()
	{
		// 車の速度
		fMoveSpeed = Random.Range( 0.5f, 0.7f);

		// レイの距離を変更
		int nRand = Random.Range(0, 3);
		// Each case pairs a forward length with left and right diagonal lengths; a longer side ray
		// reacts earlier to walls on that side.
		switch(nRand){
		case 0:
			fCheckHitDistanceF = 40.0f;
			fCheckHitDistanceL = 30.0f;
			fCheckHitDistanceR = 15.0f;
			break;
		case 1:
			fCheckHitDistanceF = 50.0f;
			fCheckHitDistanceL = 15.0f;
			fCheckHitDistanceR = 30.0f;
			break;
		case 2:
			fCheckHitDistanceF = 60.0f;
			fCheckHitDistanceL = 20.0f;
			fCheckHitDistanceR = 20.0f;
			break;
		case 3:
			fCheckHitDistanceF = 60.0f;
			fCheckHitDistanceL = 5.0f;
			fCheckHitDistanceR = 5.0f;
			break;
		}

		// 次の変更時間を決める
		fParamChangeWait = Random.Range( 5.0f, 10.0f);
	}

	/// <summary>
	/// Cleans up lane driving when the car is destroyed, including by the delayed DestroyEnemyCar
	/// call after a crash.
	/// </summary>
	void OnDestroy()
	{
		// レーンドライブ中なので止めておく
		if(bLaneDrive)
		{
			iTween.Stop(gameObject);
		}

		// 移動用オブジェクト削除
		if (gobjLaneDriveTarget != null) {
			// The target is a separate scene object, not a child of the car, so it would outlive
			// the car unless destroyed here.
			Destroy (gobjLaneDriveTarget);
		}
	}

	// レーン名追加（ドライブは開始しない）
	public void AddLaneDrivePathName(string strLaneName)
	{
		// Names are played in insertion order; LaneDriveStart begins with the first and
		// OnCompleteTween walks the rest.
		listLaneName.Add (strLaneName);
	}

	// ドライブ開始
	public void LaneDriveStart(int nTime){
        nLaneDriveTime = nTime;
		// Needs at least one queued name, since index 0 is read unconditionally.
		LaneDrive (listLaneName[0], nLaneDriveTime);

		// 色をランダムに変える
		BodyColorChange();
	}

	// 一定パスにそって移動する
	public void LaneDrive( string strLaneName, int nTime)
	{
		// The flag is set before the path check, so with a missing path the car stays in lane mode
		// and only snaps if a target already exists.
		bLaneDrive = true;

		// Pathのデータを取得
		var path = iTweenPath.GetPath(strLaneName);
		if (path == null) {
			Debug.Log ("指定のPathがありません。:" + strLaneName);
			return;
		}

		// The object that will be moved and rotated is this one
		if (gobjLaneDriveTarget == null) {
			// Created at the car's current pose so the first snap in Update does not jump the car.
			gobjLaneDriveTarget = new GameObject ();
			gobjLaneDriveTarget.name = "LaneDriveTarget";
			gobjLaneDriveTarget.transform.position = gameObject.transform.position;
			gobjLaneDriveTarget.transform.rotation = gameObject.transform.rotation;
		}
		// Moves the target along the path linearly over nTime seconds. orienttopath turns the
		// target along the path, and Update copies that rotation to the car; oncomplete calls
		// OnCompleteTween on this object by name.
		iTween.MoveTo(gobjLaneDriveTarget, iTween.Hash(
			"path", iTweenPath.GetPath(strLaneName), 
			"time", nTime, 
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnCompleteTween",
			"oncompletetarget", this.gameObject,
			"onupdate", "LaneDriveUpdate",
			"orienttopath", true,
			"lookTime", 1.0f));
	}
	public void LaneDriveUpdate()
	{
	}

	void OnCompleteTween ()
	{
        // With three names: finishing path 0 starts path 1, finishing path 1 starts path 2, and
        // after path 2 the count is 3, so driving ends with the car held at the final target.
        nLanePathCount++;

        // リスト数を超えない時は次のレーンドライブを開始する
        if (listLaneName.Count > nLanePathCount)
        {
            LaneDrive(listLaneName[nLanePathCount], nLaneDriveTime);
        }
	}

	public bool IsCrushed()
	{
		return bCrush;
	}

	//衝突判定処理
	void OnCollisionEnter(Collision collision) {
		// プレイヤー or エネミー
		if( collision.gameObject.tag == "Player" || collision.gameObject.tag == "Enemy" )
		{
			// The outer check ignores new collisions while already crashed, and the inner check
			// lets only the first contact point trigger the crash.
			if (false == bCrush)
			{
				//最初の接触点でだけ爆発エフェクトを生成する
				foreach (ContactPoint contact in collision.contacts)
				{
					if (false == bCrush)
					{
						bCrush = true;
						fCrushWait = 0.2f;
						// Zeroing the speed keeps AutoDrive-style movement out of the blow-away,
						// which Update's early return already blocks.
						fMoveSpeed = 0.0f;

						// 空中に出してすぐに風で吹き飛ばす
						Rigidbody rb = this.GetComponent<Rigidbody> ();
						rb.useGravity = true;
						rb.drag = 0.7f;
						// Gravity, drag and a heavy mass let the car fly off and then settle, so
						// Update's zero-velocity check can eventually pass.
						rb.mass = 1000;

						// 衝撃エフェクト
						gameManager.GetEffectManager().GenerateEffect(EffectManager.CRUSH_EFFECT_TYPE.BOMS_00, contact.point, false, null);
						// 車から砂塵を生じさせる
						gameManager.GetEffectManager().GenerateEffect(EffectManager.CRUSH_EFFECT_TYPE.CRUSH_00, this.transform.position, true, this.gameObject);

						// プレイヤーの車との速度を加味する
						float fPlayerSpeedRate = 1.0f;
						if (collision.gameObject.tag == "Player") {
							// The player's move speed becomes the impulse multiplier;
							// enemy-to-enemy hits keep 1.0.
							fPlayerSpeedRate = collision.gameObject.GetComponent<CarController> ().GetMoveSpeed ();

							// プレイヤーも減速させておく
							collision.gameObject.GetComponent<CarController> ().Deceleration(0.9f,0.0f);
						}
						if (fPlayerSpeedRate < 0.2f) {
							// Floors the multiplier at 0.2, so even a slow player knocks the car
							// away.
							fPlayerSpeedRate = 0.2f;
						}

						// 吹き飛ばし
						rb.AddForce (collision.gameObject.transform.forward * (120.0f * fPlayerSpeedRate) + collision.gameObject.transform.up * 1.0f, ForceMode.VelocityChange);

						// Example: multiplier 0.5 gives a velocity change of 60 along the other
						// car's forward plus 1 up, and an explosion force of 500 with radius 10 at
						// the contact.
						rb.AddExplosionForce(1000.0f * fPlayerSpeedRate, contact.point, 10.0f);

						// SE
						gameManager.GetSeManager().PlaySe(GameSetting.SeName.WALL_HIT);

						// 車を消してエネミーマネージャのカウンタを減らす
						gameManager.GetEnemyManager().DestroyEnemyCar(this.gameObject, Random.Range(1.5f, 2.0f));
					}
				}
			}
		}
	}

	//衝突判定処理
	void OnCollisionExit(Collision collision) {
	}
}

/*
 * Spawns and removes enemy cars around the player while active. Each frame, Update lets spawn
 * points within their own search distance of the player create a car. It then removes tracked cars
 * more than 300 units away and counts down the delays queued by DestroyEnemyCar, after which an
 * explosion, a voice and a sound replace the car. Initialize must run before SetActive(true),
 * because these per-frame steps read the player and the spawn point root it finds. Start fetches
 * the explosion prefab and the voice and game managers from the GameManager object.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour
{
	private GameObject gobjSpawnPoint;		//!< 親オブジェクト
	private Transform trEnemySpawnPoint;	//!< 親オブジェクトのポインタ
	private GameObject gobjPlayer;			//!< プレイヤーポインタ

	private bool bActive;					//!< アクティブフラグ

	/// <summary>
	/// Every car this class spawns; it is used for the 20-unit spacing check on spawn and for the
	/// distance cull.
	/// </summary>
	private List<GameObject> listEnemyCar = new List<GameObject>();			//!< 敵車リスト（制限用）
	
	private GameManager gameManager;	//!< ゲームマネージャーのポインタ
	private GameObject gobjExplosion;	//!< 爆発エフェクト
	private VoiceManager voiceManager;			//!< 音声マネージャー

	/// <summary>
	/// listDestroyReserve and listDestroyWait are parallel lists: the car at index i waits
	/// listDestroyWait[i] seconds. DestroyEnemyCar adds to both and Update removes from both at the
	/// same index, so they must stay the same length.
	/// </summary>
	private List<GameObject> listDestroyReserve = new List<GameObject>();	//!< 破壊待機時間用リスト
	private List<float> listDestroyWait = new List<float>();
	
	//! @brief Start関数
	void Start()
	{
		// エフェクトをロード
		gobjExplosion = (GameObject)Resources.Load( "Detonator-Base" );
		gameManager = GameObject.Find( "GameManager" ).GetComponent<GameManager>();
		voiceManager = GameObject.Find( "GameManager" ).GetComponent<VoiceManager>();

	}

	//! @brief Update関数
	void Update()
	{

		// While inactive nothing below runs, including the countdown, so queued destructions stay
		// pending until the manager is reactivated.
		if( !bActive ) {
			return;
		}
			
		// 敵車スポーン処理
		SpawnEnemyNearPosition();

		// 敵車距離破壊処理
		DistanceOverDestroyEnemy( 300f );
		
		// 破壊処理リザーブ
		for( int i = listDestroyReserve.Count - 1 ; i >= 0 ; i-- )
		{
			// Looping backward lets RemoveAt drop finished entries without skipping the next one.
			// Example: a car queued with 1.5 seconds explodes on the first frame its remaining
			// time falls below zero.
			listDestroyWait[ i ] -= Time.deltaTime;
			if( listDestroyWait[ i ] < 0 )
			{
				// 自身の声
				voiceManager.VoiceReq( VoiceManager.VOICEREQ.DEAD );
				
				// 爆発相殺効果
				GameObject gobjReserve = listDestroyReserve[ i ];
				// The car may already be gone, for example culled by distance; then only its queue
				// entries are removed.
				if( gobjReserve != null )
				{
					Instantiate( gobjExplosion, gobjReserve.transform.position, Quaternion.identity );
					// Integer Random.Range excludes its upper bound, so this yields 0 or 1 and
					// each explosion sound plays about half the time.
					if( Random.Range( 0, 2 ) == 0 ) {
						gameManager.GetSeManager().PlaySe( GameSetting.SeName.EXPLOSION_A );
					}
					else {
						gameManager.GetSeManager().PlaySe( GameSetting.SeName.EXPLOSION_B );
					}
					listEnemyCar.Remove( gobjReserve );
					Destroy( gobjReserve );
				}
				listDestroyReserve.RemoveAt( i );
				listDestroyWait.RemoveAt( i );
			}
		}

	}
	
	//! @brief 初期化
	public void Initialize()
	{
		gobjPlayer			= GameObject.Find( "PlayerCar" ).gameObject;
		
		gobjSpawnPoint		= GameObject.Find( "EnemySpawnPoint" ).gameObject;
		// GetComponentInChildren returns the object's own Transform first, so this is the
		// EnemySpawnPoint object's transform, and its children are the individual spawn points.
		trEnemySpawnPoint	= gobjSpawnPoint.GetComponentInChildren<Transform>();
	}
	
	//! @brief アクティブにする
	//! @param bFlag アクティブフラグ true:アクティブ, false: 非アクティブ
	public void SetActive( bool bFlag )
	{
		bActive = bFlag;
	}

	//! @brief プレイヤー周囲の敵車スポーンポイントを捜索し、生成するかを確認する。
	public void SpawnEnemyNearPosition()
	{
		// スポーンポイントが無い場合、処理スキップ
		if( trEnemySpawnPoint == null ) {
			return;
		}
		//スポーンポイントポインタにデータが無い場合、処理スキップ 
		if( trEnemySpawnPoint.childCount == 0 ) {
			return;
		}

		// The player is looked up again on each call instead of relying on the reference from
		// Initialize.
		gobjPlayer = GameObject.Find( "PlayerCar" ).gameObject;

		foreach( Transform child in trEnemySpawnPoint )
		{
			// 距離計算
			float fDistance = Vector3.Distance( gobjPlayer.transform.position, child.position );
			// 範囲内なら
			if( fDistance < child.gameObject.GetComponent<EnemySpawnPoint>().GetSearchDistance() ) {
				SpawnEnemyCar( child );
			}
		}
	}

	//! @brief 一定距離離れていたら敵車を破壊する。
	//! @param fDestroyDistance 敵車消滅距離
	private void DistanceOverDestroyEnemy( float fDestroyDistance )
	{
		// Iterates backward because matching cars are removed during the loop; Destroy takes
		// effect at frame end, so Remove can still match the reference.
		for( int i = listEnemyCar.Count - 1 ; i >= 0 ; i-- )
		{
			// 敵車が無い場合、次に
			if( listEnemyCar[ i ] == null ){
				// Null entries are skipped here and left in the list.
				continue;
			}
			// 距離計算
			float fDistance = Vector3.Distance( gobjPlayer.transform.position, listEnemyCar[ i ].transform.position );
			// 範囲外なら
			if( fDistance > fDestroyDistance ) {
				Destroy( listEnemyCar[ i ] );
				listEnemyCar.Remove( listEnemyCar[i] );
			}
		}
	}

	//! @brief 敵車スポーン処理
	//! @param trTarget スポーンするトランスフォーム
	public void SpawnEnemyCar( Transform trTarget )
	{
		// スポーンポイントが無い場合、処理スキップ
		if( trEnemySpawnPoint == null ) {
			return;
		}
		//スポーンポイントポインタにデータが無い場合、処理スキップ 
		if( trEnemySpawnPoint.childCount == 0 ) {
			return;
		}

		// アクティブ確認
		if( trTarget.gameObject.activeSelf ) {
			// 近距離に敵車が無いか確認
			bool bNearEnemyCarCheck = true;
			// A spawn is refused if any tracked car is closer than 20 units to the spawn point.
			foreach( GameObject obj in listEnemyCar ) {
				float fDistance = Vector3.Distance( obj.transform.position, trTarget.gameObject.transform.position );
				if( fDistance < 20 ) {
					bNearEnemyCarCheck = false;
				}
			}
			// チェックがOKなら生成
			if( bNearEnemyCarCheck ) {
				if( trTarget.gameObject.GetComponent<EnemySpawnPoint>().IsLaneDrive() )
				{
					GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefab/EnemyCar_NoCollision" ), trTarget.position, trTarget.rotation );
					listEnemyCar.Add( obj );
					List<string> laneDriveStr = trTarget.gameObject.GetComponent<EnemySpawnPoint>().GetLaneDriveList();
					float fAddTime = trTarget.gameObject.GetComponent<EnemySpawnPoint>().GetMoveTime();
					foreach( string strPathName in laneDriveStr ) {
						obj.GetComponent<EnemyCarController>().AddLaneDrivePathName( strPathName );
					}
					// The move time is truncated to an int, so 2.7 becomes 2.
					obj.GetComponent<EnemyCarController>().LaneDriveStart( (int)fAddTime );
				} else {
					GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefab/EnemyCar" ), trTarget.position, trTarget.rotation );
					listEnemyCar.Add( obj );
				}
				// Deactivating the point makes it spawn once; the activeSelf check above rejects
				// it on later frames.
				trTarget.gameObject.SetActive( false );
			}
		}
	}
	
	//! @brief 敵車消滅処理
	//! @param	gobjTarget 消滅させる車
	//! @param	fDelay 消滅待機遅れ時間（秒）
	public void DestroyEnemyCar( GameObject gobjTarget, float fDelay )
	{
		// Only queues the car; Update destroys it once fDelay seconds of game time have passed.
		listDestroyReserve.Add( gobjTarget );
		listDestroyWait.Add( fDelay );
	}
}

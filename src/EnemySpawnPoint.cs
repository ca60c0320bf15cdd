using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inspector data for a spawn point: whether spawned cars follow lanes, which path names in order,
/// and seconds per path.
/// </summary>
public class EnemySpawnPoint : MonoBehaviour {
	// レーンドライブ中か？
	public bool bLaneDrive = false;
	// レーンドライブのパスリスト
	public List<string> listLaneDrive = new List<string> ();

	// 検索距離
	public float fSearchDistance = 100.0f;

	// レーンドライブの移動時間（Pathずつ
	public float fMoveTime = 20.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// 検索距離の取得
	public float GetSearchDistance()
	{
		return fSearchDistance;
	}

	// レーンドライブ中？
	public bool IsLaneDrive()
	{
		return bLaneDrive;
	}
	// レーンリスト取得
	public List<string> GetLaneDriveList()
	{
		return listLaneDrive;
	}

	// レーンドライブ 時間取得
	public float GetMoveTime()
	{
		return fMoveTime;
	}
}

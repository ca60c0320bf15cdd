/*
 * Plays sound effects registered by ID. Three parallel lists hold each ID's clip and loop flag at
 * the same index. PlaySe adds a new AudioSource component to this object for every play, and
 * Update destroys sources that have finished and do not loop. Volume is one factor applied when a
 * sound starts, and looping sources live until StopAllSe.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SE管理クラス
/// </summary>
public class SeManager : MonoBehaviour
{
    /// <summary>
    /// 読み込んでいるSEのID一覧
    /// </summary>
    private List<int> listSeID
        = new List<int>();

    /// <summary>
    /// 読み込んでいるSEのループ再生のフラグ一覧
    /// </summary>
    private List<bool> listSeLoop
        = new List<bool>();

    /// <summary>
    /// 読み込んでいるSEの音源
    /// </summary>
    private List<AudioClip> listAudioClip
        = new List<AudioClip>();

    /// <summary>
    /// 再生済みのSEを管理
    /// </summary>
    private List<AudioSource> listAudioSource
        = new List<AudioSource>();

    // サウンドの音量
    private float fSeVolume = 1.0f;

    // 初期化
    void Start()
    { }

    // 更新時毎に処理
    private void Update()
    {
        // サウンドの再生完了済みのものを破棄
        RemovePlayEndAudioSource();
    }

    /// <summary>
    /// リストなどコンテナの初期化
    /// </summary>
    public void Initialize()
    {
        // Clears only registrations and volume; sources already playing stay in listAudioSource.
        fSeVolume = 1.0f;
        listAudioClip.Clear();
        listSeLoop.Clear();
        listSeID.Clear();
    }

    /// <summary>
    /// SEファイルを引数から読み込みリストに追加
    /// </summary>
    public void AddSeList(int nSeID,string strSeName,bool bLoopFlag)
    {
        listSeID    .Add(nSeID);
        listSeLoop  .Add(bLoopFlag);
        // Resources.Load gives null for a missing path, and the cast gives null for an asset that
        // is not a clip. Either way the null is stored at this index.
        listAudioClip .Add(Resources.Load(strSeName) as AudioClip);
    }

    /// <summary>
    /// SEファイルを引数から読み込みリストに追加 （音源を渡す形）
    /// </summary>
    public void AddSeList(int nSeID, AudioClip audioResource, bool bLoopFlag)
    {
        listSeID.Add(nSeID);
        listSeLoop.Add(bLoopFlag);
        listAudioClip.Add(audioResource);
    }

    /// <summary>
    /// ボリュームをセット
    /// </summary>
    /// <param name="nVolumeValue"></param>
    public void SetVolume(int nVolumeValue, int nMasterValue)
    {
        // Both inputs are percentages multiplied together: SetVolume(80, 50) gives 0.8 × 0.5 =
        // 0.4. Only sounds started afterwards use it.
        float seVolume = (float)nVolumeValue / 100;
        float masterVolume = (float)nMasterValue / 100;
        fSeVolume = seVolume * masterVolume;
    }

    /// <summary>
    /// SEファイルを再生
    /// </summary>
    public void PlaySe(int nSeID)
    {
        // リスト内の指定のIDを取得
        int nSelectId = listSeID.IndexOf(nSeID);

        // 指定のIDが存在している時
        if (nSelectId >= 0 && nSelectId < listSeID.Count)
        {
            // 楽曲の音源を登録するコンポーネントを生成
            AudioSource mySource = gameObject.AddComponent<AudioSource>();
            // Each play gets its own component, so the same ID can overlap with itself. The list
            // lets Update and StopAllSe find the component later.
            listAudioSource.Add(mySource);
            mySource.clip = listAudioClip[nSelectId];
            mySource.loop = listSeLoop[nSelectId];
            mySource.volume = fSeVolume;
            mySource.Play();
            // GameManager receives this clip's length in seconds on every play.
            GameObject.Find("GameManager").GetComponent<GameManager>().playSoundLength
                = listAudioClip[nSelectId].length;
        }
        else
        {
            // IndexOf returned -1 here, so the log shows -1 rather than the requested ID.
            Debug.Log("SeManger:PlayseOverID:" + nSelectId);
        }
    }

    /// <summary>
    /// 再生中のサウンドを全て停止
    /// </summary>
    public void StopAllSe()
    {
        // Walking backwards means removing an entry never shifts one not yet visited.
        for (int i =listAudioSource.Count -1 ; i>=0 ; i-- )
        {
            // 再生中のサウンドを破棄
            AudioSource audioSource = listAudioSource[i];
            listAudioSource.Remove(audioSource);
            Destroy(audioSource);
        }
    }

    /// <summary>
    /// サウンドの再生完了済みのものを破棄
    /// </summary>
    private void RemovePlayEndAudioSource()
    {
        // サウンドの再生停止され、ループしていない音源を破棄
        for (int i = listAudioSource.Count - 1; i >= 0; i--)
        {
            // 再生中の楽曲を取得
            var audioSource = listAudioSource[i];

            // 再生を終了し、ループしないサウンドである場合
            if ((!audioSource.isPlaying) && (!audioSource.loop))
            {
                // 再生を終了したサウンドを破棄
                listAudioSource.Remove(audioSource);
                // Destroy removes the component at the end of the frame.
                Destroy(audioSource);
            }
        }
    }

    /// <summary>
    /// 音源の再生スピードを調整
    /// </summary>
    public void SetSePitch(int idx,float fPitch)
    {
        // Matches sources by clip reference, so every live source of this ID gets the pitch,
        // including any other ID registered with the same clip. Sounds started later keep the
        // default pitch.
        int nSelectId = listSeID.IndexOf(idx);

        for (var i = 0; i < listAudioSource.Count; i++)
        {
            var audioSource = listAudioSource[i];

            if (nSelectId >= 0 && nSelectId < listSeID.Count
                && audioSource.clip == listAudioClip[nSelectId]) {
                audioSource.pitch = fPitch;
            }
        }
    }
}

/*
 * Plays one background track from Resources and shows timed lyric lines from a CSV file in two UI
 * Text objects, the lyric and its shadow. SetLyricAndBgmData fills parallel lists of start times
 * and texts, and PlayBgm starts the clip. Update then advances a play clock and reveals the next
 * line once its time has passed. When the clip ends, Update resets the clock and line index and
 * plays the track again. fVolume is shared by SetVolume, Ducker, PlayBgm and the fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgmManager : MonoBehaviour
{
    private AudioSource audioSource;
    private bool bNowPlaying;
    private bool bLyricDataInitialized;
    /// <summary>
    /// Parallel with listLyricWait: entry i is shown once the play clock passes listLyricWait[i]
    /// seconds.
    /// </summary>
    private List<string> listLyricText = new List<string>();
    private List<float> listLyricWait = new List<float>();
    private float fVolume = 1.0f;
    private string strBgmPath = string.Empty;

    // 音楽経過時間
    private float fPlayTime;
    // 歌詞表示判定ようの時間。0.1秒ごとにチェックすることでメモリと処理速度を軽減。
    private float fCheckTime;
    // 次に歌う歌詞の行数
    private int nPlayLine;
    // UI要素歌詞と歌詞の影
    private Text txtUILyric;
    private Text txtUILyricBg;

    // 一時停止機能をゲーム本体にかけることで、ずれの少ない歌詞表示を実現している
    private GameManager gameManager;

    void Start()
    {
        // Needs an object named GameManager in the scene, because Update reads and clears its
        // pauseTimer.
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Update()
    {
        // Time, lyrics and the restart check advance while playing; without lyric data no line
        // is shown, but the track still restarts.
        if (bNowPlaying)
        {
            // GameManager に一時停止機能がオンの場合、経過時間に対して加算する分。
            float fTempPauseTimer = 0.0f;
            // GameManager の一時停止機能がかかっているか？
            if (this.gameManager.pauseTimer > 0)
            {
                // ポーズタイマーを受け取る
                fTempPauseTimer = this.gameManager.pauseTimer;
                // GameManager のポーズタイマーをリセットする
                this.gameManager.pauseTimer = 0.0f;
            }

            // この曲の演奏開始時間から現時点で、何秒たったか？(一時停止の時間も加算される)
            fPlayTime += Time.deltaTime + fTempPauseTimer;
            // 判定用の時間も加算しておく
            this.fCheckTime += Time.deltaTime + fTempPauseTimer;

            // 0.1秒ごとに判定して処理の軽減
            if (this.fCheckTime > 0.1f)
            {
                // 判定用の時間を初期化
                this.fCheckTime = 0.0f;

                // 判定
                if (this.bLyricDataInitialized && (this.nPlayLine < this.listLyricWait.Count) && (this.listLyricWait[this.nPlayLine] < fPlayTime))
                {
                    // UI上の歌詞と歌詞の影を指定
                    this.txtUILyric = GameObject.Find("BgmLyricText").GetComponent<Text>();
                    // Both Text objects are looked up by name when a line is shown, and
                    // SetLyricVisible toggles these stored references.
                    this.txtUILyricBg = GameObject.Find("BgmLyricTextBg").GetComponent<Text>();
                    // 歌詞表示
                    this.txtUILyric.text = this.listLyricText[this.nPlayLine];
                    this.txtUILyricBg.text = this.listLyricText[this.nPlayLine];

                    // 次の歌詞のライン番号を参照するためにアップ
                    this.nPlayLine++;
                }

                // 曲が終了していたら
                if (!this.audioSource.isPlaying)
                {
                    // 初期化して
                    InitParam();
                    // もう一度曲を流す
                    PlayBgm();
                }
            }
        }
    }

    // 全値を初期化
    public void Initialize()
    {
        // Leaves the AudioSource playing, but with bNowPlaying false Update stops the clock and
        // the automatic restart.
        bNowPlaying = false;
        this.bLyricDataInitialized = false;
        this.fPlayTime = 0.0f;
        this.nPlayLine = 0;
        this.fCheckTime = 0.0f;
        this.listLyricText.Clear();
        this.listLyricWait.Clear();
    }

    // 経過時間や行番号を初期化
    private void InitParam()
    {
        // Keeps the loaded lyrics, so a restart replays the same lines from index 0.
        this.fPlayTime = 0.0f;
        this.nPlayLine = 0;
        this.fCheckTime = 0.0f;
    }

    // CSVファイルから歌詞データを読み込む
    public void SetLyricAndBgmData(string file_path, string bgm_path)
    {
        // CSV 読み込み
        List<string[]> listLyric = CsvFileReader.CsvReader.ReadFile(file_path);
        // 音楽パス
        this.strBgmPath = bgm_path;

        // 一応初期化
        this.listLyricWait.Clear();
        // On a null read both lists stay empty, so the Count check in Update shows nothing. Each
        // row needs two columns. The first is a time parsed with the invariant culture, so "12.5"
        // is 12.5 seconds in any locale. The second is the lyric, where the two characters
        // backslash and n become a line break.
        this.listLyricText.Clear();

        // 読み込みに失敗していればそのまま、成功していれば歌詞表示の列に代入
        if (listLyric == null)
        {
            // CSV 読み込み失敗時ここで止める。歌詞は表示されないのでオッケー。
        }
        else
        {
            // CSVファイルの各行を歌詞リストに代入
            for (int listLyricStack = 0; listLyricStack < listLyric.Count; listLyricStack++)
            {
                // 歌詞の表示タイミング
                this.listLyricWait.Add(float.Parse(listLyric[listLyricStack][0], System.Globalization.CultureInfo.InvariantCulture));
                // 歌詞
                string strLyric = listLyric[listLyricStack][1];
                // 改行記号を改行に変換
                strLyric = strLyric.Replace("\\n", System.Environment.NewLine);

                // 歌詞を追加
                this.listLyricText.Add(strLyric);
            }

            // 初期化が済んだのでおｋ
            this.bLyricDataInitialized = true;
        }
    }

    // 曲を変更
    public void ChangeBgm(string file_path, string bgm_path)
    {
        // 曲を止める
        StopBgm();

        // 初期化
        InitParam();

        // 歌詞データを設定
        SetLyricAndBgmData(file_path, bgm_path);

        // 曲ながして
        PlayBgm();
    }

    // 音量を設定
    public void SetVolume(int nVolumeValue, int nMasterValue)
    {
        // マスター音量と BGM 音量を掛け合わせる。
        float fNowBgmVol = ((float)nVolumeValue / 100);
        float fNowMasVol = ((float)nMasterValue / 100);
        // Values of 80 and 50 give 0.8 × 0.5 = 0.4, and the AudioSource gets this at the next
        // PlayBgm, Ducker or fade step.
        this.fVolume = fNowBgmVol * fNowMasVol;
    }

    // BGM 再生
    public void PlayBgm()
    {
        // 音声ソースがなければ
        if (this.audioSource == null)
        {
            // AudioSource を追加する
            this.audioSource = gameObject.AddComponent<AudioSource>();
        }
        this.audioSource.clip = Resources.Load(strBgmPath) as AudioClip;
        // Looping is off so that Update can see the end through isPlaying and restart the clip
        // together with the lyric clock.
        this.audioSource.loop = false;
        this.audioSource.volume = this.fVolume;
        this.audioSource.Play();

        bNowPlaying = true;
    }

    // 曲の音量を下げて SE を聞きやすくする。
    public void Ducker(bool mode)
    {
        if (mode)
        {
            // With fVolume at 0.4, the ducked track plays at 0.16.
            this.audioSource.volume = this.fVolume * 0.4f;
        }
        else
        {
            this.audioSource.volume = this.fVolume;
        }
    }

    // BGM 停止
    public void StopBgm()
    {
        bNowPlaying = false;
        this.audioSource.Stop();
    }

    // 歌詞表示非表示
    public void SetLyricVisible(bool bFlag)
    {
        this.txtUILyric.enabled = bFlag;
        this.txtUILyricBg.enabled = bFlag;
    }

    // 曲をフェードアウトさせて止める
    public void StartFadeOut()
    {
        StartCoroutine("FadeOutBgm");
    }
    private IEnumerator FadeOutBgm()
    {
        // Lowers fVolume by 0.004 every 0.1 s, so from 1.0 the fade takes about 250 steps, roughly
        // 25 seconds. Below zero the volume is clamped to 0 and the track stops, and fVolume stays
        // 0 until SetVolume runs. While audioSource is null, the loop waits a frame without
        // lowering the volume.
        while (this.fVolume > 0.0f)
        {
            // null 参照回避
            if (this.audioSource != null)
            {
                // 少しづつ音量をおとす。
                this.fVolume -= 0.004f;

                if (this.fVolume < 0.0f)
                {
                    this.fVolume = 0.0f;
                    StopBgm();
                }

                this.audioSource.volume = this.fVolume;

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return null;
            }
        }
    }
}

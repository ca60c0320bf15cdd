/*
 * Runs scene changes as a per-frame state machine. Scene names are registered in order, then
 * LoadScene picks an index. Update raises a black overlay to opaque, loads the scene
 * asynchronously with activation held back, waits, activates it, applies the stored weather's
 * skybox and lights, and lowers the overlay again. bLoading, async, nNowSceneID and nNextSceneID
 * are shared by LoadScene, SceneFileLoad and Update to block overlapping changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン切り替えクラス
/// </summary>
public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// ローディング処理
    /// </summary>
    bool bLoading;

    /// <summary>
    /// シーン読み込み（非同期）
    /// </summary>
    AsyncOperation async;

    /// <summary>
    /// 現在のシーンID
    /// </summary>
    int nNowSceneID;

    /// <summary>
    /// 次のシーンID
    /// </summary>
    int nNextSceneID;

    /// <summary>
    /// ゲーム中のステージ天候ID
    /// </summary>
    int nIngameStageWeather;

    /// <summary>
    /// Canvas
    /// </summary>
    GameObject gobjCanvas;

    /// <summary>
    /// フェイド用
    /// </summary>
    Image imgFadeBlack;
    /// <summary>
    /// Starts opaque while the step starts at FADE_IN, so the first frames fade in from black.
    /// </summary>
    float fFadeAlpha = 1.0f;
    /// <summary>
    /// Alpha change per second: a full fade between 0 and 1 takes about 1 / 3 ≈ 0.33 seconds.
    /// </summary>
    float fFadeSpeed = 3.0f;
    /// <summary>
    /// Seconds spent at full black after the load reaches 0.9. It is reset to 0 whenever a fade
    /// finishes.
    /// </summary>
    float fFadeWait;

    /// <summary>
    /// シネマパート用
    /// </summary>
    Image imgCinemaBlackUp;
    Image imgCinemaBlackDown;

    /// <summary>
    /// ロード中の状態
    /// </summary>
    private enum SCENE_STEP
    {
        /// <summary>
        /// Update moves through the steps after NONE in declaration order, from FADE_OUT to
        /// FADE_IN, then returns to NONE until LoadScene starts another change.
        /// </summary>
        NONE = 0
            , FADE_OUT      // フェイドアウト中
            , LODING_START  // ロード開始
            , LODING_WAIT   // ロード終了待ち
            , SET_SCENE     // ステージ天候設定
            , FADE_IN       // フェイドイン中
    }

    /// <summary>
    /// 現在のシーン切り替え状態
    /// </summary>
    SCENE_STEP nSceneChangeStep = SCENE_STEP.FADE_IN;

    /// <summary>
    /// シーンの名前を保持
    /// </summary>
    private List<string> listSceneName = new List<string>();

    /// <summary>
    /// 空シーン用のスカイボックス
    /// </summary>
    public List<Material> matSkyBox = new List<Material>();

    private void Awake()
    {
        listSceneName.Clear();
    }

    // Use this for initialization
    void Start ()
    {
        // Canvas must be a direct child of this object, with FadeBlack, CinemaBlackUp and
        // CinemaBlackDown as its direct children; a missing one throws here.
        gobjCanvas = gameObject.transform.Find("Canvas").gameObject;
        imgFadeBlack = gobjCanvas.transform.Find("FadeBlack").gameObject.GetComponent<Image>();
        imgCinemaBlackUp = gobjCanvas.transform.Find("CinemaBlackUp").gameObject.GetComponent<Image>();
        imgCinemaBlackDown = gobjCanvas.transform.Find("CinemaBlackDown").gameObject.GetComponent<Image>();
    }

    public void SetCinemaMode(bool bFlag)
    {
        // Calls made before Start has found the images do nothing.
        if (imgCinemaBlackUp == null) { return; }
        imgCinemaBlackUp.enabled = bFlag;
        imgCinemaBlackDown.enabled = bFlag;
    }

    /// <summary>
    /// ステージ天候の情報セット
    /// </summary>
    /// <param name="nWeatherID">天候ID</param>
    public void SetStageWeather(int nWeatherID)
    {
        // Only stored here; it takes effect at the next SET_SCENE step.
        nIngameStageWeather = nWeatherID;
    }
	
	// Update is called once per frame
	void Update ()
    {
        switch (nSceneChangeStep)
        {
            case SCENE_STEP.NONE:   // 何もしない
                break;
            case SCENE_STEP.FADE_OUT:// フェイドアウト
                // Example: at 60 frames per second each frame adds about 0.05, so alpha passes 1
                // after roughly 20 frames and is clamped there.
                fFadeAlpha += Time.deltaTime * fFadeSpeed;
                if (fFadeAlpha > 1)
                {
                    fFadeAlpha = 1;
                    fFadeWait = 0;
                    nSceneChangeStep = SCENE_STEP.LODING_START;
                }
                imgFadeBlack.color = new Color(0, 0, 0, fFadeAlpha);
                break;

            case SCENE_STEP.LODING_START:// シーン読み込み開始
                SceneFileLoad(nNextSceneID);
                nSceneChangeStep = SCENE_STEP.LODING_WAIT;
                break;

            case SCENE_STEP.LODING_WAIT:// シーン読み込み終了待ち
                // With allowSceneActivation false, Unity holds progress at 0.9, so this branch
                // waits for the load itself. The one-second hold starts only after that.
                if (async.progress < 0.9f){ }
                else if (fFadeWait < 1.0f)
                {
                    fFadeWait += Time.deltaTime;
                }
                else
                {
                    // Activation is allowed and bLoading is cleared in the same frame, so
                    // IsSceneLoading reports false from here through the fade-in.
                    System.GC.Collect();
                    bLoading = false;
                    nSceneChangeStep = SCENE_STEP.SET_SCENE;
                    async.allowSceneActivation = true;
                }
                SetCinemaMode(false);
                // The overlay is held fully opaque and the cinema bars hidden on every waiting
                // frame, so the screen stays black while loading.
                imgFadeBlack.color = new Color(0, 0, 0, 1);
                break;

            case SCENE_STEP.SET_SCENE: // シーンの情報をセット
                // Waits until the new scene has been activated, so its own lights are set.
                if (!async.isDone) { break; }
                // Weather is applied only when matSkyBox has entries.
                if (matSkyBox.Count > 0)
                { ChangeStageWeather(); }
                nSceneChangeStep = SCENE_STEP.FADE_IN;
                break;

            case SCENE_STEP.FADE_IN:// フェイドイン
                // Mirrors FADE_OUT at the same speed; reaching 0 ends the change.
                fFadeAlpha -= Time.deltaTime * fFadeSpeed;
                if (fFadeAlpha < 0)
                {
                    fFadeAlpha = 0;
                    fFadeWait = 0;
                    nSceneChangeStep = SCENE_STEP.NONE;
                }
                imgFadeBlack.color = new Color(0, 0, 0, fFadeAlpha);
                break;
        }
    }

    /// <summary>
    /// シーン情報初期化
    /// </summary>
    public void Initialize()
    {
        // Resets the current ID to 0, so the first registered scene counts as the one already
        // shown and LoadScene(0) is ignored.
        bLoading = false;
        listSceneName.Clear();
        nNowSceneID = 0;
    }

    /// <summary>
    /// シーン情報追加
    /// </summary>
    /// <param name="strName"></param>
    public void AddSceneList(string strName)
    {
        listSceneName.Add(strName);
    }

    /// <summary>
    /// シーン情報一覧クリア
    /// </summary>
    public void ClearSceneList()
    {
        listSceneName.Clear();
    }

    /// <summary>
    /// シーン切り替わり処理
    /// </summary>
    /// <param name="nSceneID"></param>
    public void LoadScene(int nSceneID)
    {
        // Requests for the current scene, or made while a load is running, are dropped. During
        // fade-out bLoading is still false, so a second call replaces nNextSceneID before the load
        // starts.
        if (nNowSceneID == nSceneID) { return; }
        if (bLoading) { return; }
        nNextSceneID = nSceneID;
        nSceneChangeStep = SCENE_STEP.FADE_OUT;
    }

    /// <summary>
    /// シーン情報をロード
    /// </summary>
    /// <param name="nSceneID"></param>
    private void SceneFileLoad(int nSceneID)
    {
        if (nNowSceneID == nSceneID) { return; }
        if (bLoading) { return; }
        // Scene IDs are positions in listSceneName, in the order AddSceneList was called; an ID
        // outside that range throws.
        string strNextSceneName = listSceneName[nSceneID];
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(strNextSceneName);
        // Holding activation back lets Update keep the screen black until both the load and the
        // hold finish.
        async.allowSceneActivation = false;
        bLoading = true;
        // Updated when loading starts, not when the scene appears.
        nNowSceneID = nSceneID;
    }

    /// <summary>
    /// ステージの情報をセット
    /// </summary>
    private void ChangeStageWeather()
    {
        // Runs only in scenes where an active Directional_Light_Night exists. GameObject.Find
        // returns only active objects, so all three lights must be active when the scene loads for
        // the SetActive calls below to find them.
        if (GameObject.Find("Directional_Light_Night") != null)
        {
            // ライトの設定
            switch (nIngameStageWeather)
            {
                case 0:
                    // Weather 0 reads matSkyBox[4], 1 reads [3] and any other value reads [2], so
                    // the list needs at least five entries for weather 0.
                    RenderSettings.skybox = matSkyBox[4];
                    RenderSettings.ambientLight = new Color(0.1f, 0.1f, 0.1f);
                    RenderSettings.fogColor = new Color(0.0f, 0.0f, 0.0f);
                    GameObject.Find("Directional_Light_Night").SetActive(true);
                    GameObject.Find("Directional_Light_Evening").SetActive(false);
                    GameObject.Find("Directional_Light_Day").SetActive(false);
                    break;
                case 1:
                    RenderSettings.skybox = matSkyBox[3];
                    RenderSettings.ambientLight = new Color(0.8f, 0.5f, 0.1f);
                    RenderSettings.fogColor = new Color(0.0f, 0.0f, 0.0f);
                    GameObject.Find("Directional_Light_Night").SetActive(false);
                    GameObject.Find("Directional_Light_Day").SetActive(false);
                    GameObject.Find("Directional_Light_Evening").SetActive(true);
                    break;
                case 2:
                default:
                    RenderSettings.skybox = matSkyBox[2];
                    RenderSettings.ambientLight = new Color(1.0f, 1.0f, 1.0f);
                    RenderSettings.fogColor = new Color(0.5f, 0.5f, 0.5f);
                    GameObject.Find("Directional_Light_Day").SetActive(true);
                    GameObject.Find("Directional_Light_Night").SetActive(false);
                    GameObject.Find("Directional_Light_Evening").SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// シーンロード中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsSceneLoading()
    {
        // True from the start of the async load until activation is allowed; false during both
        // fades.
        bool bReturn = false;
        if (bLoading)
        { bReturn = true; }
        return bReturn;
    }

    /// <summary>
    /// ロードの経過状態を返す
    /// </summary>
    /// <returns></returns>
    public float GetLoadingProgress()
    {
        // Returns 0 before any load. Afterwards it gives the last operation's progress, which
        // stays at 0.9 until activation.
        if (async == null) { return 0.0f; }
        return async.progress;
    }
}

/*
 * Runs the loading and instructions screen. Start finds the GameManager, the operation screen and
 * movie button controllers and the loading icon, then requests the tutorial voice. Each frame
 * Update polls both buttons and several keys read through WinInput and moves to the in-game or
 * movie scene. Every transition method is guarded by bSceneEnd, so only the first request plays a
 * sound and changes scene.
 */
using UnityEngine;
using WindowsInput;

//Loadingシーンを制御する
public class LoadingScene : MonoBehaviour
{
    private GameManager gameManager;                    //ゲーム管理
    /// <summary>
    /// Set by the first transition, so the button and key polls on the frames that follow can't
    /// start a second scene change.
    /// </summary>
    private bool bSceneEnd;                             //シーン終了時はtrue

    [SerializeField] public float fWaitLimit = 5.0f;    //タイトルの待機時間

    OperationScreenController cmpStartButton;         //操作説明画面管理
    MovieStartButtonController cmpMovieButton;        //ムービー開始ボタン管理
    private GameObject gobjLoadingIcon;                 //ローディングアイコン

    // Use this for initialization
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();             //ゲーム管理
        cmpStartButton = GameObject.Find("OperationBase").gameObject.GetComponent<OperationScreenController>();
        cmpMovieButton = GameObject.Find("MovieStartButton").GetComponent<MovieStartButtonController>();
        gobjLoadingIcon = GameObject.Find("LoadingBase");            //ローディングアイコン
        gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.TUTORIAL);
    }

    // Update is called once per frame
    void Update()
    {
        if (cmpStartButton.getStartButtonPush())
        {
            NextScene();
        }
        if (cmpMovieButton.getStartButtonPush())
        {
            MovieScene();
        }
        // Space, S, D, A and the down, right and left arrows all start the game. These keys are
        // checked after both buttons, so when the movie button is pressed in the same frame the
        // movie scene wins.
        if (WinInput.GetKey(KeyCode.Space) || WinInput.GetKey(KeyCode.S) || WinInput.GetKey(KeyCode.DownArrow) || WinInput.GetKey(KeyCode.D) || WinInput.GetKey(KeyCode.RightArrow) || WinInput.GetKey(KeyCode.A) || WinInput.GetKey(KeyCode.LeftArrow))
        {
            NextScene();
        }

    }

    //ボタン
    private void NextScene()
    {
        if (bSceneEnd == false)
        {
            gameManager.GetSeManager().PlaySe(GameSetting.SeName.ARRIVAL);
            bSceneEnd = true;
            //ゲーム画面呼び出し
            gameManager.SceneChange(GameSetting.SceneName.INGAME);
        }
    }
    //ボタン
    private void MovieScene()
    {
        if (bSceneEnd == false)
        {
            gameManager.GetSeManager().PlaySe(GameSetting.SeName.ARRIVAL);
            bSceneEnd = true;
            //ムービー画面呼び出し
            gameManager.SceneChange(GameSetting.SceneName.PLAYMOVIE);
        }
    }
    //ボタン
    private void EditScene()
    {
        // Unlike NextScene and MovieScene, this transition and EditSceneADD play no arrival sound.
        if (bSceneEnd == false)
        {
            bSceneEnd = true;
            gameManager.SceneChange(GameSetting.SceneName.EDIT);
        }
    }
    //ボタン
    private void EditSceneADD()
    {
        if (bSceneEnd == false)
        {
            bSceneEnd = true;
            gameManager.SceneChange(GameSetting.SceneName.EDIT_ADD);
        }
    }
}

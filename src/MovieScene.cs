/*
 * Plays the movie scene. Start finds the video player, its AudioSource and the skip button, and
 * sets the audio volume from the master volume. Update pauses or resumes the video when the game
 * manager's pause state changes. bPause tracks that state, so Pause and Play are each called once
 * per change. The game quits when skip is pressed or the last frame is reached.
 */
using UnityEngine;
using UnityEngine.Video;

//ムービーシーンを制御する
public class MovieScene : MonoBehaviour
{
    private GameManager gameManager;                    //ゲーム管理
    private VideoPlayer vpMovie;                        //ムービープレイヤー
    private AudioSource asAudio;                        //音声
    private MovieSkipButtonController cmpSkip;          //ムービースキップ管理
    private bool bSceneEnd;                             //シーン終了時はtrue
    private bool bPause;                                //ポーズ時はtrue

    // Use this for initialization
    void Start ()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();             //ゲーム管理
        vpMovie = GameObject.Find("Video Player").gameObject.GetComponent<VideoPlayer>();
        asAudio = GameObject.Find("Video Player").gameObject.GetComponent<AudioSource>();
        cmpSkip = GameObject.Find("MovieSkipButton").gameObject.GetComponent<MovieSkipButtonController>();

        //サウンド取得
        // Movie audio follows master volume alone, e.g. master 80 gives volume 0.8.
        float masterVol = gameManager.GetMasterVolume() / 100.0f;           //マスター音量
        asAudio.volume = masterVol;

    }
	
	// Update is called once per frame
	void Update ()
    {
        //ムービーが終わったら次の画面へ遷移
        if (gameManager.IsPause() == true)
        {
            if (bPause == false)
            {
                vpMovie.Pause();
                // Recording the state here stops Pause from being called again on every paused
                // frame. The matching flag below does the same for Play.
                bPause = true;
            }
        }
        else
        {
            if (bPause == true)
            {
                vpMovie.Play();
                bPause = false;
            }
        }
        
        //ムービースキップ
        if (cmpSkip.getSkipButtonPush())
        {
            NextScene();
        }
        //ムービー終わり
        else if (vpMovie.frame == (long)vpMovie.frameCount - 1)
        {
            // Fires when frame equals frameCount - 1; for example, a 300-frame clip ends when
            // frame reads 299. The skip button is checked first, so it takes priority on the same
            // frame.
            NextScene();
        }
    }

    //ボタン
    private void NextScene()
    {
        if (bSceneEnd == false)
        {
            //ゲーム終了
            gameManager.GameQuit();
        }
    }
}

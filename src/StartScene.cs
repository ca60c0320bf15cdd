/*
 * Runs the title scene in two phases. First, after 0.2 seconds, it requests the now-loading voice
 * and keeps the fake loading displays up until that sound's length plus 0.5 seconds has passed;
 * Update returns early until then. After that, Update2 runs each frame. It starts the title BGM
 * and title voice after short delays and slides the truck image out to the title image. It moves
 * to the loading scene on a mouse press or after five seconds, then shows the loading icon.
 */
using UnityEngine;
using WindowsInput;

    //タイトル以外は、シーン開始タイマーを初期化してからスタートする
    public class StartScene : MonoBehaviour
    {
        private GameManager gameManager;            //ゲームマネージャ
        private GameObject gobjTruckImage;          //トラックアイコン画像
        private GameObject gobjTitleImageStart;     //ゲームタイトル画像
        private GameObject gobjTitleImageEnd;       //ゲームタイトル画像
        /// <summary>
        /// Falls from 1 to 0 at three units per second, so the slide lasts about a third of a
        /// second; reaching 0 swaps in the title image.
        /// </summary>
        private float fMoveWait = 1.0f;             //トラックアイコンからタイトル画像に切り替えるタイマー
        private float fSceneChangeWait = 5.0f;      //移動を得ようにするタイマー
        private bool bSceneEnd;                     //シーン終了時はtrue
        private GameObject gobjLoadingIcon;         //ローディングアイコン
        public GameObject fakeLoad1;        //疑似読み込みdisplay
        public GameObject fakeLoad2;        //疑似読み込みdisplay
        private SeManager seManager;
        public AudioClip titleBGM;
        private float titleCallDelay = 0.6f;
        private float titleBGMDelay = 0.01f;


        /// <summary>
        /// Starts at 5 and counts down alongside loadingDelay, then is replaced with the voice
        /// length plus 0.5 when loadingDelay runs out.
        /// </summary>
        private float updateDelay = 5.0f;
        private float loadingDelay = 0.2f;

        // Use this for initialization
        void Start()
        {

            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            gobjTruckImage = GameObject.Find("TruckImage"); //トラックアイコン
            gobjTitleImageStart = GameObject.Find("TruckImageBg"); //ゲームタイトル
            gobjTitleImageEnd = GameObject.Find("GameTitle"); //ゲームタイトル
            gobjTitleImageEnd.SetActive(false);                 //非表示
            gobjLoadingIcon = GameObject.Find("LoadingBase"); //ローディングアイコン
            seManager = GameObject.Find("GameManager").GetComponent<SeManager>();
        }

        // Update is called once per frame
        void Update()
        {
            if(loadingDelay >= 0.0f)
            {
                loadingDelay -= Time.deltaTime;
                if(loadingDelay < 0.0f)
                {
                    gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.NOWLOAD);
                    // Read right after the voice request; for example, a value of 2.0 keeps the
                    // fake loading displays up for 2.5 more seconds.
                    updateDelay = gameManager.playSoundLength + 0.5f;
                }
            }

            if(updateDelay >= 0.0f)
            {
                //読み込み時間
                updateDelay -= Time.deltaTime;
                //NOWLOADが終了
                if (updateDelay < 0.0f)
                {
                    //display非表示
                    fakeLoad1.SetActive(false);
                    fakeLoad2.SetActive(false);
                }
                // Returning here keeps Update2, and with it the scene timer, BGM and title voice,
                // from starting until the loading phase ends, including the frame on which the
                // displays are hidden.
                return;
            }

            Update2();
        }

        public void PlayBgm() {
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = titleBGM;
            audioSource.loop = false;
            // Multiplies the master and BGM percentages; for example, 100 and 60 give 0.6.
            audioSource.volume = gameManager.GetMasterVolume() / 100.0f * gameManager.GetBgmVolume() / 100.0f;
            audioSource.Play();
        }

        //UpdateでAudioSource.isPlayingを使えないので別メソッドにUpdate2を作成
        void Update2()
        {
            // Counts from the first frame Update2 runs, not from the start of the scene.
            fSceneChangeWait -= Time.deltaTime;

            if (titleBGMDelay >= 0.0f)
            {

                //読み込み時間
                titleBGMDelay -= Time.deltaTime;
                if (titleBGMDelay < 0.0f)
                {
                    PlayBgm();
                }
            }

            //タイトルボイスを呼び出しdelay
            if (titleCallDelay >= 0.0f)
            {
                //読み込み時間
                titleCallDelay -= Time.deltaTime;
                if (titleCallDelay < 0.0f)
                {
                    gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.TITLE);
                }
            }

            //マウス左クリックで
            if (Input.GetMouseButton(0) == true)
            {
                //ダイアログが開いていないなら　クリックをスルーしてシーン移動を行う
                if(gameManager.IsQuitDialogOpen() == false)
                {
                    NextScene();
                }
            }
            //ボタン系の入力が無くても、画面につくと一定時間を経過した場合に描画をタイトルに変更してシーン遷移する
            else if (fSceneChangeWait < 0.0f)
            {
                // Reset to 0, which the next frame's subtraction takes below zero again.
                // NextScene's bSceneEnd guard makes those repeated calls do nothing.
                fSceneChangeWait = 0;
                NextScene();
            }

            //トラックアイコンをカウントアップで外に動かす
            //静止画になる
            fMoveWait -= Time.deltaTime * 3;
            if (fMoveWait < 0.0f)
            {
                fMoveWait = 0.0f;
            }

            //シーン終了時はロード画像表示
            if (bSceneEnd)
            {
                // Runs on every frame after the scene change is requested, so play is called again
                // each frame while the icon stays visible.
                LoadingWaitController cmpControl = gobjLoadingIcon.GetComponent<LoadingWaitController>();
                cmpControl.play();
                gobjLoadingIcon.SetActive(true);
            }
            else
            {
                gobjLoadingIcon.SetActive(false);
            }

            // x = 200 × fMoveWait; for example, 200 at the start, 100 halfway and 0 at the end.
            gobjTruckImage.GetComponent<RectTransform>().localPosition = new Vector3(200 * fMoveWait, 0,0);

            if (fMoveWait == 0.0f)
            {
                gobjTitleImageEnd.SetActive(true);
                gobjTitleImageStart.SetActive(false);
                gobjTruckImage.SetActive(false);
            }

        }

        //ボタン
        void OnMouseDown()
        {
        }

        //ボタン
        private void NextScene()
        {
            if (bSceneEnd == false)
            {
                gameManager.GetSeManager().PlaySe(GameSetting.SeName.ARRIVAL);
                bSceneEnd = true;
                //ローディング画面呼び出し
                gameManager.SceneChange(GameSetting.SceneName.LOADING);
            }
        }
    }

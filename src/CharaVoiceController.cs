/*
 * Drives a character speech popup made of a text balloon, a face image and two Animators (face and
 * balloon) under this object, plus an optional voice played through the GameManager's voice
 * manager after a delay. The play methods set the text, show the children and raise the fade-in
 * bools. Update clears each bool once its state is entered, and after stop() it hides the children
 * only when both fade-out clips have passed their end. A frame-counted tutorial script in
 * ScenarioManager calls playWithVoice on its own, and the voice timer runs whether or not the
 * popup is visible.
 */
using UnityEngine;

public class CharaVoiceController : MonoBehaviour
{
    private UnityEngine.UI.Text strCharaVoice;	//キャラの声を取得、表示するテキスト

    /// <summary>
    /// Delay in seconds before the voice plays, counted with Time.deltaTime from the last
    /// playWithVoice or playWithVoice2 call; with 1.0 at 60 fps the voice starts about 60 frames
    /// later.
    /// </summary>
    public float afterManySeconds;	//ボイスをよみあげるまでの時間

    private bool playVoiceFlag;	//ボイスをよみあげるフラグ
    private float elapsedTime;	//音声読み上げまで手いた時間
    private int playVoiceId;	//よみあげるボイスのID

    private GameManager gameManager;	//マネージャーを取得

    private bool bVisible = false;	//自分自身の表示状態
    private Animator animatorChara;	//キャラアニメーション
    private Animator animatorBalloon;	//吹き出しアニメーション
    private AnimatorStateInfo stateInfoChara;	//情報取得用
    private AnimatorStateInfo stateInfoBalloon;	//情報取得用
    /// <summary>
    /// Set when the face animator's fade-out clip has run past its end. Update hides the popup only
    /// once this and bVoiceEnd are both set, then clears both.
    /// </summary>
    private bool bCharaEnd = false;	//キャラアニメ終了
    private bool bVoiceEnd = false;	//ボイスアニメ終了

    /// <summary>
    /// Face set for the two-argument play2, indexed by faceId; entries must be Texture2D for the
    /// sprite to be built.
    /// </summary>
    public Texture[] faceTex;	//まとめて使用する顔テクスチャ
    private UnityEngine.UI.Image imageFace;	//キャラの顔イメージ

    [System.Serializable]
    public class FaceTexture
    {
        public Texture[] faceTex;
    };
    /// <summary>
    /// Per-character face sets for the four-argument play2: the outer index is personId and the
    /// inner index is faceId.
    /// </summary>
    [SerializeField]
    public FaceTexture[] faceTexMat;

    //チュートリアル用
    private bool scenarioFlag = false;
    /// <summary>
    /// Only scenario 0 is scripted in ScenarioManager.
    /// </summary>
    private int scenarioNum;
    /// <summary>
    /// Counts Update calls, not seconds, so the script's timing depends on frame rate.
    /// </summary>
    private int scenarioFrame;

    //シナリオ用変数初期化
    private void ScenarioSet()
    {
        scenarioFlag = true;
        scenarioFrame = 0;
        scenarioNum = 0;
    }

    void Start()
    {
        strCharaVoice = transform.Find("CharaVoice").GetComponent<UnityEngine.UI.Text>();
        animatorChara = transform.Find("CharaFaceMask/CharaFace").GetComponent<UnityEngine.Animator>();
        animatorBalloon = transform.Find("VoiceBalloon").GetComponent<UnityEngine.Animator>();

        //キャラの顔画像を取得(変更点あり)
        imageFace = transform.Find("CharaFaceMask/CharaFace").GetComponent<UnityEngine.UI.Image>();
        animatorChara = transform.Find("CharaFaceMask/CharaFace").GetComponent<UnityEngine.Animator>();

        //非表示状態にしておく
        SetVisible(false);

        // Needs an object named GameManager in the scene; the voice and BGM managers are reached
        // through it.
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        bCharaEnd = false;
        bVoiceEnd = false;
    }

    void Update()
    {
        //表示状態の場合
        if (IsVisible())
        {
            // Only layer 0 is queried. The bool parameters act as one-shot triggers and are
            // cleared as soon as the target state is current, so the transition does not fire
            // again.
            stateInfoChara = animatorChara.GetCurrentAnimatorStateInfo(0);	//Base Layerの現在の情報を取得
            if (stateInfoChara.IsName("Base Layer.charaFrameIn"))
            {
                animatorChara.SetBool("IsFrameIn", false);
            }
            else if (stateInfoChara.IsName("Base Layer.charaFadeOut"))
            {
                animatorChara.SetBool("IsFadeOut", false);

                // normalizedTime above 1 means the clip has played through once.
                if (stateInfoChara.normalizedTime > 1.0f)
                {
                    bCharaEnd = true;
                };
            };

            stateInfoBalloon = animatorBalloon.GetCurrentAnimatorStateInfo(0);	//Base Layerの現在の情報を取得
            if (stateInfoBalloon.IsName("CharaLayer.voiceFadeIn"))
            {
                animatorBalloon.SetBool("IsFadeIn", false);
            }
            else if (stateInfoBalloon.IsName("CharaLayer.voiceFadeOut"))
            {
                animatorBalloon.SetBool("IsFadeOut", false);

                if (stateInfoBalloon.normalizedTime > 1.0f)
                {
                    bVoiceEnd = true;
                };
            };

            //念のため両方とも終了状態だったら、非表示にする(フェードアウトの様に見える？)
            if (bCharaEnd && bVoiceEnd)
            {
                // Both flags are cleared before hiding so the next stop() cycle starts from
                // scratch.
                bCharaEnd = false;
                bVoiceEnd = false;
                SetVisible(false);
            };
        };



        //チュートリアルのシナリオを動かす
        ScenarioManager();



        //音声の秒数の計算
        if (playVoiceFlag)
        {
            elapsedTime += Time.deltaTime;

            //指定秒数後にボイスを再生
            if (elapsedTime >= afterManySeconds)
            {
                // Cleared first so the voice plays once per request. A new play call before this
                // point resets elapsedTime and replaces playVoiceId, so only the latest voice
                // plays.
                playVoiceFlag = false;
                gameManager.GetVoiceManager().PlayVoice(playVoiceId);
            };
        };
    }

    /// <summary>
    /// Starts the scenario from its first line, through ScenarioSet.
    /// </summary>
    public void playScenario()
    {
        ScenarioSet();
    }

    //シナリオ動かす
    private void ScenarioManager()
    {
        //チュートリアルの流れ
        if (scenarioFlag)
        {
            //説明部分テスト
            if (scenarioNum == 0)
            {
                // Frames 0 and 200 each hide the lyrics and show a line, and frame 400 ends the
                // script. The counter still advances on that frame but is reset by ScenarioSet on
                // the next run.
                if (scenarioFrame == 0)
                {
                    gameManager.GetBgmManager().SetLyricVisible(false);
                    this.playWithVoice("ほげｈごえ", 0 /*voiceID仮*/);
                };
                if (scenarioFrame == 200)
                {
                    gameManager.GetBgmManager().SetLyricVisible(false);
                    this.playWithVoice("ふがふが", 0 /*voiceID仮*/);
                };
                if (scenarioFrame == 400)
                {
                    scenarioFlag = false;
                };
            };

            //1Fずつ動かす
            scenarioFrame++;
        }
        else
        {
        };
    }

    /* 目的：キャラ音声の「表情」を変更する
     * 引数
     *   strVoice  string：キャラ声に出して読み上げる文字列
     *   voiceId    int：再生するキャラの声のID
     *   faceId     int：使用する顔グラのID
     */
    public void playWithVoice2(string strVoice, int voiceId, int personId, int faceId)
    {
        // Arms the delayed voice before showing the text; the voice itself plays later from
        // Update.
        playVoiceFlag = true;
        elapsedTime = 0.0f;
        playVoiceId = voiceId;
        play2(strVoice, personId, faceId);
    }

    /* 目的：キャラ音声の「表情」を変更する
     * 引数
     *   strVoice  string：キャラ声に出して読み上げる文字列
     *   faceId     int：使用する顔グラのID
     */
    public void play2(string strVoice, int personId, int faceId)
    {
        strCharaVoice.text = strVoice;
        SetVisible(true);

        animatorChara.SetBool("IsFrameIn", true);
        animatorBalloon.SetBool("IsFadeIn", true);

        //変更点あり
        imageFace = transform.Find("CharaFaceMask/CharaFace").GetComponent<UnityEngine.UI.Image>();
        // The as cast gives null for a texture that is not a Texture2D, so the entry must be a
        // Texture2D, and both indexes must be in range.
        UnityEngine.Texture2D imageFile = faceTexMat[personId].faceTex[faceId] as Texture2D;
        // A new Sprite covering the whole texture is built on every call, with its pivot at the
        // bottom-left corner.
        imageFace.sprite = UnityEngine.Sprite.Create(imageFile, new Rect(0, 0, imageFile.width, imageFile.height), Vector2.zero);
    }

    //キャラにセリフを喋らせる
    /* 音声の１秒後に読み上げる変更点あり
     * strVoice:登場するキャラのセリフ
     * voiceId:セリフのボイスのID
     * faceId:顔グラの番号
     */
    public void playWithVoice2(string strVoice, int voiceId, int faceId)
    {
        playVoiceFlag = true;
        elapsedTime = 0.0f;
        playVoiceId = voiceId;
        play2(strVoice, faceId);
    }

    /* 目的：キャラ音声の「表情」を変更する
     * 引数
     *   strVoice  string：キャラ声に出して読み上げる文字列
     *   faceId     int：使用する顔グラのID
     */
    public void play2(string strVoice, int faceId)
    {
        strCharaVoice.text = strVoice;
        SetVisible(true);

        animatorChara.SetBool("IsFrameIn", true);
        animatorBalloon.SetBool("IsFadeIn", true);

        //変更があり
        imageFace = transform.Find("CharaFaceMask/CharaFace").GetComponent<UnityEngine.UI.Image>();
        // Same as the four-argument play2 but reads the flat faceTex array.
        Texture2D imageFile = faceTex[faceId] as Texture2D;
        imageFace.sprite = UnityEngine.Sprite.Create(imageFile, new Rect(0, 0, imageFile.width, imageFile.height), Vector2.zero);
    }

    //キャラにセリフを喋らせる
    //第２引数をボイスのIDにする
    public void playWithVoice(string strVoice, int voiceId)
    {
        playVoiceFlag = true;
        elapsedTime = 0.0f;
        playVoiceId = voiceId;
        play(strVoice);
    }

    /// <summary>
    /// Shows text only; the face image keeps whatever sprite it last had.
    /// </summary>
    public void play(string strVoice)
    {
        strCharaVoice.text = strVoice;
        SetVisible(true);

        animatorChara.SetBool("IsFrameIn", true);
        animatorBalloon.SetBool("IsFadeIn", true);
    }

    /// <summary>
    /// Starts the fade-out. Update clears these bools and hides the popup once both clips have
    /// finished.
    /// </summary>
    public void stop()
    {
        animatorChara.SetBool("IsFadeOut", true);
        animatorBalloon.SetBool("IsFadeOut", true);
    }

    // 表示のオン オフを切り替える
    // true  なら 表示
    // false なら 非表示
    // 非表示はDisableだとアニメーションが止まるので、
    // 子要素をSetActiveで切り替えていく
    private void SetVisible(bool bSetFlag)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(bSetFlag);
        }

        // IsVisible reads this flag rather than the children's active state.
        bVisible = bSetFlag;
    }

    public bool IsVisible()
    {
        return bVisible;
    }
}

/*
 * Runs a Yes/No dialog with the same open and close animation handshake as the OK dialog, except
 * that the answer is true for Yes and false for No. Init wires up the text, both buttons, the
 * GameManager and the Animator, then sets bInit. Start calls Init only if it has not run yet, so
 * other code can call Init earlier and open the dialog in the same frame. open() does nothing
 * before Init, and while the window is already open it only logs the message through the
 * GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//ダイアログが出ているときは、ほか、になにもできないようにする
public class DialogBoxYesNoController : MonoBehaviour
{
    private bool isWindowOpen;
    private bool isAnswer;

    private Text strWindowMsg;
    private CanvasGroup cgDialogBox;
    private Button yesButton;
    private Button noButton;
    private GameManager gameManager;

    private Animator animator;
    private AnimatorStateInfo stateInfo;

    /// <summary>
    /// Stops Init from running twice, which would add a second click listener to each button.
    /// </summary>
    private bool bInit;

    void Start()
    {
        if (bInit == false)
        {
            Init();
        }
    }

    public void Init()
    {
        //ダイアログボックスだけ表示させたい
        cgDialogBox = this.GetComponent<CanvasGroup>();
        cgDialogBox.alpha = 1f;

        //テキスト
        strWindowMsg = transform.Find("WindowMsg").GetComponent<Text>();

        //イエスボタン取得
        yesButton = transform.Find("YesButton").GetComponent<Button>();
        yesButton.onClick.AddListener(OnClickYesButton);

        //ノーボタン取得
        noButton = transform.Find("NoButton").GetComponent<Button>();
        noButton.onClick.AddListener(OnClickNoButton);

        //共通マネージャ取得
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        //アニメーター取得
        this.animator = this.gameObject.GetComponent<Animator>();

        //初期化処理終わり
        bInit = true;
    }

    void Update()
    {
        if (this.isWindowOpen && this.animator != null)
        {
            // Base Layerの現在の情報を取得
            this.stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
            if (this.stateInfo.IsName("Base Layer.dialogOpen"))
            {
                this.animator.SetBool("IsOpen", false);
            }
            else if (this.stateInfo.IsName("Base Layer.dialogClose"))
            {
                this.animator.SetBool("IsClose", false);
                // The window counts as open until the close clip has played through, so
                // getWindowOpen stays true during the closing animation.
                if (this.stateInfo.normalizedTime > 1.0f)
                {
                    this.isWindowOpen = false;
                }
            }
        }
    }

    public void OnClickYesButton()
    {
        this.isAnswer = true;
        //答えていたら閉じる
        this.gameManager.GetSeManager().PlaySe(GameSetting.SeName.DIALOG_BUTTON_PUSH);
        this.animator.SetBool("IsClose", true);
        this.cgDialogBox.alpha = 1f;
    }

    public void OnClickNoButton()
    {
        // No also closes the dialog; only the answer value differs from Yes.
        this.isAnswer = false;
        //答えていたら閉じる
        this.gameManager.GetSeManager().PlaySe(GameSetting.SeName.DIALOG_BUTTON_PUSH);
        this.animator.SetBool("IsClose", true);
        this.cgDialogBox.alpha = 1f;
    }

    public void open(string msg)
    {
        if(!bInit)	//未初期化なら
        {
            return;	//何もしない
        }

        //通常はクリアスコアの前なので、GameManagerを取得しなおす
        if (this.isWindowOpen == false && this.gameManager != null)
        {
            this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

            if (this.strWindowMsg != null)
            {
                this.strWindowMsg.text = msg;
            }
            else
            {
                gameManager.OutputDebugCode("strWindowMsgがnull");
            };

            this.isWindowOpen = true;
            this.isAnswer = false;
            this.gameManager.GetSeManager().PlaySe(GameSetting.SeName.DIALOG_OPEN);
            this.animator.SetBool("IsOpen", true);
            this.cgDialogBox.alpha = 1f;
        }
        else //開いているのに来たならエラー
        {
            this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            this.gameManager.OutputDebugCode("よばれました。" + msg);
        }
    }

    public bool getWindowOpen()
    {
        return this.isWindowOpen;
    }

    public bool getAnswer()
    {
        return this.isAnswer;
    }
}

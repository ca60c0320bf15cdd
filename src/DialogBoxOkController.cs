/*
 * Runs a one-button message dialog. open() sets the text, plays the open sound, raises the
 * Animator's IsOpen bool and makes the CanvasGroup opaque. The OK button records the answer, plays
 * a sound, raises IsClose and hides the group at once. Update clears each bool once its state is
 * current and marks the window closed when the close clip has played through, so callers poll
 * getWindowOpen and getAnswer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//ダイアログが出ているときは、ほか、になにもできないようにする
public class DialogBoxOkController : MonoBehaviour
{
    private bool isWindowOpen;
    private bool isAnswer;

    private Text strWindowMsg;
    private CanvasGroup cgDialogBox;
    private Button button;
    private GameManager gameManager;

    private Animator animator;
    private AnimatorStateInfo stateInfo;

    void Start()
    {
        //ダイアログのCanvasGroupを非表示にする
        cgDialogBox = this.gameObject.GetComponent<CanvasGroup>();
        // The dialog stays invisible until open() is called.
        cgDialogBox.alpha = 0f;

        strWindowMsg = transform.Find("WindowMsg").GetComponent<Text>();
        button = transform.Find("OkButton").GetComponent<Button>();
        button.onClick.AddListener(OnClickButton);

        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        this.animator = this.gameObject.GetComponent<Animator>();
    }

    void Update()
    {
        if (this.isWindowOpen && this.animator != null)
        {
            // Base Layerの現在の情報を取得
            this.stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
            if (this.stateInfo.IsName("Base Layer.dialogOkOpen"))
            {
                this.animator.SetBool("IsOpen", false);
            }
            else if (this.stateInfo.IsName("Base Layer.dialogOkClose"))
            {
                this.animator.SetBool("IsClose", false);
                // isWindowOpen stays true until the close clip passes its end, not merely until
                // the button is clicked.
                if (this.stateInfo.normalizedTime > 1.0f)
                {
                    this.isWindowOpen = false;
                }
            }
        }
    }

    public void OnClickButton()
    {
        this.isAnswer = true;
        //答えていたら閉じる
        this.gameManager.GetSeManager().PlaySe(GameSetting.SeName.DIALOG_BUTTON_PUSH);
        this.animator.SetBool("IsClose", true);
        this.cgDialogBox.alpha = 0f;
    }

    public void open(string msg)
    {
        this.strWindowMsg.text = msg;
        this.isWindowOpen = true;
        // Reset on each open so getAnswer reports true only after this dialog's OK click.
        this.isAnswer = false;
        this.gameManager.GetSeManager().PlaySe(GameSetting.SeName.DIALOG_OPEN);
        this.animator.SetBool("IsOpen", true);
        this.cgDialogBox.alpha = 1f;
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

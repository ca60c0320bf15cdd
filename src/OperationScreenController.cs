using UnityEngine;
using UnityEngine.UI;

public class OperationScreenController : MonoBehaviour
{
    /// <summary>
    /// Never reset once set. The button is looked up under the child named StartButton, not on this
    /// object.
    /// </summary>
    private bool isStartButtonPush; //ボタンが押されたかどうか
    private Button startButton; //開始ボタンコンポーネント
    private GameManager gameManager;    //ゲームのマネージャー
    // Use this for initialization
    void Start()
    {
        //初期状態押されていない
        isStartButtonPush = false;

        //ボタンにスクリプトを追加
        startButton = transform.Find("StartButton").GetComponent<Button>();
        startButton.onClick.AddListener(OnClickStartButton);
    }

    // Update is called once per frame
    void Update()
    {

    }

    //押されたら処理
    public void OnClickStartButton()
    {
        //trueに
        isStartButtonPush = true;
    }

    //スタートボタン用取得関数
    public bool getStartButtonPush()
    {
        return isStartButtonPush;
    }
}

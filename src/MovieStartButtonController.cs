using UnityEngine;
using UnityEngine.UI;

public class MovieStartButtonController : MonoBehaviour
{
    /// <summary>
    /// Never reset once set, so getStartButtonPush stays true for the life of this object.
    /// </summary>
    private bool bStartButtonPush;	//ボタンが押されたかどうか
    private Button startButton;	//ボタンコンポーネント

    // Use this for initialization
    void Start()
    {
        //初期状態押されていない
        bStartButtonPush = false;

        //ボタンにスクリプトを追加
        startButton = this.gameObject.GetComponent<Button>();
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
        bStartButtonPush = true;
    }

    //スタートボタン用取得関数
    public bool getStartButtonPush()
    {
        return bStartButtonPush;
    }
}

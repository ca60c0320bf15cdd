using UnityEngine;
using UnityEngine.UI;

public class MovieSkipButtonController : MonoBehaviour
{
    /// <summary>
    /// Never reset once set, so getSkipButtonPush stays true for the life of this object.
    /// </summary>
    private bool bSkipButtonPush;	//ボタンが押されたかどうか
    private Button skipButton;	//ボタンコンポーネント

    // Use this for initialization
    void Start()
    {
        //初期状態押されていない
        bSkipButtonPush = false;

        //ボタンにスクリプトを追加
        skipButton = this.gameObject.GetComponent<Button>();
        skipButton.onClick.AddListener(OnClickSkipButton);
    }

    // Update is called once per frame
    void Update()
    {

    }

    //押されたら処理
    public void OnClickSkipButton()
    {
        //trueに
        bSkipButtonPush = true;
    }

    //スキップボタン用取得関数
    public bool getSkipButtonPush()
    {
        return bSkipButtonPush;
    }
}

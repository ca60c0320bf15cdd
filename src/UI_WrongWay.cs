//______________________________________________//
// 概要:逆走判定を受けた時に、一定時間表示する
//______________________________________________//

using UnityEngine;
using UnityEngine.UI;

public class UI_WrongWay : MonoBehaviour
{
    private Image imgWrongWay;           // 画像をしまうImage
    private bool bDisplayFlag;          // 表示状態を判定する
    /// <summary>
    /// Seconds left on screen; reset to 2 whenever the image is shown or hidden.
    /// </summary>
    private float fDisplayWait = 2f;    // 表示の時間

    // Use this for initialization
    void Start()
    {
        //イメージコンポーネントの取得
        imgWrongWay = this.gameObject.GetComponent<Image>();
        //イメージを無効にしておく(画像を非表示にする)
        imgWrongWay.enabled = false;
        bDisplayFlag = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (bDisplayFlag)
        {
            fDisplayWait -= Time.deltaTime;
            // Hides once the countdown drops below zero, about two seconds after showing.
            if(fDisplayWait < 0)
            {
                imgWrongWay.enabled = false;
                bDisplayFlag = false;
                fDisplayWait = 2f;
            }
        }
    }

    /// <summary>
    /// Shows the image for two seconds. While it is already showing, further calls do not restart
    /// the countdown.
    /// </summary>
    public void SetVisible(bool flag)
    {
        if(!bDisplayFlag)
        {
            fDisplayWait = 2f;
            imgWrongWay.enabled = true;
            bDisplayFlag = true;
        }
    }

    public bool IsVisible()
    {
        return bDisplayFlag;
    }
}

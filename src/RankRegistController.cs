using UnityEngine;
using UnityEngine.UI;

public class RankRegistController : MonoBehaviour
{
    private Text txtRegistTime;	//テンプレートのランキング入力テキスト
    // Use this for initialization
    void Start()
    {
        txtRegistTime = this.gameObject.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //引数
    //strRegistTime:変更する時間入力テンプレート
    public void setRegistTime(string strRegistTime)
    {
        // Must be called after Start. Before that, txtRegistTime is null and this throws.
        txtRegistTime.text = strRegistTime;
    }
}

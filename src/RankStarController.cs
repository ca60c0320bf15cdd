using UnityEngine;
using UnityEngine.UI;

public class RankStarController : MonoBehaviour
{
    private Image imgStar;	//ランキング星
    public Sprite[] spStar;	//星スプライト

    // Use this for initialization
    void Start()
    {
        imgStar = this.gameObject.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //引数
    //number;表示する星の数
    public void setRankStar(int number)
    {
        // number indexes spStar directly, so spStar[0] is the zero-star sprite. Valid values run
        // from 0 to Length-1.
        imgStar.sprite = spStar[number];
    }
}

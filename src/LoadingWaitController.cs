using UnityEngine;
using UnityEngine.UI;

public class LoadingWaitController : MonoBehaviour
{
    private bool loadingAnimationFlag;	//アニメーションフラグ
    private Image imgLoading;	//ロード画像のImageコンポーネント

    public Sprite[] loadingSprite;	//再生するロード画像
    private int spriteCount;	//何枚目かを表す配列用カウント
	/// <summary>
	/// Each sprite is held for displayFrameMax+1 Update calls, because the counter resets only
	/// after exceeding it. With 5, the sprite changes every 6th frame.
	/// </summary>
	public int displayFrameMax = 5;	//指定枚数ループごとに切り替える

    private int frameCount;	//１枚表示時間をカウントするカウント変数

    //アニメーション
    private Animator loadingAnim;

    // Use this for initialization
    void Start()
    {
        //ロード画像のImageコンポーネントを取得
        imgLoading = transform.Find("LoadingImage").GetComponent<UnityEngine.UI.Image>();

        spriteCount = 0;
        frameCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //アニメーション再生状態なら
        if (loadingAnimationFlag)
        {
            //時間を進める
            frameCount++;

            //指定フレームたったら
            if (frameCount > displayFrameMax)
            {
                //時間をもとに戻す
                frameCount = 0;

                //画像を変更
                imgLoading.sprite = loadingSprite[spriteCount++];//配列を次にすすめる

                //最後まで行ったら変更する
                if (spriteCount > loadingSprite.Length - 1)
                {
                    // Wraps to the first sprite after the last one. An empty loadingSprite array
                    // throws on the first swap.
                    spriteCount = 0;
                };
            };
        };
    }

    //ローディング再生開始
    public void play()
    {
        loadingAnimationFlag = true;
    }

    //ローディング再生終了
    public void stop()
    {
        // Keeps the current sprite and counters, so play resumes where it stopped.
        loadingAnimationFlag = false;
    }
}

/*
 * Shows a time as six digit sprites for minutes, seconds and hundredths, picked from spDigit. When
 * timerMode is true it counts elapsed time up. When false it counts down from startTimeSecond and
 * raises the time-up flag once the remaining time reaches zero. Update advances the time only
 * after setTimerWorking(true), and displayTime turns the float into text, splits it at the decimal
 * point and maps each digit to a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/*****
数字を変更するスクリプト
****/
public class DisplayTimeController : MonoBehaviour
{
    private bool isTimerWorking;	//タイマー動作フラグ
    private bool isTimeUpFlag;	//タイムアップかどうか
    private float elapsedTime; //経過時間
    private float remainingTime; //残り時間
    /// <summary>
    /// true counts up and shows elapsedTime; false counts down from startTimeSecond and shows
    /// remainingTime.
    /// </summary>
    public bool timerMode;	//タイマーの管理モード
    public float startTimeSecond;	//タイムアップの時間

    private Image imgMinutesTens;	//分の10
    private Image imgMinutesOnes;	//分の1
    private Image imgSecondsTens;	//秒の10
    private Image imgSecondsOnes;	//秒の１
    private Image imgMillisecTens;	//ミリ秒の10
    private Image imgMillisecOnes;	//ミリ秒の1
    private Image imgColon; //コロン

    /// <summary>
    /// Indexed by digit value, so it needs entries for 0 through 9.
    /// </summary>
    public Sprite[] spDigit;	//数字スプライトリスト

    NowTime nowTime;

    // Use this for initialization
    void Start()
    {
        isTimerWorking = false;

        imgMinutesTens = transform.Find("MinutesTens").GetComponent<Image>();
        imgMinutesOnes = transform.Find("MinutesOnes").GetComponent<Image>();
        imgSecondsTens = transform.Find("SecondsTens").GetComponent<Image>();
        imgSecondsOnes = transform.Find("SecondsOnes").GetComponent<Image>();
        imgMillisecTens = transform.Find("MillisecTens").GetComponent<Image>();
        imgMillisecOnes = transform.Find("MillisecOnes").GetComponent<Image>();

        imgColon = transform.Find("TimerColon").GetComponent<Image>();
        if (!timerMode)
        {
            // Count-up mode never sets this flag.
            isTimeUpFlag = false;
        };

        nowTime = new NowTime();
    }

    // Update is called once per frame
    void Update()
    {
        //タイマー動作状態なら
        if (isTimerWorking)
        {
            //時間計算
            elapsedTime += Time.deltaTime;
            //表示できる上限を超えないように
            elapsedTime = Mathf.Min(elapsedTime, 5999.99f);

            //タイムアップモードなら
            if (!timerMode)
            {
                //渡された進入開始時間から計算
                remainingTime = startTimeSecond - elapsedTime;
                //マイナスにならないように
                remainingTime = Mathf.Max(remainingTime, 0);
            };

            //表示用時間設定
            this.displayTime();
        };
    }

    /// <summary>
    /// Called from Update and setNowTime. Because count-up time is capped at 5999.99 seconds, the
    /// count-up display tops out at 99:59.99.
    /// </summary>
    private void displayTime()
    {
        //小数点以下を含む秒数を文字列に変換
        string strTime;

        //タイマーモードなら
        if (timerMode)
        {
            // Digits come from the float's invariant string. For example, 75.5 gives "75.5", which
            // splits into "75" and "5".
            strTime = elapsedTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            //小数点以下を含む秒数を文字列に変換
            strTime = remainingTime.ToString(System.Globalization.CultureInfo.InvariantCulture);

            //もし０ならミリ秒を作っておく
            if (strTime == "0")
            {
                // Zero prints as "0" with no decimal point, so the fraction is added here. This is
                // the only place isTimeUpFlag becomes true, and this class does not clear it
                // again.
                strTime += ".00";
                //タイムアップ状態
                isTimeUpFlag = true;
            };
        };

        //もし小数点以下がなかったら
        if (strTime.IndexOf(".") == -1)
        {
            //小数点以下を足しておく
            strTime += ".00";
        };

        //分、秒、ミリ秒で区切る
        string[] strMFN = strTime.Split('.');

        //秒を分に変換
        int nSecond;
        // On a failed parse, nSecond is 0, so the display shows zero minutes and seconds.
        if (int.TryParse(strMFN[0], out nSecond))
        {
        };
        // For example, nSecond = 75 gives nMinute = 1 and nSecond = 15.
        int nMinute = nSecond / 60;
        nSecond %= 60;

        //分の10、1の位を取得
        if (nMinute >= 10)
        {
            nowTime.minutesTens = nMinute / 10;
            nowTime.minutesOnes = nMinute % 10;
        }
        else
        {
            nowTime.minutesTens = 0;
            nowTime.minutesOnes = nMinute;
        };


        //秒の10、１の位を取得
        if (nSecond >= 10)
        {
            nowTime.secondsTens = nSecond / 10;
            nowTime.secondsOnes = nSecond % 10;
        }
        else
        {
            nowTime.secondsTens = 0;
            nowTime.secondsOnes = nSecond;
        };


        //ミリ秒を2桁にしておく
        if (strMFN[1].Length < 2)
        {
            //足りなかったら0を入れておく
            strMFN[1] += "00";
        };

        //ミリ秒の10、１の位を取得
        int nMillisec;
        // Only the first two fraction digits are kept, so the value is cut to hundredths. For 3.5
        // the fraction "5" is padded to "500", giving 50; for 3.25 it gives 25.
        if (int.TryParse((strMFN[1].Substring(0, 2)), out nMillisec))
        {
        };

        if (nMillisec >= 10)
        {
            nowTime.millisecTens = nMillisec / 10;
            nowTime.millisecOnes = nMillisec % 10;
        }
        else
        {
            nowTime.millisecTens = 0;
            nowTime.millisecOnes = nMillisec;
        };

        //スプライトの切り替え
        imgMinutesTens.sprite = spDigit[nowTime.minutesTens];
        imgMinutesOnes.sprite = spDigit[nowTime.minutesOnes];
        imgSecondsTens.sprite = spDigit[nowTime.secondsTens];
        imgSecondsOnes.sprite = spDigit[nowTime.secondsOnes];
        imgMillisecTens.sprite = spDigit[nowTime.millisecTens];
        imgMillisecOnes.sprite = spDigit[nowTime.millisecOnes];
    }

    //引数
    //workingFlag:タイマーを動かす場合はtrue
    public void setTimerWorking(bool workingFlag)
    {
        isTimerWorking = workingFlag;
    }

    public bool isTimeUp()
    {
        return isTimeUpFlag;
    }

    /// <summary>
    /// Returns the elapsed time in both modes, not the remaining time.
    /// </summary>
    public float getNowTime()
    {
        return elapsedTime;
    }

    //タイマー手動変更
    public void setNowTime(float setTime)
    {
        // Stops the timer and redraws at once. In countdown mode remainingTime is recomputed
        // from the set time first.
        elapsedTime = setTime;
        isTimerWorking = false;
        if (!timerMode)
        {
            remainingTime = Mathf.Max(startTimeSecond - elapsedTime, 0);
        };
        displayTime();
    }

    public void setColor(Color setColor)
    {
        // Only the first image is checked, as a sign that Start has already looked up all the
        // images.
        if (imgMinutesTens != null){
            imgMinutesTens.color = setColor;
            imgMinutesOnes.color = setColor;
            imgSecondsTens.color = setColor;
            imgSecondsOnes.color = setColor;
            imgMillisecTens.color = setColor;
            imgMillisecOnes.color = setColor;
            imgColon.color = setColor;
        };
    }
}

/// <summary>
/// Holds the digits for one display, each 0 to 9; it is filled and read only inside displayTime.
/// </summary>
struct NowTime
{
    public int minutesTens;
    public int minutesOnes;
    public int secondsTens;
    public int secondsOnes;
    public int millisecTens;
    public int millisecOnes;
};

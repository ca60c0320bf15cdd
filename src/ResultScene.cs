/*
 * Drives the result screen. Start sets the BGM volume, hides the loading icon and requests the
 * result voice. The first Update fills up to five ranking rows from the save manager's ranking and
 * date lists, looks up each row's star count in the Csv/ranking_star table and highlights the
 * current result in green. After fWaitLimit seconds the game quits.
 */
using System.Collections.Generic;
using CsvFileReader;
using UnityEngine;
using UnityEngine.SceneManagement;

//リザルトシーン管理
public class ResultScene : MonoBehaviour
{
    private GameManager gameManager;            //ゲームマネージャ
    [SerializeField] public float fWaitLimit = 5.0f;            //経過時間

    private float fWaitTime = 0.0f;                     //経過時間
    private bool bRankingDisplay = false;               //ランキング画面に値が設定されたならtrue

// Use this for initialization
void Start ()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        // Both settings are percentages; for example, master 80 and BGM 50 give 0.8 × 0.5 = 0.4.
        audioSource.volume = gameManager.GetMasterVolume() / 100.0f * gameManager.GetBgmVolume() / 100.0f;
        GameObject.Find("LoadingBase").SetActive(false);
        gameManager.GetVoiceManager().VoiceReq(VoiceManager.VOICEREQ.RESULT);
    }
	
	// Update is called once per frame
	void Update ()
    {
        //ランキングを読み込むウェイト時間必要っぽい
        LoadRankingList();

        fWaitTime += Time.deltaTime;
        if(fWaitTime > fWaitLimit)
        {
            gameManager.GameQuit();
        }
    }

    //表示するランキングリスト、保存されたデータを読み込んで描画するように送る
    private void LoadRankingList()
    {
        if(bRankingDisplay)
        {
            return;
        }
        // The flag is set before the lists are read, so the rows are filled only once even though
        // Update calls this every frame.
        bRankingDisplay = true;

        var rankingList = gameManager.GetSaveManager().GetRankingList();
        var dayList = gameManager.GetSaveManager().GetDayList();

        //これで全ランキングの表示が可能になる
        List<string[]> csvDatas = CsvReader.ReadFile("Csv/ranking_star");

        int cnt = 0;
        bool bFinish = false;

        //ランキングリストを走査する
        foreach (var rankTime in rankingList)
        {
            int i = cnt + 1;
            //描画配置できるのは5件
            if (cnt < 5)
            {
                //描画がタイム、描画相手がUI
                //引数に時間を格納した変数を渡す
                GameObject.Find("TimerBaseR" + i).GetComponent<DisplayTimeController>().setNowTime(rankTime);
                // dayList is indexed with the same counter as rankingList, so it must hold at
                // least as many entries as the rows shown.
                GameObject.Find("RegistTimeR" + i).GetComponent<RankRegistController>().setRegistTime(dayList[cnt]);
                GameObject.Find("RankStar" + i).GetComponent<RankStarController>().setRankStar(0);

                //ランキング星
                for (int j = 0; j < csvDatas.Count; j++)
                {
                    //ランキング星判定
                    if (float.Parse(csvDatas[j][0]) > rankTime)
                    {
                        // Each CSV row whose column 0 is greater than the time overwrites the star
                        // count, so the last matching row in file order wins. For example, rows
                        // 60,3 and 90,2 with a time of 50 end at 2 stars.
                        int rankStarNum = int.Parse(csvDatas[j][1]);
                        GameObject.Find("RankStar" + i).GetComponent<RankStarController>().setRankStar(rankStarNum);
                    }
                }

                //今回の記録ランクインの場合
                if (bFinish == false && rankTime == gameManager.GetResultTime() )
                {
                    //記録のタイマーを緑色に変える
                    bFinish = true;
                    GameObject.Find("TimerBaseR" + i).GetComponent<DisplayTimeController>().setColor(Color.green);
                }

            }
            cnt++;
        }

    }
}

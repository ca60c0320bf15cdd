/*
 * A trigger volume that, on the player's entry, fires whichever actions its public flags select:
 * goal effects with a blinking car light, a bomb attack, a spoken scenario, delayed particle
 * effects, or a car light color. The voice path steps through eventScenario, showing each line in
 * the balloon with its voice clip and waiting the clip length plus 0.2 s before the next. When the
 * lines run out, it stops the balloon, makes lyrics operable again and undoes BGM ducking. The
 * static eventName, shared by every instance, records which area is speaking, so entering another
 * voice area stops the earlier one from advancing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventArea : MonoBehaviour {

	public GameObject[] gobjEffectArray;
	public bool bGoalEffect = false;
	private bool bEventComplete = false;

	public bool bPlayVoice = false;
	/// <summary>
	/// Time left for the current line, set by SetScenario and counted down in Update.
	/// </summary>
	public float fBaloonWait;
	private float fBaloonTime = 3.0f;	//バルーンの消失時間

    private bool bNowPlaying;
    /// <summary>
    /// Static, so every instance shares it; each instance's Start also resets it to empty.
    /// </summary>
    private static string eventName = string.Empty;

    public bool bPlayEffect = false;
	public List<GameObject> gobjPlayEffectList = new List<GameObject>();
	/// <summary>
	/// Parallel to gobjPlayEffectList by index and needs at least as many entries. Delays count
	/// down in place.
	/// </summary>
	public List<float> fPlayEffectDelay;

	public bool bBombAttack = false;

	private bool bPlayEffectStart = false;

    public bool bLightColor = false;
    public Color LightColor;

    private GameManager gameManager;

	private CharaVoiceController uiCharaBaloon;

	private VoiceManager voiceManager;

    private BgmManager bgmManager;

    //台詞進行用
    private int scenarioNum = 0;

    /// <summary>
    /// Cast to int to index voiceManager.voiceList, so the order must match that list.
    /// </summary>
    public enum PERSON
    {
        ASUHARA,    //飛鳥原
        EULACIA,    //ｴｳﾚｶ
        IDA,        //井出先生
        LUCIA,      //ルシア
        NOBUCHIKA, //信親
        NOBUCHINA, //信長
        PATRICIA,   //パトリシア
        TANAKA,     //田中
        SYSTEM,     //システム
    }

	[Serializable]
	public class EventScenario
	{
		public float Time;
        public string word;
        public PERSON person;
        public int faciel;
        /// <summary>
        /// Added to the person's offset for the balloon call, and used directly as the index into
        /// that person's clip array for the wait time.
        /// </summary>
        public int voiceID;
	}

	[SerializeField]
	public EventScenario[] eventScenario;
    //デバッグ用
	public string strPlayVoiceText = "テストテキストを設定してください。";	//喋るボイスの文字列

    // Use this for initialization
	void Start () {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		uiCharaBaloon = GameObject.Find ("CharaVoiceBase").GetComponent<CharaVoiceController>();
		voiceManager = GameObject.Find ("GameManager").GetComponent<VoiceManager>();
        bgmManager = GameObject.Find("GameManager").GetComponent<BgmManager>();

		if (bGoalEffect) {
			foreach (GameObject gobjTmp in gobjEffectArray) {
				gobjTmp.SetActive (false);
			}
		}

		if (bPlayEffect) {
			foreach(GameObject gobjTmp in gobjPlayEffectList)
			{
				gobjTmp.SetActive(false);
			}
		}

		//自身の子Transformを取得し、MeshRendererを非表示に
		Transform childObjects = gameObject.GetComponentInChildren<Transform>();
		foreach (Transform child in childObjects)
		{
			child.GetComponent<MeshRenderer>().enabled = false;
		}

        bEventComplete = false;
        bPlayEffectStart = false;
        bNowPlaying = false;
        eventName = string.Empty;
	}

	// Update is called once per frame
	void Update () {

        // 再生中に別のイベントに遷移した時の処理
        if (bNowPlaying && eventName != gameObject.name)
        {
            bNowPlaying = false;
        }

        //バルーンが消えたタイミング
		if (bNowPlaying && bPlayVoice && uiCharaBaloon != null && uiCharaBaloon.IsVisible()) {
			fBaloonWait -= Time.deltaTime;
            if( fBaloonWait < 0.0f )
            {
                //次のセリフ
                if (false == SetScenario())
                {
                    //バルーンを止める
                    uiCharaBaloon.stop();

                    //歌詞表示を操作可能状態にする
                    gameManager.GetBgmManager().SetLyricVisible(true);

                    //音声の再生が完了するとフラグを切る
                    bNowPlaying = false;

                    //ダッカー処理-立ち去る場合に復帰する
                    bgmManager.Ducker(false);
                }
            }

		}

        // ボイス再生後に音響エフェクトを再生する場合
		if (bPlayEffect && bPlayEffectStart) {
			
			int i = 0;
			foreach (GameObject gobjTmp in gobjPlayEffectList) {
				fPlayEffectDelay [i] -= Time.deltaTime;
				// The activeSelf test makes each effect start once, since Start deactivated them
				// all.
				if (fPlayEffectDelay [i] < 0.0f && gobjTmp.activeSelf == false) {
					gobjTmp.SetActive (true);
					gobjTmp.GetComponent<ParticleSystem> ().Play ();
					fPlayEffectDelay [i] = 0.0f;
				}
				i++;
			}
		}
	}

    //台詞を行うためのシナリオを初期化
    private void InitScenario()
    {
        scenarioNum = 0;
    }

    //シナリオを進行させたら、trueを再び返す
    private bool SetScenario()
    {
        //台詞配列分回したらfalseを返す
        if (eventScenario.Length > scenarioNum)
        {
            //歌詞表示を操作不可状態にする
            gameManager.GetBgmManager().SetLyricVisible(false);
            // 喋らせる台詞
            uiCharaBaloon.playWithVoice2(eventScenario[scenarioNum].word, voiceManager.voiceList[(int)eventScenario[scenarioNum].person].offset + eventScenario[scenarioNum].voiceID, (int)eventScenario[scenarioNum].person, eventScenario[scenarioNum].faciel);//シナリオ開始
            // その台詞分だけ喋る
            fBaloonWait = voiceManager.voiceList[(int)eventScenario[scenarioNum].person].voice[eventScenario[scenarioNum].voiceID].length + 0.2f;

            scenarioNum++;

            return true;
        }
        return false;
    }

	//衝突判定処理
	void OnTriggerEnter(Collider other) {
		// bEventComplete is set only by the goal branch (when the car has a CarController), the
		// bomb, voice and light-color branches. An area that only plays effects can be entered
		// again.
		if (other.tag == "Player" && bEventComplete == false) {
            // イベント開始
            bNowPlaying = true;

            if ( bGoalEffect )
			{
				foreach (GameObject gobjTmp in gobjEffectArray) {
					gobjTmp.SetActive (true);
				}

				// カーコントローラからライトを点灯する
				if (other.gameObject.GetComponent<CarController> () != null) {
					other.gameObject.GetComponent<CarController> ().SetBlinkLight(true);
					bEventComplete = true;
				}
			}

			if (bBombAttack) {
				GameObject.Find ("PlayerCar").GetComponent<CarController> ().SetBombAttack(true);
				bEventComplete = true;
			}

			// 音声再生
			if (bPlayVoice) {
                if (uiCharaBaloon != null) {

                    //ダッカー処理
                    bgmManager.Ducker(true);

                    // Resets to the first line before playing it, so a scenario always starts from
                    // the beginning.
                    InitScenario();
                    SetScenario();

                    // 再生中のオブジェクトのインスタンスの名前を取得
                    eventName = gameObject.name;
		        }

                // １回しか再生しない
                bEventComplete = true;
            }

			// エフェクト再生
			if (bPlayEffect) {
				bPlayEffectStart = true;
			}

			// 車の背後に置いてるライトの色を変更する
			if (bLightColor) {
				GameObject.Find ("PlayerCar").GetComponent<CarController> ().SetPlayerCarLight(LightColor);
				bEventComplete = true;
			}
		}
	}
}

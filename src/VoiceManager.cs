/*
 * Turns named voice events into sound playback on top of the sound-effect player it inherits.
 * VoiceReq picks a random entry from the list for the event, converts its person and voice number
 * into one flat index through voiceList offsets, and plays that index as a sound effect. Update
 * counts down a global mute that blocks any request for muteSec seconds after an accepted one,
 * plus a per-event cooldown used only for wall hits. Start must run before VoiceReq, since it
 * finds the GameManager object.
 */
using UnityEngine;

// ボイスマネージャクラス
public class VoiceManager : SeManager
{
    /// <summary>
    /// Found by name in Start; VoiceReq plays through it.
    /// </summary>
    GameManager gameManager;

    [SerializeField]
    public VoiceList[] voiceList;   // ボイスリソース配列

    /// <summary>
    /// MAX is a count, not an event: it sizes chataVoice and bounds the loops over it.
    /// </summary>
    public enum VOICEREQ
    {
        NOWLOAD,
        TUTORIAL,
        START1,
        START2,
        HITCAR,
        KAMA,
        DEAD,
        WALL,
        STOP1,
        STOP2,
        STOP3,
        FINISH,
        RESULT,
        TITLE,
        MAX,
    }

    [SerializeField]
    public PlayList[] nowLoad;

    public PlayList[] tutorial;
    public PlayList[] start1;
    public PlayList[] start2;
    public PlayList[] hitCar;
    public PlayList[] kamaCar;
    public PlayList[] deadCar;
    public PlayList[] hitWall;
    public PlayList[] stopCar1;
    public PlayList[] stopCar2;
    public PlayList[] stopCar3;
    public PlayList[] finish;
    public PlayList[] result;
    public PlayList[] title;

    public float[] timePassList;

    /// <summary>
    /// Per-event cooldown seconds, indexed by VOICEREQ; only the WALL entry is ever raised above
    /// zero.
    /// </summary>
    float[] chataVoice = new float[(int)VOICEREQ.MAX];

    bool mute;
    float muteTime;

    /// <summary>
    /// Length of the global mute in seconds; with 0, the mute ends at the next Update, so only
    /// requests in the same frame are dropped.
    /// </summary>
    public float muteSec;

    //*******************************************
    // 再生リプエストを送る
    //*******************************************
    public void VoiceReq(VOICEREQ req)
    {
        if (mute)
        {
            return;
        }

        // Mute is set before the event is examined, so a wall request refused by its cooldown
        // below still starts the mute.
        mute = true;
        muteTime = muteSec;

        int sel = 0;
        int person = 0;
        int voice = 0;
        int offset = 0;
        switch (req)
        {
            case VOICEREQ.NOWLOAD:
                // Random.Range with integers excludes the upper bound, so sel runs 0 to Length-1;
                // each list must hold at least one entry, or the index fails.
                sel = UnityEngine.Random.Range(0, nowLoad.Length);

                person = (int)nowLoad[sel].person;

                voice = nowLoad[sel].voice;
                break;

            case VOICEREQ.TITLE:
                sel = UnityEngine.Random.Range(0, title.Length);

                person = (int)title[sel].person;

                voice = title[sel].voice;
                break;

            case VOICEREQ.TUTORIAL:
                sel = UnityEngine.Random.Range(0, tutorial.Length);

                person = (int)tutorial[sel].person;

                voice = tutorial[sel].voice;
                break;

            case VOICEREQ.START1:
                sel = UnityEngine.Random.Range(0, start1.Length);

                person = (int)start1[sel].person;

                voice = start1[sel].voice;
                break;

            case VOICEREQ.START2:
                sel = UnityEngine.Random.Range(0, start2.Length);

                person = (int)start2[sel].person;

                voice = start2[sel].voice;
                break;

            case VOICEREQ.HITCAR:
                sel = UnityEngine.Random.Range(0, hitCar.Length);

                person = (int)hitCar[sel].person;

                voice = hitCar[sel].voice;
                break;

            case VOICEREQ.KAMA:
                sel = UnityEngine.Random.Range(0, kamaCar.Length);

                person = (int)kamaCar[sel].person;

                voice = kamaCar[sel].voice;
                break;

            case VOICEREQ.DEAD:
                sel = UnityEngine.Random.Range(0, deadCar.Length);

                person = (int)deadCar[sel].person;

                voice = deadCar[sel].voice;
                break;

            case VOICEREQ.WALL:
                if (chataVoice[(int)VOICEREQ.WALL] > 0)
                {
                    return;
                }

                // Wall-hit lines are further limited to one per 3 seconds, counted down in Update.
                chataVoice[(int)VOICEREQ.WALL] = 3.0f;

                sel = UnityEngine.Random.Range(0, hitWall.Length);

                person = (int)hitWall[sel].person;

                voice = hitWall[sel].voice;
                break;

            case VOICEREQ.STOP1:
                sel = UnityEngine.Random.Range(0, stopCar1.Length);

                person = (int)stopCar1[sel].person;

                voice = stopCar1[sel].voice;
                break;

            case VOICEREQ.STOP2:
                sel = UnityEngine.Random.Range(0, stopCar2.Length);

                person = (int)stopCar2[sel].person;

                voice = stopCar2[sel].voice;
                break;

            case VOICEREQ.STOP3:
                sel = UnityEngine.Random.Range(0, stopCar3.Length);

                person = (int)stopCar3[sel].person;

                voice = stopCar3[sel].voice;
                break;

            case VOICEREQ.FINISH:
                sel = UnityEngine.Random.Range(0, finish.Length);

                person = (int)finish[sel].person;

                voice = finish[sel].voice;
                break;

            case VOICEREQ.RESULT:
                sel = UnityEngine.Random.Range(0, result.Length);

                person = (int)result[sel].person;

                voice = result[sel].voice;
                break;
        }

        // A request with no matching case, such as MAX, keeps person and voice at 0. Example:
        // person 1 with offset 10 and voice 2 gives index 12.
        offset = voiceList[person].offset + voice;

        gameManager.GetVoiceManager().PlayVoice(offset);
    }

    private void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        mute = false;
        muteTime = 0.0f;

        for (int i = 0; i < (int)VOICEREQ.MAX; i++)
        {
            chataVoice[i] = 0.0f;
        }
    }

    /// <summary>
    /// Counts both timers down by frame time; cooldowns are clamped at 0, matching the
    /// greater-than-zero check in VoiceReq.
    /// </summary>
    private void Update()
    {
        if (mute)
        {
            muteTime -= Time.deltaTime;
            if (muteTime <= 0.0f)
            {
                mute = false;
            }
        }

        for (int i = 0; i < (int)VOICEREQ.MAX; i++)
        {
            if (chataVoice[i] > 0.0f)
            {
                chataVoice[i] -= Time.deltaTime;
                if (chataVoice[i] < 0.0f)
                {
                    chataVoice[i] = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// ボイス再生
    /// </summary>
    /// <param name="charaID">キャラユニークID</param>
    /// <param name="voiceID">再生するボイスID</param>
    public void PlayVoice(int charaID, int voiceID)
    {
    }

    /// <summary>
    /// ボイス再生/SE流用
    /// </summary>
    public void PlayVoice( int nVoiceID )
    {
        // The flat index is handed to the inherited PlaySe unchanged.
        PlaySe(nVoiceID);
        return;
    }

    /// <summary>
    /// ボイス停止/SE流用
    /// </summary>
    public void StopAllVoice()
    {
        StopAllSe();
        return;
    }

    [System.Serializable]
    public class VoiceList
    {
        public string name;         // ボイスリソース識別名
        public AudioClip[] voice;    // ボイスリソース
        /// <summary>
        /// Index of this character's first line in the flat playback list; VoiceReq adds the line
        /// number to it.
        /// </summary>
        public int offset;
    }

    [System.Serializable]
    public class PlayList
    {
        /// <summary>
        /// Cast to int and used as the index into voiceList.
        /// </summary>
        public EventArea.PERSON person;
        public int voice;
    }

}

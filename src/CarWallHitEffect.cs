/*
 * Reacts to trigger contacts on a collider under a car, ignoring objects tagged Enemy or Finish.
 * Start gets the effect and sound managers from the GameManager object and the CarController from
 * the parent transform. On first contact the car is slowed, its camera shaken, the wall-hit sound
 * played and effect 1 spawned. While contact lasts, a lighter slowdown and shake and effect 2
 * repeat, limited by fSparkWait, which Update counts down.
 */
using UnityEngine;

public class CarWallHitEffect : MonoBehaviour
{
    private GameManager gameManager;                    //ゲーム管理
    private EffectManager cmpEffectManager;            //エフェクト管理
    private SeManager cmpSeManager;                    //音管理
    private CarController cmpCarController;			        //車の制御

    /// <summary>
    /// Sets the sign of the second Deceleration argument in OnTriggerStay: true passes -0.25 and
    /// false passes 0.25.
    /// </summary>
    public bool bRightSide;                             //左右判定
    private float fSparkWait = 0.2f;                    //更新遅延時間
 
    // Use this for initialization
    void Start ()
    {
        // Without a GameManager in the scene every reference stays null, and both trigger handlers
        // return at their gameManager check.
        if (GameObject.Find("GameManager") == null)
        {
            return;
        }
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();       //ゲーム管理
        cmpEffectManager = gameManager.GetEffectManager();    //エフェクト管理
        cmpSeManager = gameManager.GetSeManager();            //音管理
        cmpCarController = transform.parent.gameObject.GetComponent<CarController>();      //車の制御
    }
	
	// Update is called once per frame
	void Update ()
    {
        //更新遅延時間
        fSparkWait -= Time.deltaTime;
        // Clamping at -1 keeps the value small when there is no contact for a long time, and it
        // stays at or below zero, so the next stay fires at once.
        if (fSparkWait < -1.0f)
        {
            fSparkWait = -1.0f;
        }
    }

    //物理演算のあたり判定
    void OnTriggerEnter(Collider other)
    {
        if (gameManager == null)
        {
            return;
        }
        if (other.tag == "Enemy")
        {
            return;
        }
        else if (other.tag == "Finish")
        {
            return;
        }
        else
        {
            cmpCarController.Deceleration(0.5f, 0.0f);
            cmpCarController.ShakeCarCamera(0.2f, 1.0f);
            cmpSeManager.PlaySe(GameSetting.SeName.WALL_HIT);
            cmpEffectManager.GenerateEffectOneShot(1, transform.position);
        }
    }

    //物理演算のあたり判定(OnTriggerがOnの時)
    void OnTriggerStay(Collider other)
    {
        if (fSparkWait > 0.0f)
        {
            return;
        }
        // The wait restarts before the null and tag checks, so touching an Enemy or Finish object
        // also uses up the 0.2 second interval.
        fSparkWait = 0.2f;
        if (gameManager == null)
        {
            return;
        }
        if (other.tag == "Enemy")
        {
            return;
        }
        else if (other.tag == "Finish")
        {
            return;
        }
        else
        {
            if (bRightSide)
            {
                cmpCarController.Deceleration(0.9f, -0.25f);
            }
            else
            {
                cmpCarController.Deceleration(0.9f, 0.25f);
            }
            cmpCarController.ShakeCarCamera(0.1f, 1.0f);
            cmpEffectManager.GenerateEffectOneShot(2, transform.position);
        }
    }
}

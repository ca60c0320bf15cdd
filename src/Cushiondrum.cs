/*
 * Makes a cushion drum react to the player car. The first collision with an object tagged Player
 * pushes the drum's own Rigidbody with an explosion force at the contact point and plays the
 * wall-hit sound. bHit is only ever set to true, so every later collision does nothing.
 */
using UnityEngine;

/// <summary>
/// /クッション缶を制御する
/// </summary>
public class Cushiondrum : MonoBehaviour
{
    private bool bHit = false;
    private GameManager gameManager;
    // Use this for initialization
    void Start ()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update ()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        //ヒットしていなくてプレイヤーカーとぶつかったなら
        if (bHit == false)
        {
            if (collision.gameObject.tag == "Player")
            {
                // Only the first contact point is used, because bHit is set on it and the check
                // above skips the rest.
                foreach (ContactPoint point in collision.contacts)
                {
                    //ユニティちゃんの触ったポイントにヒットをtureにする
                    if (bHit == true)
                    {
                        continue;
                    }
                    else
                    {
                        bHit = true;
                    }

                    Rigidbody rb = GetComponent<Rigidbody>();
                    rb.AddExplosionForce(4000, point.point, 400);

                    gameManager.GetSeManager().PlaySe(GameSetting.SeName.WALL_HIT);
                }
            }
        }
    }
}

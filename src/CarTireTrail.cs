using UnityEngine;

public class CarTireTrail : MonoBehaviour
{
    private float fLifeTime;                 //痕の生成からの時間
    private float fLifeTimeMax = 10.0f;      //痕を消去するまでの時間

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        //親が無くなったら消去
        if (transform.parent == null)
        {
            // Only a trail detached from its car ages; ten seconds after detaching it destroys
            // itself.
            fLifeTime += Time.deltaTime;
            if (fLifeTime > fLifeTimeMax)
            {
                Destroy(this.gameObject);
            }
        }
    }
}

/*
 * Spins a tire about its local X axis in proportion to the PlayerCar's CarController move speed,
 * at 1200 degrees per second per unit of speed. Right tires use the negative sign, so they turn
 * opposite to left ones.
 */
using UnityEngine;

public class TireRotate : MonoBehaviour {

    public bool bRightTire; //右タイヤならtrue
    private CarController cmpControl = null;

	// Use this for initialization
	void Start () {
        cmpControl = GameObject.Find("PlayerCar").gameObject.GetComponent<CarController>();
	}
	
	// Update is called once per frame
	void Update () {
        float fCarSpeed = cmpControl.GetMoveSpeed();
        if (bRightTire)
        {
                transform.Rotate(-1200 * fCarSpeed * Time.deltaTime, 0, 0);
        }
        else
        {
            transform.Rotate(1200 * fCarSpeed * Time.deltaTime, 0, 0);
        }
    }
}

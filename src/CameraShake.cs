/*
 * Jitters this object around the CameraTransform object for a set time: Play arms the shake, and
 * each CameraShakeUpdate call moves back onto that object, counts the time down and adds a random
 * X/Y offset until the time runs out.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

	// UnityEngine *****************************************************
	private bool bShake;

	private float fShakePower = 0.01f;
    private float fShakeTime;
	private GameObject gobjCamera;

	// Use this for initialization
	void Start () {
		gobjCamera = GameObject.Find("CameraTransform").gameObject;
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void CameraShakeUpdate() {

		if ( bShake == true ) {
			// 毎フレームにカメラの座標を変更する
			transform.position = gobjCamera.transform.position;

			fShakeTime -= Time.deltaTime;	// 時間を減らす
			float pX = 0.0f;
			float pY = 0.0f;
			
			// Offsets are scaled by frame time, so a power of 0.5 at 0.02 s per frame stays within
			// ±0.01.
			pX = Random.Range( fShakePower * -1, fShakePower * 1) * Time.deltaTime;
			pY = Random.Range( fShakePower * -1, fShakePower * 1) * Time.deltaTime;

			if( fShakeTime < 0.0f )
			{
				fShakeTime = 0.0f;
			}

			if( fShakeTime > 0.01f)
			{
				transform.position = new Vector3(transform.position.x + pX, transform.position.y + pY, transform.position.z);
			}else
			{
				transform.position = gobjCamera.transform.position;
				bShake = false;
			}
		}
	}

	public void Play(float fTime,float fPower ) {
		if ( bShake == false ) {
			bShake = true;
			fShakeTime = fTime;
			fShakePower = fPower;
			}
	}
}

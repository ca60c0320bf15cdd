/*
 * Spins an object around the player car once started: after Play, each AutoRotateCameraUpdate call
 * moves this transform to the car's position and turns it about its Y axis. Start must run first,
 * since it looks up the car and camera objects by name.
 */
using UnityEngine;

public class AutoCameraRotate : MonoBehaviour {

	// UnityEngine *****************************************************
	private bool bAutoRotate;
	private GameObject gobjPlayerCar;
	private GameObject gobjMainCamera;
	// Use this for initialization
	void Start () {
		bAutoRotate = false;
        gobjPlayerCar = GameObject.Find("PlayerCar").gameObject;
        gobjMainCamera = GameObject.Find("Main Camera").gameObject;
	}
	
	// Update is called once per frame
	void Update () {        
		
	}

	public void AutoRotateCameraUpdate() {
		if ( bAutoRotate == true ) {
			// The pivot follows the car on every call, so the turn stays centred on the car even
			// while it moves.
			transform.position = new Vector3(gobjPlayerCar.transform.position.x,gobjPlayerCar.transform.position.y,gobjPlayerCar.transform.position.z);
			float fRotateSpeed = -40.0f;
			// Scaling by frame time gives -40 degrees per second; at 0.02 s per frame that is -0.8
			// degrees per call.
			float fSpeed = Time.deltaTime * fRotateSpeed;
			transform.Rotate(0.0f,fSpeed,0.0f);
		}
	}

	public void Play() {
		bAutoRotate = true;
	}

	// method **********************************************************
	private void RayHitGameObject() {
		Vector3 v3Direction = gobjPlayerCar.transform.position - gobjMainCamera.transform.position;
		float fDistance = v3Direction.magnitude;
		Vector3 v3NormalizeDirection =  v3Direction / fDistance;
		Debug.DrawRay(gobjMainCamera.transform.position, v3NormalizeDirection * 15f, Color.blue);
		RaycastHit[] rchitObjects = Physics.RaycastAll(gobjMainCamera.transform.position, v3NormalizeDirection, 30f ); // 何らかの不具合でオブジェクトの範囲外に出た場合を考慮して着弾点に行くLayを検証
		foreach( RaycastHit rchitObject in rchitObjects){
			if (rchitObject.collider.tag != "Player" ) { // 自車
				rchitObject.collider.gameObject.SetActive( false ); // あたったオブジェクトを非表示
		    }
		}
	}
}

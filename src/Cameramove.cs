/*
 * Makes this object trail the CameraTransform object: Start snaps to its position and rotation,
 * then each CameraMoveUpdate call follows it while SetCameraMove leaves it enabled.
 */
using UnityEngine;

public class Cameramove : MonoBehaviour {

	// UnityEngine *****************************************************
	private GameObject gobjCameraTransform;
	private bool bActive = true; // ループ再生の場合はUpdateをfalseにする必要があるので


	// Use this for initialization
	void Start () {
        gobjCameraTransform = GameObject.Find("CameraTransform").gameObject;

		transform.position = new Vector3(gobjCameraTransform.transform.position.x,gobjCameraTransform.transform.position.y,gobjCameraTransform.transform.position.z);
		transform.rotation = Quaternion.Euler(gobjCameraTransform.transform.eulerAngles.x,gobjCameraTransform.transform.eulerAngles.y,gobjCameraTransform.transform.eulerAngles.z);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void CameraMoveUpdate() {
		if ( bActive == true ) {
			Vector3 pos = Vector3.Lerp(transform.position, gobjCameraTransform.transform.position, 5.0f * Time.deltaTime);
			// X and Z are copied straight from the target; only height is eased, closing 5 × frame
			// time of the gap, for example a tenth of it at 0.02 s per frame.
			transform.position = new Vector3(gobjCameraTransform.transform.position.x,pos.y,gobjCameraTransform.transform.position.z);
			// Rotation eases toward the target by the same factor.
			transform.rotation = Quaternion.Lerp(transform.rotation,gobjCameraTransform.transform.rotation,5.0f * Time.deltaTime);
		}
	}

	public void SetCameraMove(bool bFlag) {
		bActive = bFlag;
	}
}

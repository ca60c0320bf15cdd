using UnityEngine;

/// <summary>
/// Simple arrow-key car: only one key is acted on per frame, and it is then aligned to and dropped
/// onto the surface below TrackBalance.
/// </summary>
public class PlayerCar : MonoBehaviour {
	private Transform CenterOfBalance;

	// Use this for initialization
	void Start () {
		CenterOfBalance = GameObject.Find("TrackBalance").transform;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.LeftArrow)) {
			transform.Rotate(new Vector3(0.0f, -3.0f, 0.0f), Space.Self);
		}else
		if(Input.GetKey(KeyCode.RightArrow)){
			transform.Rotate(new Vector3(0.0f, 3.0f, 0.0f), Space.Self);
		}else
		if(Input.GetKey(KeyCode.UpArrow)){
			transform.position = transform.position + (transform.forward * 30.0f) * Time.deltaTime ;
		}else
		if(Input.GetKey(KeyCode.DownArrow)){
			transform.position = transform.position - (transform.forward * 30.0f) * Time.deltaTime ;
		}
		// 接地面を調べる
		RaycastHit hit;
		if (Physics.Raycast(CenterOfBalance.position, -transform.up, out hit, Mathf.Infinity))
		{
			// 表面との法線をもとに回転量を求める
			Quaternion rotation = Quaternion.FromToRotation(transform.up, hit.normal);

			// プレイヤーを回転させる
			transform.rotation = rotation * transform.rotation;

				// 下方向は落下させておく
				if(hit.distance > 0.05f){
					// Beyond 0.05 units above the surface it is dropped by gravity times the frame
					// time each frame.
					transform.position = transform.position + -transform.up * Physics.gravity.magnitude * Time.deltaTime;
				}
		}
	}
}

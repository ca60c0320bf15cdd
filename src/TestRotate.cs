using UnityEngine;
using WindowsInput;

public class TestRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		// Moves forward ten units per second and turns ten degrees per second while an arrow is
		// held.
		Vector3 velocity = Vector3.forward * Time.deltaTime * 10.0f;

		transform.Translate (velocity);

		if (WinInput.GetKey (KeyCode.RightArrow)) {
			transform.Rotate( 0, (Time.deltaTime * 10.0f), 0);
		}
		if (WinInput.GetKey (KeyCode.LeftArrow)) {
			transform.Rotate( 0, (Time.deltaTime * -10.0f), 0);
		}

	}
}

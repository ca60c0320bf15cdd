using UnityEngine;

using WindowsInput;

/// <summary>
/// Turns the object one degree per frame with the arrow keys through WinInput.
/// </summary>
public class ModelCheck : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (WinInput.GetKey(KeyCode.RightArrow)) {
			transform.Rotate(0.0f, 1.0f, 0.0f);
		}
		if(WinInput.GetKey(KeyCode.LeftArrow)){
			transform.Rotate(0.0f, -1.0f, 0.0f);
		}
    }
}

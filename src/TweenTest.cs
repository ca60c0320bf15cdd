using UnityEngine;

/// <summary>
/// Moves this object along MovingPathTest over 20 seconds with an easeOutSine ease.
/// </summary>
public class TweenTest : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// パスに沿って移動させる
		iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath("MovingPathTest"), "time", 20, "easetype", iTween.EaseType.easeOutSine));
	}

	// Update is called once per frame
	void Update () {
	
	}
}

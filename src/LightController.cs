/*
 * Pulses the attached Light's range between rangeMin and rangeMax by one unit per step, stepping
 * every displayFrameMax+1 frames.
 */
using UnityEngine;

public class LightController : MonoBehaviour {
	Light lgtGoal;		//照明

	bool scalingRangeFlag = false;		//照明の範囲を大きくするか小さくするか
	public float rangeMin = 0.0f;
	public float rangeMax = 0.0f;
	float nowRange;

	int frameCount = 0;
	public int displayFrameMax = 0;

	void Start () {
		lgtGoal = GetComponent<Light> ();
		nowRange = lgtGoal.range;
	}
	
	void Update () {
		frameCount += 1;

		//range（照射距離）を変更する
		if(frameCount > displayFrameMax){
			// This starts false, so the range shrinks first. At each bound the range is clamped
			// and the direction flips.
			if(scalingRangeFlag){
				nowRange += 1.0f;

				if(nowRange > rangeMax){
					scalingRangeFlag = false;
					nowRange = rangeMax;
				}
			}else{
				nowRange -= 1.0f;

				if(nowRange < rangeMin){
					scalingRangeFlag = true;
					nowRange = rangeMin;
				}
			}

			//反映
			lgtGoal.range = nowRange;

			frameCount = 0;
		}
	}
}

using UnityEngine;

public class CarAutoDrive : MonoBehaviour {

    // 前方向は　Transform.forward

    // UnityEngine *****************************************************
    // リジッドボディを持たせると安定しないので直接動かしている
    private GameObject gobjRayPoint; // レイを飛ばす基点になるオブジェクトのゲームオブジェクト コライダや当たり判定コンポーネントを持たせないこと

    private bool bAuto;

	// Use this for initialization
	void Start () {
        // Requires a child named "RayPoint"; without it Start throws.
        gobjRayPoint = this.gameObject.transform.Find("RayPoint").gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		if ( bAuto == true ) {
			// レイを飛ばして距離を図る
			float fLength1;
			// 基点から自車に対して30mの距離に入る直線があるか
			fLength1 = SimpleRayCaster.RayCaster.CheckRayCastDistance(gobjRayPoint.transform.position,   gameObject.transform.right, 30.0f);
			float fLength2;
			// 基点から自車30mの距離に入る直線があるか
			fLength2 = SimpleRayCaster.RayCaster.CheckRayCastDistance(gobjRayPoint.transform.position,  gameObject.transform.right  * -1, 30.0f);
			// 左右でそれぞれ何mの距離に物体があるか検証し回転するかを決める
			// 左右で同じ距離に物体があれば回転しない
			float fDistance = fLength1 - fLength2;
			// Both tests can pass: for a difference between -5 and 5 the two turns cancel, at -5
			// or below the car turns -1 degree, at 5 or above +1 degree per frame.
			if ( fDistance < 5.0f ) { // 左側への距離が近い　右に回転
				// Turns a fixed degree per frame, so the steering rate depends on frame rate.
				transform.Rotate(0, -1.0f, 0);
			}
			if ( fDistance > -5.0f ) { // 右側への距離が近い　左側に回転
				transform.Rotate(0, 1.0f, 0);
			}
		}
	}

	public void SetAutoDrive(bool bFlag){
		bAuto = bFlag; // セットされたら左右の距離から目標地点へ車の回転で誘導
	}
}

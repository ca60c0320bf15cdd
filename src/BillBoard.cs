using UnityEngine;

//3D世界に2Dのテクスチャーを貼り付けて描画する
public class BillBoard : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // 視点座標を取得する
        Vector3 camera_position = Camera.main.transform.position;

        // Uses this object's own height so it turns only about its vertical axis.
        camera_position.y = this.transform.position.y;

        // ビルボードの向きを視点の方向に向ける
        transform.LookAt(camera_position);
    }
}

using UnityEngine;

namespace SimpleRayCaster
{
    //レイキャスト
    public class RayCaster : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }
        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Empty; calling it does nothing.
        /// </summary>
        public static void raytest()
        {

        }


        /// <summary>
        /// 指定方向に伸ばしたレイが、指定距離になにかに当たったかをチェック
        /// </summary>
        /// <param name="v3RayPoint">レイの発射地点</param>
        /// <param name="v3RayVector">レイの伸ばすベクトル</param>
        /// <param name="fDistance">レイキャストの距離</param>
        /// <returns>レイキャストしたらtrue</returns>
        public static bool CheckRayCastHit(Vector3 v3RayPoint, Vector3 v3RayVector, float fDistance)
        {
            //戻り値
            bool bResult = false;

            //レイを飛ばす
            if (CheckRayCast(v3RayPoint, v3RayVector, fDistance).collider == null)
            {
                //なにもぶつからなかった
                bResult = false;
            }
            else
            {
                //なにかにぶつかった
                bResult = true;
            }

            // True when Physics.Raycast reports any collider within fDistance from v3RayPoint
            // along v3RayVector.
            return bResult;
        }

        /// <summary>
        /// 指定方向に伸ばしたレイが、指定距離になにかに当たったかをチェックし、そこまでの距離を返す
        /// </summary>
        /// <param name="v3RayPoint">レイの発射地点</param>
        /// <param name="v3RayVector">レイの伸ばすベクトル</param>
        /// <param name="fDistance">レイキャストの距離</param>
        /// <returns>当たった地点までの距離</returns>
        public static float CheckRayCastDistance(Vector3 v3RayPoint, Vector3 v3RayVector, float fDistance)
        {
            //戻り値
            float fResult = 99999.0f;

            //レイを飛ばす
            if (CheckRayCast(v3RayPoint, v3RayVector, fDistance).collider == null)
            {
                //なにもぶつからなかった
                fResult = 99999.0f;
            }
            else
            {
                //なにかにぶつかった
                fResult = CheckRayCast(v3RayPoint, v3RayVector, fDistance).distance;
            }

            // 99999 stands for no hit within fDistance, so it is always larger than any distance a
            // real hit returns here.
            return fResult;
        }

        /// <summary>
        /// 指定方向に伸ばしたレイが、指定距離になにかに当たったかをチェックし
        /// そこのタグ名を返す
        /// </summary>
        /// <param name="v3RayPoint">レイの発射地点</param>
        /// <param name="v3RayVector">レイの伸ばすベクトル</param>
        /// <param name="fDistance">レイキャストの距離</param>
        /// <returns>レイキャストした場所のタグ名</returns>
        public static string CheckRayCastColliderTag(Vector3 v3RayPoint, Vector3 v3RayVector, float fDistance)
        {
            //レイを飛ばす
            if (CheckRayCast(v3RayPoint, v3RayVector, fDistance).collider == null)
            {
                //なにもぶつからなかった
                return "NONE";
            }
            else
            {
                //なにかにぶつかった
                return CheckRayCast(v3RayPoint, v3RayVector, fDistance).collider.tag;
            }
        }

        /// <summary>
        /// 指定方向に伸ばしたレイをそのままリターンする
        /// </summary>
        /// <param name="v3RayPoint">レイの発射地点</param>
        /// <param name="v3RayVector">レイの伸ばすベクトル</param>
        /// <param name="fDistance">レイキャストの距離</param>
        /// <returns>レイキャスト結果</returns>
        public static RaycastHit CheckRayCast(Vector3 v3RayPoint, Vector3 v3RayVector, float fDistance)
        {
            //戻り値
            RaycastHit hit;

            //ベクトル方向にレイを飛ばす
            if (Physics.Raycast(v3RayPoint, v3RayVector, out hit, fDistance))
            {
            }

            // When nothing is hit, hit stays default with a null collider, which is why each
            // helper checks collider before reading distance or tag. Every call casts again
            // against the scene as it is now.
            return hit;
        }
    }
}

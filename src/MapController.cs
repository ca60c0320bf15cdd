/*
 * Scrolls the road map image vertically by how far the player car moved along z since the last
 * update that had cars.
 */
using UnityEngine;

public class MapController : MonoBehaviour
{
    /// <summary>
    /// Starts at the zero vector, so the first update moves the map by the player's whole z
    /// position.
    /// </summary>
    private Vector3 beforePlayerPosition;	//前フレーム自分の場所
    private GameObject playerCar;
    private GameObject enemyCar;
    private GameObject roadMap;
    private RectTransform mapRectTransform;
    private bool startPositionCheckFlag = true;
    public float courseDistance = 100000;
    // Use this for initialization
    void Start()
    {
        roadMap = GameObject.Find("RoadMap");
        mapRectTransform = roadMap.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (playerCar != null && enemyCar != null)
        {
            Vector3 playerPosition = playerCar.transform.position;
            Vector3 enemyPosition = enemyCar.transform.position;

            if (startPositionCheckFlag)
            {
                startPositionCheckFlag = false;
            }

            // If the player's z goes from 10 to 11, the map moves down 1 unit in world space.
            float deltaDistance = playerPosition.z - beforePlayerPosition.z;

            //　ページ全体を移動させる
            mapRectTransform.position = mapRectTransform.position - new Vector3(0f, deltaDistance, 0f);


            beforePlayerPosition = playerPosition;
            //毎回リセットして値をとっておく
            playerCar = null;
            enemyCar = null;
        }
    }

    public void setCar(GameObject player, GameObject enemy)
    {
        playerCar = player;
        enemyCar = enemy;
    }
}

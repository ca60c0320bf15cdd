using UnityEngine;

public class MeterController : MonoBehaviour
{
    public float maxSpeedAngle;
    private GameObject needle;
    private RectTransform rectTransform;
    // Use this for initialization
    void Start()
    {
        needle = GameObject.Find("MeterNeedle");
        rectTransform = needle.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //引数
    //速度、最短０～100最長  float:0～1.f
    public void setNeedle(float position)
    {
        // The angle is linear in position. For example, 0.5 with maxSpeedAngle 240 gives 120
        // degrees about z. This sets the world rotation, so any parent rotation is overridden.
        float angle = position * maxSpeedAngle;
        Vector3 targetAngle = new Vector3(0, 0, angle);
        rectTransform.rotation = Quaternion.Euler(targetAngle);
    }
}

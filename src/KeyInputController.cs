/*
 * Keyboard test driver for the HUD. U and D step the meter needle, T and R start and stop the
 * timer, A moves the two cars one unit apart along z and passes them to the map, and L and M start
 * and stop the loading animation. Its objects are found by name in Start, so they must exist in
 * the scene.
 */
using UnityEngine;

public class KeyInputController : MonoBehaviour
{
    /// <summary>
    /// Step for each U or D press. The range is clamped to 0..1, so with 0.25 four presses go from
    /// empty to full.
    /// </summary>
    public float unitWidth;

    private float meterRange;

    private GameObject meter;
    private MeterController meterController;
    private GameObject timer;
    private DisplayTimeController displayTimeController;
    private GameObject map;
    private MapController mapController;

    private GameObject playerCar;
    private GameObject enemyCar;

    private GameObject loading;
    private LoadingWaitController loadingWaitController;
    // Use this for initialization
    void Start()
    {
        meter = GameObject.Find("MeterBase");
        meterController = meter.GetComponent<MeterController>();
        timer = GameObject.Find("TimerBase");
        displayTimeController = timer.GetComponent<DisplayTimeController>();
        map = GameObject.Find("MapBase");
        mapController = map.GetComponent<MapController>();
        playerCar = GameObject.Find("PlayerCar");
        enemyCar = GameObject.Find("EnemyCar");

        loading = GameObject.Find("LoadingBase");
        loadingWaitController = loading.GetComponent<LoadingWaitController>();
    }

    // Update is called once per frame
    void Update()
    {
        // The else-if chain handles at most one key per frame.
        if (Input.GetKeyDown(KeyCode.U))
        {
            meterRange += unitWidth;
            if (meterRange > 1f)
            {
                meterRange = 1f;
            };
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            meterRange -= unitWidth;
            if (meterRange < 0f)
            {
                meterRange = 0f;
            };
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            displayTimeController.setTimerWorking(true);
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            displayTimeController.setTimerWorking(false);
        }
        else if (Input.GetKeyDown(KeyCode.A))
        {
            playerCar.transform.position = playerCar.transform.position + new Vector3(0, 0, 1f);
            enemyCar.transform.position = enemyCar.transform.position - new Vector3(0, 0, 1f);
            mapController.setCar(playerCar, enemyCar);
        }
        else if (Input.GetKeyDown(KeyCode.L))
        {
            loadingWaitController.play();
        }
        else if (Input.GetKeyDown(KeyCode.M))
        {
            loadingWaitController.stop();
        }

        // The needle is set every frame, not only on key presses.
        meterController.setNeedle(meterRange);
    }
}

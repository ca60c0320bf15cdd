/*
 * Plays a two-stage arrival effect on two UI images. After play() makes the CanvasGroup visible,
 * Update advances the first image once every displayFrameMax+1 frames, raising its alpha by 0.1
 * and shrinking its scale from startScale toward 1. Only once the first image is fully opaque at
 * scale 1 does the second image run the same fade-and-shrink. When both are done, the arrival
 * sound plays once and the animation stops. Start must run before play, because play uses the
 * CanvasGroup that Start fetches.
 */
using UnityEngine;

using UnityEngine.UI;

using WindowsInput;

public class ArrivalAnimationController : MonoBehaviour {

	// アニメーション再生中
	private bool isAnimationPlaying;
	// 全体の透明度
	private CanvasGroup cgArrivalBase;
	/// <summary>
	/// Scale lost per animation step, one tenth of startScale; with startScale 100 each step
	/// shrinks the image by 10.
	/// </summary>
	private float interpolationArrival01Scale;
	private float interpolationArrival02Scale;
    /// <summary>
    /// Read only in Start, so changing it afterwards does not alter a running animation.
    /// </summary>
    public float startScale = 100;

	/// <summary>
	/// Next scale to apply. It starts one step below startScale because Start already set the image
	/// to startScale, so with 100 the first step applies 90.
	/// </summary>
	private float nowArrival01Scale;
	private float nowArrival02Scale;

	private float interpolationArrival01Alpha;
	private float interpolationArrival02Alpha;

	private GameObject objArrival01;
	private GameObject objArrival02;
	private RectTransform rectArrival01;
	private RectTransform rectArrival02;
	private Image imgArrival01;
	private Image imgArrival02;

	private bool arrival01FinishFlag;
	private bool arrival02FinishFlag;

	/// <summary>
	/// A step runs only when frameCount exceeds this, and frameCount then resets to 0, so a step
	/// happens every displayFrameMax+1 frames; 0 means every frame.
	/// </summary>
	public int displayFrameMax;
	private int frameCount;

	private GameManager gameManager;

	// Use this for initialization
	void Start () {
		// フラグ初期化
		isAnimationPlaying = false;

		// 指定の状態を格納する
		cgArrivalBase = GetComponent<CanvasGroup>();
		// 透明度0
		cgArrivalBase.alpha = 0.0f;

		// 指定のオブジェクトを検索してコンポーネント取得
		objArrival01 = GameObject.Find("Arrival01");
		objArrival02 = GameObject.Find("Arrival02");
		rectArrival01 = objArrival01.GetComponent<RectTransform>();
		rectArrival02 = objArrival02.GetComponent<RectTransform>();

		// 大きいサイズにしてから小さくするアニメーション
		rectArrival01.localScale = new Vector3(startScale, startScale, 1.0f);
		rectArrival02.localScale = new Vector3(startScale, startScale, 1.0f);

		// 補正値設定しておく
		interpolationArrival01Scale = startScale / 10.0f;
		interpolationArrival02Scale = startScale / 10.0f;
		nowArrival01Scale = startScale - interpolationArrival01Scale;
		nowArrival02Scale = startScale - interpolationArrival02Scale;

		// Imageの透明度を指定するためにコンポーネント取得
		imgArrival01 = objArrival01.GetComponent<Image>();
		imgArrival02 = objArrival02.GetComponent<Image>();

		// 透明度初期値
		interpolationArrival01Alpha = 0.0f;
		interpolationArrival02Alpha = 0.0f;
		imgArrival01.color = new Color(1.0f, 1.0f, 1.0f, interpolationArrival01Alpha);
		imgArrival02.color = new Color(1.0f, 1.0f, 1.0f, interpolationArrival02Alpha);

		// フラグ初期化
		arrival01FinishFlag = false;
		arrival02FinishFlag = false;

		// フレームカウント
		frameCount = 0;

		// Requires an object named GameManager carrying a GameManager component, used later for
		// the arrival sound.
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
	}
	
	// Update is called once per frame
	void Update () {
		// アニメーション中
		if (isAnimationPlaying) {
			// フレームカウント
			frameCount++;
			// カウンタ一定以上になったので演出フレーム開始
			if (frameCount > displayFrameMax) {
				// フレームカウント初期化
				frameCount = 0;

				// 段々見えてくる
				imgArrival01.color = new Color(1.0f, 1.0f, 1.0f, interpolationArrival01Alpha);
				// 段々不透明にしていく
				interpolationArrival01Alpha += 0.1f;
				// Clamp so the exact test against 1.0f below becomes reachable, since repeated
				// float additions of 0.1f need not land exactly on 1.
				if (interpolationArrival01Alpha > 1.0f) {
					interpolationArrival01Alpha = 1.0f;
				}

				// 大きいサイズから小さいサイズに移行していく演出
				rectArrival01.localScale = new Vector3(nowArrival01Scale, nowArrival01Scale, 1.0f);
				// 段々小さくしていく
				nowArrival01Scale -= interpolationArrival01Scale;
				// With startScale 100 the applied scale goes 90, 80 … 10, then 0 is clamped to 1,
				// so the image ends at its natural size.
				if (nowArrival01Scale < 1.0f) {
					nowArrival01Scale = 1.0f;
				}

				// 完了フラグ
				if (interpolationArrival01Alpha == 1.0f && nowArrival01Scale == 1.0f) {
					// Once the first image's values are clamped they stay at 1, so this branch
					// runs on every later step and advances the second image one step each time.
					arrival01FinishFlag = true;

					// 0 が終わったので 1 の開始
					// 段々見えてくる
					imgArrival02.color = new Color(1.0f, 1.0f, 1.0f, interpolationArrival02Alpha);
					// 段々不透明にしていく
					interpolationArrival02Alpha += 0.1f;
					if (interpolationArrival02Alpha > 1.0f) {
						interpolationArrival02Alpha = 1.0f;
					}

					// 大きいサイズから小さいサイズに移行していく演出
					rectArrival02.localScale = new Vector3(nowArrival02Scale, nowArrival02Scale, 1.0f);
					// 段々小さくしていく
					nowArrival02Scale -= interpolationArrival02Scale;
					if (nowArrival02Scale < 1.0f) {
						nowArrival02Scale = 1.0f;
					}
				}

				// 完了フラグ
				if (interpolationArrival02Alpha == 1.0f && nowArrival02Scale == 1.0f && arrival01FinishFlag) {
					// The branch above applies the alpha from before its increment, so this
					// reapplies the clamped 1.0 and leaves the second image fully opaque.
					imgArrival02.color = new Color(1.0f, 1.0f, 1.0f, interpolationArrival02Alpha);
					arrival02FinishFlag = true;
				}

				// 正常レース終了
				if (arrival01FinishFlag && arrival02FinishFlag) {
					// Clearing isAnimationPlaying right after this call stops all further Update
					// work, so the sound plays only once.
					gameManager.GetSeManager().PlaySe(GameSetting.SeName.ARRIVAL);

					// 再生フラグを切りゲームマネージャへと制御を渡す
					isAnimationPlaying = false;

				}
			}
		}
	}

	// 再生開始
	public void play(){
		// 透明度1
		cgArrivalBase.alpha = 1.0f;

		// 再生フラグ
		isAnimationPlaying = true;
	}
}

/*
 * Plays a logo intro. After a short wait, the camera background eases to the developer colour and
 * the developer logo fades in. Then either a switch to the publisher logo and colour follows, or a
 * fade-out that starts a camera fade and loads the StartMenu scene. Update and the transition
 * coroutines share currentLogoState: each coroutine keeps it at transition while it runs and sets
 * the next state only after logoInputLockTime, so a key press or the auto-advance timer can start
 * just one transition at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CompanyLogosMenu : MonoBehaviour {

	public CanvasGroup devCanvasGroup;
	public Color devBgColor;
	public CanvasGroup pubCanvasGroup;
	public Color pubBgColor;

	public Camera sceneCamera;
	public CameraFade cameraFadeScript;

	public RawImage publisherLogo;
	public Text publishedText;
	public Text collaborationText;

	public float sceneStartWaitTime = 0.5f;
	public float bgLerpTime = 0.5f;
	public float logoLerpTime = 0.5f;
	public float logoInputLockTime = 0.5f;
		
	/// <summary>
	/// Seconds a logo stays before it advances on its own. Start picks fastInputTimer when the
	/// publisher logo follows and slowInputTimer when only the developer logo is shown.
	/// </summary>
	public float fastInputTimer = 0.5f;
	public float slowInputTimer = 1f;
	private float logoInputTimerTarget;

	public bool showPublisher = true;

	private enum LogoState{developer, publisher, transition}
	private LogoState currentLogoState;

	private float logoTimer;

	public bool simulateMobilePlatform;

	/// <summary>
	/// Starts with both logos invisible and the background at the developer colour, so
	/// LogoTransitionIn only has to fade them in. The logo is scaled to a quarter below a 0.75
	/// width-to-height ratio; for example, 1080x1920 gives 0.5625.
	/// </summary>
	void SetUpScene () {
		sceneCamera.backgroundColor = devBgColor;
		devCanvasGroup.alpha = 0;
		pubCanvasGroup.alpha = 0;

		bool isStandAlone = IsPlatformStandalone(!simulateMobilePlatform);
		print("isPlatformStandalone = " + isStandAlone);
		// standalone = published version
		publishedText.gameObject.SetActive(isStandAlone);
		// mobile = collaboration version
		collaborationText.gameObject.SetActive(!isStandAlone);

		// scale down logo if on a portrait screen
		float aspect = (float)Screen.width/Screen.height;
		if (aspect < 0.75f) {
			publisherLogo.rectTransform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		}
	}
	
	void Start () {
		SetUpScene();

		currentLogoState = LogoState.transition;

		if (showPublisher) {
			logoInputTimerTarget = fastInputTimer;
		} else {
			logoInputTimerTarget = slowInputTimer;
		}

		StartCoroutine(LogoTransitionIn(devCanvasGroup, devBgColor, LogoState.developer, sceneStartWaitTime));
	}

	void Update () {
		if (currentLogoState == LogoState.developer || currentLogoState == LogoState.publisher) {
			logoTimer = logoTimer + Time.deltaTime;

			// A key press skips the wait. logoTimer is cleared below so the next logo gets its
			// full time after its own fade-in.
			if (Input.anyKeyDown || logoTimer >= logoInputTimerTarget) {
				if (showPublisher && currentLogoState == LogoState.developer) {
					StartCoroutine(LogoTransitionSwitch(devCanvasGroup, pubCanvasGroup, pubBgColor, LogoState.publisher));
				} else if (showPublisher) {
					StartCoroutine(LogoTransitionOut(pubCanvasGroup));
				} else {
					StartCoroutine(LogoTransitionOut(devCanvasGroup));
				}
				logoTimer = 0;
				currentLogoState = LogoState.transition;
			}
		}
	}

	IEnumerator LogoTransitionIn (CanvasGroup targetCanvasGroup, Color targetBgColor, LogoState setToState, float startWaitTime = 0) {
		yield return new WaitForSeconds(startWaitTime);

		Color startBackgroundColor = sceneCamera.backgroundColor;

		float t = 0;
		// BG Color lerp
		while (t < 1) {
			// t grows by the frame's share of bgLerpTime, so 0.5 s at 60 fps takes about 30
			// frames. SmoothStep clamps t, so the overshoot on the last frame lands exactly on the
			// target colour.
			t += Time.deltaTime/bgLerpTime;
			sceneCamera.backgroundColor = Color.Lerp(startBackgroundColor, targetBgColor, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}
		
		// Logo lerp
		t = 0;
		while (t < 1) {
			t += Time.deltaTime/logoLerpTime;
			targetCanvasGroup.alpha = Mathf.Lerp(0, 1, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}

		yield return new WaitForSeconds(logoInputLockTime);

		currentLogoState = setToState;
	}

	IEnumerator LogoTransitionSwitch (CanvasGroup currentCanvasGroup, CanvasGroup targetCanvasGroup, Color targetBgColor, LogoState setToState) {

		Color startBackgroundColor = sceneCamera.backgroundColor;

		// Logo 1 lerp OUT
		float t = 0;
		while (t < 1) {
			t += Time.deltaTime/logoLerpTime;
			currentCanvasGroup.alpha = Mathf.Lerp(1, 0, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}

		// BG Color lerp
		t = 0;
		while (t < 1) {
			t += Time.deltaTime/bgLerpTime;
			sceneCamera.backgroundColor = Color.Lerp(startBackgroundColor, targetBgColor, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}

		// logo two lerp in
		t = 0;
		while (t < 1) {
			t += Time.deltaTime/logoLerpTime;
			targetCanvasGroup.alpha = Mathf.Lerp(0, 1, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}

		yield return new WaitForSeconds(logoInputLockTime);

		currentLogoState = setToState;

	}


	IEnumerator LogoTransitionOut (CanvasGroup currentCanvasGroup) {
		float t = 0;
		// Logo lerp OUT
		while (t < 1) {
			t += Time.deltaTime/logoLerpTime;
			currentCanvasGroup.alpha = Mathf.Lerp(1, 0, Mathf.SmoothStep(0, 1, t));
			yield return null;
		}

		// The scene load waits fadeSpeed seconds after the camera fade starts, treating fadeSpeed
		// as the fade's duration.
		cameraFadeScript.fadingOut = true;

		yield return new WaitForSeconds(cameraFadeScript.fadeSpeed);

		SceneManager.LoadScene("StartMenu");
	}


	bool IsPlatformStandalone (bool editorValue) {
		return true;
	}
	

}

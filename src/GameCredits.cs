/*
 * Runs the credits scene: the ship spins every frame while coroutines raise it and ease its colour
 * in, and after showTheEndUiTime the end text rotates into view. Exit stays locked for
 * allowExitAfterUiTime more seconds. After that, a touch, a key or the autoExitTime timeout starts
 * a single camera fade and a load of StartMenu, and isExiting keeps input from retriggering it.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

public class GameCredits : MonoBehaviour {

	public GameObject ship;
	public Renderer shipRenderer;
	public float shipRotSpeed = 5;
	public CameraFade cameraFadeScript;
	public Transform TheEndText;
	public float showTheEndUiTime = 10;
	public float allowExitAfterUiTime = 4;
	public float autoExitTime = 10;


	private bool isExiting;
	private bool okToExit;

	public AnimationCurve shipAnimationCurve;

	private Color targetColor;

	void Start () {
		StartCoroutine(ShipColorCoroutine());
		StartCoroutine(LerpMoveShip());

		// Invoke fires later, so hiding the text below still happens before ShowTheEndUi turns it
		// on.
		Invoke("ShowTheEndUi", showTheEndUiTime);

		TheEndText.gameObject.SetActive(false);


	}

	void Update () {
		ship.transform.Rotate(Vector3.up*Time.deltaTime*shipRotSpeed);

		if (okToExit && !isExiting) {
			if (Input.touchCount > 0) {
				// Several touches beginning in one frame may call TriggerExitScene more than once.
				// It stops and restarts the exit coroutine, so only one runs.
				for (int i = 0; i < Input.touchCount; i++) {
					if (Input.GetTouch(i).phase == TouchPhase.Began) {
						TriggerExitScene();
					}
				}
			} else if (Input.anyKeyDown) {
				TriggerExitScene();
			}
		}
	}

	void ShowTheEndUi () {
		print("Show the end");
		StartCoroutine(LerpInText());

		StartCoroutine("OkToExitWaitTime");
	}

	IEnumerator OkToExitWaitTime () {
		yield return new WaitForSeconds(allowExitAfterUiTime);
		print("ok to start quitting with any key");
		okToExit = true;

		yield return new WaitForSeconds(autoExitTime);
		print("trigger aouto quit");
		TriggerExitScene();
	}


	/// <summary>
	/// The coroutines are started by name so they can be stopped by name here. Stopping
	/// OkToExitWaitTime cancels the pending auto exit.
	/// </summary>
	void TriggerExitScene () {
		isExiting = true;
		StopCoroutine("OkToExitWaitTime");
		StopCoroutine("ExitSceneCoroutine");
		StartCoroutine("ExitSceneCoroutine");
		
	}

	IEnumerator ExitSceneCoroutine () {

		cameraFadeScript.fadingOut = true;
		
		yield return new WaitForSeconds(cameraFadeScript.fadeSpeed);
		
		SceneManager.LoadScene("StartMenu");
	}

	IEnumerator LerpMoveShip () {
		Vector3 bottomPos = new Vector3(0, -28, 0);
		Vector3 topPos =  new Vector3(0, 10, 0);
		ship.transform.position = bottomPos;

		yield return new WaitForSeconds(2);

		float t = 0; 
		// Starts after 2 s and takes 20 s. The curve maps t to a fraction of the path from y = -28
		// to y = 10.
		while (t <= 1) {
			t += Time.deltaTime / 20; // timer

			ship.transform.position = Vector3.Lerp(bottomPos, topPos, shipAnimationCurve.Evaluate(t));

			yield return null;
		}
	}

	IEnumerator LerpInText () {
		
		TheEndText.gameObject.SetActive(true);
		
		float t = 0; 
		while (t <= 1) {
			t += Time.deltaTime / 2; // timer
			TheEndText.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(90,0,0), Mathf.SmoothStep(0,1,t));
			yield return null;
		}

				
	}

	IEnumerator ShipColorCoroutine () {
		// Keeps the material's original colour as the target, shows the ship grey, then after 8 s
		// blends back linearly over 12 s.
		targetColor = shipRenderer.material.color;
		Color startColor = new Color(0.5f, 0.5f, 0.5f, 1);
		shipRenderer.material.color = startColor;

		yield return new WaitForSeconds(8);

		float t = 0; 
		while (t <= 1) {
			t += Time.deltaTime / 12; // timer
			
			shipRenderer.material.color = Color.Lerp(startColor, targetColor, t);
			
			yield return null;
		}

	}

}

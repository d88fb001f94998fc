/*
 * Toggles the camera between a close zoom of minZoom + 5 and maxZoom on each press. It also turns
 * plusMinusLine whenever the camera's actual size crosses half of maxZoom.
 */
using UnityEngine;
using System.Collections;

public class IosZoomButton : MonoBehaviour {

	
	public GameCamera gameCameraScript;
	public Transform plusMinusLine;
	
	private float zoomSpeed = 8;
	
	private bool isZoomedOut = true;
	
	void ButtonPressed (string message) {
		
		
		if (message == "ZoomButtonPressedMessage")
			PressAction();
	}
	
	void PressAction () {
		// Sets the zoom lerp speed to 8 only when the camera's default speed differs from 8.
		if (gameCameraScript.defaultCameraZoomLerpSpeed != zoomSpeed) {
			gameCameraScript.cameraZoomLerpSpeed = zoomSpeed;	
		}

		if (isZoomedOut) {
			gameCameraScript.ProjectionSize = gameCameraScript.minZoom + 5;
		} else {
			gameCameraScript.ProjectionSize = gameCameraScript.maxZoom;
		}
	}
	
	void Update () {
		// isZoomedOut follows the camera's real size, not the last press. With maxZoom 40, any
		// size under 20 counts as zoomed in, and each change restarts a 0.2 s turn to 0 or 90
		// degrees.
		if (isZoomedOut && gameCameraScript.mainCamera.orthographicSize < gameCameraScript.maxZoom/2) {
			isZoomedOut = false;
			StopCoroutine("SwitchSymbolCoroutine");
			StartCoroutine("SwitchSymbolCoroutine", 0f);
		} else if (!isZoomedOut && gameCameraScript.mainCamera.orthographicSize >= gameCameraScript.maxZoom/2) {
			isZoomedOut = true;
			StopCoroutine("SwitchSymbolCoroutine");
			StartCoroutine("SwitchSymbolCoroutine", 90f);
		}
	}


	IEnumerator SwitchSymbolCoroutine (float angle) {

		Quaternion startRot = plusMinusLine.localRotation;
		Quaternion endRot = Quaternion.Euler(0, 0, angle);

		float t = 0; 
		while (t <= 1) {
			t += Time.deltaTime / 0.2f;
			plusMinusLine.localRotation = Quaternion.Lerp (startRot, endRot, Mathf.SmoothStep(0,1,t));
			yield return null;
		}

	}


}

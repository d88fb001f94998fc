/*
 * Plays a scripted camera sequence and, alongside it, a list of camera shakes, using the
 * GameCamera and CameraShake components found on playerCameraGroup. StartCinematicCamera starts
 * two independent coroutines at the same moment. One walks cameraTransforms in order, hands each
 * target to GameCamera and waits out its delays and pan. The other walks cameraShakes and triggers
 * CameraShake for each entry. Player camera input is off from the start of the angle sequence
 * until the pan back to the players has finished, and OnDrawGizmos draws editor guides for each
 * angle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class CameraAnglesType {
	public Transform camera;
	public float startDelay;
	public float endDelay;
	public float panTime = 1.0f;
}

[System.Serializable]
public class CameraShakeType {
	public float startDelay;
	public float duration = 3.0f;
	public float speed = 8.0f;
	public float magnitude = 0.2f;
	public float normalizedDampStart = 0.5f;
}

public class CinematicCamera : MonoBehaviour {
	GameCamera gameCameraScript;
	CameraShake cameraShakeScript;
	public GameObject playerCameraGroup;

	public CameraAnglesType[] cameraTransforms;
	public CameraShakeType[] cameraShakes;

	public bool displayHelpGizmos = true;

	public float backToPlayerPanTime = 2.0f;

	public bool runOnEnableCall = true;
	public bool runOnDisableCall = true;

	void Awake () {
		// Both components are read from playerCameraGroup, so it must be assigned, and must hold
		// GameCamera and CameraShake, before Awake runs.
		gameCameraScript = playerCameraGroup.GetComponent <GameCamera>();
		cameraShakeScript = playerCameraGroup.GetComponent <CameraShake>();
		if (cameraTransforms.Length == 0) {
			print ("EMPTY CINEMATINC CAMERA NODE!!!!!!!!!!!!!");
		}
	}

	void StartCinematicCamera (int value) {
		// Nothing starts until loading is done. A value of zero starts nothing, a positive value
		// runs only if runOnEnableCall is set, and a negative value runs only if runOnDisableCall
		// is set.
		if (Singleton<SaveLoadManager>.Instance.allLoadingIsDone)
		{
			if (value > 0 && runOnEnableCall) {
				StartCoroutine (CinematicCoroutine ());
				StartCoroutine (ShakeCameraCoroutine());
			} else if (value < 0 && runOnDisableCall) {
				StartCoroutine (CinematicCoroutine ());
				StartCoroutine (ShakeCameraCoroutine());
			}
		}
	}

	IEnumerator CinematicCoroutine () {
		gameCameraScript.allowInput = false;

		// Each angle takes startDelay + panTime + endDelay seconds. For example, a start delay of
		// 1, a pan of 1 and an end delay of 0.5 hold that angle's slot for 2.5 seconds before the
		// next target is set.
		for (int i = 0; i < cameraTransforms.Length; i++) {
			if (cameraTransforms[i].startDelay > 0) {
				yield return new WaitForSeconds (cameraTransforms[i].startDelay);
			}

			gameCameraScript.SetCinemaCameraTargetToNew(cameraTransforms[i].camera.transform, cameraTransforms[i].panTime);

			yield return new WaitForSeconds (cameraTransforms[i].panTime);

			if (cameraTransforms[i].endDelay > 0) {
				yield return new WaitForSeconds (cameraTransforms[i].endDelay);
			}
		}

		gameCameraScript.SetCinemaCameraTargetToPlayers (backToPlayerPanTime);
		yield return new WaitForSeconds (backToPlayerPanTime);
		gameCameraScript.allowInput = true;
	}

	IEnumerator ShakeCameraCoroutine () {
		// Shakes run one after another: shake i begins its startDelay only once shake i-1's
		// duration has passed. Their timing is independent of the camera angle timing.
		for (int i = 0; i < cameraShakes.Length; i++) {
			if (cameraShakes[i].startDelay > 0) {
				yield return new WaitForSeconds (cameraShakes[i].startDelay);
			}

			cameraShakeScript.ShakeCamera(cameraShakes[i].duration, cameraShakes[i].speed, cameraShakes[i].magnitude, cameraShakes[i].normalizedDampStart);
			print ("shake it!!");
			yield return new WaitForSeconds (cameraShakes[i].duration);
		}
	}

	void OnDrawGizmos () {
		Gizmos.DrawIcon (transform.position, "CinematicCameraGizmo.png", true);

		if (displayHelpGizmos) {
			for (int i = 0; i < cameraTransforms.Length; i++) {
				if (cameraTransforms [i].camera != null) {
					// The matrix is reset to identity so that the blue line is drawn in world
					// space between this node and the angle's camera.
					Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
					Gizmos.color = Color.blue;
					Gizmos.DrawLine(transform.position, cameraTransforms [i].camera.position);

					Gizmos.color = Color.white;
					// The frustum is tilted 45 degrees about x from the camera's own rotation.
					Gizmos.matrix = Matrix4x4.TRS(cameraTransforms [i].camera.position, cameraTransforms[i].camera.rotation*Quaternion.Euler(45, 0, 0), Vector3.one);
					// The matrix already places the frustum at the camera, so its centre is the origin.
					// Frustum size follows the camera transform's x scale, 7 units at scale 1.
					Gizmos.DrawFrustum(Vector3.zero, cameraTransforms [i].camera.localScale.x * 7, 5, 0.01f, 1.5f);
				}
			}
		}
	}
}

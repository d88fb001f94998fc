using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the finale: each CreditsSequence entry jumps or pans the camera, may show UI art and fire
/// a message, then the last entry loads the Credits scene.
/// </summary>
public class GameFinishedWorldCredits : MonoBehaviour
{
	public MouseCursor3D mouseCursor3dScript;
	public CameraFade cameraFadeScript;
	public GameCamera gameCameraScript;

	[System.Serializable]
	public class CreditsSequence {
		public Transform jumpToCameraTransform;
		public Transform panToCameraTransform;
		public bool fadeIn = true;
		public float startDelay;
		public float endDelay;
		public CanvasGroup uiGroup;
		public Transform triggerLogic;
		public float panTime = 10.0f;
		public string functionName = string.Empty;
		public bool fadeOut = true;
		public float stayBlackTime;
	}

	public CreditsSequence[] ixmevikCreditSequence;

	//fade to black
	private float fadeToBlackSpeed = 4.0f;

	//uiart
	private float uiArtStartEndPaddingTime = 2.5f;

	public void StartCredits() {
		print("start world credits");
		StartCoroutine(CreditsCoroutine(ixmevikCreditSequence));
	}

	private IEnumerator CreditsCoroutine(CreditsSequence[] creditsSequence) {
		gameCameraScript.allowInput = false;
		// The same speed feeds the audio fade in FadeInAndOutBlack, so picture and sound fade
		// together.
		cameraFadeScript.fadeSpeed = fadeToBlackSpeed;

		for(int i = 0; i < creditsSequence.Length; i++) {
			//move camera to specified jump transform
			if(creditsSequence[i].jumpToCameraTransform != null) {
				gameCameraScript.SetCinemaCameraTargetToNew(creditsSequence[i].jumpToCameraTransform, 0.0f);
			}

			//trigger special gameplay mechanic or something
			if(creditsSequence[i].triggerLogic != null) {
				// SendMessage throws no compile error on a bad name; functionName must match a
				// method on triggerLogic's GameObject, and the empty default would send an empty
				// name.
				creditsSequence[i].triggerLogic.gameObject.SendMessage(creditsSequence[i].functionName);
			}

			//fade in ui art over the duration of the start and end delay
			if(creditsSequence[i].uiGroup != null) {
				// The art spans the whole entry; negative delays could make the sum negative,
				// hence the clamp.
				float panDuration = creditsSequence[i].startDelay + creditsSequence[i].panTime + creditsSequence[i].endDelay;
				panDuration = Mathf.Clamp(panDuration, 0, Mathf.Infinity);
				StartCoroutine(FadeInUiGroupCoroutine(creditsSequence[i].uiGroup, panDuration));
			}

			// Stopping by string name only works because the coroutine is also started by string;
			// a previous entry's pending fade-out is cancelled so it cannot black out the new
			// shot.
			StopCoroutine("FadeInAndOutBlack");
			StartCoroutine("FadeInAndOutBlack", creditsSequence[i]);

			//wait a bit
			if(creditsSequence[i].startDelay > 0) {
				yield return new WaitForSeconds(creditsSequence[i].startDelay);
			}

			//slowly move camera to specified pan transform over the pan duration
			gameCameraScript.SetCinemaCameraTargetToNew(creditsSequence[i].panToCameraTransform, creditsSequence[i].panTime);
			// Waits exactly the pan time, assuming the camera move lasts as long as requested.
			yield return new WaitForSeconds(creditsSequence[i].panTime);

			//wait for specified amount of time
			if(creditsSequence[i].endDelay > 0) {
				yield return new WaitForSeconds(creditsSequence[i].endDelay);
			}

			//scale out the cursor after the last camera sequence
			if(i == creditsSequence.Length - 1) {
				// Runs after the last entry's endDelay but before its stayBlackTime, so the cursor
				// shrinks while the screen is still visible or fading.
				mouseCursor3dScript.ScaleInOutMouseCursor(Vector3.zero);
			}

			//wait for stayBlackTime
			if(creditsSequence[i].stayBlackTime > 0) {
				yield return new WaitForSeconds(creditsSequence[i].stayBlackTime);
			}

			//load to credits scene after sequence is completed
			if(i == creditsSequence.Length - 1) {
				// Only reached on the final entry, after its stayBlackTime; an empty array never
				// loads the scene.
				SceneManager.LoadScene("Credits");
			}
		}
	}

	//quick coroutine to show ui art for the duration of the last pan time
	private IEnumerator FadeInUiGroupCoroutine(CanvasGroup uiGroup, float panDuration) {
		float uiArtFadeDuration = 1.5f;

		//minus the uiArtStart/EndPaddingTime
		panDuration = panDuration - (uiArtStartEndPaddingTime * 2f) - (uiArtFadeDuration * 2f);
		panDuration = Mathf.Clamp(panDuration, 0, Mathf.Infinity);

		yield return new WaitForSeconds(uiArtStartEndPaddingTime);
		uiGroup.gameObject.SetActive(true);

		float t = 0.0f;
		while( t <= 1.0f) {		
			t += Time.deltaTime/uiArtFadeDuration;
			uiGroup.alpha = Mathf.SmoothStep(0f, 1f, t);
			yield return null;
		}

		yield return new WaitForSeconds(panDuration);

		t = 0.0f;
		while( t <= 1.0f) {		
			t += Time.deltaTime/uiArtFadeDuration;
			uiGroup.alpha = Mathf.SmoothStep(1f, 0f, t);
			yield return null;
		}

		uiGroup.gameObject.SetActive(false);
	}
	
	//fade back into black at the end of a credit sequence
	private IEnumerator FadeInAndOutBlack(CreditsSequence creditsSequence) {
		float cameraDuration = creditsSequence.startDelay + creditsSequence.panTime + creditsSequence.endDelay;
		
		if(creditsSequence.fadeIn) {
			cameraFadeScript.fadingOut = false;
			AudioMixerManager.instance.FadeToVol(AudioMixerManager.MixerChannel.soundFxGroupVolume, fadeToBlackSpeed, 1f);
		}

		// Fade-out starts fadeToBlackSpeed seconds before the entry ends; the speed value is
		// reused as a duration here. Example: 2 + 10 + 1 = 13 s gives a 9 s wait.
		yield return new WaitForSeconds( Mathf.Clamp(cameraDuration - fadeToBlackSpeed, 0, Mathf.Infinity) );

		if(creditsSequence.fadeOut) {
			cameraFadeScript.fadingOut = true;
			AudioMixerManager.instance.FadeToVol(AudioMixerManager.MixerChannel.soundFxGroupVolume, fadeToBlackSpeed, 0);
		}
	}
}

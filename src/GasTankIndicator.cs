/*
 * Slides a bar between a low rest position and zero in response to GasAction. A positive value
 * raises it in 0.2 s and plays the particle systems; a negative value lowers it over 1.5 s and
 * stops them; zero does nothing.
 */
using UnityEngine;
using System.Collections;

public class GasTankIndicator : MonoBehaviour {
	public Transform barTransform;
	Vector3 barLowPos = new Vector3 (0, -0.55f, 0);
	public AnimationCurve onAnimationCurve;
	public AnimationCurve offAnimationCurve;
	public ParticleSystem[] pSystems;

	void Awake () {
		barTransform.localPosition = barLowPos;
	}


	void GasAction (int value) {
		if (value > 0) {
			// Stopping by name first lets a new command take over mid-motion, starting from the
			// bar's current position.
			StopCoroutine ("LerpCoroutine");
			StartCoroutine ("LerpCoroutine", true);
		} else if (value < 0) {			
			StopCoroutine ("LerpCoroutine");
			StartCoroutine ("LerpCoroutine", false);
		}
	}


	IEnumerator LerpCoroutine (bool isOn) {
		Vector3 startPos = barTransform.localPosition;
		float duration = 0.2f;

		if (isOn) {
			for(int i = 0; i < pSystems.Length; i++){
				pSystems [i].Play ();
			}
		} else {
			duration = 1.5f;
			for(int i = 0; i < pSystems.Length; i++){
				pSystems [i].Stop ();
			}
		}

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / duration;
			if(isOn){
				barTransform.localPosition = Vector3.Lerp (startPos, Vector3.zero, onAnimationCurve.Evaluate (t));
			} else {
				barTransform.localPosition = Vector3.Lerp (startPos, barLowPos, offAnimationCurve.Evaluate (t));
			}
			yield return null;
		}
	}
}

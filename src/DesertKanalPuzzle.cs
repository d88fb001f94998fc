/*
 * Raises a canal's water level once when the puzzle is completed, and drives a waterfall, two
 * particle stripes and a carry cube along with it. CompletePuzzle starts RaiseWater and the
 * staggered particle coroutine and removes the canal-end drop blocker. RaiseWater lifts the water
 * and the waterfall together, turns the waterfall on near the end, and two seconds later starts
 * the cube's canal motion. Only isActive is saved, and OnDeserialized uses it to snap to either
 * the raised or the unraised state, relying on startPos and endPos from Awake.
 */
using UnityEngine;
using System.Collections;

public class DesertKanalPuzzle : MonoBehaviour {

	public bool isActive;
	public Transform kanalWaterTransform;
	public AnimationCurve raiseAnimationCurve;
	public DesertKanalWaterfall waterfallScript;
	public DesertKanalCarryCube kanalCarryCubeScript;
	public ParticleSystem waterStripesPS1;
	public ParticleSystem waterStripesPS2;

	Vector3 startPos;
	Vector3 endPos;
	public Transform kanalEndDropBlocker;

	void Awake () {
		startPos = kanalWaterTransform.localPosition;
		// The raised level is 1.1 units above the resting local position, so a start y of 0 gives
		// an end y of 1.1.
		endPos = startPos + new Vector3(0,1.1f,0);
	} 
	
	void Save (string saveId) {
		ES2.Save(isActive, saveId + "isActive");
	}
	
	void Load (string saveId) {
		// The inspector value stays in place when no saved entry exists.
		if(ES2.Exists(saveId + "isActive")) {
			isActive = ES2.Load<bool>(saveId + "isActive");
		}
	}

	void OnDeserialized () {
        if(isActive) {
			kanalWaterTransform.localPosition = endPos;
			waterfallScript.ActivateWaterfall();
        	
        	LoadWaterParticles();

        	kanalEndDropBlocker.gameObject.SetActive(false);
        }
        else {
        	kanalCarryCubeScript.LoadCubeOnKanal();
        }
	}

	void CompletePuzzle () {
		// StartCoroutine runs RaiseWater up to its first yield right away, so isActive is already
		// true afterwards and a second call does nothing.
		if(!isActive) {
			StartCoroutine(RaiseWater());
			StartCoroutine(WaterParticlesCoroutine());

			kanalEndDropBlocker.gameObject.SetActive(false);
		}
	}

	IEnumerator RaiseWater () {
		isActive = true;

		// The waterfall keeps its own x and z and sits 0.21 below the water's y at both ends, so
		// it moves up by the same 1.1 units.
		Vector3 waterFallStartPos = new Vector3(waterfallScript.transform.localPosition.x, startPos.y - 0.21f, waterfallScript.transform.localPosition.z);
		Vector3 waterfallEndPos = new Vector3(waterfallScript.transform.localPosition.x, endPos.y - 0.21f, waterfallScript.transform.localPosition.z);
		
		float t = 0;
		while(t <= 1) {
			// Dividing by 4 makes t go from 0 to 1 in about four seconds; the loop ends on the
			// first frame where t exceeds 1.
			t += Time.deltaTime/4f;
			
			kanalWaterTransform.localPosition = Vector3.Lerp(startPos, endPos, raiseAnimationCurve.Evaluate(t));
			waterfallScript.transform.localPosition = Vector3.Lerp(waterFallStartPos, waterfallEndPos, raiseAnimationCurve.Evaluate(t));

			// At t 0.83, about 3.3 seconds in, the waterfall turns on; checking active stops the
			// call from repeating on every later frame.
			if(t > 0.83f && !waterfallScript.active) {
				waterfallScript.ActivateWaterfall();
			}
			
			yield return null;
		}
		yield return new WaitForSeconds(2);
		kanalCarryCubeScript.ActivateKanalMotion();
	}

	IEnumerator WaterParticlesCoroutine () {
		yield return new WaitForSeconds(1);
		waterStripesPS1.Play();
		yield return new WaitForSeconds(0.5f);
		waterStripesPS2.Play();
	}

	void LoadWaterParticles () {
		waterStripesPS1.Play();
		// Playback time is set to 5 s so that after loading the stripes already look like they are
		// flowing, unlike the 1 s and 1.5 s staggered start.
		waterStripesPS1.time = 5;

		waterStripesPS2.Play();
		waterStripesPS2.time = 5;
	}
}

/*
 * Cycles sky and vignette colors through repeating timed phases. A coroutine waits out each phase,
 * then sweeps lerpValue across one gradientStartEndTimes entry and moves on to the next, wrapping
 * around. Update samples the three gradients at lerpValue each frame and applies them to the sky
 * material and the vignette. Index 1 counts as night, when a random weather effect runs until its
 * transition begins.
 */
using UnityEngine;
using System.Collections;

public class DayAndNightCycle : MonoBehaviour {

	public float dayNightTransitionDuration = 10;
	public float dayDuration = 3;
	public float nightDuration = 3;

	public GUITexture vignetteGUI;
	public TimeColors timeColors;
	public Renderer skyPlaneRenderer;
	private float dayNightDuration;

	[System.Serializable]
	public class TimeColors {
		public Gradient gradientColors;
		public Gradient multiplyColors;
		public Gradient vignetteColors;

	}

	[System.Serializable]
	public class GradientStartEndTimes {
		public float normalizedStartTime;
		public float normalizedEndTime;
	}

	public GradientStartEndTimes[] gradientStartEndTimes;
	private int startEndIndex;

	private float lerpValue;

	private Color currentGradientColor = new Color();
	private Color currentMultiplyColor = new Color();
	private Color currentVignetteColor = new Color();

	//Whether FX
	public WhetherFX whetherFxScript;

	// Use this for initialization
	void Start () {
		StartCoroutine("DayNightLerpCoroutine");
	}
	
	// Update is called once per frame
	void Update () {
		currentGradientColor = timeColors.gradientColors.Evaluate(lerpValue);
		currentMultiplyColor = timeColors.multiplyColors.Evaluate(lerpValue);
		currentVignetteColor = timeColors.vignetteColors.Evaluate(lerpValue);

		skyPlaneRenderer.material.SetColor("_GradientColor", currentGradientColor);
		skyPlaneRenderer.material.SetColor("_MultiplyColor", currentMultiplyColor);
		vignetteGUI.color = currentVignetteColor;
	}

	IEnumerator DayNightLerpCoroutine () {
		while (true) {

			//NIGHT
			if (startEndIndex == 1) {
				StartRandomWhether();
				dayNightDuration = nightDuration;
			} else {
				dayNightDuration = dayDuration;
			}
			
			yield return new WaitForSeconds(dayNightDuration);

			StopAllWhetherFX();	

			float lerpStartValue = gradientStartEndTimes[startEndIndex].normalizedStartTime;
			float lerpEndValue = gradientStartEndTimes[startEndIndex].normalizedEndTime;

			float t = 0f;

			// t ends just past 1, and Lerp clamps that last sample to normalizedEndTime. With a 10
			// second transition, t gains about 0.1 per second.
			while (t <= 1f) { 
				t += Time.deltaTime / dayNightTransitionDuration;
				float gradientTime = Mathf.Lerp(lerpStartValue, lerpEndValue, t);
				lerpValue = gradientTime;
	        	yield return null;
			}
	        // With three entries the index runs 0, 1, 2, 0, so the night branch comes once per
	        // full cycle.
	        startEndIndex = (startEndIndex + 1) % gradientStartEndTimes.Length;
		}
	}

	private void StartRandomWhether () {
		System.Array arrayAsValuesNotString = System.Enum.GetValues(typeof(WhetherFX.WhetherType));
		WhetherFX.WhetherType randomWT = (WhetherFX.WhetherType)arrayAsValuesNotString.GetValue(Random.Range(0, arrayAsValuesNotString.Length));
		whetherFxScript.StartWhetherFX(randomWT);
	}

	private void StopAllWhetherFX () {
		whetherFxScript.StopAllWhetherFX();
	}

}

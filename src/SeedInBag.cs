/*
 * Gives each seed its own floating motion. x and y sway together within ±0.05 on a sine with a
 * random rate, while z ping-pongs between 0.18 and -0.18 at a random speed.
 */
using UnityEngine;

public class SeedInBag : MonoBehaviour {
	float currentValue;
	bool directionSwitch;
	float currentSpeed;
	float t;
	float tSpeed;
	float xyVal;

	void Start () {
		tSpeed = Random.Range (1.0f, 3.0f);
		currentSpeed = RandomSpeed ();
		transform.localPosition = Vector3.zero;
	}
	
	void Update () {
		t = Mathf.Sin (Time.time * tSpeed);
		t = (t / 2.0f) + 0.5f;
		xyVal = Mathf.Lerp (-0.05f, 0.05f, t);

		// Direction flips only at the clamped ends; a speed of 0.25 takes 4 seconds per sweep.
		if (currentValue <= 0) {
			directionSwitch = true;
		} else if (currentValue >= 1) {
			directionSwitch = false;
		}

		if (directionSwitch) {
			currentValue += currentSpeed * Time.deltaTime;
		} else {
			currentValue -= currentSpeed * Time.deltaTime;
		}

		currentValue = Mathf.Clamp (currentValue, 0.0f, 1.0f);
		transform.localPosition = Vector3.Lerp (new Vector3(xyVal, xyVal, 0.18f), new Vector3(xyVal, xyVal, -0.18f), Mathf.SmoothStep(0.0f, 1.0f, currentValue));
	}

	float RandomSpeed () {
		float randomValue = Random.Range (0.1f, 0.5f);
		return randomValue;
	}
}

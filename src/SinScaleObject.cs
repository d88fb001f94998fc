/*
 * Pulses uniform scale between minSize and maxSize. It maps sin(time × speed) from -1..1 to 0..1
 * as the lerp factor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class SinScaleObject : MonoBehaviour {
	
	public float normalisedStartTime = 0;
	float currentSize;
	public float minSize = 1;
	public float maxSize = 1.3f;
	public float speed = 2;
	
	void Start() {
		normalisedStartTime = Mathf.Clamp(normalisedStartTime, minSize, maxSize);
		currentSize = Mathf.Lerp(minSize, maxSize, normalisedStartTime);
	}
	
	void Update() {
		currentSize = Mathf.Sin(Time.time * speed);
		// Remaps -1..1 to 0..1. Sin -1 gives minSize (1), sin 0 gives 1.15 and sin 1 gives maxSize
		// (1.3).
		currentSize = currentSize / 2f + 0.5f;
		transform.localScale = Vector3.Lerp(new Vector3(minSize, minSize, minSize), new Vector3(maxSize, maxSize, maxSize), currentSize);
	}
}

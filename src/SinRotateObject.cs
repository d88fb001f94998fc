/*
 * Swings the local rotation back and forth. Each axis angle is sin(t) × rotationMagnitude × its
 * rotateInAxis component. The defaults swing Y between -45 and 45 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class SinRotateObject : MonoBehaviour {

	float sinTime;
	public float moveSpeed = 1;
	public float rotationMagnitude = 45;
	public Vector3 rotateInAxis = new Vector3(0, 1, 0);
	
	void Update() {
		sinTime += Time.deltaTime * moveSpeed;
		transform.localRotation = Quaternion.Euler(Mathf.Sin(sinTime) * (rotationMagnitude * rotateInAxis.x), 
													Mathf.Sin(sinTime) * (rotationMagnitude * rotateInAxis.y), 
													Mathf.Sin(sinTime) * (rotationMagnitude * rotateInAxis.z));
	}
}

/*
 * Spins the object at speedInAxis degrees per second on each axis by adding up Euler angles.
 * Optionally it starts from a random orientation, otherwise from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class RotateObjectInAxis : MonoBehaviour {
	
	public bool randomStartRotation;
	public Vector3 speedInAxis;
	private Vector3 axisAngles;

	
	void Awake() {
		if(randomStartRotation) {
			axisAngles = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
		}		
	}
	
	// Update is called once per frame
	void Update() {
		axisAngles.x += Time.deltaTime * speedInAxis.x;
		axisAngles.y += Time.deltaTime * speedInAxis.y;
		axisAngles.z += Time.deltaTime * speedInAxis.z;	
		
		// This sets the absolute world rotation, so any rotation applied elsewhere is replaced
		// each frame.
		transform.rotation = Quaternion.Euler(axisAngles.x, axisAngles.y, axisAngles.z);
	}
}

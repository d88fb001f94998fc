using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class RotateObjects : MonoBehaviour {
	
	public Vector3 rotationAxis = new Vector3(0, 1, 0);
	public float speed = 90;
	
	// Update is called once per frame
	void Update() {
		// Relative, local-space turn; speed 90 with axis (0,1,0) is a quarter turn per second.
		transform.Rotate(rotationAxis * Time.deltaTime * speed);	
	}
}

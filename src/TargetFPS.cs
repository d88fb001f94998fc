/*
 * Asks Unity to cap rendering at 60 frames per second when this object awakes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class TargetFPS : MonoBehaviour {
	
	void Awake() {
		Application.targetFrameRate = 60;
	}
}

/*
 * Bobs the object on local Y by sin(time × moveSpeed) × moveDistance. Local X and Z are pinned to
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



public class SinMoveObject : MonoBehaviour {

	float sinTime;
	public float moveDistance = 1;
	public float moveSpeed = 1;
	
	void Update() {
		sinTime += Time.deltaTime * moveSpeed;
		transform.localPosition = new Vector3(0, Mathf.Sin(sinTime) * moveDistance, 0);
	}
}

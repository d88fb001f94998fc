/*
 * Relays a PuzzleProgress value to the listener by SendMessage to the named method with its sign
 * flipped, so 1 becomes -1; the gizmo draws a line to the listener.
 */
using UnityEngine;

public class InvertValueLink : MonoBehaviour {

	public Transform listenerObject;
	public string funktionName;


	void PuzzleProgress(int value){
		value *= -1;
		listenerObject.gameObject.SendMessage(funktionName, value);
	}

	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "InvertValueLinkGizmo.png", true);
		if(listenerObject != null){
			Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(transform.position, listenerObject.transform.position);
		}
	}
}

/*
 * Trigger box that asks the world ambience manager to crossfade to its chosen ambience type when
 * an object tagged Player enters, and draws its bounds and icon in the editor.
 */
using UnityEngine;

public class AmbienceCrossfadeTrigger : MonoBehaviour {

	public WorldAmbienceSoundManager.AmbienceType ambienceType;

	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			WorldAmbienceSoundManager.instance.CrossFadeTo(ambienceType);
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position+ new Vector3(0 ,3.0f, 0), "AmbienceZoneGizmo.png", true);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = new Color(0.0f, 0.5f, 0.2f);
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}
}

/*
 * Trigger box that crossfades the world music to its music type when an object tagged Player
 * enters, optionally from a random start time, and draws its bounds in the editor.
 */
using UnityEngine;

public class MusicCrossfadeTrigger : MonoBehaviour {

	public WorldMusicManager.MusicType musicType;
	public bool startAtRandomTime = false;

	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			WorldMusicManager.instance.CrossFadeTo(musicType, startAtRandomTime);
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position+ new Vector3(0 ,2.0f, 0), "MusicZoneGizmo.png", true);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}
}

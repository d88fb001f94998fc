/*
 * Receives an int through PlayStinger and, for positive values only, plays its stinger through the
 * world music manager after startDelay seconds; zero or negative values are ignored.
 */
using UnityEngine;
using System.Collections;

public class MusicStingerNode : MonoBehaviour {

	public WorldMusicManager.StingerType stingerTypeToPlay;
	public float startDelay;

	void PlayStinger(int value){
		if(value > 0){
			StartCoroutine(PlayStingerCoroutine ());
		}
	}

	IEnumerator PlayStingerCoroutine(){
		yield return new WaitForSeconds(startDelay);
		WorldMusicManager.instance.PlayStinger(stingerTypeToPlay);
		print("play stinger: <color=green>" + gameObject.name + "</color>");
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "MusicStingerGizmo.png", true);
	}
}

/*
 * Plays the on sound for positive values and the off sound for negative ones, each after its own
 * delay, either as a 3D sound at this position or as a 2D sound.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundFxLink : MonoBehaviour {

	public float onStartDelay;
	public float offStartDelay;

	public AudioClip onSound;
	public AudioClip offSound;

	public enum soundType{
		sound3D,
		Sound2D
	}
	public soundType currentSoundType;


	void PlaySoundFxMessage(int value){
		// Stopping by name cancels any pending delayed sound, so only the latest message plays; a
		// value of 0 waits zero seconds and plays nothing.
		StopCoroutine("PlaySoundCoroutine");
		StartCoroutine("PlaySoundCoroutine", value);
	}

	IEnumerator PlaySoundCoroutine(int value){
		float delay = 0f;
		AudioClip clip = null;
		if(value > 0){
			delay = onStartDelay;
			clip = onSound;
		}else if(value < 0){
			delay = offStartDelay;
			clip = offSound;
		}
		yield return new WaitForSeconds(delay);
		if(clip != null){
			if(currentSoundType == soundType.sound3D){
				SoundManager.instance.Play3DSound(transform.position, clip, 1.0f, 1.0f, SoundManager.AudioMixerGroupType.fxSounds);
			}else{
				SoundManager.instance.Play2DSound(clip, 1.0f, 1.0f);
			}
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "PlaySoundLinkGizmo.png", true);
	}

}

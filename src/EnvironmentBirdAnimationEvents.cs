/*
 * Plays the bird's move sound with volume tied to its measured speed.
 */
using UnityEngine;

public class EnvironmentBirdAnimationEvents : MonoBehaviour
{
	public EnvironmentBird environmentBirdScript;
	public AudioClip moveAudioClip;

	private void MoveSound() {
		// Speed 5 or more gives full volume; 2.5 gives 0.5.
		float volume = Mathf.Clamp(environmentBirdScript.currentSpeed/5f, 0f, 1f);

		SoundManager.instance.Play3DSound(transform.position, moveAudioClip, 0.5f, volume, SoundManager.AudioMixerGroupType.footsteps, 0f, 0f);
	}
}

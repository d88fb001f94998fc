/*
 * Plays a random footstep clip when the crab's measured speed exceeds 0.1, with pitch rising with
 * speed.
 */
using UnityEngine;

public class CarryCrabCreatureAnimationEvents : MonoBehaviour
{
	public CarryCrabCreature carryCrabCreatureScript;
	public AudioClip[] footStepSounds;

	private void OnFootstep() {
		if(carryCrabCreatureScript.currentSpeed > 0.1f) {
			float volume = 1f;
			// Pitch is speed / 2 held in 0.2 to 0.7: speed 1 gives 0.5, speed 2 or more gives 0.7.
			float pitch = Mathf.Clamp(carryCrabCreatureScript.currentSpeed/2f, 0.2f, 0.7f);

			SoundManager.instance.Play3DSound(transform.position, footStepSounds[Random.Range(0, footStepSounds.Length)], pitch, volume, SoundManager.AudioMixerGroupType.footsteps, 4f, 15f);
		}
	}
}

/*
 * Keeps a cone creature breathing idly, and while the player is inside its trigger it hides
 * quickly with particles and a sound. When the player leaves, it eases back to breathing over 1.5
 * s.
 */
using UnityEngine;

public class CaveConeCreature : MonoBehaviour
{
	public Animation coneAnimation;
	public ParticleSystem hidePS;

	public AudioClip[] hideSounds;

	private void Start() {
		coneAnimation.Play("BreathIdle");
		// Random phase and speed keep neighbouring cones from breathing in unison.
		coneAnimation["BreathIdle"].normalizedTime = Random.Range(0f, 1f);
		coneAnimation["BreathIdle"].speed = Random.Range(0.6f, 1f);
	}

	private void OnTriggerEnter(Collider other) {
		if(other.transform.tag == "Player") {
			coneAnimation.CrossFade("Hide", 0.1f);
			hidePS.Play();

			SoundManager.instance.PlayRandom3DSound(transform.position, hideSounds, Random.Range(0.9f, 1.1f), 0.3f, SoundManager.AudioMixerGroupType.fxSounds, 3f, 20f);
		}
	}

	private void OnTriggerExit(Collider other) {
		if(other.transform.tag == "Player") {
			coneAnimation.CrossFade("BreathIdle", 1.5f);
		}
	}
}

/*
 * Raises or lowers a water platform: its collision ground and off-mesh links follow the up state,
 * and the matching animation plays.
 */
using UnityEngine;

public class PropellerCubeWaterPlatform : MonoBehaviour {

	public Transform collisionGround;

	public OffMeshLink[] offMeshLinks;

	public Animation animationObject;

	public ParticleSystem[] upPsSystems;
	public ParticleSystem[] downPsSystems;

	public AudioClip upSound;
	public AudioClip downSound;

	public AudioSource audioSource1;

	public void UpDownAction(bool isUp, bool setupPlatform) {
		string animationName;

		if (isUp) {
			animationName = "PlatformUp";
		} else {
			animationName = "PlatformDown";
		}

		collisionGround.gameObject.SetActive(isUp);

		for (int i = 0; i < offMeshLinks.Length; i++) {
			offMeshLinks[i].activated = isUp;
		}

		animationObject.Play(animationName);
		// With setupPlatform the animation jumps to its end and no sound or particles play,
		// restoring a saved state silently; otherwise the up or down sound and particles fire.
		if (setupPlatform) {
			animationObject[animationName].normalizedTime = 1f;
		}

		if (isUp && !setupPlatform) {
			audioSource1.PlayOneShot(upSound);
			for (int i = 0; i < upPsSystems.Length; i++) {
				upPsSystems[i].Play();
			}
		} else if (!isUp && !setupPlatform) {
			audioSource1.PlayOneShot(downSound);
			for (int i = 0; i < downPsSystems.Length; i++) {
				downPsSystems[i].Play();
			}
		}
	}
}

/*
 * Raises or lowers a totem by playing an animation on a child object, which is shown only while it
 * animates or stands up, with particles and a random sound. Start sets the open or closed eye
 * renderer from isEyeOpen and hides the animation object.
 */
using UnityEngine;
using System.Collections;

public class EyeTotem : MonoBehaviour {

	public Animation totemAnimation;
	public bool isEyeOpen = true;
	[HideInInspector]
	public bool isTotemDown = true;

	public Renderer openRenderer;
	public Renderer closedRenderer;

	public ParticleSystem[] upPSystems;
	public ParticleSystem[] downPSystems;

	public AudioClip[] totemUpSounds;
	public AudioClip[] totemDownSounds;

	void Start () {
		openRenderer.enabled = isEyeOpen;
		closedRenderer.enabled = !isEyeOpen;

		totemAnimation.gameObject.SetActive(false);
	}

	public void UpDown (bool goUp) {
		// A request that matches the current state is ignored, since going up is only possible
		// while down.
		if(goUp != isTotemDown) return;

		// Starting by name lets a pending move be cancelled and replaced.
		StopCoroutine("TotemUpDownCoroutine");
		StartCoroutine("TotemUpDownCoroutine", goUp);
	}

	IEnumerator TotemUpDownCoroutine (bool isSetToUp) {

		// The state flips before the delay, so a repeated call during the wait is ignored and an
		// opposite call replaces this move.
		isTotemDown = !isSetToUp;

		// A random delay of 0 to 0.5 s staggers totems that are moved together.
		yield return new WaitForSeconds(Random.Range(0, 0.5f));
		totemAnimation.gameObject.SetActive(true);
		string animationName;
		if(isSetToUp) {
			animationName = "TotemUp";
			for(int i=0; i < upPSystems.Length; i++) {
				upPSystems[i].Play();
			}

			SoundManager.instance.PlayRandom3DSound (transform.position, totemUpSounds, Random.Range(0.8f, 1.2f), 0.4f, SoundManager.AudioMixerGroupType.fxSounds);
		}
		else {
			animationName = "TotemDown";
			for(int i=0; i < downPSystems.Length; i++) {
				downPSystems[i].Play();
			}

			SoundManager.instance.PlayRandom3DSound (transform.position, totemDownSounds, Random.Range(0.8f, 1.2f), 0.4f, SoundManager.AudioMixerGroupType.fxSounds);
		}

		totemAnimation.Play(animationName);
		yield return new WaitForSeconds(totemAnimation[animationName].length);
		// After lowering, the object is hidden; after raising, it stays visible.
		totemAnimation.gameObject.SetActive(isSetToUp);
	}
}

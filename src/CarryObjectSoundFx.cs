using UnityEngine;
using System.Collections;

public class CarryObjectSoundFx : MonoBehaviour {

	public CarryObjectsFxScriptableObject CarryObjectsFxData;
	private GameObject putdownFxGO;
	private ParticleSystem putdownFxPS;

	private AudioSource linkedAudioSource;		// Used to check if this audiosounce allready is playing, to avoid playing the same sound twice
	private WaterfallFillableObject waterfallFillableObjectScript;

	public bool randomSoundPitch = true;
	public AudioClip uniqueStickHitSound;
	public float uniqueHitSoundVolume = 1.0f;
	public AudioClip uniqueDropSound;
	public float uniqueDropSoundVolume = 1.0f;

	void Start(){
		// On the first Start this is null, so each instance spawns its own impact particles,
		// parented to itself.
		if(putdownFxPS == null){
			putdownFxGO = Instantiate(CarryObjectsFxData.impactPS, transform.position, CarryObjectsFxData.impactPS.transform.rotation) as GameObject;
			putdownFxGO.transform.parent = transform;
			putdownFxPS = putdownFxGO.GetComponent<ParticleSystem>();
		}

		waterfallFillableObjectScript = GetComponent<WaterfallFillableObject>();
	}

	/// <summary>
	/// Ground types without a case of their own fall back to the standard impact clip.
	/// </summary>
	public void PlayPutDownImpactSound(NavPlayer.GroundType currentPlayerGroundType, float startDelay = 0.3f){
		AudioClip currentAudioClip;
		switch(currentPlayerGroundType){
		case NavPlayer.GroundType.desert:
			currentAudioClip = CarryObjectsFxData.desertImpactAudioClip;
			break;
		case NavPlayer.GroundType.dirt:
			currentAudioClip = CarryObjectsFxData.dirtImpactAudioClip;
			break;
		case NavPlayer.GroundType.stone:
			currentAudioClip = CarryObjectsFxData.stoneImpactAudioClip;
			break;
		default:
			currentAudioClip = CarryObjectsFxData.stdImpactAudioClip;
			break;
		}
		AudioClip dropSound = uniqueDropSound;

		// Pitch varies between 0.9 and 1.1 and volume is fixed at 0.5; the drop sound keeps its
		// own volume.
		StartCoroutine(PlaySoundCoroutine(currentAudioClip, Random.Range(0.9f, 1.1f), 0.5f, startDelay, putdownFxPS, dropSound));
	}

	public void PlayStickSound(){
		if(uniqueStickHitSound != null){		// Check if there is a unique sound to play

			// The source is stopped only while it still holds this clip, so a source now playing
			// something else is left alone.
			if(linkedAudioSource != null && linkedAudioSource.clip == uniqueStickHitSound){		// Check if this audior source allready is playing this sound
				linkedAudioSource.Stop();
			}

			linkedAudioSource = SoundManager.instance.Play3DSoundAndReturnAudioSourceLink(transform.position, uniqueStickHitSound, randomSoundPitch ? Random.Range(0.9f, 1.1f) : 1.0f, uniqueHitSoundVolume);
		}

		if(waterfallFillableObjectScript != null){	// Play a special sound if this comes from a waterfall (In Restore Seed World), that is used continously for filling a water object
			waterfallFillableObjectScript.PlayHitSound();
		}
	}

	/// <summary>
	/// The uniqueDropSound parameter hides the field of that name, but its volume still comes from
	/// the field.
	/// </summary>
	IEnumerator PlaySoundCoroutine(AudioClip currentAudioClip, float audioPitch, float volume, float startDelay, ParticleSystem pSystem = null, AudioClip uniqueDropSound = null){
		// Sound, waterfall sound and particles all wait for startDelay, 0.3 seconds by default.
		yield return new WaitForSeconds(startDelay);
		SoundManager.instance.Play3DSound(transform.position, currentAudioClip, audioPitch, volume, SoundManager.AudioMixerGroupType.fxSounds);
		if(uniqueDropSound != null){
			SoundManager.instance.Play3DSound(transform.position, uniqueDropSound, 1.0f, uniqueDropSoundVolume, SoundManager.AudioMixerGroupType.fxSounds);
		}
		if(waterfallFillableObjectScript != null){
			waterfallFillableObjectScript.PlayPutDownSound(audioPitch, volume);
		}
		if(pSystem != null){
			pSystem.Play();
		}
	}
}

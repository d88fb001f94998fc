/*
 * A button that plays its sound when pressed and asks InGameGUI to show the save confirmation
 * screen. On Awake it copies its music type, random-start flag, ambience type and reverb magnitude
 * into the linked crossfade triggers.
 */
using UnityEngine;

public class StandingSaveButton : MonoBehaviour {

	public InGameGUI inGameGUIScript;

	public MusicCrossfadeTrigger musicTrigger;
	public AmbienceCrossfadeTrigger ambienceTriggerScript;
	public SoundReverbCrossfadeTrigger reverbTriggerScript;

	public WorldMusicManager.MusicType musicType;
	public bool startMusicAtRandomTime;
	public WorldAmbienceSoundManager.AmbienceType ambienceType;
	
	public float reverbMagnitude;

	public AudioClip buttonSound;

	void Awake() {
		// Set Reverb, Ambience and Music in Soundcontainer
		musicTrigger.musicType = musicType;
		musicTrigger.startAtRandomTime = startMusicAtRandomTime;
		ambienceTriggerScript.ambienceType = ambienceType;
		reverbTriggerScript.reverbMagnitude = reverbMagnitude;
	}

	void Start () {
		if (inGameGUIScript == null) {
			print("<color=red>GUI group gamobject not connected!</color>");
		}
	}


	void PushButton() {
		print("pressed standing button is a save button");
		// Play Sound
		SoundManager.instance.Play3DSound(transform.position, 
		                                  buttonSound, 1f, 
		                                  1f, 
		                                  SoundManager.AudioMixerGroupType.fxSounds, 
		                                  0f, 0f);
		// Show Confirm Dialogue
		inGameGUIScript.ShowConfirmSaveScreen();


	}

	private void OnDrawGizmos()
	{
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
		// The shade shows reverbMagnitude clamped to 0..1: 0 draws black, 1 draws white and 0.5
		// mid grey. The sphere sits 3 units above the button in the button's local space.
		Gizmos.color = Color.Lerp(Color.black, Color.white, Mathf.Clamp(reverbMagnitude,0,1));
		Gizmos.DrawSphere(Vector3.zero + new Vector3(0, 3, 0), 0.2f);
	}
}

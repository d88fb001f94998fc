/*
 * Restores the music and sound-effect switches at start. Each saved bool sets its mixer channel to
 * full volume (1) or silent (0). A missing entry leaves that channel as it is.
 */
using UnityEngine;

public class LoadStoredSoundSettings : MonoBehaviour {
	// Use this for initialization
	
	void Start (){
		SetSoundSettings();
	}
	
	private void SetSoundSettings (){
		
		if (ES2.Exists(LoadPathStrig("Settings_musicOnOff")) ) {
			var musicOnOffBool = ES2.Load<bool>(LoadPathStrig("Settings_musicOnOff"));
			
			AudioMixerManager.instance.SetVol(AudioMixerManager.MixerChannel.masterMusicVolume, musicOnOffBool ? 1.0f : 0.0f, true);
			// Only music also sets the mute flag, kept as the opposite of the saved on/off value.
			AudioMixerManager.instance.muteMusic = !musicOnOffBool;
		}
		
		if (ES2.Exists(LoadPathStrig("Settings_soundFxOnOff")) ) {
			var soundFxOnOffBool = ES2.Load<bool>(LoadPathStrig("Settings_soundFxOnOff"));
			
			AudioMixerManager.instance.SetVol(AudioMixerManager.MixerChannel.masterFxVolume, soundFxOnOffBool ? 1.0f : 0.0f, true);
		}
	}
	
	/// <summary>
	/// The path must match the one used when saving, or Exists fails and nothing is applied.
	/// </summary>
	private string LoadPathStrig (string stringId) {
		string id = "GameSettings.txt?tag=";
		return id = id + stringId;
	}
}

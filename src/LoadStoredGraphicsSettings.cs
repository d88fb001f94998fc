/*
 * Applies stored resolution, anti-aliasing and vSync settings when the scene starts. Each value is
 * read from a path built by LoadPathStrig and applied only if that entry exists; vSync defaults to
 * on.
 */
using UnityEngine;

public class LoadStoredGraphicsSettings : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SetGraphicsSettings();
	}
	
	private void SetGraphicsSettings (){
		
		// In fullscreen, a saved resolution that differs from the display's current resolution is
		// replaced by the current resolution, forced to fullscreen. Otherwise the saved size is
		// used, or else the current one, and the fullscreen state is kept.
		if (IsFullscreenAndNonNativeResulution()){
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		} else if (ES2.Exists( LoadPathStrig("Settings_SavedResolution") ) ){
			Vector2 savedResolution = ES2.Load<Vector2>( LoadPathStrig("Settings_SavedResolution") );
			Screen.SetResolution((int)savedResolution.x, (int)savedResolution.y, Screen.fullScreen);
		} else {
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, Screen.fullScreen);
		}
		
		if (ES2.Exists( LoadPathStrig("Settings_Saved_antiAliasingInt") ) ){
			QualitySettings.antiAliasing = ES2.Load<int>( LoadPathStrig("Settings_Saved_antiAliasingInt") );
		}
		
		bool vSyncOnOffBool;
		if (ES2.Exists(LoadPathStrig("Settings_vSyncOnOff"))) {
			vSyncOnOffBool = ES2.Load<bool>(LoadPathStrig("Settings_vSyncOnOff"));
		} else {
			vSyncOnOffBool = true;
		}
		
		// Turns the flag into a vSyncCount: true gives 1 (sync every refresh), false gives 0
		// (off).
		int vSyncOnOffInt = vSyncOnOffBool == true ? 1 : 0;
		
		QualitySettings.vSyncCount = vSyncOnOffInt;
	}
	
	/// <summary>
	/// True only when the game is fullscreen, a resolution is saved, and its width or height
	/// differs from the current resolution.
	/// </summary>
	private bool IsFullscreenAndNonNativeResulution(){
		var result = false;
		if (Screen.fullScreen && ES2.Exists( LoadPathStrig("Settings_SavedResolution")) ) {
			var storedResolution = ES2.Load<Vector2>(LoadPathStrig("Settings_SavedResolution"));
			if (Screen.currentResolution.width != storedResolution.x || Screen.currentResolution.height != storedResolution.y) {
				result = true;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Adds the setting id to a fixed prefix, so it must match the path the settings were saved
	/// under.
	/// </summary>
	private string LoadPathStrig (string stringId) {
		string id = "GameSettings.txt?tag=";
		return id = id + stringId;
	}
}

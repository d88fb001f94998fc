/*
 * Picks the UI language at start: the stored language code first, then the device culture if
 * SmartLocalization supports it, and "en" when neither exists.
 */
using UnityEngine;

public class LoadStoredLanguageSettings : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if (ES2.Exists( LoadPathStrig("Settings_currentLanguageCode") ) ){
			string currentLanguageCode = ES2.Load<string>( LoadPathStrig("Settings_currentLanguageCode") );
			SmartLocalization.LanguageManager.Instance.ChangeLanguage(currentLanguageCode);
		} else {
			var deviceCultureIfSupported = SmartLocalization.LanguageManager.Instance.GetDeviceCultureIfSupported ();
			if (deviceCultureIfSupported != null) {
				SmartLocalization.LanguageManager.Instance.ChangeLanguage(deviceCultureIfSupported);
			} else {
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
			}
		}
	}
	
	/// <summary>
	/// Same prefix and id format as the other settings loaders, so all of them read one shared
	/// store.
	/// </summary>
	private string LoadPathStrig (string stringId) {
		string id = "GameSettings.txt?tag=";
		return id = id + stringId;
	}
}

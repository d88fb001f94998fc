/*
 * At start, switches LanguageManager to the device culture when GetDeviceCultureIfSupported
 * returns one, and otherwise falls back to the language code "en".
 */
using UnityEngine;

public class SetLanguageToSystemLanguage : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SmartLocalization.SmartCultureInfo deviceCulture = SmartLocalization.LanguageManager.Instance.GetDeviceCultureIfSupported();
		if(deviceCulture != null)
		{
			SmartLocalization.LanguageManager.Instance.ChangeLanguage(deviceCulture);
		}
		else
		{
			// Default Language is English
			SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
		}
	}
}

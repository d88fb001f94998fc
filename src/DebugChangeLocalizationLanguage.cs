/*
 * Draws one button per supported language that switches LanguageManager to it, then a label naming
 * the currently loaded culture.
 */
using UnityEngine;
using SmartLocalization;

public class DebugChangeLocalizationLanguage : MonoBehaviour {

	void OnGUI() 
	{ 
		// Three empty labels push the buttons further down the screen.
		GUILayout.Label("");
		GUILayout.Label("");
		GUILayout.Label("");
		foreach(SmartCultureInfo supportedLanguage in LanguageManager.Instance.GetSupportedLanguages())
		{ 
			if(GUILayout.Button(supportedLanguage.englishName))
			{
				LanguageManager.Instance.ChangeLanguage(supportedLanguage.languageCode);
			}	
		}
		
		SmartCultureInfo language = LanguageManager.Instance.CurrentlyLoadedCulture;
		GUILayout.Label("Current Language is: " + language.englishName);
	}
}

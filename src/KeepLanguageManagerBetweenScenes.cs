using UnityEngine;

public class KeepLanguageManagerBetweenScenes : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Keeps the language manager across scene loads so the chosen language persists.
		SmartLocalization.LanguageManager.SetDontDestroyOnLoad();
	}
}

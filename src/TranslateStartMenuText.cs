/*
 * Fills the start menu labels from the LanguageData entry that matches currentLanguage. Awake
 * looks up the entry, and SetLanguage copies its strings into the Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateStartMenuText : MonoBehaviour {
	public Language currentLanguage;
	public Text selectFile_text;
	public Text deleteFile_text;
	public Text continue_text;
	public Text newGame_text;
	public Text delete_text;
	public Text cancelDelete_text;
	public Text empty1_text, empty2_text, empty3_text;
	
	public LanguageData[] languageData;
	int languageIndex;
	
	public enum Language{
		english,
		japanese,
		swedish,
		korean,
	}
	
	[System.Serializable]
	public class LanguageData{
		public Language language;
		/// <summary>
		/// A new entry starts with these English texts until they are edited.
		/// </summary>
		public string selectFile_text = "SELECT FILE";
		public string deleteFile_text = "DELETE FILE";
		public string continue_text = "CONTINUE";
		public string newGame_text = "NEW GAME";
		public string delete_text = "DELETE";
		public string cancelDelete_text = "CANCEL";
		public string empty_text = "EMPTY";
	
	}
	
	// Use this for initialization
	void Awake () {
		// The first entry with the chosen language wins. With no match, languageIndex stays 0 and
		// the first entry is used, so languageData must not be empty.
		for(int i = 0;i<languageData.Length;i++){
			if(languageData[i].language == currentLanguage){
				languageIndex = i;
				break;
			}
		}
		SetLanguage();
	}
	
	void SetLanguage(){
		selectFile_text.text = languageData[languageIndex].selectFile_text;
		deleteFile_text.text = languageData[languageIndex].deleteFile_text;
		continue_text.text = languageData[languageIndex].continue_text;
		newGame_text.text = languageData[languageIndex].newGame_text;
		delete_text.text = languageData[languageIndex].delete_text;
		cancelDelete_text.text = languageData[languageIndex].cancelDelete_text;
		// All three empty save slots share one string.
		empty1_text.text = languageData[languageIndex].empty_text;
		empty2_text.text = languageData[languageIndex].empty_text;
		empty3_text.text = languageData[languageIndex].empty_text;
	}
}

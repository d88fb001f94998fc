using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

/// <summary>
/// Builds one button and label per supported language and marks the chosen one with a dot.
/// </summary>
public class SettingsLanguageMenuGUI : MonoBehaviour 
{
	public SettingsMenuGUI settingsMenuScript;

	public MessageButtonBehavior tmpButtonScript;
	public Text tmlLanguageUiText;

	public Transform uiTextGroup;

	public float rowOffsetY = 0.8f; 
	public float sectionOffsetX = -3; 

	private MessageButtonBehavior[] languageButtons;
	private Text[] languageUiTexts;
	private Transform[] buttonsDot;

	private bool hasBeenSetup;
	
	public void SetupLanguageButtons ()
	{
		// Buttons are made only once; later calls only refresh the dot.
		if (!hasBeenSetup)
		{
			hasBeenSetup = true;
			
			languageButtons = new MessageButtonBehavior[LanguageManager.Instance.GetSupportedLanguages().Count];
			languageUiTexts = new Text[languageButtons.Length];
			// Instansiate as many languages that are supported
			buttonsDot = new Transform[languageButtons.Length];
			
			// Set offsetY to 0
			float offsetY = 0;
			float offsetX = sectionOffsetX;
			float xValue = 13;

			// Position both buttonsObject and uiTextObject
			for (int i = 0; i < languageButtons.Length; i++)
			{
				// Instansiate buttons objects
				languageButtons[i] = Instantiate(tmpButtonScript);
				languageButtons[i].transform.parent = transform;
				
				//Instansiate UiText objects
				languageUiTexts[i] = Instantiate (tmlLanguageUiText);
				languageUiTexts[i].transform.SetParent(uiTextGroup,false);

				// From the seventh language on, buttons go to a second column mirrored in X and
				// start again at the top row.
				if (i == 6)
				{
					offsetY = 0;
					offsetX = -offsetX;
					xValue = 0;
				}
				
				// Position language buttons
				languageButtons[i].transform.localPosition = tmpButtonScript.transform.localPosition + new Vector3 (offsetX, -offsetY, 0);

				// Position uiText (and provide correct scale for RectTransform)
				languageUiTexts[i].rectTransform.localPosition = tmlLanguageUiText.rectTransform.localPosition + new Vector3 (offsetX * (-sectionOffsetX * 40) + xValue, -offsetY * (rowOffsetY * 100), 0);
				offsetY += rowOffsetY; // add offset for next pass

				// Get selected language dot transform
				buttonsDot[i] = languageButtons[i].transform.FindChild ("AnimationGroup/ArtGroup/SelectedDot");
			}
			
			// Setup buttons and texts
			int langBtnIndex = 0;
			// Assumes the same order as the earlier list so index i matches each button.
			foreach (SmartCultureInfo supportedLanguage in LanguageManager.Instance.GetSupportedLanguages())
			{
				// Set language code on each button object
				languageButtons[langBtnIndex].sentMessage = supportedLanguage.languageCode;
				
				// Set UiText value for each language
				languageUiTexts[langBtnIndex].text = supportedLanguage.nativeName;
				
				langBtnIndex++;	
			}

			// Remove templates
			tmpButtonScript.gameObject.SetActive(false);
			tmlLanguageUiText.gameObject.SetActive(false);
		}

		HighlightCurrentLanguageButton ();
	}


	public void ButtonPressed (string languageMessage)
	{
		if (hasBeenSetup)
		{
			// Show the dot only on the pressed language button
			for (int i = 0; i < languageButtons.Length; i++) 
			{
				if (languageButtons[i].sentMessage == languageMessage)
				{
					buttonsDot[i].gameObject.SetActive(true);
				}
				else
				{
					buttonsDot[i].gameObject.SetActive(false);
				}
			}
			
			// Only records the choice; the language changes when settings are applied.
			if (settingsMenuScript.currentLanguageCode != languageMessage)
			{
				settingsMenuScript.currentLanguageCode = languageMessage;
			}
		}
	}
	
	
	private void HighlightCurrentLanguageButton ()
	{
		if (hasBeenSetup)
		{
		SmartCultureInfo currentLanguage = LanguageManager.Instance.CurrentlyLoadedCulture;
		for (int i = 0; i < languageButtons.Length; i++) 
		{
			if (languageButtons[i].sentMessage == currentLanguage.languageCode)
			{
				buttonsDot[i].gameObject.SetActive(true);
			}
			else
			{
				buttonsDot[i].gameObject.SetActive(false);
			}
		}
		}
	}
}

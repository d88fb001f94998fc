/*
 * Holds the pending values of a settings menu and applies them on request. ButtonPressed only
 * records a message; Update dispatches it on its next run, stepping the resolution or
 * anti-aliasing index, flipping a toggle, switching tabs or calling ApplySettings. Changes stay
 * local until ApplySettings saves them through ES2 into GameSettings.txt and pushes them to
 * Screen, QualitySettings, AudioMixerManager and LanguageManager. LoadActiveSettings fills the
 * fields from saved tags or current engine state. It and the index steps depend on Awake having
 * filled resolutions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using SmartLocalization;

public class SettingsMenuGUI : MonoBehaviour 
{
	/// <summary>
	/// Only one message is held; a second ButtonPressed before Update runs replaces the first.
	/// </summary>
	private bool buttonPressed;
	private string buttonMessage;

	public Transform videoSettingsGroup;
	public Transform videoSettingsUiGroup;
	public Renderer videoSettingsButtonHighlight;

	public Transform audioSettingsGroup;
	public Transform audioSettingsUiGroup;
	public Renderer audioSettingsButtonHighlight;

	public Transform languageSettingsGroup;
	public Transform languageSettingsUiGroup;
	public Renderer languageSettingsButtonHighlight;
	public SettingsLanguageMenuGUI languageMenuScript;


	public Text resUiText;
	public Transform resUpButton;
	public Transform resDownButton;

	/// <summary>
	/// Filled from Screen.resolutions in Awake; currentResIndex indexes it and
	/// SettingsMenuActiveButtons compares against its last index.
	/// </summary>
	[HideInInspector]
	public Resolution[] resolutions;
	public int currentResIndex;
	Vector2 savedResolution;

	/// <summary>
	/// Set in the inspector; index 0 shows aaDisabledText whatever value it holds.
	/// </summary>
	public int[] aaValues;
	public Text aaUiText;
	public Text aaDisabledText;
	public int currentAaIndex;

	public Transform fullscreenToggleArt;
	public bool fullscreenOnOff;

	public Transform vSyncToggleArt;
	public bool vSyncOnOff;

	public Transform musicToggleArt;
	public bool musicOnOff;

	public Transform soundFxToggleArt;
	public bool soundFxOnOff;

	/// <summary>
	/// Pending language, set by LoadMenuSettings and SettingsLanguageMenuGUI.ButtonPressed and
	/// applied only in ApplySettings.
	/// </summary>
	public string currentLanguageCode;

	private void Awake()
	{
		resolutions = Screen.resolutions;
	}
	

	public void LoadActiveSettings ()
	{
		LoadMenuSettings ();
	}

	private void ButtonPressed (string message)
	{
		buttonMessage = message;
		buttonPressed = true;
	}

	private void Update ()
	{
		if (buttonPressed)
		{
			print ("buttonMessage: " + buttonMessage);
			// Runs the stored message once; unknown messages are logged in red and otherwise
			// ignored.
			switch (buttonMessage)
			{
			case "ResUp":
				ResChange (true);
				break;
				
			case "ResDown":
				ResChange (false);
				break;
				
			case "AaUp":
				AaChange (true);
				break;
				
			case "AaDown":
				AaChange (false);
				break;

			case "Fullscreen":
				// Toggles change only the flag and its art; Screen, QualitySettings and the mixer
				// are updated in ApplySettings.
				fullscreenOnOff = !fullscreenOnOff;
				UpdateFullscreenToggle (fullscreenOnOff);
				break;

			case "vSync":
				vSyncOnOff = !vSyncOnOff;
				UpdateVsyncToggle (vSyncOnOff);
				break;

			case "ToggleMusic":
				musicOnOff = !musicOnOff;
				musicToggleArt.gameObject.SetActive (musicOnOff);
				break;

			case "ToggleSoundFX":
				soundFxOnOff = !soundFxOnOff;
				soundFxToggleArt.gameObject.SetActive (soundFxOnOff);
				break;

			// Confirm changes to graphics settings or keyboard layout
			case "ApplySettings":
				ApplySettings ();
				break;

			// Each tab case enables exactly one group, UI group and highlight and disables the
			// other two.
			case "VideoSettings":
				videoSettingsGroup.gameObject.SetActive (true);
				videoSettingsUiGroup.gameObject.SetActive (true);
				videoSettingsButtonHighlight.enabled = true;

				audioSettingsGroup.gameObject.SetActive (false);
				audioSettingsUiGroup.gameObject.SetActive (false);
				audioSettingsButtonHighlight.enabled = false;

				languageSettingsGroup.gameObject.SetActive (false);
				languageSettingsUiGroup.gameObject.SetActive (false);
				languageSettingsButtonHighlight.enabled = false;
				break;

			case "AudioSettings":
				videoSettingsGroup.gameObject.SetActive (false);
				videoSettingsUiGroup.gameObject.SetActive (false);
				videoSettingsButtonHighlight.enabled = false;

				audioSettingsGroup.gameObject.SetActive (true);
				audioSettingsUiGroup.gameObject.SetActive (true);
				audioSettingsButtonHighlight.enabled = true;

				languageSettingsGroup.gameObject.SetActive (false);
				languageSettingsUiGroup.gameObject.SetActive (false);
				languageSettingsButtonHighlight.enabled = false;
				break;

			case "LanguageSettings":
				videoSettingsGroup.gameObject.SetActive (false);
				videoSettingsUiGroup.gameObject.SetActive (false);
				videoSettingsButtonHighlight.enabled = false;

				audioSettingsGroup.gameObject.SetActive (false);
				audioSettingsUiGroup.gameObject.SetActive (false);
				audioSettingsButtonHighlight.enabled = false;

				languageSettingsGroup.gameObject.SetActive (true);
				languageSettingsUiGroup.gameObject.SetActive (true);
				languageSettingsButtonHighlight.enabled = true;

				// Setup builds the buttons once. Highlighting currentLanguageCode rather than the
				// loaded culture keeps an unapplied choice marked.
				languageMenuScript.SetupLanguageButtons ();
				languageMenuScript.ButtonPressed (currentLanguageCode);
				break;

			default:

				print ("<color=red>No action set for button message: " + buttonMessage + " !</color>");
				break;
			}

		}
		// Cleared every frame, outside the check, so each message is handled once.
		buttonPressed = false;
	}



	private void ResChange (bool isUp)
	{
		if (isUp)
		{
			currentResIndex++;
		}
		else
		{
			currentResIndex--;
		}
		
		// Clamping keeps stepping at the ends harmless; e.g. with three resolutions, up from index
		// 2 becomes 3 and is clamped back to 2.
		currentResIndex = Mathf.Clamp (currentResIndex, 0, resolutions.Length -1);
		UpdateResText(currentResIndex);

	}

	private void AaChange (bool isUp)
	{
		if (isUp)
		{
			currentAaIndex++;
		}
		else
		{
			currentAaIndex--;
		}

		currentAaIndex = Mathf.Clamp (currentAaIndex, 0, aaValues.Length -1);
		UpdateAaText (currentAaIndex);

	}

	private void UpdateResText (int resIndex)
	{
		resUiText.text = resolutions[resIndex].width.ToString() + " x " + resolutions[resIndex].height.ToString();
	}

	private void UpdateAaText (int aaIndex)
	{
		// E.g. with aaValues {0, 2, 4, 8}, index 2 shows the text "4 x" and index 0 shows the
		// disabled text instead.
		if (aaIndex != 0)
		{
			aaDisabledText.enabled = false;
			aaUiText.enabled = true;
			aaUiText.text = aaValues[aaIndex].ToString() + " x";
		}
		else
		{
			aaDisabledText.enabled = true;
			aaUiText.enabled = false;
		}
	}

	private void UpdateFullscreenToggle (bool value)
	{
		fullscreenToggleArt.gameObject.SetActive (value);
	}

	private void UpdateVsyncToggle (bool value)
	{
		vSyncToggleArt.gameObject.SetActive (value);
	}


	// Get resolution from width and height, and return correct index
	private int GetCurrentResolutionIndex ()
	{
		// Defaults to the last entry when no listed resolution matches the current screen size;
		// the first match wins.
		int currentResIndex = resolutions.Length -1;
		for (int i = 0; i < resolutions.Length; i++) 
		{
			if (Screen.width == resolutions[i].width && Screen.height == resolutions[i].height)
			{
				currentResIndex = i;
				break;
			}
		}
		return currentResIndex;
	}

	private int GetCurrentAaIndex ()
	{	
		int quality = QualitySettings.antiAliasing;
		// Falls back to index 0 when QualitySettings.antiAliasing is not in aaValues; the first
		// match wins.
		int aaIndex = 0;
		
		for (int i = 0; i < aaValues.Length; i++) 
		{
			if (quality == aaValues[i])
			{
				aaIndex = i;
				break;
			}
		}
		return aaIndex;
	}

	/// <summary>
	/// Saves before applying anything. Fullscreen is passed to SetResolution but not saved, and
	/// LoadMenuSettings reads it back from Screen.fullScreen.
	/// </summary>
	private void ApplySettings ()
	{
		// Save selected settings to ES2
		SaveSettings ();

		// Apply selected video settings
		Screen.SetResolution (resolutions[currentResIndex].width,resolutions[currentResIndex].height, fullscreenOnOff);

		QualitySettings.antiAliasing = aaValues[currentAaIndex];

		// Toggle Vsync
		int vSyncValue = 0;
		// vSyncCount 1 waits for every vertical blank; 0 turns syncing off.
		if (vSyncOnOff)
		{
			vSyncValue = 1;
		}
		QualitySettings.vSyncCount = vSyncValue;

		// Set music volume (do transition)
		float musicVolume = 0;
		if (musicOnOff)
		{
			musicVolume = 1;
		}
		// Music and effects go fully on or off with the transition flag set; music also sets
		// muteMusic.
		AudioMixerManager.instance.SetVol (AudioMixerManager.MixerChannel.masterMusicVolume, musicVolume, true);
		AudioMixerManager.instance.muteMusic = !musicOnOff;

		// Set fx volume (do transition)
		float fX_volume = 0;
		if (soundFxOnOff)
		{
			fX_volume = 1;
		}
		AudioMixerManager.instance.SetVol (AudioMixerManager.MixerChannel.masterFxVolume, fX_volume, true);

		// Set new language
		if (!string.IsNullOrEmpty (currentLanguageCode))
		{
			LanguageManager.Instance.ChangeLanguage (currentLanguageCode);
		}

		// Stores the chosen sample count itself, not its index, under a separate tag.
		SaveStartUpGraphicsSettings ();
	}


	private void SaveSettings ()
	{
		ES2.Save (currentAaIndex, SavePathStrig ("Settings_CurrentAaIndex")); // Saves to disk

		ES2.Save (vSyncOnOff, SavePathStrig ("Settings_vSyncOnOff"));
		// Resolution is stored as width and height. LoadMenuSettings does not read this tag and
		// takes the index from the current screen size.
		savedResolution = new Vector2(resolutions[currentResIndex].width,resolutions[currentResIndex].height);
		ES2.Save (savedResolution, SavePathStrig ("Settings_SavedResolution") ); // Saves resolution width and height to disk
		ES2.Save (musicOnOff, SavePathStrig ("Settings_musicOnOff"));
		ES2.Save (soundFxOnOff, SavePathStrig ("Settings_soundFxOnOff"));

		ES2.Save (currentLanguageCode, SavePathStrig ("Settings_currentLanguageCode"));
	}

	private void SaveStartUpGraphicsSettings ()
	{
		ES2.Save (aaValues [currentAaIndex], SavePathStrig ("Settings_Saved_antiAliasingInt"));
	}

	/// <summary>
	/// Each setting uses its saved tag when one exists. Otherwise anti-aliasing, fullscreen and
	/// resolution come from current engine state, and vSync, music and sound effects default to
	/// true.
	/// </summary>
	private void LoadMenuSettings ()
	{
		if (ES2.Exists(SavePathStrig ("Settings_CurrentAaIndex")))
		{
			currentAaIndex = ES2.Load<int> (SavePathStrig ("Settings_CurrentAaIndex"));
		}
		else
		{
			currentAaIndex = GetCurrentAaIndex();
		}
		UpdateAaText(currentAaIndex);

		// Vsync
		if (ES2.Exists (SavePathStrig ("Settings_vSyncOnOff")))
		{
			vSyncOnOff = ES2.Load<bool> (SavePathStrig ("Settings_vSyncOnOff"));
		}
		else // Use standard settings
		{
			vSyncOnOff = true;
		}
		vSyncToggleArt.gameObject.SetActive (vSyncOnOff);

		// Fullscreen
		fullscreenOnOff = Screen.fullScreen;
		UpdateFullscreenToggle (fullscreenOnOff);

		// Resolution
		currentResIndex = GetCurrentResolutionIndex ();
		UpdateResText(currentResIndex);

		// Sound Settings
		if (ES2.Exists (SavePathStrig ("Settings_musicOnOff")))
		{
			musicOnOff = ES2.Load<bool> (SavePathStrig ("Settings_musicOnOff"));
		}
		else // Use standard settings
		{
			musicOnOff = true;
		}
		musicToggleArt.gameObject.SetActive (musicOnOff);

		if (ES2.Exists (SavePathStrig ("Settings_soundFxOnOff")))
		{
			soundFxOnOff = ES2.Load<bool> (SavePathStrig ("Settings_soundFxOnOff"));
		}
		else // Use standard settings
		{
			soundFxOnOff = true;
		}
		soundFxToggleArt.gameObject.SetActive (soundFxOnOff);

		// Get current language and highlight correct button
		SmartCultureInfo currentLanguage = LanguageManager.Instance.CurrentlyLoadedCulture;
		currentLanguageCode = currentLanguage.languageCode;

		// The language dots are refreshed only while that menu is active; before setup its
		// ButtonPressed does nothing anyway.
		if (languageMenuScript.gameObject.activeSelf)
		{
			languageMenuScript.ButtonPressed (currentLanguageCode);
		}
	}

	/// <summary>
	/// All settings share one file, one tag each; e.g. Settings_vSyncOnOff becomes
	/// GameSettings.txt?tag=Settings_vSyncOnOff.
	/// </summary>
	private string SavePathStrig (string stringId)
	{
		var savePath = "GameSettings.txt?tag=";
		savePath +=  stringId;
		
		return savePath;
	}
}

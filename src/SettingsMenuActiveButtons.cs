/*
 * Keeps the settings menu's step buttons in line with SettingsMenuGUI's indices. Each LateUpdate,
 * an up button is disabled and dimmed at the last resolution or AA index and a down button at
 * index 0, and each is re-enabled otherwise. Each branch also checks the collider's current state,
 * so EnableDisableButton runs only when a button must change.
 */
using UnityEngine;

public class SettingsMenuActiveButtons : MonoBehaviour 
{
	public SettingsMenuGUI settingsMenuGUIScript;


	public Collider resButtonUpCollider;
	public Renderer resButtonUpRenderer;
	public Collider resButtonDownCollider;
	public Renderer resButtonDownRenderer;

	public Collider aaButtonUpCollider;
	public Renderer aaButtonUpRenderer;
	public Collider aaButtonDownCollider;
	public Renderer aaButtonDownRenderer;

	private void LateUpdate()
	{
		// E.g. with five resolutions, index 4 disables the up button and any step back to 3
		// enables it again.
		if (settingsMenuGUIScript.currentResIndex == settingsMenuGUIScript.resolutions.Length - 1 && resButtonUpCollider.enabled == true)
		{
			EnableDisableButton (resButtonUpCollider, resButtonUpRenderer, false);
		}
		else if (settingsMenuGUIScript.currentResIndex != settingsMenuGUIScript.resolutions.Length - 1 && resButtonUpCollider.enabled == false)
		{
			EnableDisableButton (resButtonUpCollider, resButtonUpRenderer, true);
		}

		if (settingsMenuGUIScript.currentResIndex == 0 && resButtonDownCollider.enabled == true)
		{
			EnableDisableButton (resButtonDownCollider, resButtonDownRenderer, false);
		}
		else if (settingsMenuGUIScript.currentResIndex != 0 && resButtonDownCollider.enabled == false)
		{
			EnableDisableButton (resButtonDownCollider, resButtonDownRenderer, true);
		}

		if (settingsMenuGUIScript.currentAaIndex == settingsMenuGUIScript.aaValues.Length - 1 && aaButtonUpCollider.enabled == true)
		{
			EnableDisableButton (aaButtonUpCollider, aaButtonUpRenderer, false);
		}
		else if (settingsMenuGUIScript.currentAaIndex != settingsMenuGUIScript.aaValues.Length - 1 && aaButtonUpCollider.enabled == false)
		{
			EnableDisableButton (aaButtonUpCollider, aaButtonUpRenderer, true);
		}
		
		if (settingsMenuGUIScript.currentAaIndex == 0 && aaButtonDownCollider.enabled == true)
		{
			EnableDisableButton (aaButtonDownCollider, aaButtonDownRenderer, false);
		}
		else if (settingsMenuGUIScript.currentAaIndex != 0 && aaButtonDownCollider.enabled == false)
		{
			EnableDisableButton (aaButtonDownCollider, aaButtonDownRenderer, true);
		}
	}

	/// <summary>
	/// The collider controls whether the button can be clicked; _AlphaFade 1 shows it fully and 0.2
	/// dims it.
	/// </summary>
	private void EnableDisableButton (Collider buttonCollider, Renderer buttonRenderer, bool value )
	{
		buttonCollider.enabled = value;

		if (value)
		{
			buttonRenderer.material.SetFloat("_AlphaFade", 1);
		}
		else
		{
			buttonRenderer.material.SetFloat("_AlphaFade", 0.2f);
		}
	}
}

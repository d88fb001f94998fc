/*
 * Drives the in-game menu layer. Button messages open the quit and save confirmations, and
 * ShowScreen turns on only the requested entries of allMenuScreens while blocking game input. The
 * save flow plays a short loading animation before writing the game through SaveLoadManager. In
 * demo mode, a timer counted in Update opens a demo-over screen once the play time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class InGameGUI : MonoBehaviour {


	public GameCamera gameCameraScript;
	public CameraFade cameraFadeScript;
	public NavPlayer navPlayerScript;
	public FogOfWar fogOfWarScript;
	public MouseCursor3D mouseCursor3dScript;

	public Transform ingameButtons;
	public Transform gameCameraInputBlocker;

	private bool triggerItemButtonHighlightOnEnabled;
	public ItemButton itemButtonScript;
	public Transform itemButtonGroupTransform;
	public Transform guiElements;

	public Transform swipeCatcherGroup;

	public Transform saveUiText;
	public Transform saveDoneUiText;
	public Transform confirmSaveButton;
	public Transform cancelSaveButton;
	
	public Transform loadingRing;
	public Transform saveDoneButton;
	public Transform saveConfirmScreen;
	public Transform saveConfirmUiGroup;
	
	public Transform quitConfirmScreen;
	public Transform quitConfirmUiGroup;

	public Transform[] allMenuScreens;



	// for the demo
	public Transform saveConfirmScreen_demo; 
	public Transform saveConfirmUiGroup_demo;
	public Transform demoDoneScreen_demo;
	public Transform demoDoneUiGroup_demo;
	public bool forceDemoMode;
	public float demoPlayTimeInMinutes = 30;
	/// <summary>
	/// Set once in Start from demoPlayTimeInMinutes, so 30 minutes gives 1800 seconds. Later
	/// changes to the minutes are not picked up.
	/// </summary>
	private float demoPlayTimeInSeconds;
	private float demoTimer;
	private bool demoDone;



	private bool allowInput = true;

	// BUTTON MESSAGES ==============

	void ButtonPressed (string message) {
		// Message strings must match these cases exactly; unknown ones are only logged. After
		// DoQuit sets allowInput to false, every later message is refused while the scene fades
		// out.
		if (allowInput) {
			switch (message) {
			case "quit":
				navPlayerScript.StopNavAgent();
				ShowScreen(true, quitConfirmScreen, quitConfirmUiGroup);
				break;
			
			case "DoSave":
				print("confirm save");
				ConfirmSaveGamePressed();
				break;
			case "DoNotSave":
				print("decline save");
				ShowScreen(false);
				break;
			case "SaveDone":
				print("save done pressed");
				ShowScreen(false);
				break;
				
			case "DoQuit":
				print("confirm quit game");
				allowInput = false;
				StartCoroutine(QuitGameCoroutine());
				break;
			case "DoNotQuit":
				print("decline quit game");
				navPlayerScript.ResumeNavAgent();
				ShowScreen(false);
				break;
			default:
				print("<color=red>No action set for button message: " + message + " !</color>");
				break;
			}
		} else {
			print("button input not allowed!");
		}
	}

	void Start () {
		demoPlayTimeInSeconds = demoPlayTimeInMinutes * 60;
	}

	void Update () {
	
		if (forceDemoMode) {
			// count the time for the demo
			if (!demoDone) {
				demoTimer = demoTimer + Time.deltaTime;
			}

			// Fires only while gameCameraScript.allowInput is true, so an expired timer waits
			// until camera input is on. demoDone makes it fire once.
			if (demoTimer >= demoPlayTimeInSeconds && !demoDone && gameCameraScript.allowInput) {
				demoDone = true;
				navPlayerScript.StopNavAgent();
				
				ShowScreen(true, demoDoneScreen_demo, demoDoneUiGroup_demo);	
			}

		}
	}


	public void ShowConfirmSaveScreen () {
		// Before the demo ends, the demo variant of the save screen is shown instead of the real
		// one. In both cases the player's agent is stopped and reset.
		if (forceDemoMode && !demoDone) {
			// show demo screen 
			ShowScreen(true, saveConfirmScreen_demo, saveConfirmUiGroup_demo);	
		} else {
			ResetSaveScreen();
			ShowScreen(true, saveConfirmScreen, saveConfirmUiGroup);
		}

		
		navPlayerScript.StopAndResetAgent();
	}

	public void ShowScreen (bool doShow, Transform screenToShow = null, Transform uiToShow = null) {
		// An entry stays active only when doShow is true and it is screenToShow or uiToShow.
		// Calling with false, or with neither argument, hides every menu screen.
		for (int i = 0; i < allMenuScreens.Length; i++) {
			if ((allMenuScreens[i] == screenToShow  && doShow) || (allMenuScreens[i] == uiToShow  && doShow)) {
				allMenuScreens[i].gameObject.SetActive(true);
			} else {
				allMenuScreens[i].gameObject.SetActive(false);
			}
		}

		// set input blocking active and inactive
		gameCameraInputBlocker.gameObject.SetActive(doShow);

		ingameButtons.gameObject.SetActive(!doShow);
		swipeCatcherGroup.gameObject.SetActive(!doShow);

		// put away item button culture cards
		if (itemButtonGroupTransform.gameObject.activeSelf && !doShow) {
			itemButtonScript.ResetCurrentArtButton();
		}

		////// logic for mobile music volume changes
		if (!AudioMixerManager.instance.muteMusic) {
			if (doShow) {
				AudioMixerManager.instance.SetVol(AudioMixerManager.MixerChannel.masterMusicVolume, 0.9f, true);
			} else {
				AudioMixerManager.instance.SetVol(AudioMixerManager.MixerChannel.masterMusicVolume, 1, true);
			}
		}
	}
	
	public void SaveGame () {
		// make sure to trigger all adjustments so the latest values are stored
		navPlayerScript.StorePlayerInfo();
		fogOfWarScript.StoreFowTexture();

		// save the info through the save loader
		Singleton<SaveLoadManager>.Instance.SaveGame();
	}
	
	void ConfirmSaveGamePressed () {
		StartCoroutine(SaveCoroutine());
	}

	IEnumerator SaveCoroutine () {
		confirmSaveButton.gameObject.SetActive(false);
		cancelSaveButton.gameObject.SetActive(false);
		
		saveUiText.gameObject.SetActive(false);
		
		loadingRing.gameObject.SetActive(true);
		
		float t = 0; 
		// Over 0.5 s the ring slides from x = 3 to 0 while its z rotation follows -100 times x,
		// turning from -300 degrees to 0 as it arrives. The save itself runs only after the
		// animation.
		while (t <= 1) {
			t += Time.deltaTime / 0.5F ; // timer
			
			loadingRing.localPosition = Vector3.Lerp(new Vector3(3, 0, 0), Vector3.zero, Mathf.SmoothStep(0,1,t));
			loadingRing.localRotation = Quaternion.Euler(0,0, -loadingRing.localPosition.x*100);
			
			yield return null;
		}
		

		SaveGame();
		
		loadingRing.gameObject.SetActive(false);
		
		saveDoneUiText.gameObject.SetActive(true);
		saveDoneButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restores the save screen to its first state, since a previous save leaves the done text and
	/// button showing.
	/// </summary>
	void ResetSaveScreen () {
		saveUiText.gameObject.SetActive(true);
		saveDoneUiText.gameObject.SetActive(false);
		confirmSaveButton.gameObject.SetActive(true);
		cancelSaveButton.gameObject.SetActive(true);
		saveDoneButton.gameObject.SetActive(false);
		loadingRing.gameObject.SetActive(false);
	}



	IEnumerator QuitGameCoroutine () {
		AudioMixerManager.instance.FadeToVol(AudioMixerManager.MixerChannel.masterMusicVolume, 1, 0);
		// A fade speed of 1 matches the one-second wait before the scene load.
		cameraFadeScript.fadeSpeed = 1;
		cameraFadeScript.fadingOut = true;

		mouseCursor3dScript.ScaleInOutMouseCursor(Vector3.zero);

		yield return new WaitForSeconds(1);

		SceneManager.LoadScene("StartMenu");

	}


	public void ShowHideGuiElements (bool doShow) {
		guiElements.gameObject.SetActive(doShow);

		// reset art item button if true
		if (itemButtonGroupTransform.gameObject.activeSelf && doShow) {
			itemButtonScript.ResetCurrentArtButton();
		}

	}

	public void TriggerHighlightItemButton () {
		print("trigger Highlight to happen and activate itemButtonGroupTransform if inactive");
		// Only records the request. The highlight plays the next time ShowHideItemButtonGroup
		// enables the group, and the flag is then cleared so it plays once.
		triggerItemButtonHighlightOnEnabled = true;
	}
	

	public void ShowHideItemButtonGroup (bool value) {
		itemButtonGroupTransform.gameObject.SetActive(value);

		if (triggerItemButtonHighlightOnEnabled && value) {
			print("trigger Highlight");
			triggerItemButtonHighlightOnEnabled = false;
			itemButtonScript.TriggerHighlight();
		}
	}
}

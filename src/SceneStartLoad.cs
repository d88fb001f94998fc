/*
 * On its first Update, loads the saved game once, then either runs the crash sequence for a new
 * game or enables the crash-site music trigger, fading the menu music out over 2 or 1 seconds.
 */
using UnityEngine;

public class SceneStartLoad : MonoBehaviour {
	private bool gameLoaded = false;
	public CrashingShip crashingShipScript;
	public Transform crashSiteMusicTriggerTransform;
	
	void OnLevelWasLoaded(){
		
	}
	
	void Update(){
		if(!gameLoaded){
			gameLoaded = true;
			SaveLoadManager.Instance.LoadGame();
			
			if(SaveLoadManager.Instance.startNewGameSequence){
				crashingShipScript.RunCrachSequence();
				StartMenuMusicManager.instance.FadeOutMenuMusic(2.0f);
			}else{
				crashSiteMusicTriggerTransform.gameObject.SetActive(true);
				StartMenuMusicManager.instance.FadeOutMenuMusic(1.0f);
			}
		}
	}
}

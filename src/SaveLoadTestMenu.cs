/*
 * Draws buttons near the screen's right edge to save, load, step through player slots 1 to 3, and
 * delete the selected slot's file.
 */
using UnityEngine;

public class SaveLoadTestMenu : MonoBehaviour {
	public InGameGUI inGameGuiScript;
	public int playerNumber = 1;

	// Use this for initialization
	void Start () {
		// Copies the manager's slot so the label starts in sync.
		playerNumber = Singleton<SaveLoadManager>.Instance.playerNumber;
	}
	
	void OnGUI(){
		if(GUI.Button(new Rect(Screen.width - 200, 10, 100, 50),"Save")){
			inGameGuiScript.SaveGame();
		}
		
		if(GUI.Button(new Rect(Screen.width - 200, 70, 100, 50),"Load")){
			Singleton<SaveLoadManager>.Instance.LoadGame();
		}
				
		if(GUI.Button(new Rect(Screen.width - 200, 130, 180, 50),"Switch Player Number: " + playerNumber)){
			// Steps 1→2→3→1; for example 3 % 3 + 1 gives 1.
			playerNumber = (playerNumber % 3 + 1);
			Singleton<SaveLoadManager>.Instance.playerNumber = playerNumber;
		}
		if(GUI.Button(new Rect(Screen.width - 200, 190, 150, 50),"Delete data: " + playerNumber)){
			Singleton<SaveLoadManager>.Instance.DeleteGame(playerNumber);
		}
	
	}
}

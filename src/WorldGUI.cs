/*
 * Front for world GUI effects that forwards each spawn request to ShowSelectionGUI or
 * GroundHitGUI. Selection and drop markers also play a 2D sound here. Drop-object state changes
 * play their sounds inside ShowSelectionGUI, and ground hits play none here.
 */
using UnityEngine;

public class WorldGUI : MonoBehaviour {
	
	public ShowSelectionGUI selectionCircleGUIScript;
	public GroundHitGUI groundHitGUIScript;
	public AudioClip selectionWorldGUISound;
	public AudioClip dropWorldGUISound;
	
	public void SpawnSelectionWorldGUI(Vector3 spawnPos){
		selectionCircleGUIScript.ShowSelectGUI(spawnPos);
		SoundManager.instance.Play2DSound(selectionWorldGUISound, 1f, 0.5f);
	}

	public void SpawnDropWorlGUI(Vector3 spawnPos){
		selectionCircleGUIScript.ShowDropGUI(spawnPos);
		SoundManager.instance.Play2DSound(dropWorldGUISound, 1f, 0.5f);
	}
	
	
	/// <summary>
	/// The default zero position only matters for the show state.
	/// </summary>
	public void SetDropObjectGuiToState(ShowSelectionGUI.DropObjectGuiState dropObjectGuiState, Vector3 pos = new Vector3()){
		selectionCircleGUIScript.SetDropObjectGuiState(dropObjectGuiState, pos);
	}
	
	public void SpawnGroundHitGUI(Vector3 spawnPos){
		groundHitGUIScript.SpawnGroundHitGUI(spawnPos);
	}
}

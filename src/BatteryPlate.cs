/*
 * Relays energy signals to a set of listeners and shows them on an out cord, keeping no state of
 * its own between calls. Awake builds the unlit copy of the cord the same way as the cord
 * connector does. EnergyUpdate swaps the lit and unlit cords, forwards the value and plays an
 * optional sound.
 */
using UnityEngine;

public class BatteryPlate : MonoBehaviour {
	public Material offMaterial;
	public GameObject outCord;
	private GameObject outCordInstance;
	public GameObject[] listenerObject;
	public string[] funktionName;
	public AudioClip energyOnSound;
	public AudioClip energyOffSound;
	
	
	void Awake(){
		outCordInstance = Instantiate (outCord, outCord.transform.position, outCord.transform.rotation) as GameObject;
		outCordInstance.transform.parent = outCord.transform.parent;
		outCordInstance.GetComponent<Renderer>().material = offMaterial;
		// A cord that already scrolls its UVs passes that to the copy, and the off copy keeps still.
		if(outCordInstance.GetComponent<ScrollingUVs>() != null){
			outCordInstance.GetComponent<ScrollingUVs>().enabled = false;
		}
		if(outCord.GetComponent<ScrollingUVs>() == null){
			outCord.AddComponent<ScrollingUVs>();
		}
		outCord.SetActive(false);
	}

	

	/// <summary>
	/// Only exactly 1 or -1 acts; any other value, such as 0 or 2, is ignored. Because nothing is
	/// remembered, two 1s in a row resend 1 to every listener and replay the on sound.
	/// </summary>
	void EnergyUpdate(int value){
		if(value == 1){
			outCord.SetActive(true);
			outCordInstance.SetActive(false);
			// Listeners and funktionName are paired by index, so funktionName needs at least as
			// many entries.
			for(int i= 0; i<listenerObject.Length; i++){
				listenerObject[i].SendMessage(funktionName[i], 1);
				
			}
			if(energyOnSound != null){
				SoundManager.instance.Play3DSound(transform.position, energyOnSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}
		}else if(value == -1){
			outCord.SetActive(false);
			outCordInstance.SetActive(true);
			for(int i= 0; i<listenerObject.Length; i++){
				listenerObject[i].SendMessage(funktionName[i], -1);
				
			}
			if(energyOffSound != null){
				SoundManager.instance.Play3DSound(transform.position, energyOffSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position + new Vector3(0f, 2.0f, 0f), "BatteryPlateGizmo.png", true);
		
		//lines to out points
		for(int i = 0; i<listenerObject.Length; i++){
			if(listenerObject[i] != null){
				Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				// Magenta lines set plate links apart from the yellow lines the cord connector
				// draws in the editor.
				Gizmos.color = new Color(1.0f, 0f, 1.0f);
				Gizmos.DrawLine(transform.position + new Vector3(0f, 2.0f, 0f), listenerObject[i].transform.position);
			}
		}
	}
	
}

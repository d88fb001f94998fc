/*
 * Passes energy on from a cord to its listeners only while energy arrives and the in-cord is
 * shown. Awake splits the out cord into a lit original and an unlit copy. EnergyUpdate records
 * whether energy arrives, then calls Update at once, so the cords, listeners and looping sound
 * switch within the same call. Update also polls every frame for the in-cord being shown or
 * hidden. Listeners receive 1 when the cord turns on and -1 when it turns off, through SendMessage
 * with the name at the same index in funktionName.
 */
using UnityEngine;

public class BatteryCordConnector : MonoBehaviour {
	public Material offMaterial;
	public GameObject inCord;
	public GameObject outCord;
	private GameObject outCordInstance;
	public GameObject[] listenerObject;
	public string[] funktionName;
	public AudioClip activeOnSound;
	public AudioClip inactiveOnSound;
	public AudioClip activeOffSound;
	public AudioSource onSoundLoopAudioSource;
	
	bool hasConnector;
	
	void Awake(){
		//create a copy of the out cord, that is turned off, so the original is always turned on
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
	/// A positive value marks energy as arriving and a negative one marks it as gone; zero changes
	/// nothing and plays no sound. The off sound is chosen from the state before Update runs and
	/// the on sounds from the state after it. For example, value 1 with the in-cord shown plays
	/// activeOnSound, and with it hidden plays inactiveOnSound.
	/// </summary>
	void EnergyUpdate(int value){
		if(value>0){
			hasConnector = true;
			
		}else if(value<0){
			hasConnector = false;
		}
		if(value!=0){
			if(!hasConnector && inCord.activeSelf){
				SoundManager.instance.Play3DSound(transform.position, activeOffSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}
			Update();
			if(hasConnector && inCord.activeSelf){
				SoundManager.instance.Play3DSound(transform.position, activeOnSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}else if(hasConnector && !inCord.activeSelf){			
				SoundManager.instance.Play3DSound(transform.position, inactiveOnSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
			}
		}
	}
	
	/// <summary>
	/// Each branch fires only on a change, because it tests whether outCord is shown: turning on
	/// needs it hidden and turning off needs it shown. So listeners get one 1 per switch-on and one
	/// -1 per switch-off, not one every frame. Hiding the in-cord turns the out cord off even while
	/// energy still arrives.
	/// </summary>
	void Update(){
		if(inCord.activeSelf && !outCord.activeSelf && hasConnector){
			outCord.SetActive(true);
			outCordInstance.SetActive(false);
			// funktionName must have at least as many entries as listenerObject, as both are read
			// by the same index.
			for(int i= 0; i<listenerObject.Length; i++){
				listenerObject[i].SendMessage(funktionName[i], 1);
				
			}
			if(onSoundLoopAudioSource != null){
				onSoundLoopAudioSource.Play();
			}
			
		}
		else if(outCord.activeSelf && !hasConnector){
			outCord.SetActive(false);
			outCordInstance.SetActive(true);
			for(int i= 0; i<listenerObject.Length; i++){
				listenerObject[i].SendMessage(funktionName[i], -1);
				
			}
			if(onSoundLoopAudioSource != null){
				onSoundLoopAudioSource.Stop();
			}
		}
		
		if(!inCord.activeSelf && outCord.activeSelf){
			outCord.SetActive(false);
			outCordInstance.SetActive(true);
			for(int i= 0; i<listenerObject.Length; i++){
				listenerObject[i].SendMessage(funktionName[i], -1);
				
			}
			if(onSoundLoopAudioSource != null){
				onSoundLoopAudioSource.Stop();
			}
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position + new Vector3(0f, 2.0f, 0f), "BatteryCordGizmo.png", true);
		
		//lines to out points
		for(int i = 0; i<listenerObject.Length; i++){
			if(listenerObject[i] != null){
				// The matrix is reset to identity so the line is drawn in world space from the
				// icon point two units above this object.
				Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(transform.position + new Vector3(0f, 2.0f, 0f), listenerObject[i].transform.position);
			}
		}
	}
	
}

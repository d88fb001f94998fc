/*
 * Pressure plate that tells one listener when an allowed object steps on and off it. Trigger enter
 * and exit keep a count of overlapping allowed colliders: the first entry presses the button, and
 * the release only happens once the count is back to zero. With listenForObjectID set, the ID of
 * the collider that pressed decides whether the listener gets the real value or 0. When
 * playSoundOnlyOnCorrectID is set, that ID also decides whether sounds play.
 */
using UnityEngine;

public class FloorButton : MonoBehaviour {
	
	public GameObject listenerObject;
	public string funktionName;
	public GameObject buttonObject;
	public ParticleSystem pushParticleSystem;
	public GameObject onObject;
	public GameObject offObject;
	
	/// <summary>
	/// Number of allowed colliders inside the trigger, kept at zero or above.
	/// </summary>
	int overlappingColliders;
	public bool listenForObjectID;
	public string listenForID;
	private string otherID;
	
	bool Pressed;
	
	public bool stayDown;
	
	public AudioClip buttonDownSound;
	public AudioClip buttonUpSound;  
	public AudioClip buttonUpDelayedSound;  
	public AudioSource onSoundLoopAudioSource;
	public bool playSoundOnlyOnCorrectID;
	
	/// <summary>
	/// Sent on a correct press, with its negative sent on a correct release; for example, 2 on
	/// press and -2 on release.
	/// </summary>
	public int sendValue = 1;
	
	/// <summary>
	/// Does nothing while another collider still holds the button or when it is already up. A
	/// correct release sends -sendValue. A release after a wrong-ID press sends 0, the same as that
	/// press sent, so the two values add up to zero.
	/// </summary>
	private void ResetFloorButton(bool sendMessage){
		if(Pressed && overlappingColliders == 0){
			Pressed = false;
			
			// Plays unless sounds are limited to the correct ID and this press or release is not a
			// correct one.
			if((playSoundOnlyOnCorrectID && sendMessage) || !playSoundOnlyOnCorrectID){
				if(buttonUpSound != null){
					SoundManager.instance.Play3DSound(transform.position, buttonUpSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
				}
				if(buttonUpDelayedSound != null){
					SoundManager.instance.PlayDelayed3DSound(transform.position, buttonUpDelayedSound, 1f, 0.3f, 0.3f, SoundManager.AudioMixerGroupType.fxSounds);
				}
			}
			
			
			if(buttonObject != null){
				buttonObject.transform.localPosition = new Vector3(0, 0, 0);
			}
			
			// The lit and unlit objects are reset here even on a wrong-ID release, though a
			// wrong-ID press never switched them.
			if(onObject != null){
				onObject.SetActive(false);
			}
			
			if(offObject != null){
				offObject.SetActive(true);
			}
			
			if(onSoundLoopAudioSource != null){
				onSoundLoopAudioSource.Stop();
			}
			
			if(sendMessage){
				if(listenerObject != null){
					listenerObject.SendMessage(funktionName, sendValue * -1);
				}
			}else{
				int listenerValue = 0;
				if(listenerObject != null){
					listenerObject.SendMessage(funktionName, listenerValue);
				}else{
					print ("<color=red>listenerObject not assigned!</color>");
				}
			}
		}
	}
	
	private void PushFloorButton(bool sendMessage){
		
		if(!Pressed){
			Pressed = true;
			
			if((playSoundOnlyOnCorrectID && sendMessage) || !playSoundOnlyOnCorrectID){
				if(buttonDownSound != null){
					SoundManager.instance.Play3DSound(transform.position, buttonDownSound, 1f, 0.3f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
				}
			}

			
			
			if(buttonObject != null){
				buttonObject.transform.localPosition = new Vector3(0, -0.3f, 0);
			}
			
			if(pushParticleSystem != null){
				pushParticleSystem.Play();
			}
		
			// Only a correct press lights the on object and starts the loop sound. A wrong-ID
			// press still sinks the button and plays the particles, but sends 0.
			if(sendMessage){
				if(listenerObject != null){
					if(onObject != null){
						onObject.SetActive(true);
					}
					
					if(offObject != null){
						offObject.SetActive(false);
					}
					
					if(onSoundLoopAudioSource != null){
						onSoundLoopAudioSource.Play();
					}
					listenerObject.SendMessage(funktionName, sendValue);
				}else{
					print ("<color=red>No listenerObject conected in inspector!</color>");
				}
			}else{
				int listenerValue = 0;
				if(listenerObject != null){
					listenerObject.SendMessage(funktionName, listenerValue);
				}else{
					print ("<color=red>listenerObject not assigned!</color>");
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(IsColliderAllowedToTriggerButton(other)){
			
			overlappingColliders++;
			if(listenForObjectID){
				// The ID is read only from the collider that presses the button, so colliders that
				// join later do not change the outcome.
				if(!Pressed) CheckID(other);
				if(otherID != string.Empty && otherID == listenForID){
					PushFloorButton(true);
				}else{
					PushFloorButton(false);
				}
			}else{
				PushFloorButton(true);
			}
		}
	}
	
	void OnTriggerExit(Collider other){
		if(IsColliderAllowedToTriggerButton(other)){
			overlappingColliders--;
			// Clamping keeps the count from going negative when an exit arrives without a matching
			// enter.
			overlappingColliders = Mathf.Clamp(overlappingColliders, 0, int.MaxValue);
			if(listenForObjectID && !stayDown){
				// otherID is still the ID of the collider that pressed the button, so the release
				// sends what the press sent, whichever collider leaves last.
				if(otherID != string.Empty && otherID == listenForID){
					ResetFloorButton(true);
				}else{
					ResetFloorButton(false);
				}
			}else if(!stayDown){
				ResetFloorButton(true);
			}
		}
	}
	
	/// <summary>
	/// Only objects tagged Player, CarryObject or NPC count, both for pressing and for the overlap
	/// count.
	/// </summary>
	bool IsColliderAllowedToTriggerButton(Collider other){
		if(other.gameObject.tag == "Player" 
		   || other.gameObject.tag == "CarryObject"
		   || other.gameObject.tag == "NPC"){
			return true;
		}else{
			return false;
		}
	}
	
	void CheckID(Collider other){
		if(other.transform.GetComponent<ObjectID>() != null){
			otherID = other.transform.GetComponent<ObjectID>().objectID;
		}else{
			// A collider without ObjectID gets an empty ID, which never matches, so it presses
			// with value 0.
			otherID = string.Empty;
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position + new Vector3(0f, 1.0f, 0f), "FloorButtonGizmo.png", true);
		if(listenerObject!=null){
			Gizmos.color = new Color(0.5f, 0.5f, 1.0f);
			Gizmos.DrawLine(transform.position + new Vector3(0f, 1.0f, 0f), listenerObject.transform.position);
		}
	}
}

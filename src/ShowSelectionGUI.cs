/*
 * Drives world-space GUI markers: short-lived selection and drop markers, and a single drop-object
 * marker with a show, hide and activate cycle. Awake builds two pools of poolSize markers each.
 * ShowSelectGUI and ShowDropGUI take the next slot in turn, and a coroutine shows it at the given
 * point for one play of its Select clip. SetDropObjectGuiState shows the drop-object marker, and
 * on hide or activate plays the matching clip and turns the object off once that clip ends.
 */
using UnityEngine;
using System.Collections;

public class ShowSelectionGUI : MonoBehaviour {
	
	public Animation selectionGuiAnimationObject;
	private Animation[] selectionGuiAnimation;
	private int selectionIndex = 0;
	
	public AudioClip dropGuiShowSound;
	public AudioClip dropGuiHideSound;
	public Animation dropGuiAnimationObject;
	private Animation[] dropGuiAnimation;
	private int dropIndex = 0;
	
	public Animation dropObjectAnimationObject;
	[HideInInspector]
	public bool isDropObjectGuiVissible;
	public int poolSize = 4;
	
	private void Awake(){
		//the world GUI-s are pooled and turned off until they are used
		selectionGuiAnimation = new Animation[poolSize];
		dropGuiAnimation = new Animation[poolSize];
		for(int i = 0;i<selectionGuiAnimation.Length;i++){
			if(i == 0){
				selectionGuiAnimation[i] = selectionGuiAnimationObject;
				dropGuiAnimation[i] = dropGuiAnimationObject;
				
			}else{
				selectionGuiAnimation[i] = Instantiate(selectionGuiAnimationObject, transform.position, transform.rotation) as Animation;
				selectionGuiAnimation[i].transform.parent = transform;
				dropGuiAnimation[i] = Instantiate(dropGuiAnimationObject, transform.position, transform.rotation) as Animation;
				dropGuiAnimation[i].transform.parent = transform;
			}
			selectionGuiAnimation[i].gameObject.SetActive(false);
			dropGuiAnimation[i].gameObject.SetActive(false);
		}
	}
	
	public	void ShowSelectGUI(Vector3 pos){

		StartCoroutine(ShowAndHideCoroutine(selectionGuiAnimation[selectionIndex], pos));
		
		selectionIndex++;
		// Slots are used round robin; with poolSize 4 the order is 0, 1, 2, 3, 0. A slot still
		// showing when its turn comes back is moved and played again.
		selectionIndex = selectionIndex % poolSize;
	}
	
	public	void ShowDropGUI(Vector3 pos){

		StartCoroutine(ShowAndHideCoroutine(dropGuiAnimation[dropIndex], pos));
		
		dropIndex++;
		dropIndex = dropIndex % poolSize;
	}
	
	IEnumerator ShowAndHideCoroutine(Animation currentAnimation, Vector3 pos){
		currentAnimation.transform.position = pos;
		currentAnimation.gameObject.SetActive(true);
		
		// Rewinding first restarts the clip from its start when the same slot is shown again.
		currentAnimation.Rewind("Select");
		currentAnimation.Play("Select");
		yield return new WaitForSeconds(currentAnimation["Select"].length);
		currentAnimation.gameObject.SetActive(false);
	}
	
	public enum DropObjectGuiState{
		show,
		hide,
		activate,
	}
	
	/// <summary>
	/// pos is only read by the show state and defaults to the zero vector.
	/// </summary>
	public void SetDropObjectGuiState(DropObjectGuiState dropObjectGuiState, Vector3 pos = new Vector3()){
		if(dropObjectGuiState == DropObjectGuiState.show){
			// Show always runs, even when the marker is already visible, and cancels a pending
			// hide so an earlier hide or activate does not turn off the marker just shown. The
			// string form is used because the hide coroutine is started by name.
			StopCoroutine("HideDropObjectGuiCoroutine");
			
			SoundManager.instance.Play2DSound(dropGuiShowSound, 1f, 0.5f);
			
			dropObjectAnimationObject.transform.position = pos;
			dropObjectAnimationObject.transform.gameObject.SetActive(true);
			
			dropObjectAnimationObject.Rewind("Active");
			dropObjectAnimationObject.Play("Active");
			
			isDropObjectGuiVissible = true;
			
		}else if(dropObjectGuiState == DropObjectGuiState.hide && isDropObjectGuiVissible){
			SoundManager.instance.Play2DSound(dropGuiHideSound, 1f, 0.5f);
			dropObjectAnimationObject.Play("Deactivate");
			StopCoroutine("HideDropObjectGuiCoroutine");
			StartCoroutine("HideDropObjectGuiCoroutine", dropObjectAnimationObject["Deactivate"].length);
			isDropObjectGuiVissible = false;
			
		}else if(dropObjectGuiState == DropObjectGuiState.activate && isDropObjectGuiVissible){
			dropObjectAnimationObject.Play("ActiveAction");
			StopCoroutine("HideDropObjectGuiCoroutine");
			StartCoroutine("HideDropObjectGuiCoroutine", dropObjectAnimationObject["ActiveAction"].length);
			isDropObjectGuiVissible = false;
		}
	}
	
	IEnumerator HideDropObjectGuiCoroutine(float length){
		yield return new WaitForSeconds(length);
		dropObjectAnimationObject.transform.gameObject.SetActive(false);
	}
}

/*
 * Runs a tree through three idle states: dry, grown with a fruit, and grown after dropping the
 * fruit. Watering plays the grow animations and fades the apple from green to white. Hitting plays
 * a smack, or in the fruit state drops the fruit once, messages the listeners and moves the carry
 * object down to fruitDropLandTransform. Both flags are saved, and OnDeserialized turns their
 * combination into a state by jumping the animations to their last frame. isDroppingFruit makes
 * Damage ignore hits while the drop sequence plays.
 */
using UnityEngine;
using System.Collections;

public class FrogFruitTreePuzzle : MonoBehaviour {

	public bool hasBeenWatered;
	public bool hasDropedFruit;
    enum idleState {dryState, greenFruitState, greenHasDropedState};
    idleState currentIdleState;

	public GameObject[] listenerObject;
	public string[] funktionName;

    public Animation treeAnimation;
	
	public Animation appleAnimation;
	public Renderer appleRenderer;
	Color dryAppleColor = Color.green;

	public Transform fruitDropLandTransform;
	public Transform fruitCarryObjectTransform;
	public AnimationCurve fallAnimationCurve;
	Vector3 fruitFallStartPos;
	Quaternion fruitFallStartRot;

	public Transform dropLocationPlaceBlocker;

	bool isDroppingFruit;
	
	//sound
	public AudioClip dropFruitSound;

    void Save (string saveId) {
        ES2.Save(hasBeenWatered, saveId + "hasBeenWatered");
        ES2.Save(hasDropedFruit, saveId + "hasDropedFruit");
	}

    void Load (string saveId) {
        if(ES2.Exists(saveId + "hasBeenWatered")) {
            hasBeenWatered = ES2.Load<bool>(saveId + "hasBeenWatered");
        }
        if(ES2.Exists(saveId + "hasDropedFruit")) {
            hasDropedFruit = ES2.Load<bool>(saveId + "hasDropedFruit");
        }
    }

    void OnDeserialized () {
        // The colour is reset first, and only the watered-but-not-dropped case turns it white.
        appleRenderer.material.color = dryAppleColor;
        // Dropped without watered matches none of the branches, so the default state and
        // animations are kept.
        if(hasBeenWatered == false && hasDropedFruit == false) {
            LoadPuzzleState("DryIdle", "DryIdle", idleState.dryState);
			fruitCarryObjectTransform.GetComponent<Collider>().enabled = false;
        }
        else if (hasBeenWatered == true && hasDropedFruit == false)
        {
            LoadPuzzleState("AppleTreeGrow", "TreeAppleGrow", idleState.greenFruitState);
			fruitCarryObjectTransform.GetComponent<Collider>().enabled = false;
			appleRenderer.material.color = Color.white;
        }
        else if (hasBeenWatered == true && hasDropedFruit == true)
        {
            // The end of the second drop clip serves as the tree's pose after dropping.
            LoadPuzzleState("AppleTreeSmackDrop2", "TreeAppleGrow", idleState.greenHasDropedState);
			appleAnimation.gameObject.SetActive(false);
			dropLocationPlaceBlocker.gameObject.SetActive(false);
        }
    }
    
    void LoadPuzzleState (string treeIdleAnimationName, string fuitIdleAnimationName, idleState setToIdleState) {
        currentIdleState = setToIdleState;

        treeAnimation.Play(treeIdleAnimationName);
		// A normalizedTime of 1 jumps to the clip's end, so the saved state shows at once instead
		// of replaying.
		treeAnimation[treeIdleAnimationName].normalizedTime = 1;

		appleAnimation.Play(fuitIdleAnimationName);
		appleAnimation[fuitIdleAnimationName].normalizedTime = 1;
    }

    //------------------------------
    //puzzle action funktions
    void GroundWaterTrigger () {
		GiveWaterToTree();
	}
	
	void GiveWaterToTree () {
		// Watering takes effect only once, and it sets the flag that OnDeserialized later checks.
		if(hasBeenWatered == false) {
			hasBeenWatered = true;
			currentIdleState = idleState.greenFruitState;
			treeAnimation.Play("AppleTreeGrow");
			appleAnimation.Play("TreeAppleGrow");
			StartCoroutine(LerpAppleColor());
		}
	}

	void Damage () {
		if(isDroppingFruit == false) {
			if(currentIdleState == idleState.dryState) {
				// Rewinding lets a repeated hit restart the smack from its first frame.
				treeAnimation.Rewind("DrySmack");
				treeAnimation.Play("DrySmack");
			}
			else if(currentIdleState == idleState.greenFruitState) {
				FruitDropSmack();
			}
			else if(currentIdleState == idleState.greenHasDropedState) {
				treeAnimation.Rewind("GreenSmack");
				treeAnimation.Play("GreenSmack");
			}
		}
	}

	void FruitDropSmack () {
		if(hasDropedFruit == false) {
			print("drop fruit");
			// All the flags are set at once, so more hits during the drop are ignored and the
			// fruit drops only once.
			isDroppingFruit = true;
			hasDropedFruit = true;
			currentIdleState = idleState.greenHasDropedState;
			dropLocationPlaceBlocker.gameObject.SetActive(false);
			
			for(int i=0; i < listenerObject.Length; i++) {
				// Every listener receives 1, and each is paired by index with its name in
				// funktionName.
				listenerObject[i].SendMessage(funktionName[i], 1);
			}
			StartCoroutine(DropFruitCoroutine());
		}
	}

	IEnumerator DropFruitCoroutine () {
		SoundManager.instance.Play3DSound (transform.position, dropFruitSound, 1, 1, SoundManager.AudioMixerGroupType.fxSounds);
		treeAnimation.Play("AppleTreeSmackDrop1");
		yield return new WaitForSeconds(treeAnimation["AppleTreeSmackDrop1"].length);
		// The fall starts after the first clip ends and is not waited for, so it runs alongside
		// the second clip.
		StartCoroutine(FallingFruitCoroutine());
		fruitCarryObjectTransform.GetComponent<Collider>().enabled = true;
		treeAnimation.Play("AppleTreeSmackDrop2");
		yield return new WaitForSeconds(treeAnimation["AppleTreeSmackDrop2"].length);
		isDroppingFruit = false;
	}

	IEnumerator FallingFruitCoroutine () {
		// The animated apple's world pose becomes the start of the fall; the apple is then hidden
		// and the carry object takes its place.
		fruitFallStartPos = appleAnimation.gameObject.transform.position;
		fruitFallStartRot = appleAnimation.gameObject.transform.rotation;
		appleAnimation.gameObject.SetActive(false);
		
		float t = 0;
		while(t <= 1) {
			// The fall takes about 0.8 s. Position follows fallAnimationCurve, while rotation uses
			// t directly, which Quaternion.Lerp clamps.
			t += Time.deltaTime/0.8f;
			
			fruitCarryObjectTransform.position = Vector3.Lerp(fruitFallStartPos, fruitDropLandTransform.position, fallAnimationCurve.Evaluate(t));
			fruitCarryObjectTransform.rotation = Quaternion.Lerp(fruitFallStartRot, fruitDropLandTransform.rotation, t);

			yield return null;
		}
	}

    IEnumerator LerpAppleColor () {
		// The two-second wait is followed by a one-second fade from green to white.
		yield return new WaitForSeconds(2);

		float t = 0;
		while(t <= 1) {
			t += Time.deltaTime/1;
			appleRenderer.material.color = Color.Lerp(dryAppleColor, Color.white, t);
			yield return null;
		}
	}

    void OnDrawGizmos () {
		for(int i=0; i < listenerObject.Length; i++) {
			if(listenerObject[i] != null) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}
	}
}

/*
 * Plays a one-time falling lid sequence that reveals a save button and keeps it revealed across
 * save and load. TriggerFalling starts the sequence once. Save and Load store the done flag under
 * a key built from the given id, and OnDeserialized shows the finished state straight away when
 * the loaded flag is set.
 */
using UnityEngine;
using System.Collections;

public class FallingStandingSaveButton : MonoBehaviour {
	
	public bool puzzleDone;
	public Transform animatedObject;
	private Animation animatedObjectAnimation; 
	public Transform saveButton;
	public Transform staticLid;
	public ParticleSystem landPS;
	
	public AudioClip fallSound;
	public AudioClip landSound;
	public float startDelay = 2f;
	
	// Use this for initialization
	void Start () {
		//set the lid visibility
		animatedObjectAnimation = animatedObject.GetComponent<Animation>();
		saveButton.gameObject.SetActive(false);
		animatedObject.gameObject.SetActive(false);
		staticLid.gameObject.SetActive(false);
	}

	void Save(string saveId){
		// The key is saveId followed by puzzleDone, and Load reads the same key.
		ES2.Save(puzzleDone, saveId+"puzzleDone");
	}
	
	void Load(string saveId){
		// With no stored key the current flag is kept.
		if(ES2.Exists(saveId+"puzzleDone")){
			puzzleDone = ES2.Load<bool>(saveId+"puzzleDone");
		}
	}
	
	void OnDeserialized(){
		if(puzzleDone){
			animatedObject.gameObject.SetActive(false);
			staticLid.gameObject.SetActive(true);
			saveButton.gameObject.SetActive(true);
		}
	}
	
	void TriggerFalling(){
		if(!puzzleDone){
			print("Trigger FALL!");
			// Setting the flag before the coroutine starts keeps a second trigger during the
			// sequence from starting it again.
			puzzleDone = true;
			StartCoroutine(FallCoroutine());
		}
	}
	
	IEnumerator FallCoroutine(){
		SoundManager.instance.PlayDelayed3DSound(transform.position, fallSound, 1f, 1f, 7f, SoundManager.AudioMixerGroupType.fxSounds);
		yield return new WaitForSeconds(startDelay);
		animatedObject.gameObject.SetActive(true);
		animatedObjectAnimation.Play("Land");
		yield return new WaitForSeconds(1f);
		landPS.Play();
		SoundManager.instance.Play3DSound(transform.position, landSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		// The landing already waited one second into the clip, so this waits out the rest. With a
		// 3 second Land clip that is 1 + 2 seconds, after which the animated lid is swapped for
		// the static one.
		yield return new WaitForSeconds(animatedObjectAnimation["Land"].length - 1f);
		animatedObject.gameObject.SetActive(false);
		staticLid.gameObject.SetActive(true);
		saveButton.gameObject.SetActive(true);
	}
}

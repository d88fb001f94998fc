/*
 * Turns touch, mouse or hotkey input into a button press. It raycasts from a GUI camera and, on a
 * hit, sends "ButtonPressed" with sentMessage to receiverObject. ButtonUp buttons arm on press and
 * fire on release only if the release is still over them. ButtonDown buttons fire as soon as they
 * are pressed. Update reads the input, and InitInputUpdate and ExitInputUpdate share the
 * pressedDown flag between press and release.
 */
using UnityEngine;

public class MessageButtonBehavior : MonoBehaviour {
	
	public enum ButtonType {
		ButtonUp, ButtonDown
	}
	
	// The GUI-camera that is rendering the GUI objects
	public Camera GUICamera;
	public string sentMessage = "MessageToSent";
	
	public GameObject animationObject;
	/// <summary>
	/// Cached in Awake; stays null when animationObject is unset, and every animation call checks
	/// animationObject first.
	/// </summary>
	private Animation animationObjectAnimation;
	
	public GameObject receiverObject ;
	/// <summary>
	/// Set only by a ButtonUp press on this object; cleared on every release, over the button or
	/// not.
	/// </summary>
	private bool pressedDown ;
	
	public ButtonType currentButtonType;
	public KeyCode useHotkey;
	public bool inputOnAnyKey ;
	
	public AudioClip inSound;
	public AudioClip outSound;
	public AudioClip pressSound;
	
	void Awake () {
		if( animationObject != null ){
			animationObjectAnimation = animationObject.GetComponent<Animation>();
		}
	}
	
	/// <summary>
	/// Clears any armed press left from before the button was disabled, and replays the press
	/// animation from its start.
	/// </summary>
	void OnEnable () {
		pressedDown = false ;
		if( animationObject != null ){
			animationObjectAnimation.Rewind("ButtonPress");
			animationObjectAnimation.Play("ButtonPress");
		}
	}
	
	/// <summary>
	/// Acts only if the nearest raycast hit is one of this object's colliders, so anything in front
	/// blocks the press.
	/// </summary>
	private void InitInputUpdate (Vector2 inputPosition){
		var ray = GUICamera.ScreenPointToRay(inputPosition);
		RaycastHit hit;

		if ( Physics.Raycast (ray, out hit) && IsColliderThisObjects(hit.collider) ) {
			if (currentButtonType == ButtonType.ButtonUp) {
				pressedDown = true ;
				if( animationObject != null ){
					animationObjectAnimation.Rewind("ButtonDown");
					animationObjectAnimation.Play("ButtonDown");
				}
				if (inSound != null) SoundManager.instance.Play2DSound(inSound, 1.0f, 1.0f);
			}else if (currentButtonType == ButtonType.ButtonDown) {
				if( animationObject != null ){
					animationObjectAnimation.Rewind("ButtonPress");
					animationObjectAnimation.Play("ButtonPress");
				}
				if (pressSound != null) SoundManager.instance.Play2DSound(pressSound, 1.0f, 1.0f);
				// DontRequireReceiver lets the message go unhandled without an error when the
				// receiver has no ButtonPressed method.
				receiverObject.SendMessage("ButtonPressed",sentMessage , SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	/// <summary>
	/// A release over the button after an armed press fires it. A release elsewhere plays the
	/// "ButtonUp" animation and outSound. Either way the press is disarmed.
	/// </summary>
	private void ExitInputUpdate (Vector2 inputPosition){
		var ray = GUICamera.ScreenPointToRay(inputPosition);
		RaycastHit hit;

		if ( Physics.Raycast (ray, out hit) && IsColliderThisObjects(hit.collider) ) {
			if (pressedDown) {
				if( animationObject != null ){
					animationObjectAnimation.Rewind("ButtonPress");
					animationObjectAnimation.Play("ButtonPress");
				}
				if (pressSound != null) SoundManager.instance.Play2DSound(pressSound, 1.0f, 1.0f);
				receiverObject.SendMessage("ButtonPressed",sentMessage , SendMessageOptions.DontRequireReceiver);
			}
		} else {
			if (pressedDown){
				if( animationObject != null ){
					animationObjectAnimation.Rewind("ButtonUp");
					animationObjectAnimation.Play("ButtonUp");
				}
				if (outSound != null) SoundManager.instance.Play2DSound(outSound, 1.0f, 1.0f);
			}
		}
		pressedDown = false;
	}

	/// <summary>
	/// Presses count only on a single new touch; the mouse and hotkey work only when no finger
	/// touches. A hotkey casts from this object's own screen point, so it hits the button unless
	/// something lies in front.
	/// </summary>
	void Update () {
		if (currentButtonType == ButtonType.ButtonUp) {
			if ( Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Began) ) {
				InitInputUpdate (Input.GetTouch(0).position);
			} else if ( Input.touchCount == 0 && Input.GetMouseButtonDown(0) ){
				InitInputUpdate (Input.mousePosition);
			} else if ( Input.touchCount == 0 && Input.GetKeyDown(useHotkey) ){
				InitInputUpdate (GUICamera.WorldToScreenPoint(transform.position));
			} 

			// Release watches the first touch whatever the touch count, while a press needs
			// exactly one touch.
			if ( Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended) ) {
				ExitInputUpdate (Input.GetTouch(0).position);
			} else if ( Input.touchCount == 0 && Input.GetMouseButtonUp(0) ){
				ExitInputUpdate (Input.mousePosition);
			} else if ( Input.touchCount == 0 && Input.GetKeyUp(useHotkey) ){
				ExitInputUpdate (GUICamera.WorldToScreenPoint(transform.position));
			} 
		}
		
		if (currentButtonType == ButtonType.ButtonDown) {
			if ( Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Began) ) {
				InitInputUpdate (Input.GetTouch(0).position);
			} else if ( Input.touchCount == 0 && Input.GetMouseButtonDown(0) ){
				InitInputUpdate (Input.mousePosition);
			} else if ( Input.touchCount == 0 && Input.GetKeyDown(useHotkey) ){
				InitInputUpdate (GUICamera.WorldToScreenPoint(transform.position));
			} else if (inputOnAnyKey && Input.touchCount == 0 && Input.anyKeyDown) {
				InitInputUpdate (GUICamera.WorldToScreenPoint(transform.position));
			}
		}
	}
	
	/// <summary>
	/// Checks every collider on this GameObject, so a button with several colliders reacts to a hit
	/// on any of them.
	/// </summary>
	bool IsColliderThisObjects(Collider hitCollider){
		
		bool isColliderThisObject = false;
		
		foreach (Collider thisObjectsCollider in GetComponents<Collider>() ) {
			if (thisObjectsCollider == hitCollider) {
				isColliderThisObject = true;
				break;
			}
		}
		
		return isColliderThisObject;
	}
}

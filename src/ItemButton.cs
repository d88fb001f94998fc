/*
 * Drives an in-game button that switches the player between a hand item (0) and a stick item (1)
 * and tells NavPlayer which one is active. The button hears presses as "ButtonPressed" messages,
 * such as those MessageButtonBehavior sends. Each change plays a sound and runs a coroutine that
 * slides the switch down, swaps the art and slides it back up. Every frame, a pointing circle is
 * turned to face its target.
 */
using UnityEngine;
using System.Collections;

public class ItemButton : MonoBehaviour {
	public NavPlayer navPlayerScript;
	
	/// <summary>
	/// Highest item index. With 1, currentItem cycles 0 → 1 → 0.
	/// </summary>
	private int numberOfItems = 1 ;
	private int currentItem ;
	
	private Vector3 upPos = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 downPos = new Vector3(0.0f,-3.5f,0.0f);
	
	public Transform switchTransform ;
	public Transform stickArtTransform ;
	public Transform handArtTransform ;
	
	public AnimationCurve downAnimationCurve;
	public AnimationCurve upAnimationCurve;
	
	public Transform pointingCircleLookAtTarget;
	public Transform buttonPointingCircleTransform;
	
	public Animation highlightItemButton;
	
	public AudioClip stickItemButtonSound;
	public AudioClip handItemButtonSound;
	
	
	void Start () {
		SwitchButtonArt(currentItem);
	}
	/// <summary>
	/// Points the circle at the target every frame, so it keeps up while either object moves.
	/// </summary>
	void Update (){
		Vector3 relativePos = pointingCircleLookAtTarget.position - buttonPointingCircleTransform.position;
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		buttonPointingCircleTransform.rotation = rotation;
	}
	
	void ButtonPressed (string buttonMessage){
		switch (buttonMessage) {
		case "ItemButtonPressed":
			PressAction();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Steps to the next item and wraps past numberOfItems: from 1, currentItem becomes 2, which is
	/// over 1, so it resets to 0 (hand). Each sound is skipped when its clip is unset.
	/// </summary>
	private void PressAction (){
		currentItem++;
		if (currentItem > numberOfItems) currentItem = 0 ;
		if (currentItem == 0 && handItemButtonSound !=null){
			SoundManager.instance.Play2DSound(handItemButtonSound, 1.0f, 0.3f);
		} else if (currentItem == 1 && stickItemButtonSound !=null) {
			SoundManager.instance.Play2DSound(stickItemButtonSound, 1.0f, 0.3f);
		}
		SwitchButtonArt(currentItem);
		navPlayerScript.ItemButtonPressed(currentItem);
	}
	/// <summary>
	/// Uses the given number as it is. Any nonzero value shows the stick art, and NavPlayer gets
	/// the raw number.
	/// </summary>
	public void SpecificItemPress (int wantedItemNumber){
		currentItem = wantedItemNumber ;
		SwitchButtonArt(currentItem);
		navPlayerScript.ItemButtonPressed(currentItem);
	}
	
	
	/// <summary>
	/// Stops the running slide by name before starting a new one, so quick presses restart the
	/// animation.
	/// </summary>
	private void SwitchButtonArt (int number){
		StopCoroutine("SwitchButtonArtCoroutine");
		StartCoroutine("SwitchButtonArtCoroutine",number);
	}
	/// <summary>
	/// Moves down in about 0.1 s (t grows by deltaTime/0.1), swaps the art out of sight at the
	/// bottom, then rises in about 0.7 s.
	/// </summary>
	private IEnumerator SwitchButtonArtCoroutine  ( int number ) {
		Vector3 lerpStartPos = switchTransform.localPosition;
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime/0.1f;
			switchTransform.localPosition = Vector3.Lerp(lerpStartPos, downPos, downAnimationCurve.Evaluate(t));
			yield return null;
		}
		ToggelStickArmArt(number);
		t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime/0.7f;
			switchTransform.localPosition = Vector3.Lerp(downPos, upPos, upAnimationCurve.Evaluate(t));
			yield return null;
		}
	}
	/// <summary>
	/// Skips the downward slide: the art for currentItem shows at once and the switch rises from
	/// downPos.
	/// </summary>
	public void ResetCurrentArtButton (){
		StopCoroutine("SwitchButtonArtCoroutine");
		StartCoroutine("ResetButtonArtCoroutine");
	}

	IEnumerator ResetButtonArtCoroutine  (  ) 
	{
		ToggelStickArmArt(currentItem);
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime/0.7f;
			switchTransform.localPosition = Vector3.Lerp(downPos, upPos, upAnimationCurve.Evaluate(t));
			yield return null;
		}
	}

	/// <summary>
	/// Only 0 shows the hand art; every other value shows the stick art.
	/// </summary>
	private void ToggelStickArmArt (int value){
		if (value == 0){//Hand Button
			handArtTransform.gameObject.SetActive(true);
			stickArtTransform.gameObject.SetActive(false);
		}else {//Stick Button
			handArtTransform.gameObject.SetActive(false);
			stickArtTransform.gameObject.SetActive(true);
		}
	}

	public void TriggerHighlight (){
		StartCoroutine (HighlightItemButtonCoroutine ());
	}
	/// <summary>
	/// Waits one second, shows the highlight, and hides it again once the "Select" clip has had
	/// time to play.
	/// </summary>
	IEnumerator HighlightItemButtonCoroutine (){
		yield return new WaitForSeconds (1);
		highlightItemButton.gameObject.SetActive(true);
		highlightItemButton.Play("Select");
		yield return new WaitForSeconds ( highlightItemButton["Select"].length );
		highlightItemButton.gameObject.SetActive(false);
	}
}

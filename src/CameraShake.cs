using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Offsets shakeTransform's local x and y only while a shake runs. The last target of each axis is
/// 0, so the transform settles back at its local origin.
/// </summary>
public class CameraShake : MonoBehaviour {
	//This script needs to be attached to the player so, x and y local rotation don't have to be saved for camera shakes 
	
	//This class uses a coroutine to create positive and negative shakes on the x and y.  Furvy and Dampener can be included
	
	//Public variables
	public Transform shakeTransform;
	
	//Private variables
	private float shakeDuration;
	private float shakeSpeed;
	private float shakeMagnitude;
	private float normalizedDampStart;
	
	//Target shake positions for lerping
	private float targetShakeX;
	private float targetShakeY;
	private float shakeX;
	private float shakeY;
	private bool doShakeX;
	private bool doShakeY;
	
	
	void Update(){
		if(doShakeX || doShakeY){
			//Adjust postion of shake transform
			shakeTransform.localPosition = new Vector3(shakeX,shakeY,0);
		}
	}
	
	public void ShakeCamera(float duration, float speed, float magnitude,float dampStart){
		//Set current shake variables
		shakeDuration = duration;
		shakeSpeed = speed;
		shakeMagnitude = magnitude;
		normalizedDampStart = dampStart;
			
		//Calculate number of shakes
		float shakeCount = Mathf.Abs(shakeDuration * 2 * shakeSpeed);
		int intShakeCount = (int)shakeCount;
		if(intShakeCount>0){
			//Stop and start coroutine
			StopCoroutine("ShakeXCoroutine");
			StartCoroutine("ShakeXCoroutine", intShakeCount);
				
			//Stop and start coroutine
			StopCoroutine("ShakeYCoroutine");
			StartCoroutine("ShakeYCoroutine", intShakeCount);
		}else{
			print("<color=red> number Of camera Shakes are 0!!!!</color>");
		}
		
	}
	
	IEnumerator ShakeXCoroutine(int shakeCount) {
		doShakeX = true;
		//Set flipvalue
		int flipValue = 1;
		// Each shake gets an equal slice of time, for example 0.5 s / 4 = 0.125 s.
		float timeToNextShake = shakeDuration/shakeCount;
		
		//dampener
		float dampener = 1;
		for (int i = 0; i < shakeCount; i++) {
			
			//Dampen from shake start damp #
			if(i >= (shakeCount * Mathf.Clamp( normalizedDampStart, 0, 1))){
				// From the damp start, the factor drops by 1/(shakes left) each step. With 8
				// shakes and dampStart 0.5, shakes 4 to 6 get 0.75, 0.5 and 0.25. A dampStart of 1
				// means no damping.
				dampener -= (0f + 1f * (1f/(shakeCount-shakeCount * Mathf.Clamp( normalizedDampStart, 0, 1))));
				Mathf.Clamp(dampener,0,1);	
			}
			
			//Set the shake value
			if (i == shakeCount-1 ){//If last shake
				// The last target is always 0, so the axis comes back to rest.
				targetShakeX = 0;
			}else{
				// Size is between a quarter of and the full magnitude, the sign alternates each
				// shake, and the result is then scaled by the damper.
				targetShakeX = Random.Range(shakeMagnitude/4,shakeMagnitude);
				flipValue *= -1;
				targetShakeX = targetShakeX * flipValue;
				targetShakeX = targetShakeX * dampener;
			}
			
			//Stop and start Lerch
			StopCoroutine("LerpXCoroutine");
			StartCoroutine("LerpXCoroutine",timeToNextShake);

			//Wait for next shake
			yield return new WaitForSeconds(timeToNextShake);
		}
		// One extra slice lets the final ease to 0 finish before the flag clears and Update stops
		// writing the position.
		yield return new WaitForSeconds(timeToNextShake);
		
		doShakeX = false;
	}
	
	
	IEnumerator ShakeYCoroutine(int shakeCountPassed) {
		doShakeY = true;
		//Set flipvalue
		int flipValue = 1;
		
		//Make a speed
		float randomSpeed = Random.Range(1f,2f);
		// Y swings 1 to 2 times slower than X. For example, 8 shakes / 1.6 gives 5, so a 0.5 s
		// shake gives 0.1 s for each Y swing.
		int shakeCount = Mathf.Max(1, (int)(shakeCountPassed/randomSpeed));
		
		float timeToNextShake = shakeDuration/shakeCount;

		//dampener
		float dampener = 1;
		for (int i = 0; i < shakeCount; i++) {
		
			//Dampen from shake start damp #
			if(i >= (shakeCount * Mathf.Clamp( normalizedDampStart, 0, 1))){
				dampener -= (0f + 1f * (1f/(shakeCount-shakeCount * Mathf.Clamp( normalizedDampStart, 0, 1))));
				Mathf.Clamp(dampener,0,1);	
			}
			
			//Set the shake value
			if (i == shakeCount-1 ){//If last shake
				targetShakeY = 0;
				
			}else{
				targetShakeY = Random.Range(shakeMagnitude/4,shakeMagnitude);
				flipValue *= -1;
				targetShakeY = targetShakeY * flipValue;
				targetShakeY = targetShakeY * dampener;

			}
		
			//Stop and start lerch
			StopCoroutine("LerpYCoroutine");
			StartCoroutine("LerpYCoroutine",timeToNextShake);
	
			//Wait for next shake
			yield return new WaitForSeconds(timeToNextShake);
		}
		yield return new WaitForSeconds(timeToNextShake);
		
		doShakeY = false; 
	}
	
	
	IEnumerator LerpXCoroutine(float lerpTime) {
		//Lerp shakeX and shakeY from position A to B
		float startShakeX = shakeX;
		
		float t = 0.0f;
		// Eases from wherever the axis was when restarted, so a step that is cut short never makes
		// the position jump.
		while(t <= 1.0f) {
			t += Time.deltaTime / lerpTime;
			shakeX = Mathf.Lerp(startShakeX , targetShakeX, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}
	}
	
	IEnumerator LerpYCoroutine(float lerpTime) {
		//Lerp shakeX and shakeY from position A to B
		float startShakeY = shakeY;
		float t = 0.0f;
		while(t <= 1.0f) {
			t += Time.deltaTime / lerpTime;
			shakeY = Mathf.Lerp(startShakeY , targetShakeY, Mathf.SmoothStep(0.0f, 1.0f, t));
			yield return null;
		}
	}
}

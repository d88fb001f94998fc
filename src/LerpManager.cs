/*
 * Animates transforms over time with coroutines run on the shared instance. Each frame they
 * advance a 0-to-1 progress, ease it and pass it to a caller-chosen delegate such as
 * LerpWorldPosition or LerpWorldRotation. After the loop, each coroutine makes one more call at
 * exactly 1. Several animations can run at once, because each coroutine reassigns the delegate
 * field before every call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LerpManager : MonoBehaviour {

	public static LerpManager instance;

	public enum LoopType {once}

	private MyVector3LerpDelegate myVector3LerpDelegate;
	private MyQuaternionLerpDelegate myQuaternionLerpDelegate;

	void Awake()
	{
		instance = this;
	}

	public void LerpVector3(Transform gameobjectTransform, Vector3 source, Vector3 target , float overTime, int easeType, MyVector3LerpDelegate callFunction){
		instance.StartCoroutine(PerformCoroutine(gameobjectTransform, source, target , overTime, easeType, callFunction));	
	}

	/// <summary>
	/// The loop type is ignored, so this overload always runs a linear lerp.
	/// </summary>
	public void LerpVector3(Transform gameobjectTransform, Vector3 source, Vector3 target , float overTime, LoopType loopType, MyVector3LerpDelegate callFunction){
		LerpVector3(gameobjectTransform, source, target, overTime, 0, callFunction);
	}

	IEnumerator PerformCoroutine( Transform affectedObjectTransform, Vector3 source, Vector3 target , float overTime, int easeType, MyVector3LerpDelegate callFunction) {
		float lerpTime=0f;
		float t = 0.0f;
		
		// Progress is eased before it is advanced, so the first call uses 0. With overTime 0.5 at
		// 60 frames per second, t grows about 0.033 a frame, giving around 31 calls before the
		// closing one.
		while (t <= 1.0f) {
			switch (easeType) {
			case 1://EaseInOut
				lerpTime=Mathf.SmoothStep(0f,1f,t);
				break;
			default://linear
				lerpTime=t;
				break;
			}
			t += Time.deltaTime/overTime;
			myVector3LerpDelegate = callFunction;
			myVector3LerpDelegate(affectedObjectTransform,source,target,lerpTime);
			yield return null;
		}
		myVector3LerpDelegate = callFunction;
		myVector3LerpDelegate(affectedObjectTransform,source,target ,1f);

	}

	public void LerpRotation(Transform gameobjectTransform, Quaternion source, Quaternion target , float overTime, int easeType, MyQuaternionLerpDelegate callFunction){
		instance.StartCoroutine(PerformQuaternionCoroutine(gameobjectTransform, source, target , overTime, easeType, callFunction));	
	}
	
	IEnumerator PerformQuaternionCoroutine( Transform affectedObjectTransform, Quaternion source, Quaternion target , float overTime, int easeType, MyQuaternionLerpDelegate callFunction) {
		float lerpTime=0;
		float t = 0.0f;
		
		while (t <= 1.0f) {
			switch (easeType) {
			// Quarter sine: progress rises fastest at the start and flattens toward 1. Only
			// rotations offer this case, and vector lerps treat 2 as linear.
			case 2://EaseIn
				lerpTime=Mathf.Sin(t*Mathf.PI*0.5f);
				break;
			case 1://EaseInOut
				lerpTime=Mathf.SmoothStep(0f,1f,t);
				break;
			default://linear
				lerpTime=t;
				break;
			}
			t += Time.deltaTime/overTime;

			myQuaternionLerpDelegate = callFunction;
			myQuaternionLerpDelegate(affectedObjectTransform,source,target,lerpTime);
			yield return null;
		}
		
		myQuaternionLerpDelegate = callFunction;
		myQuaternionLerpDelegate(affectedObjectTransform,source,target ,1f);
	}

	/// <summary>
	/// This and the next three methods match the delegate signatures and can be passed to
	/// LerpVector3 or LerpRotation.
	/// </summary>
	public void LerpLocalPosition(Transform theObjectTransform, Vector3 source, Vector3 target, float timeInLerp){
		theObjectTransform.localPosition= Vector3.Lerp(source ,target ,timeInLerp);
	}
	
	public void LerpWorldPosition(Transform theObjectTransform, Vector3 source, Vector3 target, float timeInLerp){
		theObjectTransform.position= Vector3.Lerp(source ,target ,timeInLerp);
	}
	

	public void LerpLocalScale(Transform theObjectTransform, Vector3 source, Vector3 target, float timeInLerp){
		theObjectTransform.localScale= Vector3.Lerp(source ,target ,timeInLerp);
	}
	
	
	public void LerpWorldRotation( Transform theObjectTransform, Quaternion source, Quaternion target, float timeInLerp ){
		theObjectTransform.rotation=Quaternion.Lerp(source, target,timeInLerp);
	}
	
	public delegate void MyVector3LerpDelegate( Transform theObjectTransform, Vector3 source, Vector3 target, float timeInLerp );
	public delegate void MyQuaternionLerpDelegate( Transform theObjectTransform, Quaternion source, Quaternion target, float timeInLerp );
	
	
}

using UnityEngine;
using System.Collections;

public class BlobStencilShadow : MonoBehaviour
{
	//Public variables
	public BlobStencilShadowsSciptableObject shadowSciptableObjectData; // for easier shadow mananagemt
	
	public shadowShape currentShadowShape;
	
	public enum shadowShape{
		sphere, //Shadow on Terrains
		box // shadow on concrete and wood floors.
	}
	public float shadowOffsetY;//incase the shadow follows the ground up a little
		
	private float maxShadowDistance;//How far the shadow ray will cast to the gound. Set to a high number for long falls
	
	private LayerMask shadowLayerMask;//Only on layer is seen by the shadows
	
	private AnimationCurve distanceAnimationCurve;//Set how the mesh and the alpha fades of Y distance from the ground
	
	private GameObject shadowObject;
	private Renderer shadowRenderer;
	public float shadowSize = 1;
	
	private Color onShadowColor;
	private Color offShadowColor;
	private Color currentShadowColor;
	private bool updateColor = true;
	private bool doFadeInValue;
	
	
	void Awake(){
		//Set up shadow representation
		if(currentShadowShape == shadowShape.sphere){
			// The shape is read only here, so changing currentShadowShape after Awake has no
			// effect. The copy is parented to this object, so it moves with it and is destroyed
			// with it.
			shadowObject = Instantiate(shadowSciptableObjectData.sphereShadowGameObject,transform.position, transform.rotation) as GameObject;
		}else{
			shadowObject = Instantiate(shadowSciptableObjectData.boxShadowGameObject,transform.position, transform.rotation) as GameObject;
		}
		shadowObject.transform.parent = transform;
		shadowRenderer = shadowObject.GetComponent<Renderer>();
		
		//Get scriptable object data
		distanceAnimationCurve = shadowSciptableObjectData.distanceAnimationCurve;
		onShadowColor = shadowSciptableObjectData.shadowColor;
		// Same colour with alpha 0. It is the end point for both the distance fade and FadeShadow.
		offShadowColor = new Color(onShadowColor.r,onShadowColor.g,onShadowColor.b,0);
		shadowLayerMask = shadowSciptableObjectData.shadowLayerMask;
		maxShadowDistance = shadowSciptableObjectData.maxShadowDistance;
		
		// Reading .material gives this renderer its own material instance, so the stencil value
		// and later colour or scale changes affect only this shadow.
		shadowRenderer.material.SetInt("_StencilRef",1);
	}
	void LateUpdate(){
		//Do shadow rayCast
		RaycastHit objHit;
		// Casts straight down from this object's pivot against the configured layers only. No hit
		// within maxShadowDistance hides the shadow through a zero scale.
		if(Physics.Raycast(transform.position,Vector3.down, out objHit,maxShadowDistance,shadowLayerMask)){
			
			//Set Position of shadow, down from the origin of BlobShadow this script is attached to
			shadowObject.transform.position = objHit.point + new Vector3(0,shadowOffsetY,0);
			//Follow Y rotiation
			shadowObject.transform.rotation = Quaternion.Euler(0,transform.eulerAngles.y,0);
			
			//Become Smaller and invisibile with (Y) distance
			//Interpolate Y position from top ot bottom 1 to 0 normilzed
			float  newYValue = Mathf.Clamp(objHit.distance / maxShadowDistance,0,1);
			
			//Add animation curve
			float curvedValue = Mathf.Lerp(1,0, distanceAnimationCurve.Evaluate(newYValue));
			//Set shadowObject scale and alpha
			Vector4 newScale = new Vector4(curvedValue * shadowSize,curvedValue * shadowSize,curvedValue * shadowSize,1f);			
			// Distance is normalised to 0..1, so 2 of 10 units gives 0.2. A curve value of 0.25
			// then gives scale 0.75 × shadowSize and a colour a quarter of the way to transparent.
			// Scale goes through the shader's _Scale, not the transform.
			shadowRenderer.material.SetVector("_Scale",newScale);
			
			//SetCurrentShadowColor
			currentShadowColor = Color.Lerp(onShadowColor,offShadowColor,distanceAnimationCurve.Evaluate(newYValue));
			
			//Set color unless the script is fading the shadow in/out
			if(updateColor){
				// While a fade runs the coroutine owns the colour. currentShadowColor is still
				// refreshed, so the fade keeps tracking the distance.
				shadowRenderer.material.color = currentShadowColor;
			}
			
		}else{//In the air, no rayhit
			//Hide shadow
			shadowRenderer.material.SetVector("_Scale",Vector4.zero);
		}
	}
	
	/// <summary>
	/// Restarting by coroutine name cancels any fade already running, so only one fade drives the
	/// colour at a time.
	/// </summary>
	public void FadeShadow(bool doFadeIn, float fadeTime){//Fades the shadow in or on
		doFadeInValue = doFadeIn;
		StopCoroutine("FaceCoroutine");
		StartCoroutine("FaceCoroutine", fadeTime);
	}
	
	IEnumerator FaceCoroutine(float duration) {
		//Fades the shadow in or on
		updateColor = false;
		//Lerp for time
		float t = 0.0f;
		// t rises by deltaTime / duration each frame, so 0.5 s at 60 fps takes about 30 frames.
		while(t <= 1.0f) {
			t += Time.deltaTime / duration;
			
			if(doFadeInValue == false){
				shadowRenderer.material.color = Color.Lerp(currentShadowColor, offShadowColor, Mathf.SmoothStep(0.0f, 1.0f, t));
			}else{
				shadowRenderer.material.color = Color.Lerp(offShadowColor,currentShadowColor,  Mathf.SmoothStep(0.0f, 1.0f, t));
			}	
			
			yield return null;
		}
		
		// After a fade out, updateColor stays false, so LateUpdate leaves the shadow transparent
		// until a fade in runs.
		if(doFadeInValue) {
			updateColor = true;
		}
		
	}
}

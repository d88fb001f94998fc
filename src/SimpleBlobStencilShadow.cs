/*
 * Once at wake, spawns the sphere or box shadow prefab from the shared data asset, parents it to
 * this object and colours it with the asset's RGB plus this component's alpha. Nothing repositions
 * it later; it only moves as a child of this object.
 */
using UnityEngine;

public class SimpleBlobStencilShadow : MonoBehaviour
{
	//Public variables
	public BlobStencilShadowsSciptableObject shadowSciptableObjectData;//for easier shadow mananagemt
	public shadowShape currentShadowShape;
	public bool isStatic;
	
	public enum shadowShape{
		sphere, //Shadow on Terrains
		box // shadow on concertem and wood floors.
	}
	private GameObject shadowObject;
	public float shadowSize = 1;
	public float shadowAlpha = 0.5f;

	void Awake(){
		//Set up shadow representation
		if(currentShadowShape == shadowShape.sphere){
			shadowObject = Instantiate(shadowSciptableObjectData.sphereShadowGameObject,transform.position, transform.rotation) as GameObject;
		}else{
			shadowObject = Instantiate(shadowSciptableObjectData.boxShadowGameObject,transform.position, transform.rotation) as GameObject;
		}
		shadowObject.transform.parent = transform;
		// Resetting after parenting puts the shadow on this object's pivot, unrotated, with
		// uniform scale; shadowSize 2 gives (2,2,2) relative to the parent.
		shadowObject.transform.localPosition = Vector3.zero;
		shadowObject.transform.localRotation = Quaternion.identity;		
		shadowObject.transform.localScale = new Vector3(shadowSize,shadowSize,shadowSize);		
		shadowObject.GetComponent<Renderer>().material.color = new Color(shadowSciptableObjectData.shadowColor.r,shadowSciptableObjectData.shadowColor.g,shadowSciptableObjectData.shadowColor.b,shadowAlpha);		
		shadowObject.GetComponent<Renderer>().material.SetInt("_StencilRef",1);		
		if(isStatic){
			//More optimization
			shadowObject.isStatic = true;
		}
	}
}

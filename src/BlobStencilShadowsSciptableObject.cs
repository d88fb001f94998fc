/*
 * Asset holding blob shadow settings: sphere and box shadow prefabs, a shadow color, a distance
 * curve, a layer mask and a maximum distance.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Ixmevik/CreateScriptableObjectInventory/BlobStencilShadowsData", order = 2)]
public class BlobStencilShadowsSciptableObject : ScriptableObject {

	public GameObject sphereShadowGameObject;
	public GameObject boxShadowGameObject;
	public Color shadowColor;
	public AnimationCurve distanceAnimationCurve;
	public LayerMask shadowLayerMask;
	public float maxShadowDistance = 4.0f;
	
}

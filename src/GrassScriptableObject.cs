/*
 * Asset holding a single wave animation curve, created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Ixmevik/CreateScriptableObjectInventory/GrassData", order = 1)]
public class GrassScriptableObject : ScriptableObject {

	public AnimationCurve waveAnimationCurve;
	
}

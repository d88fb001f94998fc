/*
 * Asset holding a single wave animation curve, created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Ixmevik/CreateScriptableObjectInventory/StickSmackData", order = 1)]
public class StickSmackScriptableObject : ScriptableObject {

	public AnimationCurve waveAnimationCurve;

}

/*
 * Asset holding a default impact clip, one impact clip per ground type, and the particle prefab
 * that CarryObjectSoundFx instantiates for put-down effects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Ixmevik/CreateScriptableObjectInventory/CarryObjectsFxData", order = 3)]
public class CarryObjectsFxScriptableObject : ScriptableObject {

	public AudioClip stdImpactAudioClip;
	public AudioClip desertImpactAudioClip;
	public AudioClip dirtImpactAudioClip;
	public AudioClip stoneImpactAudioClip;
	public GameObject impactPS;
}

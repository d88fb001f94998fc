/*
 * Holds player state that is written and read through ES2 under keys prefixed with a save id, then
 * pushes the loaded state into NavPlayer in OnDeserialized. 3D sounds are muted from Awake and
 * unmuted three end-of-frame waits after that push, so sounds set off by the warp and the item
 * setup stay muted.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfoHolder : MonoBehaviour {

	public NavPlayer navPlayerScript;

	public Vector3 playerPosition = Vector3.zero;
	public float playerRotation;

	public bool hasStickItem;
	public bool hasProtopack;
	public bool hasSeedBag;

	public int numberOfFuelSeeds;

	public float distanceTraveled;

	void Awake(){
		if(SoundManager.instance != null){
			SoundManager.instance.Mute3DSounds(true);
		}else{
			print ("<color=red>SoundManager not instanceiated yet</color>");
		}
	}

	/// <summary>
	/// Each key is the save id followed by the field name, so id "p1" gives "p1playerPosition".
	/// </summary>
	void Save(string saveId){
		//Position
		ES2.Save(playerPosition, saveId+"playerPosition");
		ES2.Save(playerRotation, saveId+"playerRotation");

		//Items
		ES2.Save(hasStickItem, saveId+"hasStickItem");
		ES2.Save(hasProtopack, saveId+"hasProtopack");
		ES2.Save(hasSeedBag, saveId+"hasSeedBag");

		//Other
		ES2.Save(numberOfFuelSeeds, saveId+"numberOfFuelSeeds");

		ES2.Save(distanceTraveled, saveId+"distanceTraveled");
	}
	
	/// <summary>
	/// Each key is read only if it exists, so a missing key leaves the field's current value, such
	/// as its default, in place.
	/// </summary>
	void Load(string saveId){
		//Position
		if(ES2.Exists(saveId+"playerPosition")){
			playerPosition = ES2.Load<Vector3>(saveId+"playerPosition");
		}
		if(ES2.Exists(saveId+"playerRotation")){
			playerRotation = ES2.Load<float>(saveId+"playerRotation");
		}

		//Items
		if(ES2.Exists(saveId+"hasStickItem")){
			hasStickItem = ES2.Load<bool>(saveId+"hasStickItem");
		}
		if(ES2.Exists(saveId+"hasProtopack")){
			hasProtopack = ES2.Load<bool>(saveId+"hasProtopack");
		}
		if(ES2.Exists(saveId+"hasSeedBag")){
			hasSeedBag = ES2.Load<bool>(saveId+"hasSeedBag");
		}

		//Other
		if(ES2.Exists(saveId+"numberOfFuelSeeds")){
			numberOfFuelSeeds = ES2.Load<int>(saveId+"numberOfFuelSeeds");
		}
		if(ES2.Exists(saveId+"distanceTraveled")){
			distanceTraveled = ES2.Load<float>(saveId+"distanceTraveled");
		}
	}

	void OnDeserialized(){
		print ("<color=green>Warp Player On Load</color>");
		// A position of Vector3.zero, the field default, counts as no saved position and leaves
		// the player where it is.
		if(playerPosition != Vector3.zero){
			navPlayerScript.WarpPlayer(playerPosition, playerRotation, true);	// Set the players position on Load
		}

		navPlayerScript.HasStickItem(hasStickItem);
		navPlayerScript.HasProtopack(hasProtopack);
		navPlayerScript.HasSeedBag(hasSeedBag);
		navPlayerScript.distanceTravelledInWorld = distanceTraveled;

		StartCoroutine(UnMuteSoundsCoroutine());
	}

	IEnumerator UnMuteSoundsCoroutine(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		SoundManager.instance.Mute3DSounds(false);
	}
}

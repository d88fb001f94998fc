/*
 * Carries out the scene side of the creature's story: throwing the holo map, throwing and spawning
 * the fuel seed, handing the bag to the player and hiding the creature's own bag. The Trigger
 * methods play these actions live. LoadThrowedMap and LoadThrowSeed put the same objects straight
 * into their end state for a restored save.
 */
using UnityEngine;
using System.Collections;

public class SeedBagMurmelRoomStuff : MonoBehaviour {
	public Animation throwMapAnimation;
	public Transform throwParentTransform;
	public Transform handMapTransform;
	public Transform mapLight;
	public Transform mapRoom;

	public Animation throwSeedAnimation;
	public NavPlayer playerScript;
	public Transform seedSpawnLocation;
	public Transform murmelSeedBagTransform;
	public SeedBagMurmel seedBagMurmelScrip;

	string throwAnimationName = "ThrowMurmelSeed_copy";

	public void TriggerWhrowMap() {
		// Reparenting to the throw parent with a zeroed local pose makes the map follow the throw
		// animation.
		handMapTransform.parent = throwParentTransform;
		handMapTransform.localRotation = Quaternion.identity;
		handMapTransform.localPosition = Vector3.zero;
		throwMapAnimation.Play("ThrowHoloMap");

		// The map light and room shrink from full size to nothing over half a second.
		LerpManager.instance.LerpVector3(mapLight, Vector3.one, Vector3.zero, 0.5f, 1, LerpManager.instance.LerpLocalScale);
		LerpManager.instance.LerpVector3(mapRoom, Vector3.one, Vector3.zero, 0.5f, 1, LerpManager.instance.LerpLocalScale);
	}

	public void LoadThrowedMap() {
		throwMapAnimation.Play("ThrowHoloMap");
		throwMapAnimation["ThrowHoloMap"].normalizedTime = 1f;
		handMapTransform.parent = throwParentTransform;
		handMapTransform.localRotation = Quaternion.identity;
		handMapTransform.localPosition = Vector3.zero;
		mapLight.localScale = Vector3.zero;
		mapRoom.localScale = Vector3.zero;
	}

	public void TriggerGiveSeedBag() {
		// GetComponent finds the SeedBagMurmelRoomStuff on this same object, which goes to the
		// player's PickUpFuelBag.
		SeedBagMurmelRoomStuff seedBagMurmelRoomStuff = GetComponent<SeedBagMurmelRoomStuff>();
		playerScript.PickUpFuelBag(seedBagMurmelRoomStuff);
	}

	public void HideMurmelSeedBag() {
		murmelSeedBagTransform.gameObject.SetActive(false);
	}

	public void LerpMurmelHeadLook(int headValue) {
		seedBagMurmelScrip.HeadLookTrigger(headValue);
	}

	public void TriggerThrowSeed() {
		StartCoroutine(SpawnFuelSeedCoroutine());
	}

	public void LoadThrowSeed(bool hasSeedBeenThrowed) {
		if (hasSeedBeenThrowed) {
			throwSeedAnimation.gameObject.SetActive(true);
			throwSeedAnimation.Play(throwAnimationName);
			throwSeedAnimation[throwAnimationName].normalizedTime = 1f;
		}else {
			throwSeedAnimation.gameObject.SetActive(false);
		}
	}

	IEnumerator SpawnFuelSeedCoroutine() {
		throwSeedAnimation.gameObject.SetActive(true);
		throwSeedAnimation.Play(throwAnimationName);

		yield return new WaitForSeconds(13.96f); //when the spore particle system is in the palm of the hand

		SpawnFuelSeed();
	}

	private void SpawnFuelSeed() {
		// Loads the FuelSpore prefab from Resources and places it at the spawn point under the
		// shared instances parent. It then starts the spore with the player's seed bag, the player
		// and whether the player holds a seed bag.
		GameObject fuelSeed = Instantiate(Resources.Load("FuelSpore")) as GameObject;

		fuelSeed.transform.position = seedSpawnLocation.position;
		fuelSeed.transform.parent = InstancesParent.instance.transform;

		FuelSpore fuelSporeScript = fuelSeed.transform.GetComponent<FuelSpore>();
		fuelSporeScript.SeedAction(playerScript.seedBagScript.transform, playerScript.transform, playerScript.playerInfoHolderScript.hasSeedBag);
	}
}

using UnityEngine;

/// <summary>
/// Breaks after maxNumberOfHits total damage. Reaching exactly 1 swaps in the cracked model.
/// </summary>
public class BreakableBlock : MonoBehaviour {
	
	public GameObject blockObject;
	public GameObject blockCrackedObject;
	public GameObject offGroup;
	public NavMeshObstacle navObstacle;
	public ParticleSystem hitPS;
	
	int objectHealth;
	int maxNumberOfHits = 2;
	
	void Damage (int damage) {
		if(objectHealth <= maxNumberOfHits){
			// Damage is added only while health is at most the maximum. With damage 1 it goes 0 ->
			// 1 (crack), 1 -> 2 (break), then 3, and later hits do nothing.
			objectHealth+=damage;
		}
		
		if(objectHealth < maxNumberOfHits){
			HitObject();
		}
		
		// Only an exact match breaks the block, so a single hit of damage 3 from 0 leaves it
		// neither hit nor broken.
		if(objectHealth == maxNumberOfHits){
			BreakObject();
		}
	}
	
	void HitObject(){
		if(objectHealth == 1){
			blockObject.SetActive(false);
			blockCrackedObject.SetActive(true);
		}
		hitPS.Play();
	}
	
	void BreakObject(){
		hitPS.Play();
		// Both the collider and the nav obstacle are disabled so characters can walk through the
		// rubble.
		GetComponent<Collider>().enabled = false;
		navObstacle.enabled = false;
		blockCrackedObject.SetActive(false);
		offGroup.SetActive(true);
	}
}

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
	
	int damageTaken;
	int maxNumberOfHits = 2;
	
	void Damage (int damage) {
		// A broken block takes no more damage. Damage taken is capped at the maximum: with damage 1 it
		// goes 0 -> 1 (crack), 1 -> 2 (break), and any hit that reaches or passes 2 breaks it.
		if(damageTaken >= maxNumberOfHits){
			return;
		}
		damageTaken = Mathf.Clamp(damageTaken + damage, 0, maxNumberOfHits);
		
		if(damageTaken < maxNumberOfHits){
			HitObject();
		}
		
		if(damageTaken == maxNumberOfHits){
			BreakObject();
		}
	}
	
	void HitObject(){
		if(damageTaken == 1){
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
		blockObject.SetActive(false);
		blockCrackedObject.SetActive(false);
		offGroup.SetActive(true);
	}
}

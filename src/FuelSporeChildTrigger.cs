/*
 * Reports a collector contact to its spore, then disables its own collider so it fires once.
 */
using UnityEngine;

public class FuelSporeChildTrigger : MonoBehaviour {
	public FuelSpore fuelSporeScript;

	void OnTriggerEnter (Collider other) {
		if(other.gameObject.tag == "FuelSeedCollector"){
			fuelSporeScript.CollectorTrigger (other);
			transform.GetComponent<Collider> ().enabled = false;
		}
	}
}

/*
 * Every 4 s, after a random start delay of up to 1 s, checks whether this flower's shell is gone
 * and, if so, spawns a new FuelSporeShell just above the flower.
 */
using UnityEngine;

public class FuelSporeFlower : MonoBehaviour {
	public Animation flower;
	GameObject shellInstance;

	void Start () {
		float invokeOffset = Random.Range (0.0f, 1);
		transform.localRotation = Quaternion.Euler (0, Random.Range (0f, 360f), 0);
		InvokeRepeating ("SpawnChecker", invokeOffset, 4);
	}


	void SpawnChecker () {
		if (shellInstance == null) {
			flower.Play ("SpawnShake");
			shellInstance = Instantiate (Resources.Load ("FuelSporeShell")) as GameObject;
			shellInstance.transform.parent = InstancesParent.instance.transform;
			// Set before the shell's Start runs, so the new shell grows in place instead of
			// hopping away.
			shellInstance.GetComponent<FuelSporeShell> ().bounceOnSpawn = false;
			shellInstance.transform.position = transform.position + new Vector3 (0, 0.1f, 0);
			shellInstance.transform.rotation = Quaternion.Euler (0, Random.Range (0f, 360f), 0);
		}
	}
}

/*
 * On start, casts spawnAttempts rays straight down from 10 units above random points in a
 * spawnRect-sized rectangle centred on the spawner. Each hit on the CollisionGround layer gets a
 * firefly instance with a random yaw, parented to the spawner. Misses, and hits on other layers in
 * the mask, spawn nothing, so at most spawnAttempts fireflies appear.
 */
using UnityEngine;

public class GroundFireFlyMassSpawner : MonoBehaviour {
	
	public GameObject fireFlyObject;
	public Vector2 spawnRect;
	public LayerMask rayCastLayermask;
	public bool drawGizmos = true;
	public int spawnAttempts = 5;

	void Start () {
		SpawnFireFlyes(spawnAttempts);
	}

	void SpawnFireFlyes(int spawnAttempts){
		for (int i = 0; i < spawnAttempts; i++) {
			Vector3 raycastPos = new Vector3 (transform.position.x + Random.Range (-(spawnRect.x / 2),spawnRect.x / 2),transform.position.y + 10,transform.position.z + Random.Range (-(spawnRect.y / 2),spawnRect.y / 2));
			RaycastHit hit;
			// A 15-unit ray starting 10 units up reaches 5 units below the spawner's height.
			if (Physics.Raycast (raycastPos, Vector3.down, out hit, 15, rayCastLayermask) == true) {
				Debug.DrawRay(raycastPos,Vector3.down * 15,Color.green, 2, false);
				if (hit.transform.gameObject.layer == LayerMask.NameToLayer ("CollisionGround")) {
					GameObject fireFly = Instantiate (fireFlyObject, hit.point, Quaternion.Euler (0, Random.Range (0, 360.0f), 0)) as GameObject;
					fireFly.transform.parent = transform;
				} 
			} 
			else{
				Debug.DrawRay(raycastPos,Vector3.down * 15,Color.red, 2, false);
			}
		}
	}

	void OnDrawGizmos () {
		if (drawGizmos == true) {
			Gizmos.color = Color.red;
			// The 1-unit-tall wire box outlines the spawn rectangle in the editor.
			Gizmos.DrawWireCube (transform.position, new Vector3 (spawnRect.x, 1, spawnRect.y));
		}
	}

}

/*
 * Keeps this object trailing the player at a distance of no more than tailDistance.
 */
using UnityEngine;

public class PlayerPutdownPosTail : MonoBehaviour {
	public Transform player;
	float tailDistance = 0.5f;

	void Start () {
		transform.position = player.position;
	}

	// Update is called once per frame
	void Update () {
		float distance = Vector3.Distance (transform.position, player.position);
		if (distance > tailDistance) {
			// Places the object tailDistance from the player, toward its old position: with the
			// player at 0 and the tail at 2, the tail moves to 0.5.
			transform.position = Vector3.MoveTowards (player.position, transform.position, tailDistance);
		}
	}
}

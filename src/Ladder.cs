/*
 * Turns an OffMeshLink ladder into a trigger zone. When the player touches it, the follow target
 * moves to the ladder end the player should head for. Awake sizes the box from the link's end
 * height, and LadderColliderHit picks the top or bottom depending on whether the player is already
 * climbing.
 */
using UnityEngine;

public class Ladder : MonoBehaviour {

	OffMeshLink offMeshLink;
	BoxCollider ladderCollider;
	Transform playerTransform;
	Transform followTragetTransform;
	NavPlayer navPlayerScript;

	void Awake() {
		offMeshLink = GetComponent<OffMeshLink>();
		if (offMeshLink != null) {
			ladderCollider = gameObject.AddComponent<BoxCollider>();
			ladderCollider.isTrigger = true;
			// The box is as tall as the end point's local height, centred halfway up and set back
			// half its depth, so it spans from the base to the top.
			ladderCollider.size = new Vector3(1f, offMeshLink.endTransform.localPosition.y, 0.2f);
			ladderCollider.center = new Vector3(0f, offMeshLink.endTransform.localPosition.y / 2f, -ladderCollider.size.z / 2f);
			gameObject.layer = LayerMask.NameToLayer("LadderCollider");
		}else {
			print("<color=red> No OffMeshLink found on ladder </color>");
		}
	}


	public void LadderColliderHit(Transform playerTrans, Transform followTragetTrans, Vector3 ladderColliderHitPosition) {

		if (playerTransform == null || followTragetTrans == null) {
			playerTransform = playerTrans;
			followTragetTransform = followTragetTrans;
			navPlayerScript = playerTransform.GetComponent<NavPlayer>();
		}

		if (navPlayerScript.IsOnLadder == false) {
			//get end points
			float endPointDist = Vector3.Distance(new Vector3(0f, playerTransform.position.y, 0f), new Vector3(0f, offMeshLink.endTransform.position.y, 0f));
			float bottomPointDist = Vector3.Distance(new Vector3(0f, playerTransform.position.y, 0f), new Vector3(0f, offMeshLink.startTransform.position.y, 0f));

			//start climb
			if (endPointDist < bottomPointDist) {
				followTragetTransform.position = offMeshLink.startTransform.position + offMeshLink.startTransform.forward * -1;
			}
			else {
				followTragetTransform.position = offMeshLink.endTransform.position + offMeshLink.endTransform.forward * 0.2f;
			}
		}
		else if (ladderColliderHitPosition.y > playerTransform.position.y) 
		{
			followTragetTransform.position = offMeshLink.endTransform.position + offMeshLink.endTransform.forward * 0.2f;
		}
		else
		{
			followTragetTransform.position = offMeshLink.startTransform.position + offMeshLink.startTransform.forward * -1;
		}
	}
}

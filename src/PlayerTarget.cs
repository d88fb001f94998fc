/*
 * Drives a follower object that eases toward followTarget plus an offset. It scales the follower's
 * trail, a follow sphere and a stencil light according to how far followTarget is from the player.
 */
using UnityEngine;

public class PlayerTarget : MonoBehaviour {
	public GameObject followFlyer;
	public Transform followTarget;
	Vector3 lookAtOffset;
	float maxTrailTime = 0.2f;
	float followSphereSize;
	public Transform followSphereTransform;
	public Renderer flyerTrailObjectRenderer;
	public TrailRenderer trailRenderer;

	public GameObject playerObject;
	public Renderer stencilLightRenderer;
	float stincilLightSize = 5.0f;

	void Awake () {
		// The LookTarget child's local position is cached once and added to followTarget's world
		// position every frame.
		lookAtOffset = followTarget.FindChild ("LookTarget").localPosition;

		stencilLightRenderer.material.color = new Color (0.25f, 0.25f, 0.25f);
		flyerTrailObjectRenderer.material.color = new Color (1.0f, 1.0f, 1.0f, 0.5f);
		followSphereSize = followSphereTransform.localScale.x;
	}
	
	void Update () {
		// Each frame the follower covers a fraction deltaTime*6 of the remaining gap.
		followFlyer.transform.position = Vector3.Lerp (followFlyer.transform.position, followTarget.position + lookAtOffset, Time.deltaTime * 6);
		float distanceDiff = Vector3.Distance (followTarget.position, playerObject.transform.position);

		// The span is 0 at a distance of 2 or less and 1 at 6 or more. A distance of 4 gives 0.5
		// and a trail time of 0.105.
		float flyerMoveSpan = (distanceDiff - 2.0f) / (2.0f * 2.0f);
		flyerMoveSpan = Mathf.Clamp (flyerMoveSpan, 0, 1);
		float currentTrailTime = Mathf.Lerp (0.01f, maxTrailTime, flyerMoveSpan);
		trailRenderer.time = currentTrailTime;

		float followSphereShowMaxDist = 1.2f;
		// The sphere reaches full size, and the trail its full width of 0.25, at a distance of
		// 3.2.
		float followSphererShowSpan = (distanceDiff - 2.0f) / followSphereShowMaxDist;
		followSphererShowSpan = Mathf.Clamp (followSphererShowSpan, 0, 1);
		trailRenderer.startWidth = Mathf.Lerp (0.0f, 0.25f, followSphererShowSpan);
		followSphereTransform.localScale = Vector3.Lerp (Vector3.zero, new Vector3 (followSphereSize, followSphereSize, followSphereSize), followSphererShowSpan);

		stencilLightRenderer.transform.localScale = Vector3.Lerp(Vector3.zero, new Vector3(stincilLightSize, stincilLightSize, stincilLightSize), flyerMoveSpan);
		stencilLightRenderer.transform.localPosition = Vector3.Lerp (new Vector3(0, -2.2f, 0), new Vector3 (0, 0.25f, 0), flyerMoveSpan);
	}

	public void SnapMoveFollowObject () {
		// Skips the easing and places the follower at its goal at once.
		followFlyer.transform.position = followTarget.position + lookAtOffset;
	}
}

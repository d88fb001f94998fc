using UnityEngine;

/// <summary>
/// A damped spring on the tip of a bone: the tip lags behind the parent's motion and the bone is
/// turned to point at it. boneAxis is the bone's direction (and length) in its own space.
/// </summary>
public class JiggleBone : MonoBehaviour {

	public Vector3 boneAxis = new Vector3(0, 0, 1);
	public float stiffness = 120.0f;
	public float mass = 1.0f;
	public float damping = 8.0f;

	private Vector3 tipPosition;
	private Vector3 tipVelocity;

	// The animated local rotation, and the one written last frame (an unchanged value means nothing
	// animated the bone since).
	private Quaternion animatedLocalRotation;
	private Quaternion writtenLocalRotation;

	void Start () {
		animatedLocalRotation = transform.localRotation;
		writtenLocalRotation = animatedLocalRotation;
		ResetSimulation();
	}

	public void ResetSimulation () {
		tipPosition = GetTargetTipPosition();
		tipVelocity = Vector3.zero;
	}

	Vector3 GetTargetTipPosition () {
		return transform.position + transform.rotation * boneAxis;
	}

	void LateUpdate () {
		Quaternion current = transform.localRotation;
		if (current != writtenLocalRotation) {
			animatedLocalRotation = current;
		}
		transform.localRotation = animatedLocalRotation;

		Vector3 targetTip = GetTargetTipPosition();

		// Small steps keep the spring stable on long frames.
		float timeLeft = Time.deltaTime;
		while (timeLeft > 0.0f) {
			float dt = Mathf.Clamp(timeLeft, 0.0f, 1.0f / 60.0f);
			timeLeft -= dt;
			Vector3 force = (targetTip - tipPosition) * stiffness - tipVelocity * damping;
			tipVelocity += force * (dt / Mathf.Clamp(mass, 0.0001f, Mathf.Infinity));
			tipPosition += tipVelocity * dt;
		}

		// Turn the bone from its animated axis towards the lagging tip.
		Vector3 animatedAxis = targetTip - transform.position;
		Vector3 tipAxis = tipPosition - transform.position;
		transform.rotation = Quaternion.FromToRotation(animatedAxis, tipAxis) * transform.rotation;
		writtenLocalRotation = transform.localRotation;
	}
}

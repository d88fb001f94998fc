/*
 * Animates a waterfall as a row of joints that fall from just below this object onto whatever
 * downward raycasts hit. It fills objects it lands on and fades its looping sound. Awake hides the
 * renderer, retracts the offset joint and puts every joint at its ray origin. ActivateWaterfall
 * then shows the waterfall, plays the particles, extends the offset joint over 0.2 s and fades the
 * sound in over 1.5 s. While active, Update eases each joint toward a jittered hit point at its
 * own speed. Update also sets the volume from a fade-in factor times a dip factor. The per-joint
 * arrays run parallel to waterJoints by index.
 */
using UnityEngine;
using System.Collections;

public class DesertKanalWaterfall : MonoBehaviour {

	public LayerMask waterLayerMask;
	public Transform[] waterJoints;
	public ParticleSystem[] waterParticles;
	public Transform waterfallOffsetJoint;
	public Renderer waterRenderer;
	
	float waterfallOffsetJointTargetOffset;
	Vector3[] waterRaysPos;
	Vector3[] waterTargetposition;
	float[] waterMaxSpeed;
	float[] waterSpeed;
	bool[] lastHitWasGround;
	
	public AudioSource waterfallAudioSource;
	public float waterfallVolume = 1;
	float waterfallMasterVolume = 1;
	float waterfallFillDipVolume = 1;
	[HideInInspector]
	public bool active;

	void Awake () {
		// The inspector z offset is kept as the target and then zeroed, so the waterfall starts
		// retracted.
		waterfallOffsetJointTargetOffset = waterfallOffsetJoint.localPosition.z;
		waterfallOffsetJoint.localPosition = Vector3.zero;
		waterRenderer.enabled = false;

		waterRaysPos = new Vector3[waterJoints.Length];
		waterTargetposition = new Vector3[waterJoints.Length];
		waterMaxSpeed = new float[waterJoints.Length];
		waterSpeed = new float[waterJoints.Length];
		lastHitWasGround = new bool[waterJoints.Length];
		for(int i=0; i < waterJoints.Length; i++) {
			// Ray origins are fixed here: this object's x, 0.5 below its y, and each joint's own
			// z. They are never updated later.
			waterRaysPos[i] = new Vector3(transform.position.x, transform.position.y-0.5f, waterJoints[i].position.z);
			waterTargetposition[i] = waterRaysPos[i];
			waterJoints[i].position = waterRaysPos[i];
			// Each joint gets its own top speed between 9 and 14, so the joints fall unevenly.
			waterMaxSpeed[i] = Random.Range(9f, 14f);
			waterSpeed[i] = 0;
			lastHitWasGround[i] = true;
		}
		waterfallAudioSource.volume = 0;
	}

	void Update () {

		if(active) {
			for(int i=0; i < waterJoints.Length; i++) {
				RaycastHit hit;
				// Rays reach 8 units down and only hit waterLayerMask; on a miss the joint keeps
				// its previous target.
				if(Physics.Raycast(waterRaysPos[i], Vector3.down, out hit, 8, waterLayerMask)) {
					
					//hit ground
					if(hit.transform.gameObject.layer != LayerMask.NameToLayer("CollisionGround") && lastHitWasGround[i] == true) {
						waterSpeed[i] = waterMaxSpeed[i];
						if(hit.transform.gameObject.tag == "CarryObject") {
							InitCarryObjectRayHit (hit.transform);
						}
						// Stopping by name first makes a new landing restart the dip from 0.5
						// instead of running two dips at once.
						StopCoroutine("FillDipCoroutine");
						StartCoroutine("FillDipCoroutine");
					}
					//continue to fall (if prehit ground)
					else if(hit.transform.gameObject.layer == LayerMask.NameToLayer("CollisionGround") && lastHitWasGround[i] == false) {
						// On the change back to ground the speed drops to 0 and then ramps up
						// again below, so the joint eases down more slowly.
						waterSpeed[i] = 0;
					}
					
					//ground
					if(hit.transform.gameObject.layer == LayerMask.NameToLayer("CollisionGround") && lastHitWasGround[i] == false) {
						lastHitWasGround[i] = true;
					}
					//fall
					else if(hit.transform.gameObject.layer != LayerMask.NameToLayer("CollisionGround") && lastHitWasGround[i] == true) {
						lastHitWasGround[i] = false;
					}
					
					//soll position
					waterTargetposition[i] = hit.point - new Vector3(Random.Range(-0.1f, 0.1f), 0, Random.Range(-0.1f, 0.1f));
				}
				if(waterSpeed[i] < waterMaxSpeed[i]) {
					// Speed ramps up at 1.5 times the max per second, so a max of 10 is reached
					// about 0.67 s after a reset to 0.
					waterSpeed[i] += Time.deltaTime*(waterMaxSpeed[i]*1.5f);
				}
				
				//lerp
				waterJoints[i].position = Vector3.Lerp(waterJoints[i].position, waterTargetposition[i], Time.deltaTime * waterSpeed[i]);
			}

			// The fade-in and dip factors multiply; right after a landing with a fully faded-in
			// volume of 1, the result is 0.5.
			waterfallAudioSource.volume = waterfallMasterVolume * waterfallFillDipVolume;
		}
	}

	void InitCarryObjectRayHit (Transform hitTransform) {
		WaterfallFillableObject fillableObject = hitTransform.GetComponent<WaterfallFillableObject>();
		if(fillableObject != null) {
			fillableObject.FillObject();
		}
	}

	public void ActivateWaterfall () {
		active = true;
		waterRenderer.enabled = true;
		ActivateParticles(true);

		StartCoroutine(ActivateWaterfallCoroutine());
		StartCoroutine(FadeInWaterSound(1.5f));
	}

	/// <summary>
	/// Marking every joint as last hitting ground makes the next non-ground hit count as a new
	/// landing, so the fill and the dip fire again.
	/// </summary>
	public void ResetHitInfoToGround () {
		for(int i=0; i < waterJoints.Length; i++) {
			lastHitWasGround[i] = true;
		}
	}
	
	IEnumerator ActivateWaterfallCoroutine () {
		float t = 0;
		while(t <= 1) {
			t += Time.deltaTime/0.2f;
			// Mathf.SmoothStep clamps t, so the joint ends exactly at the stored offset even when
			// t overshoots 1.
			waterfallOffsetJoint.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0, 0, waterfallOffsetJointTargetOffset), Mathf.SmoothStep(0,1,t));
			yield return null;
		}
	}

	void ActivateParticles (bool value) {
		for(int i=0; i < waterParticles.Length; i++) {
			if(value == true) {
				waterParticles[i].Play();
			}
			else {
				waterParticles[i].Stop();
			}
		}
	}

	IEnumerator FadeInWaterSound (float duration) {

		print("start waterfall loop sound");
		waterfallAudioSource.Play();

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime/duration;
			// Mathf.Lerp clamps t, so the master volume settles at waterfallVolume.
			waterfallMasterVolume = Mathf.Lerp(0, waterfallVolume, t);
			yield return null;
		}
	}

	IEnumerator FillDipCoroutine () {
		float t = 0;
        while(t <= 1) {
            t += Time.deltaTime/0.4f;
            waterfallFillDipVolume = Mathf.Lerp( 0.5f, 1f, t);
            yield return null;
        }
	}
}

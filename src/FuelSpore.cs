/*
 * Drives one spore released from a shell. SeedAction picks a path. If the player has a seed bag,
 * the spore flies on a Bezier curve into the seed target and calls AddFuelSeed on the player's
 * NavPlayer. Otherwise it hovers above the player for followTime seconds; it either shrinks away
 * or, if a child trigger reports a collector first, flies into that collector. Update recomputes
 * the audio volume each frame as fade-in times fade-out times a master factor.
 */
using UnityEngine;
using System.Collections;

public class FuelSpore : MonoBehaviour {

	public Transform seedTransform;

	Collider seedTransformCollider;
	public Transform followTransform;

	public TrailRenderer seedTrail;

	public AnimationCurve seedAnimCurve;
	public Transform seedBallTransform;
	public ParticleSystem SporeBurstPS;


	Vector3 followOffset;

	float followSpeed;

	Transform seedTargetTransform;

	Transform playerTransform;
	NavPlayer navPlayerScript;

	bool playerHasSeedBag;
	bool seedHasSpawned;
	bool hasBeenCollected;

	public AudioSource seedAudioSource;

	float fadeInVolume;
	float masterSoundVolume = 0.5f;

	public AudioClip diveIntoCapselSound;

	float followTime = 5;
	float fadeOutVolume = 1.0f;

	FuelSeedCollector fuelSeedCollectorScript;


	// Use this for initialization
	void Start () {
		// Copying the material gives this trail its own instance instead of the shared asset.
		seedTrail.material = new Material (seedTrail.material);

		// SeedAction is called straight after Instantiate, before Start runs, so both methods look
		// up the collider only if it is still unset.
		if (seedTransformCollider == null) {
			seedTransformCollider = seedTransform.GetComponent<Collider> ();
		}

		float moveAmount = 1.0f;
		// Keeps the spore about 4 units above the player, offset by up to 1 unit on each axis; the
		// random follow speed makes several spores drift apart.
		followOffset = new Vector3 (Random.Range (-moveAmount, moveAmount), Random.Range (-moveAmount, moveAmount) + 4, Random.Range (-moveAmount, moveAmount));
		followSpeed = Random.Range (0.6f, 0.8f);


		seedAudioSource.Play ();
		// Started by name so later paths can stop it and restart it with a 1 s duration; its
		// length matches the follow window.
		StartCoroutine ("FadeOutVolumeCoroutine", followTime);
		StartCoroutine (FadeInVolumeCoroutine ());
	}


	void Update ()
	{
		// followTransform eases toward the player; seedTransform copies it only until the spore is
		// collected, after which FollowCollectedCoroutine places it.
		if (seedHasSpawned && !playerHasSeedBag) {
			followTransform.position = Vector3.Lerp (followTransform.position, playerTransform.position + followOffset, Time.deltaTime * followSpeed);

			if (!hasBeenCollected) {
				seedTransform.position = followTransform.position;
			}
		}

		seedAudioSource.volume = fadeInVolume * fadeOutVolume * masterSoundVolume;
	}


	public void CollectorTrigger (Collider other) {
		fuelSeedCollectorScript = other.transform.GetComponent<FuelSeedCollector> ();
		if (fuelSeedCollectorScript != null) {
			// A collector that is already full is ignored, so that spore keeps following the
			// player and later fades out.
			if (fuelSeedCollectorScript.numberOfseedsCollected < fuelSeedCollectorScript.targetNumberOfSeeds) {
				hasBeenCollected = true;
				seedTransformCollider.enabled = false;
				fuelSeedCollectorScript.AddSeed ();
				// This target point matches the one the collector's gizmo line starts from.
				StartCoroutine (FollowCollectedCoroutine (other.transform.position + other.transform.forward * 1 + new Vector3 (0, 0.8f, 0)));
				StopCoroutine ("FadeOutVolumeCoroutine");
				StartCoroutine ("FadeOutVolumeCoroutine", 1f);
			}
		}
	}



	public void SeedAction (Transform seedTargetTrans, Transform playerTrans, bool playerHasSeedBagInfo) {
		if (seedTransformCollider == null) {
			seedTransformCollider = seedTransform.GetComponent<Collider> ();
		}

		playerHasSeedBag = playerHasSeedBagInfo;
		seedTargetTransform = seedTargetTrans;
		playerTransform = playerTrans;
		SporeBurstPS.Emit (20);

		navPlayerScript = playerTrans.GetComponent<NavPlayer> ();

		if (playerHasSeedBag) {
			StartCoroutine (SeedPickupCoroutine ());
			StopCoroutine ("FadeOutVolumeCoroutine");
			StartCoroutine ("FadeOutVolumeCoroutine", 1f);
			SoundManager.instance.PlayDelayed3DSound (transform.position, diveIntoCapselSound, 1, 0.1f, 0.52f, SoundManager.AudioMixerGroupType.fxSounds);

		} else {
			StartCoroutine ("IsFollowingPlayerCoroutine");
		}
	}



	/// <summary>
	/// The curve is rebuilt every frame with the target's current position so the flight tracks a
	/// moving target; seedAnimCurve shapes both the speed and the narrowing of the trail.
	/// </summary>
	IEnumerator SeedPickupCoroutine () {
		seedTransformCollider.enabled = false;
		Vector3 seedStartPos = seedTransform.position;
		float duration = 1.2f;
		float t = 0;

		Vector3 outAngle = new Vector3 (Random.Range (-3f, 3f), 10, Random.Range (-3f, 3f));
		Bezier seedBezier = new Bezier (seedStartPos, outAngle, Vector3.zero, seedTargetTransform.position);


		float trailWidth = seedTrail.startWidth;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			seedBezier = new Bezier (seedStartPos, outAngle, Vector3.zero, seedTargetTransform.position);
			Vector3 point = seedBezier.GetPointAtTime (seedAnimCurve.Evaluate(t));
			seedTransform.position = point;
			seedTrail.startWidth = Mathf.Lerp (trailWidth, 0, seedAnimCurve.Evaluate(t));
			yield return null;
		}

		SporeBurstPS.startLifetime = 0.5f;
		SporeBurstPS.Emit (10);
		seedBallTransform.gameObject.SetActive (false);

		if (navPlayerScript != null) {
			navPlayerScript.AddFuelSeed ();
		} else {
			print ("<color=red>Failed to add seed to player</color>");
		}
		yield return new WaitForSeconds (3);
		Destroy (gameObject);
	}




	IEnumerator IsFollowingPlayerCoroutine () {
		// Setting seedHasSpawned turns on following in Update; the collider stays enabled only for
		// the follow window.
		seedHasSpawned = true;
		seedTransformCollider.enabled = true;
		yield return new WaitForSeconds (followTime);
		// If no collector claimed the spore in time, followSpeed, trail width and scale all ease
		// to zero over 1 s.
		if (!hasBeenCollected) {
			seedTransformCollider.enabled = false;
			float t = 0;
			float duration = 1.0f;
			float initFollowSpeed = followSpeed;

			float trailWidth = seedTrail.startWidth;
			while (t <= 1.0f) {
				t += Time.deltaTime / duration;
				followSpeed = Mathf.Lerp (initFollowSpeed, 0, t);
				seedTrail.startWidth = Mathf.Lerp (trailWidth, 0, t);
				seedTransform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, t);
				yield return null;
			}
			seedBallTransform.gameObject.SetActive (false);
			yield return new WaitForSeconds (3);
			Destroy (gameObject);
		}
	}



	IEnumerator FollowCollectedCoroutine (Vector3 collectorPosition) {
		Bezier collectionBezier = new Bezier (seedTransform.position, Vector3.zero, new Vector3 (0, 8, 0), collectorPosition);
		float t = 0;
		while (t <= 1.0f) {
			t += Time.deltaTime / 2f;
			Vector3 point = collectionBezier.GetPointAtTime (t);
			// Blends from the follow point toward the curve by the same t, so over 2 s the spore
			// leaves its hover position gradually.
			seedTransform.position = Vector3.Lerp (followTransform.position, point, t);

			yield return null;
		}

		seedTransform.position = collectorPosition;
		// The collector's visual count advances only here, after the flight, so its bar trails the
		// logical count.
		fuelSeedCollectorScript.VisualSeedCollected ();

		t = 0;
		float trailWidth = seedTrail.startWidth;
		while (t <= 1.0f) {
			t += Time.deltaTime / 1f;
			seedTrail.startWidth = Mathf.Lerp (trailWidth, 0, t);
			seedTransform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, t);
			yield return null;
		}

		Destroy (gameObject);
	}




	IEnumerator FadeInVolumeCoroutine () {
		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / 0.8f;
			fadeInVolume = Mathf.Lerp (0, 1, t);
			yield return null;
		}
	}


	IEnumerator FadeOutVolumeCoroutine (float duration) {
		// Starting from the current fadeOutVolume lets a restart continue from where the last fade
		// stopped, without a jump; the source stops when the fade ends.
		float startVol = fadeOutVolume;
		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / duration;
			fadeOutVolume = Mathf.Lerp (startVol, 0, seedAnimCurve.Evaluate (t));
			yield return null;
		}
		seedAudioSource.Stop ();
	}





	void OnDrawGizmos () {
		Gizmos.DrawSphere (followTransform.position, 0.3f);
	}
}

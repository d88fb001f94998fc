/*
 * A spore shell that either hops away from its spawn point or grows in place, then releases a
 * FuelSpore when the player touches it. When hopping, MoveInstanceCoroutine moves it across to the
 * ground it found, while BounceCoroutine and LerpBezier set its height through shrinking hops.
 * SpawnSeed stores the player data; if the shell is still hopping, the release waits for the next
 * landing in BounceCoroutine. After the release the shell opens, waits, breaks apart and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;

public class FuelSporeShell : MonoBehaviour {

	public Animation shell;
	public Transform graphicsGroup;
	public BlobStencilShadow stencilShadowScript;

	public Transform seedTransform;
	public ParticleSystem landSmokePS;
	public ParticleSystem destructionShardsPS;
	public ParticleSystem destructionSmokePS;
	public ParticleSystem playerCollisionPS;


	Collider objectCollider;
	Vector3 lastLandPosition;
	float bounceYPos;
	Vector3 startPos;

	public AudioClip bounceSound;
	public AudioClip spawnSound;
	public AudioClip unSpawnSound;
	public AudioClip spawnGrowSound;
	public AudioClip spawnFromGrassSound;

	bool playerHasCollidedWithMe;
	bool hasStoppedBouncing;
	Transform seedTargetTrans;
	Transform playerTrans;
	bool playerHasSeedBagInfo;


	public bool bounceOnSpawn = true;

	void Start () {
		objectCollider = transform.GetComponent<Collider> ();

		if (bounceOnSpawn) {
			bool foundGround = false;
			float maxDistance = Random.Range (1.5f, 3.0f);
			int maxIterations = 5;
			transform.rotation = Quaternion.Euler (0, Random.Range (0f, 360f), 0);
			// Tries 5 headings 72° apart (360 / 5 in integer math), starting from a random yaw;
			// the first with acceptable ground within maxDistance becomes the landing spot, and if
			// none is found the shell is destroyed.
			for (int i = 0; i < maxIterations; i++) {
				transform.rotation = transform.rotation * Quaternion.Euler (0, 360 / maxIterations, 0);

				GroundRayCheckHelper.RayHelperInfo rayInfo = GroundRayCheckHelper.instance.GroundInfo (transform, transform, Vector3.one, 3, maxDistance, null, null);
				if (rayInfo.groundIsOk) {
					lastLandPosition = rayInfo.groudPosition;
					foundGround = true;
					break;
				}
			}

			if (foundGround) {
				shell.Play ("Start");
				startPos = transform.position;

				StartCoroutine ("BounceCoroutine", 3f);
				// The sideways move runs for 3.2 s, slightly longer than the 3 s of hops.
				StartCoroutine ("MoveInstanceCoroutine", 3.2f);

				SoundManager.instance.Play3DSound (transform.position, spawnFromGrassSound, 1, 0.35f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
			} else {
				Destroy (gameObject);
			}
		} else {
			StartCoroutine (SpawnGrow ());
			SoundManager.instance.Play3DSound (transform.position, spawnGrowSound, Random.Range (0.9f, 1.1f), 0.2f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
		}
	}//_____________________________________________________________________________________



	public void SpawnSeed (Transform seedTargetTrans, Transform playerTrans, bool playerHasSeedBagInfo) {
		this.seedTargetTrans = seedTargetTrans;
		this.playerTrans = playerTrans;
		this.playerHasSeedBagInfo = playerHasSeedBagInfo;

		// Only the first contact plays the particles and may release the seed. Later calls
		// overwrite the stored targets but never release again.
		if (!playerHasCollidedWithMe) {
			playerCollisionPS.Play ();

		
			if (!bounceOnSpawn || hasStoppedBouncing) {
				SpawnSeedForReal ();
			} 
		} 
		playerHasCollidedWithMe = true;
		objectCollider.enabled = false;
	}



	void SpawnSeedForReal () {
		// Disabled here as well, because BounceCoroutine calls this method directly.
		objectCollider.enabled = false;
		StartCoroutine (ShellPickupCoroutine ());

		GameObject sporeObj = Instantiate (Resources.Load ("FuelSpore")) as GameObject;
		sporeObj.transform.position = seedTransform.position;
		sporeObj.transform.parent = InstancesParent.instance.transform;

		FuelSpore sporeScript = sporeObj.transform.GetComponent<FuelSpore> ();
		sporeScript.SeedAction (seedTargetTrans, playerTrans, playerHasSeedBagInfo);
		seedTransform.gameObject.SetActive (false);
		SoundManager.instance.Play3DSound (transform.position, spawnSound, 1, 0.5f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
	}


	/// <summary>
	/// Opens, holds for 3 s after the open animation ends, breaks apart with effects, and is
	/// destroyed 3 s later.
	/// </summary>
	IEnumerator ShellPickupCoroutine () {
		shell.Play ("Open");
		yield return new WaitForSeconds (shell ["Open"].length);
		yield return new WaitForSeconds (3);

		shell.Play ("Destroy");
		destructionShardsPS.Emit (20);
		destructionSmokePS.Emit (6);
		stencilShadowScript.FadeShadow (false, 1f);

		SoundManager.instance.Play3DSound (transform.position, unSpawnSound, 1, 0.1f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
		yield return new WaitForSeconds (3);
		Destroy (gameObject);
	}


	IEnumerator SpawnGrow () {
		shell.Play ("Bounce");

		float t = 0f;
		while (t <= 1.0f) {
			t += Time.deltaTime / 0.2f;
			graphicsGroup.localScale = Vector3.Lerp (Vector3.zero, Vector3.one, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
		objectCollider.enabled = true;
	}




	IEnumerator BounceCoroutine (float time){
		float normalisedLerpValue = 0;
		// The fractions add up to 1, so the last hop lands at lastLandPosition. With time = 3,
		// hops last 1.05, 0.75, 0.6, 0.3 and 0.3 s, and their heights are 4, 2.6, 1.6, 0.8 and
		// 0.4.
		float[] bounce = new float[] {0.35f, 0.25f, 0.2f, 0.1f, 0.1f};
		float bounceHeight = 4;
		float startBounceHeight = bounceHeight;
		Vector3 lastStartBouncePosition = startPos;

		for (int i = 0; i < bounce.Length; i++) {
			normalisedLerpValue += bounce [i];
			Vector3 nextBouceLandPos = Vector3.Lerp (startPos, lastLandPosition, normalisedLerpValue);
			StartCoroutine (LerpBezier (time * bounce [i], lastStartBouncePosition, nextBouceLandPos, bounceHeight));

			bounceHeight -= startBounceHeight * bounce [i];
			lastStartBouncePosition = nextBouceLandPos;

			yield return new WaitForSeconds (time * bounce [i]);

			if (i == 0) {
				// The collider comes on only at the first landing, so touches during the first hop
				// are not reported.
				objectCollider.enabled = true;
				shell.Play ("FirstBounce");

			} else {
				// A touch reported during a hop releases the seed at this landing and stops the
				// sideways move.
				if (playerHasCollidedWithMe) {
					SpawnSeedForReal ();

					StopCoroutine ("MoveInstanceCoroutine");
					StopCoroutine ("BounceCoroutine");
				} else {
					shell.Rewind ("Bounce");
					shell.Play ("Bounce");

					if (i == bounce.Length - 1) {
						// Lets a later SpawnSeed release the seed at once, since no landing
						// remains to do it.
						hasStoppedBouncing = true;
					}
				}
			}

			landSmokePS.Emit (7);
			PlayBoundSound (i);
		}
	}


	IEnumerator LerpBezier (float duration, Vector3 bouceStartPosition, Vector3 bouceLandPosition, float height){
		Bezier spawnBezier = new Bezier (bouceStartPosition, new Vector3 (0, height, 0), new Vector3 (0, height, 0), bouceLandPosition);

		float t = 0;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			Vector3 point = spawnBezier.GetPointAtTime (t);
			// Only the curve's y is used, held no lower than the landing height;
			// MoveInstanceCoroutine supplies x and z.
			bounceYPos = point.y;
			if (bounceYPos < bouceLandPosition.y) {
				bounceYPos = bouceLandPosition.y;
			}
			yield return null;
		}

		bounceYPos = bouceLandPosition.y;
	}


	IEnumerator MoveInstanceCoroutine (float time) {
		float t = 0;
		while (t <= 1.0f) {
			t += Time.deltaTime / time;
			transform.position = Vector3.Lerp (new Vector3 (startPos.x, bounceYPos, startPos.z), new Vector3 (lastLandPosition.x, bounceYPos, lastLandPosition.z), Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
	}



	void PlayBoundSound (int bounceIndex) {
		// Higher bounce indexes sound lower and quieter; index 4 gives 1 − 4/14 ≈ 0.71, so volume
		// ≈ 0.21, and pitch is varied ±10% then clamped to [0.5, 1].
		float pitch = 1 - (float)bounceIndex/14;
		float volume = pitch;
		pitch *= Random.Range (0.9f, 1.1f);
		pitch = Mathf.Clamp (pitch, 0.5f, 1);
		SoundManager.instance.Play3DSound (transform.position, bounceSound, pitch, volume * 0.3f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);
	}
}

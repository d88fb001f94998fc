/*
 * Tracks how many fuel seeds have been delivered toward targetNumberOfSeeds, saves that count and
 * a completion flag through ES2, and rebuilds the collector's visuals after loading. It keeps two
 * counters. numberOfseedsCollected rises in AddSeed as soon as a spore touches the collector.
 * numberOfVisualseedsCollected rises in VisualSeedCollected when the spore's flight ends, and it
 * drives the energy bar, the sound pitch and the completion effects. When the logical count first
 * reaches the target, puzzleDone is set and funktionName is sent with argument 1 to
 * listenerObject.
 */
using UnityEngine;
using System.Collections;

public class FuelSeedCollector : MonoBehaviour {
	public int targetNumberOfSeeds = 10;

	public bool puzzleDone;
	public int numberOfseedsCollected;

	int numberOfVisualseedsCollected;
	public Animation collectorAnimation;
	public Transform holeLight;
	public Transform seedEnergy;
	public Transform antennaLight;

	public GameObject listenerObject;
	public string funktionName;

	public AudioClip collectSeedSound;
	public AudioClip allCollectedSound;
	public AudioClip seedDiveSound;

	public ParticleSystem suckPS;


	/// <summary>
	/// Each value is stored under saveId joined to the field name, so Load must be given the same
	/// saveId to find them.
	/// </summary>
	void Save(string saveId){
		ES2.Save(puzzleDone, saveId + "puzzleDone");
		ES2.Save (numberOfseedsCollected, saveId + "numberOfseedsCollected");
	}


	/// <summary>
	/// A key that does not exist leaves that field at its current value.
	/// </summary>
	void Load(string saveId){
		if (ES2.Exists (saveId + "puzzleDone")) {
			puzzleDone = ES2.Load<bool> (saveId + "puzzleDone");
		}
		if (ES2.Exists (saveId + "numberOfseedsCollected")) {
			numberOfseedsCollected = ES2.Load<int> (saveId + "numberOfseedsCollected");
		}
	}

	// Called after serialized variables have been set!!
	void OnDeserialized(){
		holeLight.gameObject.SetActive (false);
		if (!puzzleDone) {
			suckPS.Play ();

			antennaLight.gameObject.SetActive (false);


			// make sure to only ad one seed less then maximum
			if (numberOfseedsCollected >= targetNumberOfSeeds) {
				numberOfseedsCollected = targetNumberOfSeeds- 1;
			}

			// The bar height is the fraction collected; for example 3 of 10 gives a y scale of
			// 0.3, and a count of 0 hides the bar.
			Vector3 energyTargetSize = new Vector3 (1, (float)numberOfseedsCollected / targetNumberOfSeeds, 1);
			seedEnergy.transform.localScale = energyTargetSize;
			if (energyTargetSize.y == 0) {
				seedEnergy.gameObject.SetActive (false);
			}

		} else if (puzzleDone) {
			seedEnergy.gameObject.SetActive (true);
			antennaLight.gameObject.SetActive (true);
			seedEnergy.transform.localScale = new Vector3 (1, 1, 1);

			// Playing AllCollected and then setting normalizedTime to 1 jumps straight to the
			// animation's final pose.
			collectorAnimation.Play ("AllCollected");
			collectorAnimation ["AllCollected"].normalizedTime = 1;

			if (numberOfseedsCollected != targetNumberOfSeeds) {
				numberOfseedsCollected = targetNumberOfSeeds;
			}

			// The listener is notified again on load, so whatever it drives returns to its
			// completed state.
			listenerObject.SendMessage (funktionName, 1);
		}

		// Syncing the visual count makes later VisualSeedCollected calls step on from the loaded
		// value.
		numberOfVisualseedsCollected = numberOfseedsCollected;
	}


	/// <summary>
	/// Increments only while below the target. The call that reaches the target sets puzzleDone and
	/// notifies the listener; after that, further calls change nothing.
	/// </summary>
	public void AddSeed () {
		if (numberOfseedsCollected < targetNumberOfSeeds) {
			numberOfseedsCollected += 1;
			print ("numberOfseedsCollected = " + numberOfseedsCollected);
			if (numberOfseedsCollected == targetNumberOfSeeds) {
				puzzleDone = true;
				listenerObject.SendMessage (funktionName, 1);
			}
			SoundManager.instance.PlayDelayed3DSound (transform.position, seedDiveSound, 1.0f, 0.35f, 1.6f, SoundManager.AudioMixerGroupType.fxSounds);
		}
	}


	public void VisualSeedCollected () {
		if (numberOfVisualseedsCollected < targetNumberOfSeeds) {
			numberOfVisualseedsCollected += 1;
		}

		// Restarting each coroutine by name cancels any copy still running, so the bar animates
		// from its current scale toward the newest target.
		StopCoroutine ("HoleLightCoroutine");
		StartCoroutine ("HoleLightCoroutine");

		StopCoroutine ("SeedEnergyCoroutine");
		StartCoroutine ("SeedEnergyCoroutine");
	}


	/// <summary>
	/// Unlike AddSeed, the count is not capped here; the player unloads no more than is still
	/// needed. A spore that fills the collector during the unload has signalled completion already,
	/// so the unload of nothing that follows does not signal it again.
	/// </summary>
	public void AddSeedsFromSeedBag (int unloadAmount) {
		numberOfseedsCollected += unloadAmount;
		numberOfVisualseedsCollected += unloadAmount;

		print ("numberOfseedsCollected = " + numberOfseedsCollected + " numberOfVisualseedsCollected = " + numberOfVisualseedsCollected);

		StartCoroutine ("HoleLightCoroutine");
		StartCoroutine ("SeedEnergyCoroutine");

		if (!puzzleDone && numberOfseedsCollected == targetNumberOfSeeds) {
			puzzleDone = true;
			listenerObject.SendMessage (funktionName, 1);
		}
	}



	/// <summary>
	/// Flashes the hole light: its y scale grows from 0 to 1 over 0.2 s, shrinks back over 1 s, and
	/// then the light is hidden.
	/// </summary>
	IEnumerator HoleLightCoroutine () {
		holeLight.gameObject.SetActive (true);
		float t = 0;
		float duration = 0.2f;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			holeLight.transform.localScale = Vector3.Lerp (new Vector3(1, 0, 1), Vector3.one, t);
			yield return null;
		}

		t = 0f;
		duration = 1f;
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			holeLight.transform.localScale = Vector3.Lerp (Vector3.one, new Vector3(1, 0, 1), t);
			yield return null;
		}

		holeLight.gameObject.SetActive (false);
	}




	IEnumerator SeedEnergyCoroutine () {
		if (!seedEnergy.gameObject.activeSelf) {
			seedEnergy.gameObject.SetActive (true);
		}

		// Pitch rises with progress; for example 5 of 10 gives Lerp(0.8, 1.2, 0.5) = 1.0.
		float collectPitch = Mathf.Lerp (0.8f, 1.2f, (float)numberOfVisualseedsCollected / targetNumberOfSeeds);
		SoundManager.instance.Play3DSound (transform.position, collectSeedSound, collectPitch, 1.0f, SoundManager.AudioMixerGroupType.fxSounds, 0, 0);

		if (numberOfVisualseedsCollected == targetNumberOfSeeds) {
			SoundManager.instance.PlayDelayed3DSound (transform.position, allCollectedSound, 1.0f, 0.8f, 1.19f, SoundManager.AudioMixerGroupType.fxSounds);
			suckPS.Stop ();
		}


		collectorAnimation.Rewind ("Collect");
		collectorAnimation.Play ("Collect");
		Vector3 targetSize = new Vector3 (1, (float)numberOfVisualseedsCollected / targetNumberOfSeeds, 1);
		print ("target size: " + targetSize.y + "  numberOfVisualseedsCollected: " + numberOfVisualseedsCollected + " / " + targetNumberOfSeeds);
		float t = 0;
		while (t <= 1.0f) {
			t += Time.deltaTime / 1f;
			// Lerping from the current scale each frame, with a sine ease on t, moves the bar
			// quickly at first; at t = 1 the sine reaches 1 and the scale lands on targetSize.
			seedEnergy.transform.localScale = Vector3.Lerp (seedEnergy.transform.localScale, targetSize, Mathf.Sin (t * Mathf.PI * 0.5f));
			yield return null;
		}

		// Runs only once the bar has filled; the antenna light comes on 2.3 s after AllCollected
		// starts.
		if (numberOfVisualseedsCollected == targetNumberOfSeeds) {
			collectorAnimation.Play ("AllCollected");
			yield return new WaitForSeconds (2.3f);
			antennaLight.gameObject.SetActive (true);
		}
	}



	void OnDrawGizmos () {
		Gizmos.color = Color.green;
		if (listenerObject != null) {
			// The line starts at the same point, 1 unit forward and 0.8 up, that spores fly into.
			Gizmos.DrawLine (transform.position + new Vector3 (0, 0.8f, 0) + transform.forward * 1, listenerObject.transform.position);
		}
	}
}

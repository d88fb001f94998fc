/*
 * Runs the ship repair and the ending by swapping static objects for animated ship, tube and
 * construction objects. RepairShip sets the flag and plays a timed tube detach, ship fix and hatch
 * opening. LoadRepairedShip jumps those clips to their end for a restored save. FlyAway closes the
 * hatch, collapses the construction, moves the player to a hiding point and sets the flag that
 * Update uses to lift the ship. Save and Load persist puzzleDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BrokenShip : MonoBehaviour {

	//current puzzle state
	public bool puzzleDone;

	//static ship elements
	public GameObject staticShip;
	public GameObject ship;
	Animation shipAnimation;

	public GameObject staticTube;
	public GameObject tube;
	Animation tubeAnimation;

	//static construction
	public GameObject staticConstruction;
	public GameObject construction;

	//particle systems
	public ParticleSystem bottomSteamPS;
	public ParticleSystem bottomDustPS;

	//ground plane in the ship interior
	public GameObject insideShipGroundPlane;
	public OffMeshLink shipLadder;
	public Collider enterCollider;

	//ground plane to hide the player when entering
	public NavPlayer navPlayerScript;
	public GameObject hidePlayerGroundPlane;
	public Transform hidePlayerTransform;
	
	//camera fade
	public CameraFade cameraFadeScript;

	//final world credits ending
	public GameFinishedWorldCredits worldCreditsScript;


	//helpers
	bool startToFlyAway;
	float flySpeed;


	//sounds
	public AudioSource fixGasAudioSource;
	public AudioClip repairSound;
	public AudioClip flyAwaySound;



	/// <summary>
	/// Animation components are cached before the objects are hidden; the static versions stay
	/// visible until the swap.
	/// </summary>
	void Awake () {

		tubeAnimation = tube.GetComponent <Animation>();
		shipAnimation = ship.GetComponent <Animation>();

		insideShipGroundPlane.SetActive(false);
		hidePlayerGroundPlane.SetActive(false);

		ship.SetActive(false);
		tube.SetActive(false);
		construction.SetActive(false);
	}



	/// <summary>
	/// flySpeed grows by 1.2 per second (0.02 × 60), so it takes about 2.5 s to reach 3. Because
	/// the check comes before the add, the last step can overshoot slightly. The ship moves along
	/// its local up at flySpeed units per second.
	/// </summary>
	void Update () {

		if(startToFlyAway) {
			if(flySpeed < 3) {
				flySpeed += Time.deltaTime * 60 * 0.02f;
			}

			ship.transform.Translate(Vector3.up * (Time.deltaTime * flySpeed) );
		}
	}


	void Save (string saveId) {

		ES2.Save(puzzleDone, saveId + "puzzleDone");
	}


	void Load (string saveId) {

		if(ES2.Exists(saveId + "puzzleDone")) {
			puzzleDone = ES2.Load<bool>(saveId + "puzzleDone");
		}
	}


	/// <summary>
	/// A restored repaired ship fades in its gas sound without delay. Otherwise the animated
	/// objects are hidden again.
	/// </summary>
	void OnDeserialized () {

		if(puzzleDone) {
			LoadRepairedShip();
			StartCoroutine ( FadeInFixGasSound(0, 0.25f) );
		} else {
			ship.SetActive(false);
			tube.SetActive(false);
			construction.SetActive(false);
		}
	}


	/// <summary>
	/// The repair sound and the gas fade both start after 3 s.
	/// </summary>
	void RepairShip () {

		puzzleDone = true;
		StartCoroutine(RepairShipCoroutine());

		SoundManager.instance.PlayDelayed3DSound(transform.position, repairSound, 1, 0.7f, 3, SoundManager.AudioMixerGroupType.fxSounds);

		StartCoroutine ( FadeInFixGasSound (3, 0.25f) );
	}


	/// <summary>
	/// The tube swaps at 2.5 s, the ship at 4.5 s and the particles at 5.5 s. The hatch opens after
	/// FixStart's full length counted from 5.5 s, so about 1 s past that clip's end. The ladder
	/// link and enter collider are enabled only then.
	/// </summary>
	IEnumerator RepairShipCoroutine () {

		yield return new WaitForSeconds(2.5f);
		staticTube.SetActive(false);
		tube.SetActive(true);
		tubeAnimation.Play("DetachTube");

		yield return new WaitForSeconds(2);
		staticShip.SetActive(false);
		ship.SetActive(true);
		shipAnimation.Play("FixStart");

		yield return new WaitForSeconds(1);
		bottomSteamPS.Play();
		bottomDustPS.Play();

		yield return new WaitForSeconds(shipAnimation["FixStart"].length);
		shipAnimation.Play("FixHatchOpen");
		shipLadder.activated = true;
		enterCollider.enabled = true;
	}


	/// <summary>
	/// Each Play followed by normalizedTime = 1 shows the clip's final pose without playback.
	/// FixHatchOpen is set last, so the hatch shows open.
	/// </summary>
	void LoadRepairedShip () {

		staticTube.SetActive(false);
		tube.SetActive(true);
		tubeAnimation.Play("DetachTube");
		tubeAnimation["DetachTube"].normalizedTime = 1;

		staticShip.SetActive(false);
		ship.SetActive(true);
		shipAnimation.Play("FixStart");
		shipAnimation["FixStart"].normalizedTime = 1;

		shipAnimation.Play("FixHatchOpen");
		shipAnimation["FixHatchOpen"].normalizedTime = 1;
		shipLadder.activated = true;
		enterCollider.enabled = true;
	}


	void FlyAway () {

		print("Fly Away! and trigger worldCreditsScript");

		CreditsMusic.instance.StartMusic(1);
		StartCoroutine(FlyAwayCoroutine());
		worldCreditsScript.StartCredits();

		SoundManager.instance.Play3DSound(transform.position, flyAwaySound, 1, 1, SoundManager.AudioMixerGroupType.fxSounds);
	}


	/// <summary>
	/// The hatch close plays in full, then the fly-away starts. 1 s later the construction falls
	/// apart, and 4 s after that the player is warped to the hiding point, the flight begins and
	/// the achievement is set.
	/// </summary>
	IEnumerator FlyAwayCoroutine () {


		shipAnimation.Play("FixHatchClose");
		yield return new WaitForSeconds(shipAnimation["FixHatchClose"].length);
		shipAnimation.Play("FixFlyAwayStart");


		yield return new WaitForSeconds(1);
		staticConstruction.SetActive(false);
		construction.SetActive(true);
		construction.GetComponent<Animation>().Play("FallApart");

		yield return new WaitForSeconds(4);
		navPlayerScript.WarpPlayer(hidePlayerTransform.position, 0, false);
		startToFlyAway = true;

		//steam achivemnt ----------------------------
		SteamAchievementsManager.instance.SetAchievement(SteamAchievementsManager.SteamAchievements.GAME_FINISHED, false, 12);
	}


	/// <summary>
	/// Play starts before the fade, and the volume then rises linearly from 0 to the target over
	/// 1.5 s, for example 0.25 after about 90 frames at 60 fps.
	/// </summary>
	IEnumerator FadeInFixGasSound (float startDelay, float targetVolume) {

		yield return new WaitForSeconds(startDelay);
		fixGasAudioSource.Play();

		float t = 0f;

		while (t <= 1) {
			t += Time.deltaTime / 1.5f;
			fixGasAudioSource.volume = Mathf.Lerp( 0, targetVolume, t);
			yield return null;
		}
	}

}

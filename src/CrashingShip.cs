/*
 * Runs the ship-crash cutscene. RunCrachSequence warps the player, starts the crash coroutine,
 * messages the cinematic camera node and tints the world. The coroutine then works through a timed
 * script: it swaps the regular ground for crash geometry, plays the ship, wall and crater
 * animations with smoke, and opens the hatch. After that it fades out, saves, restores the normal
 * scene and music, and plays the wake-up animation. A separate delayed coroutine turns on the
 * player firefly collider, and the cleanup step turns it off again.
 */
using UnityEngine;
using System.Collections;

public class CrashingShip : MonoBehaviour
{
	public Transform ship;
	private Animation shipAnimation;
	public Transform rockWall;
	private Animation rockWallAnimation;
	public Transform crater;
	private Animation craterAnimation;
	public Renderer craterRenderer;
	public Transform craterGround;
	public Transform crashGround;
	public Transform regularGroundGroup;
	public NavPlayer navPlayerScript;
	public CinematicCamera cinematicCameraScript;
	public GameObject cinemaCameraNodeObject;
	public string cinemaNodeSendMesage;
	public GameObject musicStingerNode;
	public string musicStingerNodeMessage = "PlayStinger";
	public CameraFade cameraFadeScript;
	public InGameGUI inGameGuiScript;
	public Transform playerFireFlyCollider;
	public Transform fireFlyGroup;
	public ParticleSystem darkSmokePS;
	public ParticleSystem impactSmokePS;
	public ParticleSystem impactRocksSmokePS;
	public ParticleSystem wallImpactSmokePS;
	public AudioClip shipCrashSound;
	public AudioClip wakeUpSound;

	private void Awake()
	{
		shipAnimation = ship.GetComponent<Animation>();
		// The ship stays hidden until the crash animations start, two seconds into the coroutine.
		ship.gameObject.SetActive(false);
		rockWallAnimation = rockWall.GetComponent<Animation>();
		craterAnimation = crater.GetComponent<Animation>();
	}

	public void RunCrachSequence()
	{
		navPlayerScript.WarpPlayer(new Vector3(89.5f, 0, -225.4f), 0, false);
		StartCoroutine(CrashShipCoroutine());
		cinemaCameraNodeObject.SendMessage(cinemaNodeSendMesage, 1);
		WorldColorOverlay.instance.SetToColorSet(WorldColorOverlay.ColorSet.shipCrash);
	}

	IEnumerator CrashShipCoroutine()
	{
		SoundManager.instance.Play2DSound(shipCrashSound, 1, 1);
		fireFlyGroup.gameObject.SetActive(true);
		rockWall.gameObject.SetActive(true);
		crater.gameObject.SetActive(true);
		// The crater is activated so it can animate, but its renderer stays off until the impact,
		// about four seconds in.
		craterRenderer.enabled = false;
		craterGround.gameObject.SetActive(true);
		crashGround.gameObject.SetActive(true);
		regularGroundGroup.gameObject.SetActive(false);
		yield return new WaitForSeconds(2.0f);
		// Started by name so that DisableAllFireFlyColliders can stop it with
		// StopCoroutine(string).
		StartCoroutine("EnablePlayerFireFlyColliderCoroutine");
		ship.gameObject.SetActive(true);
		shipAnimation.Play("Crash");
		rockWallAnimation.Play("Crash");
		craterAnimation.Play("Crash");
		wallImpactSmokePS.Play();
		yield return new WaitForSeconds(2.0f);
		craterRenderer.enabled = true;
		craterGround.gameObject.SetActive(false);
		darkSmokePS.SetEmissionRate(5);
		impactSmokePS.Play();
		impactRocksSmokePS.Play();
		float openDelay = 5.0f;
		// Two seconds of the clip have already played, so this waits out the rest plus openDelay.
		// For a 6 second clip that is 6 - 2 + 5 = 9 seconds.
		yield return new WaitForSeconds(shipAnimation["Crash"].length - 2.0f + openDelay);
		shipAnimation.Play("CrashHatchOpen");
		navPlayerScript.TriggerIntroSequence();
		yield return new WaitForSeconds(17.0f);
		cameraFadeScript.fadeSpeed = 3.0f;
		// The scene swap below comes 4.5 seconds after the fade-out starts, and fadingOut is
		// cleared only after the swap.
		cameraFadeScript.fadingOut = true;
		yield return new WaitForSeconds(4.5f);
		inGameGuiScript.SaveGame();
		HideCrashComponets();
		DisableAllFireFlyColliders();
		cameraFadeScript.fadingOut = false;
		WorldColorOverlay.instance.SetToColorSet(WorldColorOverlay.ColorSet.standard);
		WorldMusicManager.instance.CrossFadeTo(WorldMusicManager.MusicType.crashSite, false);
		musicStingerNode.SendMessage(musicStingerNodeMessage, 1);
		yield return new WaitForSeconds(2.0f);
		navPlayerScript.PlayAnimation("WakeUp", false, true);
		SoundManager.instance.Play2DSound(wakeUpSound, 1, 0.2f);
	}

	private void HideCrashComponets()
	{
		ship.gameObject.SetActive(false);
		rockWall.gameObject.SetActive(false);
		crater.gameObject.SetActive(false);
		craterGround.gameObject.SetActive(false);
		crashGround.gameObject.SetActive(false);
		fireFlyGroup.gameObject.SetActive(false);
		regularGroundGroup.gameObject.SetActive(true);
	}

	IEnumerator EnablePlayerFireFlyColliderCoroutine()
	{
		// Counted from when it starts, at t = 2 s. It enables the collider at t = 26.5 s, while
		// the cleanup runs at clip length plus 28.5 s.
		yield return new WaitForSeconds(24.5f);
		print("player fire fly collider enabled");
		playerFireFlyCollider.gameObject.SetActive(true);
	}


	private void DisableAllFireFlyColliders()
	{
		// Stops the delayed enable if it is still waiting, so it cannot switch the collider back
		// on after this.
		StopCoroutine("EnablePlayerFireFlyColliderCoroutine");
		playerFireFlyCollider.gameObject.SetActive(false);
	}

	void OnDrawGizmos()
	{
		// Editor-only lines to the camera node and stinger node, which this sequence messages.
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, cinemaCameraNodeObject.transform.position);
		Gizmos.DrawLine(transform.position, musicStingerNode.transform.position);
	}


}

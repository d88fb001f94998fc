/*
 * Tracks a three-stage robot puzzle with three flags and maps them to which obstacles, dig
 * collision grounds and art groups are active, along with the robot and door animations, lights
 * and engine sound. Activate starts the first stage through a timed coroutine, and
 * TriggerTunnelDig1 and TriggerTunnelDig2 set the later flags. All of these paths funnel into
 * ActivateWorldObjectsForPuzzleState, so live play and restored saves reach the same layout. Save
 * and Load persist the flags under keys prefixed with saveId, and OnDeserialized replays the
 * stages the loaded flags mark as finished. Engine fades run through one named coroutine that is
 * restarted on each request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatteryRobot : MonoBehaviour {

	//current puzzle states
	public bool puzzle1Done;
	public bool puzzle2Done;
	public bool puzzle3Done;

	//references to animations
	public Animation robotAnimation;
	public Animation doorAnimation;
	public Renderer backLightOn;
	public Renderer backLightOff;
	public Renderer eyeOn;
	public Renderer eyeOff;


	//puzzle dependend world objecs
	public Transform robotSleepLocationObstacles;
	public Transform robotDoorObstacles;
	public Transform tunnel1EntranceObstacles;
	public Transform tunnel1ExitObstacles;
	public Transform tunnel2Obstacles;
	public Transform startHouseObstacles;
	public Transform startHouseCrushedObstacles;
	public Transform[] digCollisionGrounds;
	public Transform[] digWorldArtGroups;
	public Transform digWorldStartHouseGroup;
	public Transform digParticlesCollisionPlane;
	public Transform startCrushedHouseGroup;


	//sounds
	public AudioSource robotEngineAudioSource;
	public AudioClip robotStartSound;
	public AudioClip robotDoorOpen;
	public AudioClip robotDoorNudge;

	//helper
	float engineStartDelay;
	float engineMasterVolume = 0.2f;


	enum robotPuzzleState { sleepng, tunnel1Digging, tunnel2Digging, crashed};


	/// <summary>
	/// Every dig ground starts hidden. Art groups 1 and up are snapped to group 0's local position
	/// and scale and then hidden, so later stages swap art in place. The crushed house objects stay
	/// hidden until the crashed stage.
	/// </summary>
	void Awake () {
		//hide non active world objects
		for(int i = 0; i < digCollisionGrounds.Length; i++) {
			digCollisionGrounds[i].gameObject.SetActive (false);
		}

		for(int i = 1; i < digWorldArtGroups.Length; i++) {
			digWorldArtGroups[i].localPosition = digWorldArtGroups[0].localPosition;
			digWorldArtGroups[i].localScale = digWorldArtGroups[0].localScale;
			digWorldArtGroups[i].gameObject.SetActive(false);
		}

		startHouseCrushedObstacles.gameObject.SetActive(false);
		startCrushedHouseGroup.gameObject.SetActive(false);
	}



	void Save (string saveId) {

		ES2.Save(puzzle1Done, saveId + "puzzle1Done");
		ES2.Save(puzzle2Done, saveId + "puzzle2Done");
		ES2.Save(puzzle3Done, saveId + "puzzle3Done");
	}


	/// <summary>
	/// A flag is only overwritten when its key exists, so a missing key keeps the inspector value.
	/// </summary>
	void Load (string saveId) {

		if(ES2.Exists(saveId + "puzzle1Done")) {
			puzzle1Done = ES2.Load<bool>(saveId + "puzzle1Done");
		}
		if(ES2.Exists(saveId + "puzzle2Done")) {
			puzzle2Done = ES2.Load<bool>(saveId + "puzzle2Done");
		}
		if(ES2.Exists(saveId + "puzzle3Done")) {
			puzzle3Done = ES2.Load<bool>(saveId + "puzzle3Done");
		}
	}


	/// <summary>
	/// The stages stack. With flags 1 and 2 set, the tunnel1 layout is applied first (opening the
	/// sleep and door obstacles and starting the dig loop), then tunnel2 on top. With all three
	/// set, crashed is applied instead of tunnel2; the crashed branch already includes the tunnel2
	/// changes.
	/// </summary>
	void OnDeserialized () {

		if(puzzle1Done) {
			ActivateWorldObjectsForPuzzleState(robotPuzzleState.tunnel1Digging);
			SetRobotToTunnel1DigLoop();
			LerpEngineSound(true, 1);
		}

		if(puzzle1Done && puzzle2Done && !puzzle3Done) {
			ActivateWorldObjectsForPuzzleState(robotPuzzleState.tunnel2Digging);
		}

		if(puzzle1Done && puzzle2Done && puzzle3Done) {
			ActivateWorldObjectsForPuzzleState(robotPuzzleState.crashed);
			LerpEngineSound(false, 1);
		}
	}

	/// <summary>
	/// The door only nudges before activation. Rewind restarts the clip, so repeated hits replay it
	/// from the start.
	/// </summary>
	void ColliderHit () {

		if(!puzzle1Done) {
			doorAnimation.Rewind("Nudge");
			doorAnimation.Play("Nudge");

			SoundManager.instance.Play3DSound(robotAnimation.transform.position, robotDoorNudge, 1, 0.6f, SoundManager.AudioMixerGroupType.fxSounds);
		}
	}


	/// <summary>
	/// The guard blocks a second activation sequence, because ActivateCoroutine sets puzzle1Done
	/// before its first wait.
	/// </summary>
	void Activate () {

		if(!puzzle1Done) {
			StartCoroutine(ActivateCoroutine());
		}
	}


	public void TriggerTunnelDig1 () {

		if(!puzzle2Done) {
			puzzle2Done = true;
			ActivateWorldObjectsForPuzzleState(robotPuzzleState.tunnel2Digging);
		}
	}


	public void TriggerTunnelDig2 () {

		if(!puzzle3Done) {
			puzzle3Done = true;
			ActivateWorldObjectsForPuzzleState(robotPuzzleState.crashed);
		}
	}


	/// <summary>
	/// Timeline: the flag and the tunnel1 world changes apply at once. At 3 s the lights flicker
	/// and the start sound plays, and the engine fade begins 4.3 s after that (7.3 s). At 5 s
	/// Activate plays with Dig queued and the door opens; the door-open sound follows 5.3 s later
	/// (10.3 s).
	/// </summary>
	IEnumerator ActivateCoroutine () {

		puzzle1Done = true;
		ActivateWorldObjectsForPuzzleState(robotPuzzleState.tunnel1Digging);

		yield return new WaitForSeconds(3);
		StartCoroutine(LightsCoroutine());

		SoundManager.instance.Play3DSound(robotAnimation.transform.position, robotStartSound, 1, 1, SoundManager.AudioMixerGroupType.fxSounds);
		LerpEngineSound(true, 4.3f);

		yield return new WaitForSeconds(2);
		robotAnimation.Play("Activate");
		robotAnimation.PlayQueued("Dig");
		doorAnimation.Play("Open");

		SoundManager.instance.PlayDelayed3DSound(robotAnimation.transform.position, robotDoorOpen, 1, 1, 5.3f, SoundManager.AudioMixerGroupType.fxSounds);
		print("open");
	}


	/// <summary>
	/// The lights go on, off, on, off, on with gaps of 0.1, 0.1, 0.2 and 0.3 s, ending lit 0.7 s
	/// after the start.
	/// </summary>
	IEnumerator LightsCoroutine () {

		SwitchLights(true);
		
		yield return new WaitForSeconds(0.1f);
		SwitchLights(false);

		yield return new WaitForSeconds(0.1f);
		SwitchLights(true);

		yield return new WaitForSeconds(0.2f);
		SwitchLights(false);

		yield return new WaitForSeconds(0.3f);
		SwitchLights(true);
	}

	/// <summary>
	/// The on and off renderers toggle as opposite pairs, so one of each pair is visible.
	/// </summary>
	void SwitchLights (bool value) {

		backLightOn.enabled = value;
		eyeOn.enabled = value;

		backLightOff.enabled = !value;
		eyeOff.enabled = !value;
	}


	/// <summary>
	/// The index picks the single art group left active: 0 for tunnel1Digging, 1 for tunnel2Digging
	/// and 2 for crashed. Crashed also enters the tunnel2 branch, and its own branch then
	/// overwrites the index. Tunnel2 does not re-run the tunnel1 branch.
	/// </summary>
	void ActivateWorldObjectsForPuzzleState (robotPuzzleState currentPuzzleState) {

		//helper variable wich WorldArt group to activate
		int worldArtActiveIndex = 0;

		if(currentPuzzleState == robotPuzzleState.tunnel1Digging) {
			print("activate tunnel1Digging stuff");
			robotSleepLocationObstacles.gameObject.SetActive(false);
			robotDoorObstacles.gameObject.SetActive(false);
		}

		// This branch needs at least two dig grounds, and the crashed branch needs a third at
		// index 2.
		if(currentPuzzleState == robotPuzzleState.tunnel2Digging || currentPuzzleState == robotPuzzleState.crashed) {
			print("activate tunnel2Digging stuff");
			digCollisionGrounds[0].gameObject.SetActive(true);
			digCollisionGrounds[1].gameObject.SetActive(true);
			tunnel1EntranceObstacles.gameObject.SetActive(false);
			tunnel1ExitObstacles.gameObject.SetActive(false);

			SetRobotToTunnel2DigLoop();

			worldArtActiveIndex = 1;
		}

		if(currentPuzzleState == robotPuzzleState.crashed) {
			print ("activate crashed stuff");
			digCollisionGrounds[2].gameObject.SetActive(true);
			tunnel2Obstacles.gameObject.SetActive(false);

			// Deactivating the robot animation's object removes the robot from the scene.
			robotAnimation.gameObject.SetActive(false);
			digWorldStartHouseGroup.gameObject.SetActive(false);
			startHouseObstacles.gameObject.SetActive(false);
			startHouseCrushedObstacles.gameObject.SetActive(true);
			startCrushedHouseGroup.gameObject.SetActive(true);

			LerpEngineSound(false, 1);

			worldArtActiveIndex = 2;
		}

		for(int i = 0; i < digWorldArtGroups.Length; i++) {
			if(i == worldArtActiveIndex) {
				digWorldArtGroups[i].gameObject.SetActive(true);
			} else {
				digWorldArtGroups[i].gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// AlwaysAnimate keeps the dig loop running off-screen. Setting normalizedTime to 1 shows the
	/// door fully open at once instead of replaying the opening.
	/// </summary>
	void SetRobotToTunnel1DigLoop () {

		SwitchLights (true);
		robotAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		robotAnimation.Play("Dig");

		doorAnimation.Play("Open");
		doorAnimation["Open"].normalizedTime = 1;
	}


	void SetRobotToTunnel2DigLoop () {

		// The particle collision plane and the robot move to the same fixed local position, so dig
		// particles collide where the robot now digs.
		digParticlesCollisionPlane.localPosition = new Vector3(-8.826f,4,-105.2602f);
		robotAnimation.transform.localPosition = new Vector3(-8.826f,4,-105.2602f);

		robotAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		robotAnimation.Play("DigCentered");
	}


	/// <summary>
	/// The delay goes into a field because string-based StartCoroutine passes only one argument.
	/// Stopping by name first cancels any running fade, so only one fade drives the volume.
	/// </summary>
	void LerpEngineSound (bool isOn,float startDelay = 1) {
		engineStartDelay = startDelay;

		StopCoroutine("LerpEngineSoundCoroutine");
		StartCoroutine("LerpEngineSoundCoroutine", isOn);
	}


	/// <summary>
	/// Fades from the current volume over one second; at 60 fps t rises by about 0.0167 per frame,
	/// so about 60 frames. Lerp clamps t, so the last volume set equals the target. Play starts
	/// only when turning on and not already playing, and Stop runs only after a full fade-out.
	/// </summary>
	IEnumerator LerpEngineSoundCoroutine (bool isOn) {

		if(engineStartDelay > 0) {
			yield return new WaitForSeconds(engineStartDelay);
		}

		float duration = 1;
		float targetVol;

		if(isOn) {
			targetVol = engineMasterVolume;
		} else {
			targetVol = 0;
		}

		float startVol = robotEngineAudioSource.volume;

		if(isOn && !robotEngineAudioSource.isPlaying) {
			robotEngineAudioSource.Play();
		}

		float t = 0;

		while(t <= 1.0f) {
			t += Time.deltaTime / duration;
			robotEngineAudioSource.volume = Mathf.Lerp(startVol, targetVol, t);
			yield return null;
		}

		if(!isOn) {
			robotEngineAudioSource.Stop();
		}
	}


}

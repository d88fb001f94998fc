/*
 * Moves an underwater cube around a loop of waypoints at a fixed speed and lets the player flip it
 * out onto land. Update advances one leg at a time, and while platform 2 is open the legs toward
 * waypoint 2 or 3 go to a detour point instead. Reaching waypoint 3 with platform 2 closed opens a
 * 1.6-second window; raising platform 2 inside it calls TriggerFlip, which stops the swim,
 * notifies listeners and arcs the carry cube to the landing spot.
 */
using UnityEngine;
using System.Collections;

public class PropellerCubePuzzle : MonoBehaviour {

	public bool isSwimming = true;
	public bool platform1Open;
	public bool platform2Open;

	public PropellerCubeWaterPlatform platformScript1;
	public PropellerCubeWaterPlatform platformScript2;

	public Transform underwaterCube;
	public Transform propellerJoint;

	public Transform detourPoint;
	public Transform[] swimWaypoints;
	public Transform landSpotTransform;

	public Transform propellerCarryCube;
	public AudioSource propellerCarryCubeAudioSource;
	public Transform propellerCarryCubeRotGroup;
	public ParticleSystem propellerCarryCubeFlyPS;
	
	public Animation landOnBush;
	public ParticleSystem landOnBushPS;
	public AnimationCurve flipJumpAnimationCurve;

	public AudioClip flyOutSound;

	public AudioSource audioSource1;

	public GameObject[] listenerObject;
	public string[] funktionName;
	
	private bool cubeCanBeFlipped = false;

	/// <summary>
	/// Index of the waypoint the current leg heads toward; Start sets up the leg from waypoint 0 to
	/// 1, hence 1.
	/// </summary>
	private int nextWaypointIndex = 1;

	private float swimTimer = 0;

	/// <summary>
	/// Recomputed per leg as distance divided by swimSpeedMultiplyer, so the cube moves at 3 units
	/// per second; a 6-unit leg takes 2 seconds.
	/// </summary>
	private float swimLegDuration = 1;
	private float swimSpeedMultiplyer = 3f;

	private Vector3 startWaypointPos;
	private Vector3 endWaypointPos;


	void Start () {

		underwaterCube.position = swimWaypoints[0].position;
		startWaypointPos = underwaterCube.position;
		endWaypointPos = swimWaypoints[1].position;

		SetSpeedByDistance(startWaypointPos, endWaypointPos);
	
	}

	private void Save(string saveId) {
		ES2.Save(platform1Open, saveId + "platform1Open");
		ES2.Save(platform2Open, saveId + "platform2Open");
		ES2.Save(isSwimming, saveId + "isSwimming");
	}

	private void Load(string saveId) {
		if (ES2.Exists(saveId + "platform1Open")) {
			platform1Open = ES2.Load<bool>(saveId + "platform1Open");
		}
		if (ES2.Exists(saveId + "platform2Open")) {
			platform2Open = ES2.Load<bool>(saveId + "platform2Open");
		}

		if (ES2.Exists(saveId + "isSwimming")) {
			isSwimming = ES2.Load<bool>(saveId + "isSwimming");
		}
	}

	private void OnDeserialized() {
		platformScript1.UpDownAction(platform1Open, true);
		platformScript2.UpDownAction(platform2Open, true);

		if (!isSwimming) {
			landOnBush.Play("LandOn");
			landOnBush["LandOn"].normalizedTime = 1f;

			underwaterCube.gameObject.SetActive(false);
			propellerCarryCubeAudioSource.Play();
		} else {
			audioSource1.Play();
			propellerCarryCube.GetComponent<Collider>().enabled = false;
		}
	}

	void Update() {

		if (isSwimming) {
			// swimTimer runs from 0 to 1 over swimLegDuration seconds; deltaTime already follows
			// the time scale.
			swimTimer += Time.deltaTime / swimLegDuration;
			if (swimTimer >= 1f) {
				swimTimer = 0;
				// After a reset the timer is 0, so the new leg begins where the previous frame
				// left the cube.
				startWaypointPos = underwaterCube.position;
				SetNextArrayTarget();
				// SetNextTargetCustom forces the index to 3, so after a detour the next leg goes
				// on to waypoint 4 when there are more than four.
				if ( (nextWaypointIndex == 2 && platform2Open) || (nextWaypointIndex == 3 && platform2Open) ) {
					SetNextTargetCustom(detourPoint.position);
				}

				if (nextWaypointIndex == 3 && !platform2Open) {
					// Stopping first restarts the 1.6-second window rather than letting an earlier
					// copy close it early.
					StopCoroutine("CanBeFlippedTimeCoroutine");
					StartCoroutine("CanBeFlippedTimeCoroutine");

				}
				SetSpeedByDistance(startWaypointPos, endWaypointPos);
					
				StartCoroutine(LerpSwimAngle());
			}

			underwaterCube.position = Vector3.Lerp(startWaypointPos, endWaypointPos, swimTimer);
			propellerJoint.Rotate(Vector3.forward * (Time.deltaTime * 500));
		}

	}





	/// <summary>
	/// Value 1 toggles platform 1 and value 2 toggles platform 2; other values are ignored. Only
	/// raising platform 2 during the flip window while swimming launches the flip.
	/// </summary>
	void WaterPlatformButton(int value) {

		if (value == 1) {
			platform1Open = !platform1Open;
			platformScript1.UpDownAction(platform1Open,false);
		} else if (value == 2) {
			platform2Open = !platform2Open;
			platformScript2.UpDownAction(platform2Open, false);

			if (platform2Open && cubeCanBeFlipped && isSwimming) {
				TriggerFlip();
			}
		}
	}




	void SetNextArrayTarget() {
		// The modulo wraps the loop; with five waypoints, index 4 is followed by 0.
		nextWaypointIndex = (nextWaypointIndex + 1) % swimWaypoints.Length;
		endWaypointPos = swimWaypoints[nextWaypointIndex].position;
	}

	void SetNextTargetCustom(Vector3 targetPos) {
		endWaypointPos = targetPos;
		nextWaypointIndex = 3;
	}

	void SetSpeedByDistance(Vector3 startPos, Vector3 endPos) {
		swimLegDuration = Vector3.Distance(startPos, endPos) / swimSpeedMultiplyer;
	}

	IEnumerator LerpSwimAngle() {
		Vector3 relativePos = endWaypointPos - underwaterCube.position;
		Quaternion newLookRotation = Quaternion.LookRotation(relativePos);
		Quaternion startRot = underwaterCube.rotation;

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / 0.5f;
			underwaterCube.rotation = Quaternion.Lerp(startRot, newLookRotation, Mathf.SmoothStep(0,1,t));
			yield return null;
		}
	}


	IEnumerator CanBeFlippedTimeCoroutine() {
		cubeCanBeFlipped = true;

		yield return new WaitForSeconds(1.6f); //timeCanFlipped

		cubeCanBeFlipped = false;

	}
	
	void TriggerFlip() {
		StopCoroutine("CanBeFlippedTimeCoroutine");
		isSwimming = false;
		underwaterCube.gameObject.SetActive(false);
		propellerCarryCube.GetComponent<Collider>().enabled = true;
		propellerCarryCubeAudioSource.Play();
		audioSource1.Stop();
		SoundManager.instance.Play3DSound (underwaterCube.position, flyOutSound, 1f, 1f, SoundManager.AudioMixerGroupType.fxSounds, 0f, 0f);
		for (int i = 0; i < listenerObject.Length; i++) {
			listenerObject[i].SendMessage(funktionName[i], 1);
		}
		
		StartCoroutine(FlipCoroutine());
	}

	IEnumerator FlipCoroutine() {
		bool hasLanded = false;
		float flipHeight = 4f;
		// The carry cube's rotation group starts tipped 90 degrees from the swimming cube's facing
		// and eases to identity over the flight.
		Quaternion startRot = underwaterCube.rotation * Quaternion.Euler(-90, 0, 0);
		Vector3 startPos = new Vector3(underwaterCube.position.x, -0.5f, underwaterCube.position.z);

		// Only the Bezier's y is used for the arc height; x and z are lerped straight from start
		// to landing spot, keeping a straight ground track.
		Bezier flipBezier = new Bezier(startPos, new Vector3(0, flipHeight, 0),
		                               new Vector3(0, flipHeight, 0),
		                               landSpotTransform.position);

		propellerCarryCube.position = startPos;
		propellerCarryCubeFlyPS.Play();

		float t = 0;
		while (t <= 1) {
			t += Time.deltaTime / 1f; //flipDuration

			Vector3 yPos = flipBezier.GetPointAtTime(flipJumpAnimationCurve.Evaluate(t));
			Vector3 xzPos = Vector3.Lerp(startPos, landSpotTransform.position, t);
			propellerCarryCube.position = new Vector3(xzPos.x, yPos.y, xzPos.z);
			propellerCarryCubeRotGroup.localRotation = Quaternion.Lerp(startRot, Quaternion.identity, t);

			// The landing animation and particles start at 90% of the flight so they meet the cube
			// as it comes down.
			if (t > .9f && !hasLanded) {
				hasLanded = true;
				landOnBush.Play("LandOn");
				landOnBushPS.Play();
			}
			yield return null;
		}
		// Snapping to the landing spot fixes the final position regardless of the height the curve
		// gives at the last t.
		propellerCarryCube.position = landSpotTransform.position;

	}




	/// <summary>
	/// The detour lines draw to index 4, so these gizmos need at least five waypoints.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "PuzzleGizmo.png", true);

		if (!platform2Open) {
			Gizmos.color = Color.green;
		} else {
			Gizmos.color = Color.red;
		}

		for (int i = 0; i < swimWaypoints.Length; i++) {
			Gizmos.DrawSphere(swimWaypoints[i].position, 0.3f);
			
			if (i < swimWaypoints.Length-1) {
				Gizmos.DrawLine(swimWaypoints[i].position, swimWaypoints[i+1].position);
			} else {
				Gizmos.DrawLine(swimWaypoints[i].position, swimWaypoints[0].position);
			}
		}


		for (int i = 0; i < listenerObject.Length; i++) {	
			if (listenerObject[i] != null) {
				Gizmos.DrawLine(transform.position, listenerObject[i].transform.position);
			}
		}


		if (!platform2Open) {
			Gizmos.color = Color.red;
		} else {
			Gizmos.color = Color.green;
		}


		Gizmos.DrawSphere(detourPoint.position, 0.3f);
		Gizmos.DrawLine(swimWaypoints[1].position, detourPoint.position);
		Gizmos.DrawLine(swimWaypoints[2].position, detourPoint.position);
		Gizmos.DrawLine(detourPoint.position, swimWaypoints[4].position);




		if (cubeCanBeFlipped) {
			Gizmos.color = Color.yellow;
		} else {
			Gizmos.color = Color.blue;
		}
		Gizmos.DrawSphere(underwaterCube.position + new Vector3(0,2,0), 0.5f);

		Gizmos.DrawSphere(landSpotTransform.position, 0.5f);
		if (cubeCanBeFlipped) {
			Gizmos.DrawLine(underwaterCube.position + new Vector3(0,2,0), landSpotTransform.position);
		}
	}

}

/*
 * Turns footstep and ladder-step calls into particles and 3D sounds that depend on the ground.
 * Footstep and ForcedFootstep both go through FootRayCheckAction. It raycasts under the chosen
 * foot, places and emits particle systems according to NavPlayer's current ground type, then picks
 * the next clip for that ground type in round-robin order and plays it. Forced steps skip the
 * speed check and use full volume with no pitch variation. Each clip array keeps its own cycling
 * index.
 */
using UnityEngine;

public class PlayerAnimationEvents : MonoBehaviour {
	public NavPlayer navPlayerScript;
	public ParticleSystem footstepsPS;
	public ParticleSystem footstepsSmokePS;
	public ParticleSystem footstepWaterPS;
	public Transform leftFootTransform;
	public Transform rightFootTransform;
	public Color desertFootprintColor;

	public AudioClip[] stdFootSounds;
	int currentStdFootSoundIndex = 0;

	public AudioClip[] desertFootSounds;
	int currentDesertFootSoundsIndex = 0;

	public AudioClip[] dirtFootSounds;
	int currentDirtFootSoundsIndex = 0;

	public AudioClip[] stoneFootSounds;
	int currentStoneFootSoundsIndex = 0;

	public AudioClip[] ladderStepSounds;
	int currenLadderStepSoundIndex = 0;

	public AudioClip[] waterFootSounds;
	int currenWaterFootSoundIndex = 0;

	AudioClip currentFootSoundClip;

	public float stdFootVolume = 1.0f;
	public float desertFootVolume = 1.0f;
	public float dirtFootVolume = 1.0f;
	public float stoneFootVolume = 1.0f;
	public float ladderStepVolume = 0.7f;
	public float waterFootVolume = 1.0f;

	void ForcedFootstep(int currentFoot) {
		FootRayCheckAction (currentFoot, true);
	}

	void Footstep (int currentFoot) {
		// Steps taken at a player speed of 0.5 or less produce no effect.
		if (navPlayerScript.currentPlayerSpeed > 0.5f) {
			FootRayCheckAction (currentFoot);
		}
	}

	void FootRayCheckAction (int currentFoot, bool forcedFootstep = false) {
		Vector3 raycastRootPosition = Vector3.zero;
		Vector3 raycastOffset = new Vector3 (0, 0.5f, 0);

		// A foot value of 1 selects the right foot; any other value selects the left.
		if (currentFoot != 1) {
			raycastRootPosition = leftFootTransform.position + raycastOffset;
		} else {
			raycastRootPosition = rightFootTransform.position + raycastOffset;
		}

		int layerMask = 1 << 10;

		RaycastHit hitInfo;

		// The ray starts 0.5 above the foot and reaches 1 unit down, so only layer 10 surfaces
		// within 0.5 below the foot count. A miss produces neither particles nor sound.
		if (Physics.Raycast (raycastRootPosition, Vector3.down, out hitInfo, 1.0f, layerMask)) {
			Vector3 footPuffOffset = new Vector3 (0, 0.01f, 0);
			// The footprint colour is reset to black on every step so a desert tint does not carry
			// over onto other ground.
			footstepsPS.startColor = Color.black;
			footstepsSmokePS.transform.rotation = Quaternion.FromToRotation (new Vector3 (0, 0, 1), hitInfo.normal);
			footstepsSmokePS.transform.position = hitInfo.point + footPuffOffset;

			switch (navPlayerScript.currentGroundType) {
			case NavPlayer.GroundType.cave: 
				footstepsSmokePS.Emit (2);
				break;
			case NavPlayer.GroundType.desert:
				footstepsPS.startColor = desertFootprintColor;
				footstepsSmokePS.Emit (2);
				break;
			case NavPlayer.GroundType.water: 
				footstepWaterPS.transform.position = hitInfo.point + new Vector3 (0, 0.32f, 0);
				footstepWaterPS.Emit (1);
				break;
			}

			footstepsPS.startRotation3D = hitInfo.normal;
			footstepsPS.transform.position = hitInfo.point + footPuffOffset;
			footstepsPS.Emit (1);

			float footVolModifier = 1.0f;

			// Cave, and any ground type not listed, falls to the default standard clips. Every
			// array used must be non-empty, since the index and the modulo fail on a length of
			// zero.
			switch(navPlayerScript.currentGroundType) {
			case NavPlayer.GroundType.desert:
				footVolModifier = desertFootVolume;
				currentFootSoundClip = desertFootSounds [currentDesertFootSoundsIndex];
				currentDesertFootSoundsIndex = (currentDesertFootSoundsIndex + 1) % desertFootSounds.Length;
				break;
			case NavPlayer.GroundType.dirt:
				footVolModifier = dirtFootVolume;
				currentFootSoundClip = dirtFootSounds [currentDirtFootSoundsIndex];
				currentDirtFootSoundsIndex = (currentDirtFootSoundsIndex + 1) % dirtFootSounds.Length;
				break;
			case NavPlayer.GroundType.stone:
				footVolModifier = stoneFootVolume;
				currentFootSoundClip = stoneFootSounds [currentStoneFootSoundsIndex];
				currentStoneFootSoundsIndex = (currentStoneFootSoundsIndex + 1) % stoneFootSounds.Length;
				break;
			case NavPlayer.GroundType.water:
				footVolModifier = waterFootVolume;
				currentFootSoundClip = waterFootSounds [currenWaterFootSoundIndex];
				currenWaterFootSoundIndex = (currenWaterFootSoundIndex + 1) % waterFootSounds.Length;
				break;
			default:
				footVolModifier = stdFootVolume;
				currentFootSoundClip = stdFootSounds [currentStdFootSoundIndex];
				currentStdFootSoundIndex = (currentStdFootSoundIndex + 1) % stdFootSounds.Length;
				break;
			}

			float currentVolume = 1.0f;

			if (!forcedFootstep) {
				// For example, speed 4 with a modifier of 1 gives 0.6; the result is then clamped
				// to 0..1.
				currentVolume = (navPlayerScript.currentPlayerSpeed * 0.1f + 0.2f) * footVolModifier;
			}

			currentVolume = Mathf.Clamp (currentVolume, 0.0f, 1.0f);

			float currentPitch = 1.0f;

			if (!forcedFootstep) {
				currentPitch = UnityEngine.Random.Range (0.8f, 1.2f);
				// Pitch scales with volume, so a volume of 0.6 gives a pitch between 0.48 and
				// 0.72.
				currentPitch *= currentVolume;
			}

			// footVolModifier is multiplied in a second time here. Speed 4 with a modifier of 0.5
			// gives 0.3 above and plays at 0.15, while a forced step plays at the modifier itself.
			SoundManager.instance.Play3DSound(transform.position, currentFootSoundClip, currentPitch, currentVolume * footVolModifier, SoundManager.AudioMixerGroupType.footsteps);

		}
	}


	void LadderStep () {
		// Ladder steps ignore ground type and speed; they cycle their own clips at a fixed volume
		// with a pitch between 0.5 and 0.8.
		currentFootSoundClip = ladderStepSounds[currenLadderStepSoundIndex];
		currenLadderStepSoundIndex = (currenLadderStepSoundIndex + 1) % ladderStepSounds.Length;
		float currentPitch = UnityEngine.Random.Range (0.5f, 0.8f);
		SoundManager.instance.Play3DSound(transform.position, currentFootSoundClip, currentPitch, ladderStepVolume, SoundManager.AudioMixerGroupType.footsteps);

	}
}

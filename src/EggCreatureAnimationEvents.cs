/*
 * Above a move speed of 0.5, each footstep call casts a short ray under one foot to place
 * footprint and smoke particles, then plays the next footstep clip with pitch and volume scaled by
 * speed.
 */
using UnityEngine;

public class EggCreatureAnimationEvents : MonoBehaviour {

	public EggCreature eggCreatureScript;


	public ParticleSystem footstepsPS;
	public ParticleSystem footstepsSmokePS;
	public Transform leftFootTransform;
	public Transform rightFootTransform;
	int footstepAudioClipIndex = 0;
	public AudioClip[] footstepAudioClips;

	private void Footstep(int currentFoot){
		if(eggCreatureScript.currentMoveSpeed > 0.5f) {
			Vector3 rayStartPos = new Vector3(0,0,0);
			
			Vector3 rayOffset = new Vector3(0,0.5f,0);
			Vector3 effectOffset = new Vector3 (0, 0.01f, 0);
			int effectsLayer = 1024;
			
			RaycastHit footLayerHit;
			
			// Foot 1 means the right foot; any other value means the left.
			switch(currentFoot) {
			default:
				rayStartPos = leftFootTransform.position + rayOffset;
				break;
			case 1: 
				rayStartPos = rightFootTransform.position + rayOffset;
				break;
			}

			// Starting 0.5 above the foot with length 1, the ray finds ground up to 0.5 below it;
			// the sound below still plays on a miss.
			if(Physics.Raycast(rayStartPos, Vector3.down, out footLayerHit, 1, effectsLayer)) {
				footstepsPS.startRotation3D = new Vector3(0,eggCreatureScript.transform.eulerAngles.y * Mathf.Deg2Rad,0);
				footstepsPS.transform.position = footLayerHit.point + effectOffset;
				footstepsPS.Emit(1);
				footstepsSmokePS.transform.position = footLayerHit.point + effectOffset;
				footstepsSmokePS.Emit(3);
			}
			PlayFootprintSoundFX();
		}
	}
	
	private void PlayFootprintSoundFX() {
		// Example: speed 3 gives volume 0.5 and a pitch of 0.4 to 0.6; speed 8 and up clamps
		// volume to 1.
		float movement = eggCreatureScript.currentMoveSpeed * 0.1f + 0.2f;
		movement = Mathf.Clamp(movement, 0,1);
		float randomPitch = Random.Range(0.8f,1.2f);
		randomPitch *= movement;
		SoundManager.instance.Play3DSound(transform.position, footstepAudioClips[footstepAudioClipIndex], randomPitch, movement, SoundManager.AudioMixerGroupType.footsteps,0,0);
		footstepAudioClipIndex = (footstepAudioClipIndex+1) % footstepAudioClips.Length;
	}
}

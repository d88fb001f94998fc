/*
 * Plays a 2D ground-hit sound, and on handheld devices also emits five smoke particles at the
 * given position.
 */
using UnityEngine;

public class GroundHitGUI : MonoBehaviour {
	public ParticleSystem smokePS;
	public AudioClip groundHitSound;

	public void SpawnGroundHitGUI(Vector3 pos){
		SoundManager.instance.Play2DSound(groundHitSound,1,0.1f);

		if(SystemInfo.deviceType == DeviceType.Handheld){
			smokePS.transform.position = pos;
			smokePS.Emit(5);
		}
	}
}

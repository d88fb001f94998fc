/*
 * Fades a zone's music source in as the player approaches, but only while the world music manager
 * plays the matching music type; in any other type the source is stopped.
 */
using UnityEngine;

public class DesertMusicZone : MonoBehaviour {

	public WorldMusicManager.MusicType activeInMusicType;
	public Transform playerTransform;

	public AudioSource zoneMusicAudioSource;
	public bool debugGizmos = false;
	public float outsideDistance = 15.0f;
	public float insideDistance = 5.0f;
	public float maxVolume = 1.0f;

	void Start(){
		zoneMusicAudioSource.volume = 0.0f;
	}

	void Update(){

		if(WorldMusicManager.instance.currentMusicType == activeInMusicType){

			float dist = Vector3.Distance(transform.position, playerTransform.position);

			float faderValue = 1.0f;	// This is to fade it out, closer to player


			if(dist <= outsideDistance){
				// Maps distance to 0 at insideDistance or closer and to 1 at outsideDistance; with
				// the defaults 5 and 15, a player 10 away gives 0.5, so the target is half of
				// maxVolume.
				faderValue = Mathf.Clamp01((dist - insideDistance) / (outsideDistance - insideDistance));

				if(!zoneMusicAudioSource.isPlaying){
					zoneMusicAudioSource.Play();
				}
			}

			float distVol = Mathf.Lerp(1.0f, 0.0f, faderValue);	// Fade it out

			// Eases the volume toward the target instead of jumping, so changes are spread over
			// about a second.
			zoneMusicAudioSource.volume = Mathf.Lerp(zoneMusicAudioSource.volume, distVol * maxVolume, Time.deltaTime * 1.0f);

			if(dist > outsideDistance && zoneMusicAudioSource.isPlaying && zoneMusicAudioSource.volume < 0.01f){
				zoneMusicAudioSource.Stop ();
			}
		}else{
			if(zoneMusicAudioSource.isPlaying){
				zoneMusicAudioSource.Stop ();
			}
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position+ new Vector3(0 ,1.0f, 0), "MusicWorldZoneGizmo.png", true);

		if(debugGizmos){
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, insideDistance);
			
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, outsideDistance);
		}
	}
}

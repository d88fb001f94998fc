/*
 * Plays pooled sound effects through a single persistent manager. Awake clones template
 * AudioSources into four pools (3D effects, 3D spam effects, 3D footsteps, 2D). Each play call
 * takes the next source in its pool round-robin, repositions and retunes it, and plays the clip,
 * cutting off whatever that source was still playing. Footstep and spam sounds far from the
 * scene's active AudioListener are skipped, and that listener is looked up again after each scene
 * load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;		


public class SoundManager : MonoBehaviour 
{
	public static SoundManager instance = null;		
	public bool mute3dSounds;															
	
	public AudioSource std3DSource;														
	public AudioSource std2DSource; 
	
	
	public AudioMixerGroup fxSoundsAudioMixer; 		
	public AudioMixerGroup footstepsAudioMixer; 	

	/// <summary>
	/// Each pool needs at least one source, since the play methods index into it before wrapping
	/// the counter.
	/// </summary>
	public int fxSounds3DSourcesPoolSize= 10; 																						
	public int fxSounds3DSourcesSpamPoolSize= 10; 																						
	public int footsteps3DSourcesPoolSize= 10;	
	public int std2DSourcesPoolSize =5;
	private int fxSounds3DSourcesIndex;
	private AudioSource[] fxSounds3DSources;
	private int fxSounds3DSourcesSpamIndex;
	private AudioSource[] fxSounds3DSpamSources;
	
	private int footsteps3DSourcesIndex;
	private AudioSource[] footsteps3DSources;
	
	private int std2DSourcesIndex;
	private AudioSource[] std2DSources;
	
	/// <summary>
	/// AudioSource priorities run from 0, the most important, to 256, the least, and 128 is the
	/// Unity default.
	/// </summary>
	public int fxSounds3DSourcesPriority = 128;
	public int fxSounds3DSourcesSpamPriority = 128;
	public int footsteps3DSourcesPriority = 128;
	public int std2DSourcesPriority = 128;
	
	AudioListener currentSceneAudioListener;
	

	void Awake ()
	{			
		//Check if instance already exists
		if (instance == null) {
			//if not, set instance to this
			instance = this;
			
			// Pools are built only by the first manager, while a later duplicate builds none and
			// destroys its object.
			fxSounds3DSources = SetUpSourcesPool(std3DSource, fxSounds3DSourcesPoolSize, fxSoundsAudioMixer, fxSounds3DSourcesPriority, "fxSounds3DSourcesGroup");
			fxSounds3DSpamSources = SetUpSourcesPool(std3DSource, fxSounds3DSourcesSpamPoolSize, fxSoundsAudioMixer, fxSounds3DSourcesSpamPriority, "fxSounds3DSourcesSpamGroup");			
			footsteps3DSources = SetUpSourcesPool(std3DSource, footsteps3DSourcesPoolSize, footstepsAudioMixer, footsteps3DSourcesPriority, "footsteps3DSourcesGroup");
			// The 2D pool keeps its template's own mixer group.
			std2DSources = SetUpSourcesPool(std2DSource, std2DSourcesPoolSize, std2DSource.outputAudioMixerGroup, std2DSourcesPriority, "std2DSourcesGroup");
		}
		//If instance already exists and it's not this:
		else if (instance != this) {
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a SoundManager.
			Destroy (gameObject);	
		}
		
		//Sets this to not be destroyed when reloading scene
		DontDestroyOnLoad (gameObject);
	}
	
	/// <summary>
	/// Creates a child object named after the group and fills it with poolSize clones of the
	/// template, named as the template name plus an index, each routed to the given mixer group
	/// with the given priority.
	/// </summary>
	AudioSource[] SetUpSourcesPool(AudioSource originalAudioSource, int poolSize, AudioMixerGroup audioMixerGroup, int soundPriority, string GroupName) {
		GameObject tempGameObject = new GameObject(GroupName);
		tempGameObject.transform.parent=this.transform;
		
		AudioSource[] temp = new AudioSource[poolSize];
		for (int i = 0; i < poolSize; i++) {
			temp[i] = Instantiate(originalAudioSource,transform.position,transform.rotation) as AudioSource;
			temp[i].gameObject.name = originalAudioSource.name+i;
			temp[i].transform.parent=tempGameObject.transform;	
			temp[i].outputAudioMixerGroup = audioMixerGroup;
			temp[i].priority = soundPriority;
		}
		
		return temp;
	}

	void Start() {
		FindSceneAudioListener();
	}

	void OnLevelWasLoaded(int level) {
		FindSceneAudioListener();
	}

	void FindSceneAudioListener () {
		print( "Find the active AudioListener in the scene" );
		currentSceneAudioListener=null;
		// Keeps the first enabled listener found. With none, the field stays null and the distance
		// check lets every sound through.
		AudioListener[] audioListeners = FindObjectsOfType<AudioListener>();
		foreach (AudioListener audioListener in audioListeners) {
			if (audioListener.enabled) {
				currentSceneAudioListener = audioListener;
				break;
			}else{
				currentSceneAudioListener = null;
			}
		}

	}

	//Used to play single sound clips.
	public AudioSource Play3DSoundAndReturnAudioSourceLink (Vector3 pos, AudioClip clip, float pitch = 1, float volume = 1)
	{
		// Always uses the effects pool and skips the distance check, so the min and max distances
		// stay as the last Play3DSound call left them on that source. Returns null when muted.
		if (!mute3dSounds) {
			AudioSource soundAudioSource = fxSounds3DSources[fxSounds3DSourcesIndex];

			// Round-robin: with 10 sources, index 9 plays and the counter wraps to 0, so the
			// eleventh sound reuses the first source.
			fxSounds3DSourcesIndex = (fxSounds3DSourcesIndex +1)%fxSounds3DSources.Length;
			
			soundAudioSource.transform.position = pos;
			
			soundAudioSource.pitch = pitch;
			soundAudioSource.volume=volume;
			soundAudioSource.clip = clip;
			
			soundAudioSource.Play ();
			
			return soundAudioSource;
		}
		return null;
	}	


	public enum AudioMixerGroupType {fxSounds, footsteps, fxSoundsSpam};
	

	public void PlayDelayed3DSound (Vector3 pos, AudioClip clip, float pitch = 1, float volume = 1, float delay=0f, AudioMixerGroupType currentAudioMixerGroupType = AudioMixerGroupType.fxSounds)
	{
		if (!mute3dSounds) {
			// Mute is checked when scheduling and again by Play3DSound when the delay ends.
			// Delayed sounds pass no distances, so the template's are used.
			if (delay>0f) {
				StartCoroutine(PlayDelayed3DSoundCoroutine(pos, clip, pitch, volume, delay, currentAudioMixerGroupType));
			}else{
				Play3DSound(pos, clip, pitch, volume, currentAudioMixerGroupType);
			}
		}
	}	
	
	public void PlayDelayedRandom3DSound (Vector3 pos, AudioClip[] clips, float pitch = 1, float volume = 1, float delay=0f, AudioMixerGroupType currentAudioMixerGroupType = AudioMixerGroupType.fxSounds)
	{
		if (!mute3dSounds) {
			if (delay>0f) {
				// The clip is chosen at scheduling time. Range's upper bound is exclusive, and
				// clips must not be empty.
				StartCoroutine(PlayDelayed3DSoundCoroutine(pos, clips[UnityEngine.Random.Range(0, clips.Length)], pitch, volume, delay, currentAudioMixerGroupType));
			}else{
				Play3DSound(pos, clips[UnityEngine.Random.Range(0, clips.Length)], pitch, volume, currentAudioMixerGroupType);
			}
		}
	}	

	IEnumerator PlayDelayed3DSoundCoroutine (Vector3 pos, AudioClip clip, float pitch = 1, float volume = 1, float delay=0f, AudioMixerGroupType currentAudioMixerGroupType = AudioMixerGroupType.fxSounds){
		yield return new WaitForSeconds(delay);
		Play3DSound(pos, clip, pitch, volume, currentAudioMixerGroupType);
	}

	
	public void PlayRandom3DSound (Vector3 pos, AudioClip[] clips, float pitch = 1, float volume = 1, AudioMixerGroupType currentAudioMixerGroupType = AudioMixerGroupType.fxSounds, float minDistance = 0, float maxDistance = 0)
	{
		Play3DSound (pos, clips[UnityEngine.Random.Range(0, clips.Length)], pitch, volume, currentAudioMixerGroupType, minDistance, maxDistance);
	}
	
	public void Play3DSound (Vector3 pos, AudioClip clip, float pitch = 1, float volume = 1, AudioMixerGroupType currentAudioMixerGroupType = AudioMixerGroupType.fxSounds, float minDistance = 0, float maxDistance = 0)
	{			
		
		
		if (IsSoundCloseEnoughOrIgnoringDistance(pos, maxDistance, currentAudioMixerGroupType) && !mute3dSounds) {
			
			AudioSource soundAudioSource = null;

			switch (currentAudioMixerGroupType) {
			case AudioMixerGroupType.footsteps:
				soundAudioSource = footsteps3DSources[footsteps3DSourcesIndex];
				footsteps3DSourcesIndex = (footsteps3DSourcesIndex +1)%footsteps3DSources.Length;
				break;
			case AudioMixerGroupType.fxSoundsSpam:
				soundAudioSource = fxSounds3DSpamSources[fxSounds3DSourcesSpamIndex];
				fxSounds3DSourcesSpamIndex = (fxSounds3DSourcesSpamIndex +1)%fxSounds3DSpamSources.Length;
				break;
			default:
				soundAudioSource = fxSounds3DSources[fxSounds3DSourcesIndex];
				fxSounds3DSourcesIndex = (fxSounds3DSourcesIndex +1)%fxSounds3DSources.Length;
				break;
			}

			
			
			// Distances are reset on every call because pooled sources are shared, and a value of
			// zero or less falls back to the template's.
			if (minDistance>0f) {
				soundAudioSource.minDistance = minDistance;	
			}else{
				soundAudioSource.minDistance = std3DSource.minDistance;	
			}
			
			if (maxDistance>0f) {
				soundAudioSource.maxDistance = maxDistance;
			}else{
				soundAudioSource.maxDistance = std3DSource.maxDistance;
			}
			

			soundAudioSource.transform.position = pos;			
							
			soundAudioSource.pitch = pitch;
			soundAudioSource.volume=volume;			
			soundAudioSource.clip = clip;			
			soundAudioSource.Play ();			
			
		}
	}


	/// <summary>
	/// Ignores the mute flag and any position, and takes sources from the 2D pool round-robin.
	/// </summary>
	public void Play2DSound (AudioClip clip, float pitch = 1, float volume = 1)
	{			
		AudioSource soundAudioSource = std2DSources[std2DSourcesIndex];
		std2DSourcesIndex = (std2DSourcesIndex +1)%std2DSources.Length;
		
		soundAudioSource.pitch = pitch;
		soundAudioSource.volume=volume;			
		soundAudioSource.clip = clip;	
		soundAudioSource.Play ();			
		
	}	

	/// <summary>
	/// A sound is dropped only when it is a footstep or spam sound farther from the listener than
	/// its max distance plus 20. With a template max distance of 30, a footstep 55 away is dropped
	/// (55 &gt; 50), while a regular effect still plays.
	/// </summary>
	bool IsSoundCloseEnoughOrIgnoringDistance(Vector3 audioPos, float audioMaxDistance, AudioMixerGroupType currentAudioMixerGroupType){
			//Checks if the audiPos is close to the camera or the player, if not: then dont play audio unless it is important audio category		
			float closeEnoughFromPlayer = 20f;
		
		if (audioMaxDistance <=0) {
			audioMaxDistance = std3DSource.maxDistance;
		}
		
		bool allowSound = true;
		if (currentSceneAudioListener!=null) {
			if (Vector3.Distance(audioPos, currentSceneAudioListener.transform.position)>audioMaxDistance+closeEnoughFromPlayer) {
				switch (currentAudioMixerGroupType) {		//Can choose which sounds to be affected by distance check - So can always play important sounds
				case AudioMixerGroupType.footsteps:
						allowSound=false;
					break;
				case AudioMixerGroupType.fxSoundsSpam:
					allowSound=false;
					break;
				}
			}
		}
		return allowSound;
	}
	
	
	/// <summary>
	/// Only affects later 3D calls, and sounds already playing continue.
	/// </summary>
	public void Mute3DSounds (bool value) {
		mute3dSounds = value;
	}

}

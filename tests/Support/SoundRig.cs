/*
 * Builds the world scene's music and ambience managers for tests, plus trigger zones. Music and
 * Ambience create their managers on an inactive object and switch it on only after every field is
 * wired. Source is the shared helper that creates a named AudioSource under a parent, with an
 * optional clip. Music also places the ship and egg-creature music managers under the music
 * object.
 */
using UnityEngine;

/// <summary>
/// The world scene's music set-up as the scene wires it: WorldMusicManager with two sources, its mixer
/// and stinger, the ship and egg-creature music managers; the ambience manager; trigger zones.
/// </summary>
public static class SoundRig {

	// Music and ambience clips are long, so that they play on through a test.
	public static AudioClip Track(string name) { return HeadlessHost.Sound(name, 600); }

	static AudioSource Source(string name, Transform parent, AudioClip clip = null) {
		var source = HeadlessHost.Create<AudioSource>(name, parent: parent);
		source.clip = clip;
		return source;
	}

	public static WorldMusicManager Music() {
		var go = new GameObject("WorldMusicManager");
		go.SetActive(false);
		var music = go.AddComponent<WorldMusicManager>();
		music.audioSource = new[] { Source("Music0", go.transform), Source("Music1", go.transform) };
		var types = new[] { WorldMusicManager.MusicType.desert, WorldMusicManager.MusicType.lagoon, WorldMusicManager.MusicType.forest_hidden, WorldMusicManager.MusicType.forest_found };
		// Each music type gets a clip named after its enum value, so MusicType.desert plays a clip
		// named "desert". StoryRig's Playing finds the playing source by that clip name.
		music.musicTypes = System.Array.ConvertAll(types, t => new WorldMusicManager.MusicTypeClass { musicType = t, musicAudioClip = Track(t.ToString()) });
		music.musicAudioMixer = HeadlessHost.Mixer("WorldMixer");
		music.stingerAudioSource = Source("Stinger", go.transform);
		music.stingerTypes = new[] { new WorldMusicManager.StingerTypeClass { stingerType = WorldMusicManager.StingerType.discovery, stingerAudioClip = HeadlessHost.Sound("Discovery", 2), stingerLength = 2 } };

		music.shipMusicManagerScript = HeadlessHost.Create<ShipMusicManager>("ShipMusic", parent: go.transform);
		music.shipMusicManagerScript.shipMusicSource = Source("ShipMusicSource", music.shipMusicManagerScript.transform, Track("Ship"));

		var egg = HeadlessHost.Create<EggCreatureMusicManager>("EggCreatureMusic", parent: go.transform);
		egg.sleepMusicSource = Source("Sleep", egg.transform, Track("EggSleep"));
		egg.knockedMusicSource = Source("Knocked", egg.transform, Track("EggKnocked"));
		egg.transitionMusicSource = Source("Transition", egg.transform);
		var cue = HeadlessHost.Sound("ChaseCue", 3);
		// Both chase-cue sources share one clip, three long.
		egg.chaseCueMusicSources = new[] { Source("Cue0", egg.transform, cue), Source("Cue1", egg.transform, cue) };
		egg.transitionToChaseClip = HeadlessHost.Sound("ToChase", 2);
		egg.transitionToSleepClip = HeadlessHost.Sound("ToSleep", 2);
		music.eggCreatureMusicManagerScript = egg;
		// Activated last, so Unity runs the managers' Awake and OnEnable only after all the
		// references above are set.
		go.SetActive(true);
		return music;
	}

	public static WorldAmbienceSoundManager Ambience() {
		var go = new GameObject("WorldAmbienceSoundManager");
		go.SetActive(false);
		var ambience = go.AddComponent<WorldAmbienceSoundManager>();
		ambience.audioSource = new[] { Source("Ambience0", go.transform), Source("Ambience1", go.transform) };
		var types = new[] { WorldAmbienceSoundManager.AmbienceType.desert, WorldAmbienceSoundManager.AmbienceType.cave };
		// Ambience clips are also named after their enum values, such as "cave".
		ambience.ambienceTypes = System.Array.ConvertAll(types, t => new WorldAmbienceSoundManager.AmbienceTypeClass { ambienceType = t, ambienceAudioClip = Track(t.ToString()) });
		go.SetActive(true);
		return ambience;
	}

	/// <summary>A 4 m trigger box holding T, e.g. a music, ambience or reverb zone.</summary>
	public static T Zone<T>(Vector3 position, Transform parent = null) where T : Component {
		// The object is named after T. The 4 by 4 by 4 box is a trigger, so it reports the player
		// entering rather than blocking movement.
		var box = HeadlessHost.Create<BoxCollider>(typeof(T).Name, position, parent);
		box.isTrigger = true;
		box.size = new Vector3(4, 4, 4);
		return box.gameObject.AddComponent<T>();
	}
}

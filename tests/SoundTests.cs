/*
 * Drives the game's sound components in a headless host and checks their timing and levels by
 * advancing simulated time and reading AudioSource state, mixer parameters and the host's record
 * of played clips. Small helpers at the top look up a pool's sources by group name, count plays of
 * a clip, place a music zone, read a mixer value in decibels and pick the one playing source for a
 * clip name. Each test builds its own rig, then moves the player or sends messages and asserts at
 * set times. The durations the asserts depend on, such as the 3 s crossfade, come from these
 * waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using M = WorldMusicManager.MusicType;

/// <summary>Pooled sounds, area music, ambience and reverb, egg-creature music.</summary>
public class SoundTests : GameTest {

	/// <summary>
	/// Returns the AudioSources under the named child group of the manager, in child order. The
	/// tests index into the pool in that order.
	/// </summary>
	static AudioSource[] Pool(SoundManager sounds, string group) {
		return sounds.transform.FindChild(group).Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToArray();
	}

	/// <summary>
	/// Counts every time the clip appears in the host's played-sounds record, so a sound that was
	/// queued but dropped or skipped counts as zero.
	/// </summary>
	static int Plays(AudioClip clip) { return HeadlessHost.PlayedSounds.Count(c => c == clip); }

	/// <summary>
	/// Places a music crossfade trigger zone at the position and sets the music it switches to;
	/// tests move the player onto that position to enter it.
	/// </summary>
	static MusicCrossfadeTrigger MusicZone(M type, Vector3 position) {
		var zone = SoundRig.Zone<MusicCrossfadeTrigger>(position);
		zone.musicType = type;
		return zone;
	}

	/// <summary>
	/// Reads an exposed mixer parameter in decibels, for example -10 while a stinger ducks the
	/// music channel.
	/// </summary>
	static float Db(UnityEngine.Audio.AudioMixer mixer, string parameter) { float db; mixer.GetFloat(parameter, out db); return db; }

	/// <summary>
	/// Single doubles as an assertion: it throws unless exactly one source is playing a clip of
	/// that name, so a crossfade that left two copies running would fail here.
	/// </summary>
	static AudioSource Playing(AudioSource[] sources, string clip) {
		return sources.Single(s => s.isPlaying && s.clip.name == clip);
	}

	[Fact]
	public void SoundManagerPlaysOnRoundRobinPoolsDropsFarFootstepsAndMutes3D() {
		var sounds = Sounds();
		// The All check below expects every pooled fx source to carry this 30 once it has played.
		sounds.std3DSource.maxDistance = 30;
		HeadlessHost.Step();
		var hit = HeadlessHost.Sound("Hit", 5);
		// Eleven plays go into a pool of ten, so play i lands on source i mod 10. Source 0 gets x
		// = 0 and then x = 10, while source 1 keeps x = 1, as the asserts on fx[0] and fx[1]
		// require.
		for (int i = 0; i < 11; i++) sounds.Play3DSound(new Vector3(i, 0, 0), hit);
		var fx = Pool(sounds, "fxSounds3DSourcesGroup");
		Assert.Equal(10, fx.Length);
		Assert.All(fx, s => Assert.True(s.isPlaying && s.outputAudioMixerGroup == sounds.fxSoundsAudioMixer && s.maxDistance == 30));
		Assert.Equal(new Vector3(10, 0, 0), fx[0].transform.position);
		Assert.Equal(new Vector3(1, 0, 0), fx[1].transform.position);

		// Footsteps beyond maxDistance + 20 from the listener are dropped; other fx still play.
		var step = HeadlessHost.Sound("Step", 1);
		// The drop limit is 30 + 20 = 50, so the footstep at x = 60 must not play, while the one
		// at x = 40 below does.
		sounds.Play3DSound(new Vector3(60, 0, 0), step, 1, 1, SoundManager.AudioMixerGroupType.footsteps);
		Assert.Equal(0, Plays(step));
		// The same far footstep with the two extra trailing arguments set does play; it is one of
		// the two plays counted below.
		sounds.Play3DSound(new Vector3(60, 0, 0), step, 1, 1, SoundManager.AudioMixerGroupType.footsteps, 0, 50);
		sounds.Play3DSound(new Vector3(40, 0, 0), step, 1, 1, SoundManager.AudioMixerGroupType.footsteps);
		Assert.Equal(2, Plays(step));
		// The x = 40 footstep went to the footstep pool's second source, and that source carries
		// the template's 30.
		Assert.Equal(30, Pool(sounds, "footsteps3DSourcesGroup")[1].maxDistance);

		// 2D sounds wrap round their own pool of five.
		var click = HeadlessHost.Sound("Click", 5);
		// Volumes run 0, 0.1 up to 0.5. The sixth call (i = 5) wraps onto source 0, so its volume
		// reads 0.5 rather than 0.
		for (int i = 0; i < 6; i++) sounds.Play2DSound(click, 1, i / 10f);
		Assert.Equal(0.5f, Pool(sounds, "std2DSourcesGroup")[0].volume);

		// While muted (as PlayerInfoHolder does during a load), 3D sounds, delayed ones too, are skipped; 2D ones still play.
		var boom = HeadlessHost.Sound("Boom", 1);
		// This play is queued before muting with a 0.5 s delay, so it comes due while muted and
		// must be skipped at that point, not when it was requested.
		sounds.PlayDelayed3DSound(Vector3.zero, boom, 1, 1, 0.5f);
		sounds.Mute3DSounds(true);
		sounds.Play3DSound(Vector3.zero, boom);
		sounds.Play2DSound(boom);
		// After one second the delayed 3D play is past due, so the count of one is the 2D play
		// alone.
		HeadlessHost.Run(1);
		Assert.Equal(1, Plays(boom));
		sounds.Mute3DSounds(false);
		// Unmuting lets 3D plays through again, which makes the second recorded play.
		sounds.Play3DSound(Vector3.zero, boom);
		Assert.Equal(2, Plays(boom));
	}

	[Fact]
	public void PlaySoundFxLinkPlaysItsOnAndOffSoundsAfterTheirDelays() {
		Sounds();
		// The link sits at x = 3, and both clips and delays are set before the first step: the on
		// sound needs 0.5 s after a message and the off sound 1 s.
		var link = Add<PlaySoundFxLink>(Obj("SoundLink", new Vector3(3, 0, 0)));
		link.onSound = HeadlessHost.Sound("On", 1);
		link.offSound = HeadlessHost.Sound("Off", 1);
		link.onStartDelay = 0.5f;
		link.offStartDelay = 1;
		HeadlessHost.Step();

		// A positive message value picks the on sound. At 0.4 s it is short of its 0.5 s delay,
		// and by 0.6 s in total it is past it.
		link.SendMessage("PlaySoundFxMessage", 1);
		HeadlessHost.Run(0.4f);
		Assert.Equal(0, Plays(link.onSound));
		HeadlessHost.Run(0.2f);
		Assert.Equal(1, Plays(link.onSound));

		// A newer message drops the sound still waiting on its delay.
		link.SendMessage("PlaySoundFxMessage", 1);
		// The -1 sent right after the 1 replaces the pending on sound. The off sound is still
		// silent at 0.9 s of its 1 s delay and heard by 1.1 s, while the on count stays at one.
		link.SendMessage("PlaySoundFxMessage", -1);
		HeadlessHost.Run(0.9f);
		Assert.Equal(0, Plays(link.offSound));
		HeadlessHost.Run(0.2f);
		Assert.Equal(1, Plays(link.onSound));
		Assert.Equal(1, Plays(link.offSound));
	}

	[Fact]
	public void EnteringMusicZonesCrossFadesAndHandsShipMusicToItsManager() {
		var music = SoundRig.Music();
		// Ship music plays through the ship music manager's own source rather than the shared
		// audioSource array, so it is checked apart.
		var ship = music.shipMusicManagerScript.shipMusicSource;
		MusicZone(M.desert, new Vector3(10, 0, 0));
		MusicZone(M.shipMusic, new Vector3(20, 0, 0));
		var player = Body("Player", "Player", Vector3.zero);
		HeadlessHost.Step();

		player.transform.position = new Vector3(10, 0, 0);
		// Halfway through the 3 s crossfade the desert volume is near 0.5; by 3.2 s it has reached
		// 1.
		HeadlessHost.Run(1.5f);
		var desert = Playing(music.audioSource, "desert");
		Assert.InRange(desert.volume, 0.4f, 0.6f);
		HeadlessHost.Run(1.7f);
		Assert.Equal(1, desert.volume);

		// Entering the zone again changes nothing.
		player.transform.position = Vector3.zero;
		// Two steps at the origin take the player out of the zone before it comes back to the same
		// music type.
		HeadlessHost.Step(2);
		player.transform.position = new Vector3(10, 0, 0);
		HeadlessHost.Run(1);
		// The desert clip is still recorded as played once and its volume stays at 1, so no
		// restart or new fade happened.
		Assert.Equal(1, Plays(desert.clip));
		Assert.Equal(1, desert.volume);

		player.transform.position = new Vector3(20, 0, 0);
		// Entering the ship music zone fades the desert out and brings the ship source to full
		// volume within 3.2 s.
		HeadlessHost.Run(3.2f);
		Assert.False(desert.isPlaying);
		Assert.True(ship.isPlaying);
		Assert.Equal(1, ship.volume);

		player.transform.position = new Vector3(10, 0, 0);
		// Returning to the desert zone hands control back: the ship source stops and desert plays
		// at full volume again from the shared sources.
		HeadlessHost.Run(3.2f);
		Assert.False(ship.isPlaying);
		Assert.Equal(1, Playing(music.audioSource, "desert").volume);
	}

	[Fact]
	public void MusicHandedToASourceStillFadingOutKeepsPlaying() {
		var music = SoundRig.Music();
		MusicZone(M.desert, new Vector3(10, 0, 0));
		MusicZone(M.lagoon, new Vector3(20, 0, 0));
		var player = Body("Player", "Player", Vector3.zero);
		HeadlessHost.Step();

		// desert, lagoon and back to desert, each within the last one's 3 s fade.
		foreach (var x in new[] { 10, 20, 10 }) {
			player.transform.position = new Vector3(x, 0, 0);
			HeadlessHost.Run(1);
		}
		// Four more seconds let every fade finish. The asserts need desert at 1 and exactly one
		// playing source, so the fading source was reused rather than a second desert started.
		HeadlessHost.Run(4);
		Assert.Equal(1, Playing(music.audioSource, "desert").volume);
		Assert.Single(music.audioSource, s => s.isPlaying);
	}

	[Fact]
	public void StingerDucksTheMusicChannelAndRestoresIt() {
		var music = SoundRig.Music();
		var node = Add<MusicStingerNode>(Obj("StingerNode"));
		node.stingerTypeToPlay = WorldMusicManager.StingerType.discovery;
		node.startDelay = 1;
		HeadlessHost.Step();

		// A negative value plays no stinger: two seconds later the music channel is still at 0 dB.
		node.SendMessage("PlayStinger", -1);
		HeadlessHost.Run(2);
		Assert.Equal(0, Db(music.musicAudioMixer, "MusicChannelVol"));

		node.SendMessage("PlayStinger", 1);
		// With the 1 s start delay, 1.6 s in the channel is ducked to -10 dB and the first
		// stingerTypes clip has played once.
		HeadlessHost.Run(1.6f);
		Assert.Equal(-10, Db(music.musicAudioMixer, "MusicChannelVol"));
		Assert.Equal(1, Plays(music.stingerTypes[0].stingerAudioClip));
		// At 3.4 s the duck still holds; by 5.2 s the channel is back at 0 dB.
		HeadlessHost.Run(1.8f);
		Assert.Equal(-10, Db(music.musicAudioMixer, "MusicChannelVol"));
		HeadlessHost.Run(1.8f);
		Assert.Equal(0, Db(music.musicAudioMixer, "MusicChannelVol"));
	}

	[Fact]
	public void DesertMusicZoneFadesItsMusicByThePlayersDistance() {
		SoundRig.Music();
		MusicZone(M.desert, new Vector3(-50, 0, 0));
		MusicZone(M.lagoon, new Vector3(95, 0, 0));
		var player = Body("Player", "Player", new Vector3(-50, 0, 0));
		// The object starts inactive so that all the zone's fields are set before Unity runs its
		// Awake and OnEnable on activation.
		var go = Obj("DesertMusicZone", new Vector3(100, 0, 0), active: false);
		var zone = Add<DesertMusicZone>(go);
		zone.activeInMusicType = M.desert;
		zone.playerTransform = player.transform;
		zone.zoneMusicAudioSource = Add<AudioSource>(go);
		zone.zoneMusicAudioSource.clip = SoundRig.Track("Oasis");
		go.SetActive(true);
		var source = zone.zoneMusicAudioSource;
		// The player stands 150 units from the zone, so the zone's music stays off.
		HeadlessHost.Run(1);
		Assert.False(source.isPlaying);

		player.transform.position = new Vector3(110, 0, 0);
		// Ten units from the zone, the level settles near 0.5.
		HeadlessHost.Run(10);
		Assert.True(source.isPlaying);
		Assert.InRange(source.volume, 0.49f, 0.51f);

		player.transform.position = new Vector3(130, 0, 0);
		// At 30 units the zone music stops altogether.
		HeadlessHost.Run(6);
		Assert.False(source.isPlaying);

		player.transform.position = new Vector3(102, 0, 0);
		// Two units away, the level is close to full.
		HeadlessHost.Run(10);
		Assert.InRange(source.volume, 0.99f, 1f);

		// Other music playing silences the zone at once.
		player.transform.position = new Vector3(95, 0, 0);
		// x = 95 is still only 5 units from the zone, so the stop comes from the lagoon zone
		// switching the music, not from distance.
		HeadlessHost.Step(2);
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void HiddenForestSwitchesToTheFoundMusicAndLight() {
		var music = SoundRig.Music();
		// The overlay is built inactive and activated only after its vignette, sky plane and
		// colour sets are assigned. woodForrest maps to black and woodForrest_light to white,
		// which is how the asserts tell the two lighting states apart.
		var overlayGo = Obj("WorldColorOverlay", active: false);
		var overlay = Add<WorldColorOverlay>(overlayGo);
		overlay.vignetteGUI = Add<GUITexture>(Obj("Vignette", parent: overlayGo.transform));
		overlay.skyPlaneRenderer = Add<Renderer>(Obj("SkyPlane", parent: overlayGo.transform));
		overlay.overlayColors = new[] {
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest, multiplyColor = Color.black },
			new WorldColorOverlay.OverlayColors { currentColorSet = WorldColorOverlay.ColorSet.woodForrest_light, multiplyColor = Color.white } };
		overlayGo.SetActive(true);

		var go = Obj("HiddenForestMusicLightManager", active: false);
		var manager = Add<HiddenForestMusicLightManager>(go);
		// Both music triggers start on forest_hidden and both light triggers on woodForrest, so
		// either zone gives the dark, hidden state first.
		manager.musicCrossfadeTrigger1 = MusicZone(M.forest_hidden, new Vector3(10, 0, 0));
		manager.musicCrossfadeTrigger2 = MusicZone(M.forest_hidden, new Vector3(20, 0, 0));
		manager.lightCrossfadeTrigger1 = Add<ColorOverlayTrigger>(manager.musicCrossfadeTrigger1.gameObject);
		manager.lightCrossfadeTrigger2 = Add<ColorOverlayTrigger>(manager.musicCrossfadeTrigger2.gameObject);
		manager.lightCrossfadeTrigger1.colorSet = manager.lightCrossfadeTrigger2.colorSet = WorldColorOverlay.ColorSet.woodForrest;
		go.SetActive(true);
		var player = Body("Player", "Player", new Vector3(10, 0, 0));
		HeadlessHost.Run(3.2f);
		Assert.Equal(1, Playing(music.audioSource, "forest_hidden").volume);
		Assert.Equal(Color.black, overlay.skyPlaneRenderer.material.GetColor("_MultiplyColor"));

		// The hidden creature's reveal switches at once and retargets the triggers.
		manager.TriggerMusicLightSwitchToLight();
		// The first call switches what plays now. The second retargets both triggers, which the
		// move into the second zone below checks.
		manager.SwitchMusicLightTriggersToLight();
		HeadlessHost.Run(3.2f);
		Assert.Equal(1, Playing(music.audioSource, "forest_found").volume);
		Assert.Equal(Color.white, overlay.skyPlaneRenderer.material.GetColor("_MultiplyColor"));

		// Entering the other trigger now keeps forest_found and the white multiply colour instead
		// of going back to the hidden pair.
		player.transform.position = new Vector3(20, 0, 0);
		HeadlessHost.Run(3.2f);
		Assert.Equal(1, Playing(music.audioSource, "forest_found").volume);
		Assert.Equal(Color.white, overlay.skyPlaneRenderer.material.GetColor("_MultiplyColor"));
	}

	[Fact]
	public void EnteringAmbienceZonesCrossFadesTheAmbienceAndTheReverb() {
		var mixer = SoundRig.Music().musicAudioMixer;
		var ambience = SoundRig.Ambience();
		// The desert trigger keeps its default ambience type, which the test expects to play the
		// clip named desert; only the cave trigger is changed.
		var desert = SoundRig.Zone<AmbienceCrossfadeTrigger>(new Vector3(10, 0, 0));
		var cave = SoundRig.Zone<AmbienceCrossfadeTrigger>(new Vector3(20, 0, 0));
		cave.ambienceType = WorldAmbienceSoundManager.AmbienceType.cave;
		// The desert reverb trigger keeps its default magnitude, which shows up as -80 dB on
		// ReverbVol.
		Add<SoundReverbCrossfadeTrigger>(desert.gameObject).audioMixer = mixer;
		var caveReverb = Add<SoundReverbCrossfadeTrigger>(cave.gameObject);
		caveReverb.audioMixer = mixer;
		caveReverb.reverbMagnitude = 0.5f;
		var player = Body("Player", "Player", new Vector3(10, 0, 0));
		HeadlessHost.Run(3.2f);
		var desertSound = Playing(ambience.audioSource, "desert");
		Assert.Equal(1, desertSound.volume);
		Assert.Equal(-80, Db(mixer, "ReverbVol"));

		player.transform.position = new Vector3(20, 0, 0);
		HeadlessHost.Run(1);
		// One second into the change, the reverb is partway between -80 dB and its target.
		Assert.InRange(Db(mixer, "ReverbVol"), -15, -9);
		HeadlessHost.Run(2.2f);
		Assert.False(desertSound.isPlaying);
		Assert.Equal(1, Playing(ambience.audioSource, "cave").volume);
		// Magnitude 0.5 ends at -6.02 dB once the fade completes, which matches 20 · log10(0.5).
		Assert.Equal(-6.02f, Db(mixer, "ReverbVol"), 2);

		// A repeat of the current ambience is ignored.
		player.transform.position = Vector3.zero;
		HeadlessHost.Step(2);
		player.transform.position = new Vector3(20, 0, 0);
		// Leaving and entering the cave again leaves the cave clip, ambienceTypes[1], with a
		// single recorded play.
		HeadlessHost.Step(2);
		Assert.Equal(1, Plays(ambience.ambienceTypes[1].ambienceAudioClip));
	}

	[Fact]
	public void StandingSaveButtonHandsItsSettingsToItsTriggers() {
		var music = SoundRig.Music();
		var ambience = SoundRig.Ambience();
		var go = Obj("StandingSaveButton", active: false);
		var button = Add<StandingSaveButton>(go);
		// The trigger zone is a child of the button, and the ambience and reverb triggers share
		// its object. The button holds the settings and is activated last.
		button.musicTrigger = SoundRig.Zone<MusicCrossfadeTrigger>(new Vector3(10, 0, 0), go.transform);
		button.ambienceTriggerScript = Add<AmbienceCrossfadeTrigger>(button.musicTrigger.gameObject);
		button.reverbTriggerScript = Add<SoundReverbCrossfadeTrigger>(button.musicTrigger.gameObject);
		button.reverbTriggerScript.audioMixer = music.musicAudioMixer;
		button.musicType = M.lagoon;
		button.ambienceType = WorldAmbienceSoundManager.AmbienceType.cave;
		button.reverbMagnitude = 1;
		go.SetActive(true);

		Body("Player", "Player", new Vector3(10, 0, 0));
		HeadlessHost.Run(3.2f);
		Assert.Equal(1, Playing(music.audioSource, "lagoon").volume);
		Assert.Equal(1, Playing(ambience.audioSource, "cave").volume);
		// Reverb magnitude 1 reads 0 dB, matching 20 · log10(1) = 0. The lagoon and cave fades are
		// complete at 3.2 s.
		Assert.Equal(0, Db(music.musicAudioMixer, "ReverbVol"));
	}

	[Fact]
	public void EggCreatureMusicLayersFollowTheCreatureAndFadeWithTheZone() {
		var music = SoundRig.Music();
		var egg = music.eggCreatureMusicManagerScript;
		var cues = egg.chaseCueMusicSources;
		MusicZone(M.eggCreatureMusic, new Vector3(10, 0, 0));
		MusicZone(M.desert, new Vector3(20, 0, 0));
		var player = Body("Player", "Player", new Vector3(10, 0, 0));
		// Inside the egg creature zone, the sleep layer plays at full volume and the knocked layer
		// is silent.
		HeadlessHost.Run(2.2f);
		Assert.True(egg.sleepMusicSource.isPlaying);
		Assert.Equal(1, egg.sleepMusicSource.volume);
		Assert.Equal(0, egg.knockedMusicSource.volume);

		// Woken from sleep: the transition plays, and the chase cues follow it on the audio clock, 3 s apart.
		double woke = AudioSettings.dspTime;
		egg.WakeUpAndChaseEgg(true);
		Assert.False(egg.sleepMusicSource.isPlaying);
		Assert.Equal(egg.transitionToChaseClip, egg.transitionMusicSource.clip);
		// The first cue starts about 2.9 s after waking and the second 3 s after that, at about
		// 5.9 s. Both are checked on dspTime to one decimal place.
		HeadlessHost.RunUntil(() => cues[0].isPlaying, 4);
		Assert.Equal(woke + 2.9, AudioSettings.dspTime, 1);
		HeadlessHost.RunUntil(() => cues[1].isPlaying, 4);
		Assert.Equal(woke + 5.9, AudioSettings.dspTime, 1);
		Assert.Equal(1, cues[1].volume);

		// Back asleep: the sleep transition waits for the next cue boundary, and the sleep layer returns once the 2 s transition has played.
		egg.GoToSleep();
		// The sleep transition starts at about 8.9 s, the next 3 s boundary after the second cue,
		// and the first cue has stopped by then.
		HeadlessHost.RunUntil(() => egg.transitionMusicSource.isPlaying && egg.transitionMusicSource.clip == egg.transitionToSleepClip, 4);
		Assert.Equal(woke + 8.9, AudioSettings.dspTime, 1);
		Assert.False(cues[0].isPlaying);
		// At 1.2 s into the 2 s transition the sleep layer is still off; by 2.2 s it is back at
		// full volume.
		HeadlessHost.Run(1.2f);
		Assert.False(egg.sleepMusicSource.isPlaying);
		HeadlessHost.Run(1f);
		Assert.True(egg.sleepMusicSource.isPlaying);
		Assert.Equal(1, egg.sleepMusicSource.volume);

		// A hit brings in the knocked layer.
		egg.PlayerHitCreature();
		// The knocked layer starts at once and within 0.6 s has taken over from the sleep layer.
		Assert.True(egg.knockedMusicSource.isPlaying);
		HeadlessHost.Run(0.6f);
		Assert.Equal(1, egg.knockedMusicSource.volume);
		Assert.Equal(0, egg.sleepMusicSource.volume);

		// Leaving the zone fades the whole set over 2 s and stops it.
		player.transform.position = new Vector3(20, 0, 0);
		// One second into the 2 s fade the knocked layer is near half volume; after 2.2 s both
		// layers have stopped.
		HeadlessHost.Run(1);
		Assert.InRange(egg.knockedMusicSource.volume, 0.4f, 0.6f);
		HeadlessHost.Run(1.2f);
		Assert.False(egg.knockedMusicSource.isPlaying || egg.sleepMusicSource.isPlaying);
	}
}

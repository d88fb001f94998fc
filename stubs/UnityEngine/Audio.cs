// Stand-in for Unity's AudioSource, AudioClip, AudioSettings and the UnityEngine.Audio mixer types, for running the game's scripts headless on .NET.
// No sound is made: sources only keep their playing state and play position, which advance with unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {

	public sealed class AudioClip : Object {
		internal float clipLength;
		internal int frequency = 44100;

		internal AudioClip() { }
		internal static AudioClip Make(string name, float length, int frequency = 44100) {
			return new AudioClip { name = name, clipLength = length, frequency = frequency };
		}

		public float length { get { return clipLength; } }
	}

	public static class AudioSettings {
		/// <summary>
		/// Follows the game's unscaled time in this stub, unlike Unity, where dspTime is the audio
		/// system's own clock, separate from game time.
		/// </summary>
		public static double dspTime { get { return Time.unscaledTime; } }
	}

	public sealed class AudioSource : Behaviour {
		// Every clip that started playing (Play, PlayScheduled when it starts, PlayOneShot), in order; cleared by HeadlessHost.Reset.
		internal static readonly List<AudioClip> played = new List<AudioClip>();
		internal static void Reset() { played.Clear(); }

		internal AudioClip audioClip;
		internal float vol = 1f, pitchValue = 1f, position, minDist = 1f, maxDist = 500f;
		internal bool loop, playing, seekPending, scheduled;
		internal double scheduledTime;
		internal AudioMixerGroup mixerGroup;

		internal AudioSource() { }

		public AudioClip clip { get { return audioClip; } set { audioClip = value; } }
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public float pitch { internal get { return pitchValue; } set { pitchValue = value; } }
		public float minDistance { get { return minDist; } set { minDist = Math.Max(0f, value); } }
		public float maxDistance { get { return maxDist; } set { maxDist = Math.Max(0f, value); } }
		/// <summary>
		/// The value is dropped in this stub, unlike Unity, which keeps the priority and uses it to
		/// choose which sources to silence when too many play at once.
		/// </summary>
		public int priority { set { } }
		public AudioMixerGroup outputAudioMixerGroup { get { return mixerGroup; } set { mixerGroup = value; } }

		// Playing until the clip has played through (at its pitch), unless looping; a scheduled play counts from its start time.
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }

		public float time {
			set { position = Math.Max(0f, value); if (!playing) seekPending = true; }
		}
		public int timeSamples {
			get { return audioClip != null ? (int)(position * audioClip.frequency) : 0; }
			set { if (audioClip != null) time = (float)value / audioClip.frequency; }
		}

		// Plays from the start, or from the position set while stopped.
		public void Play() {
			scheduled = false;
			if (!isActiveAndEnabled || audioClip == null) { playing = false; return; }
			if (!seekPending) position = 0f;
			seekPending = false;
			playing = true;
			played.Add(audioClip);
		}

		public void PlayScheduled(double time) {
			playing = false;
			if (!isActiveAndEnabled || audioClip == null) { scheduled = false; return; }
			scheduled = true; scheduledTime = time;
			if (AudioSettings.dspTime >= time - 1e-4) StartScheduled();
		}

		void StartScheduled() {
			scheduled = false;
			position = seekPending ? position : 0f;
			seekPending = false;
			playing = true;
			played.Add(audioClip);
		}

		public void Stop() { playing = scheduled = seekPending = false; position = 0f; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip == null || !isActiveAndEnabled) return;
			played.Add(clip);
		}

		internal override void EngineUpdate() {
			if (!isActiveAndEnabled) return;
			if (scheduled) {
				if (AudioSettings.dspTime >= scheduledTime - 1e-4) { StartScheduled(); position = Math.Max(0f, (float)(AudioSettings.dspTime - scheduledTime) * pitchValue); Check(); }
				return;
			}
			if (!playing) return;
			position += Time.step * pitchValue;
			Check();
		}

		void Check() {
			float len = audioClip != null ? audioClip.length : 0f;
			if (position < len - 1e-4f) return;
			if (loop && len > 0f) position %= len;
			else { playing = false; position = 0f; }
		}
	}
}

namespace UnityEngine.Audio {

	public sealed class AudioMixer : Object {
		internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		internal AudioMixer() { }
		internal static AudioMixer Make(string name) { return new AudioMixer { name = name }; }

		/// <summary>
		/// Any name is stored and gives true in this stub, unlike Unity, which returns false for a
		/// parameter that the mixer does not expose.
		/// </summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}

	public sealed class AudioMixerGroup : Object {
		internal AudioMixerGroup() { }
		internal static AudioMixerGroup Make(string name) { return new AudioMixerGroup { name = name }; }
	}
}

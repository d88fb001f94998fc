// Stand-in for Unity's legacy Animation, AnimationClip and AnimationState (UnityEngine), for running the game's scripts headless on .NET.
// Nothing is posed: the states only keep time, weight, layer and playing flags that can be read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	// Unity's WrapMode (only the stand-in needs it): Once and Default stop at the end, Loop/PingPong repeat, ClampForever holds the last frame.
	internal enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object {
		internal float length;
		internal WrapMode wrapMode = WrapMode.Once;

		internal AnimationClip() { }
		internal static AnimationClip MakeClip(string name, float length, bool loop = false) {
			return new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		}
	}

	// A state of an Animation: in Unity a plain class, not an Object.
	public sealed class AnimationState {
		internal string stateName;
		internal AnimationClip clip;
		internal float t, spd = 1f, w;
		internal int lay;
		internal bool on;

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; stateName = name; }

		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { return spd; } set { spd = value; } }
		public float weight { get { return w; } set { w = value; } }
		public int layer { set { lay = value; } }
		public bool enabled { internal get { return on; } set { on = value; } }
		public float time { internal get { return t; } set { t = value; } }
		public float normalizedTime { internal get { return length > 0f ? t / length : 0f; } set { t = value * length; } }
		internal bool looping { get { var m = clip != null ? clip.wrapMode : WrapMode.Default; return m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever; } }
		internal bool clampForever { get { return clip != null && clip.wrapMode == WrapMode.ClampForever; } }

		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public sealed class Animation : Behaviour {
		internal readonly List<AnimationState> states = new List<AnimationState>();
		internal readonly List<AnimationState> queued = new List<AnimationState>();
		internal AnimationClip clip;

		internal Animation() { }

		public AnimationCullingType cullingType { set { } }

		public AnimationState this[string name] { get { return Find(name); } }
		internal AnimationState Find(string name) { return states.FirstOrDefault(s => s.stateName == name); }

		// Adds (or replaces) the state called newName; the first clip added becomes the default clip.
		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) return;
			var old = Find(newName);
			if (old != null) { old.clip = clip; return; }
			states.Add(new AnimationState(clip, newName));
			if (this.clip == null) this.clip = clip;
		}
		internal AnimationClip AddClip(string name, float length, bool loop = false) { var c = AnimationClip.MakeClip(name, length, loop); AddClip(c, name); return c; }

		public AnimationClip GetClip(string name) { var s = Find(name); return s != null ? s.clip : null; }
		public bool IsPlaying(string name) { var s = Find(name); return s != null && s.on; }

		public bool Play() {
			if (clip == null) return false;
			var s = states.FirstOrDefault(x => x.clip == clip);
			return s != null && Play(s.stateName);
		}
		public bool Play(string animation) {
			var s = Find(animation);
			if (s == null) return false;
			Start(s);
			return true;
		}
		public void CrossFade(string animation, float fadeLength) { var s = Find(animation); if (s != null) Start(s); }

		// Stops the other states of the state's layer (and drops their queued plays); a state already playing goes on.
		void Start(AnimationState s) {
			foreach (var o in states) if (o != s && o.lay == s.lay && o.on) { o.on = false; o.t = 0f; }
			queued.RemoveAll(q => q.lay == s.lay);
			if (!s.on) s.t = 0f;
			s.on = true; s.w = 1f;
		}

		// The state starts when nothing else plays in its layer (at once if nothing does).
		public AnimationState PlayQueued(string animation) {
			var s = Find(animation);
			if (s == null) return null;
			queued.Remove(s);
			queued.Add(s);
			StartQueued();
			return s;
		}

		void StartQueued() {
			foreach (var q in queued.ToList()) {
				if (states.Any(o => o != q && o.on && o.lay == q.lay)) continue;
				if (queued.TakeWhile(x => x != q).Any(x => x.lay == q.lay)) continue;
				queued.Remove(q);
				if (!q.on && !q.looping && q.t >= q.length - 1e-4f) q.t = 0f;
				q.on = true; q.w = 1f;
			}
		}

		public void Rewind(string name) { var s = Find(name); if (s != null) s.t = 0f; }
		public void Sample() { }
		public void Stop(string name) { var s = Find(name); if (s == null) return; s.on = false; s.t = 0f; queued.Remove(s); }

		internal override void EngineUpdate() {
			if (!enabled) return;
			Advance(Time.deltaTime);
		}

		internal void Advance(float dt) {
			foreach (var s in states) {
				if (!s.on) continue;
				s.t += dt * s.spd;
				if (s.looping) { if (s.clampForever && s.t > s.length) s.t = s.length; continue; }
				if (s.spd >= 0f && s.t >= s.length - 1e-4f) { s.t = s.length; s.on = false; }
				else if (s.spd < 0f && s.t <= 0f) { s.t = 0f; s.on = false; }
			}
			if (queued.Count > 0) StartQueued();
		}
	}
}

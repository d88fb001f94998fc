// Stand-in for Unity's ParticleSystem (UnityEngine), for running the game's scripts headless on .NET.
// Particles are plain records in a list: emitted by Emit or by the emission rate while playing, aged each frame, removed when their lifetime runs out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	internal enum ParticleSystemCurveMode { Constant = 0, TwoConstants = 3 }

	public sealed class ParticleSystem : Component {
		public struct Particle {
			internal float remaining;
			public float lifetime { get { return remaining; } set { remaining = value; } }
		}

		public struct MinMaxCurve {
			internal ParticleSystemCurveMode mode;
			internal float min, max;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; min = 0f; max = constant; }
			public float constantMin { set { min = value; } }
			public float constantMax { get { return max; } set { max = value; } }
			internal float Value { get { return mode == ParticleSystemCurveMode.TwoConstants ? (min + max) * 0.5f : max; } }
		}

		// A handle on the system: its setters write through to it.
		public struct EmissionModule {
			internal ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { set { system.emissionEnabled = value; } }
			public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
		}

		internal readonly List<Particle> particles = new List<Particle>();
		internal bool playing, paused, loop = true, emissionEnabled = true;
		internal float duration = 5f, systemTime, lifetime = 5f, emitAccumulator;
		internal Color colour = Color.white;
		internal int max = 1000, playCount;
		internal MinMaxCurve emissionRate = new MinMaxCurve(10f);

		internal ParticleSystem() { }

		public bool isPlaying { get { return playing; } }
		internal int particleCount { get { return particles.Count; } }
		public int maxParticles { get { return max; } }
		public float startLifetime { get { return lifetime; } set { lifetime = value; } }
		/// <summary>
		/// The value is dropped, since particles here carry only a lifetime; in Unity it sets the
		/// start size of particles emitted afterwards.
		/// </summary>
		public float startSize { set { } }
		public Color startColor { internal get { return colour; } set { colour = value; } }
		/// <summary>
		/// Also dropped here; in Unity it sets the start rotation, per axis, of particles emitted
		/// afterwards.
		/// </summary>
		public Vector3 startRotation3D { set { } }
		public float time { set { systemTime = value; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Play, Stop and Simulate act on the child systems too, as Unity's defaults do.
		IEnumerable<ParticleSystem> SelfAndChildren() {
			return transform.SelfAndDescendants().Select(t => t.gameObject.GetComponent<ParticleSystem>()).Where(p => p != null).ToList();
		}

		public void Play() { foreach (var p in SelfAndChildren()) p.PlayOne(); }
		void PlayOne() {
			if (!playing && !paused) { systemTime = 0f; emitAccumulator = 0f; }
			playing = true; paused = false; playCount++;
		}

		public void Stop() { foreach (var p in SelfAndChildren()) { p.playing = false; p.paused = false; } }

		// Fast-forwards by t seconds from the start, then pauses.
		public void Simulate(float t) {
			foreach (var p in SelfAndChildren()) {
				p.particles.Clear(); p.systemTime = 0f; p.emitAccumulator = 0f;
				p.playing = true;
				p.Advance(t);
				p.playing = false; p.paused = true;
			}
		}

		public void Emit(int count) {
			for (int i = 0; i < count && particles.Count < max; i++)
				particles.Add(new Particle { remaining = lifetime });
		}

		public int GetParticles(Particle[] particles) {
			if (particles == null) return 0;
			int n = Math.Min(particles.Length, this.particles.Count);
			for (int i = 0; i < n; i++) particles[i] = this.particles[i];
			return n;
		}

		public void SetParticles(Particle[] particles, int size) {
			this.particles.Clear();
			if (particles == null) return;
			for (int i = 0; i < Math.Min(size, particles.Length) && i < max; i++) this.particles.Add(particles[i]);
		}

		internal override void EngineUpdate() {
			if (!paused) Advance(Time.deltaTime);
		}

		internal void Advance(float dt) {
			for (int i = particles.Count - 1; i >= 0; i--) {
				var p = particles[i];
				p.remaining -= dt;
				if (p.remaining <= 0f) particles.RemoveAt(i); else particles[i] = p;
			}
			if (!playing) return;
			systemTime += dt;
			if (emissionEnabled) {
				emitAccumulator += Math.Max(0f, emissionRate.Value) * dt;
				int n = (int)emitAccumulator;
				if (n > 0) { emitAccumulator -= n; Emit(n); }
			}
			if (!loop && systemTime >= duration) { systemTime = duration; playing = false; }
			else if (loop && duration > 0f && systemTime >= duration) systemTime %= duration;
		}
	}
}

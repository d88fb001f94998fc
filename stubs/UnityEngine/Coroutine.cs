// Stand-in for Unity's coroutines and yield instructions (UnityEngine), for running the game's scripts headless on .NET.
using System.Collections;

namespace UnityEngine {

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done, running, atEndOfFrame;
		internal float resumeTime = float.NegativeInfinity;
		internal int resumeFrame;
		internal Coroutine waitingFor;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner; this.routine = routine; this.methodName = methodName;
		}

		/// <summary>
		/// The owner's object is not checked for being active: Unity refuses with an error on an
		/// inactive game object, while this stub starts and steps the routine anyway.
		/// </summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			var c = new Coroutine(owner, routine, methodName);
			if (routine == null) { c.done = true; return c; }
			owner.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		internal bool Ready {
			get {
				if (done || running || atEndOfFrame) return false;
				if (waitingFor != null) return waitingFor.done;
				return Engine.frame >= resumeFrame && Time.time >= resumeTime;
			}
		}

		internal void Step() {
			if (done) return;
			running = true;
			waitingFor = null; atEndOfFrame = false;
			bool more;
			try { more = routine.MoveNext(); }
			catch (System.Exception e) { Engine.ReportException(e); more = false; }
			finally { running = false; }
			if (done) return;
			if (!more) { Stop(); return; }
			object y = routine.Current;
			resumeFrame = Engine.frame + 1;
			resumeTime = float.NegativeInfinity;
			if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForEndOfFrame) { atEndOfFrame = true; resumeFrame = Engine.frame; }
			else if (y is Coroutine) waitingFor = (Coroutine)y;
			else if (y is IEnumerator) waitingFor = Start(owner, (IEnumerator)y, null);
		}
	}
}

// Stand-in for Unity's player loop: the objects of the running scene and the order of each frame. Not a Unity API (internal).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	internal static class Engine {
		internal class Invocation {
			internal readonly string methodName; internal float time; internal readonly float repeatRate;
			internal Invocation(string methodName, float time, float repeatRate) { this.methodName = methodName; this.time = time; this.repeatRate = repeatRate; }
		}

		static List<GameObject> objects = new List<GameObject>();
		static List<Object> toDestroy = new List<Object>();
		internal static int frame;
		internal static string pendingScene;

		// Everything of the previous run counts as destroyed, so static references to it read as null. As when a player
		// quits, its enabled behaviours get OnDisable first (so static events drop their handlers).
		internal static void Reset() {
			foreach (var mb in Live<MonoBehaviour>().ToList()) if (mb.isActiveAndEnabled && mb.awoken) Messages.Call(mb, "OnDisable");
			foreach (var go in objects) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
			objects = new List<GameObject>();
			toDestroy = new List<Object>();
			frame = 0; pendingScene = null; exceptions.Clear();
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		internal static readonly List<Exception> exceptions = new List<Exception>();
		internal static void ReportException(Exception e) {
			exceptions.Add(e);
			Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToList(); }
		static IEnumerable<T> Live<T>() { return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<T>(); }

		internal static void ComponentAdded(Component c) {
			var mb = c as MonoBehaviour;
			if (mb == null || !c.gameObject.activeInHierarchy) return;
			Awake(mb);
			if (mb.enabled) Messages.Call(mb, "OnEnable");
		}

		static void Awake(MonoBehaviour mb) {
			if (mb.awoken) return;
			mb.awoken = true;
			Messages.Call(mb, "Awake");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive) {
			var behaviours = go.transform.SelfAndDescendants().Where(t => t.gameObject == go || t.gameObject.activeSelf)
				.SelectMany(t => t.gameObject.components.ToList()).OfType<MonoBehaviour>().ToList();
			if (nowActive) {
				foreach (var mb in behaviours) Awake(mb);
				foreach (var mb in behaviours) if (mb.enabled && !mb.destroyed) Messages.Call(mb, "OnEnable");
			} else {
				foreach (var mb in behaviours) {
					if (mb.enabled && mb.awoken) Messages.Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
		}

		internal static void EnabledChanged(Behaviour b) {
			var mb = b as MonoBehaviour;
			if (mb == null || !b.gameObject.activeInHierarchy) return;
			Awake(mb);
			Messages.Call(mb, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj) { if (!Object.IsNull(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj); }

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null) {
				bool active = go.activeInHierarchy;
				foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList()) {
					foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c, active && t.gameObject.activeInHierarchy);
					t.gameObject.destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			} else if (obj is Component) {
				var c = (Component)obj;
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			} else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active) {
			var mb = c as MonoBehaviour;
			if (mb != null) {
				if (active && mb.enabled && mb.awoken) Messages.Call(mb, "OnDisable");
				mb.StopAllCoroutines();
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// One frame, in Unity's order.
		internal static void Step() {
			frame++;
			Time.Advance();
			Input.BeginFrame();

			// No FixedUpdate pass comes before Start and Update here, whereas Unity calls
			// FixedUpdate on its fixed timestep before each frame's Update.
			List<MonoBehaviour> pending;
			while ((pending = Live<MonoBehaviour>().Where(m => m.enabled && !m.started).ToList()).Count > 0)
				foreach (var mb in pending) if (mb.isActiveAndEnabled && !mb.started) { mb.started = true; Messages.Call(mb, "Start"); }

			foreach (var mb in Live<MonoBehaviour>().ToList()) if (mb.isActiveAndEnabled && mb.started) Messages.Call(mb, "Update");

			foreach (var mb in Live<MonoBehaviour>().ToList()) {
				foreach (var c in mb.coroutines.ToList()) if (c.Ready && mb.gameObject.activeInHierarchy && !mb.destroyed) c.Step();
				foreach (var inv in mb.invocations.ToList()) {
					if (Time.time < inv.time || !mb.gameObject.activeInHierarchy || mb.destroyed) continue;
					if (inv.repeatRate > 0) inv.time += inv.repeatRate; else mb.invocations.Remove(inv);
					Messages.Call(mb, inv.methodName);
				}
			}

			foreach (var c in Live<Component>().ToList()) if (!c.destroyed) c.EngineUpdate();

			foreach (var mb in Live<MonoBehaviour>().ToList()) if (mb.isActiveAndEnabled && mb.started) Messages.Call(mb, "LateUpdate");

			// Trigger checks run here after LateUpdate, whereas Unity sends trigger messages from
			// its physics step, which comes before Update.
			Physics.UpdateTriggers();

			GUI.BeginFrame();
			// OnGUI runs once per frame here; Unity calls it at least twice a frame (a layout
			// event and a repaint event) and again for each input event.
			foreach (var mb in Live<MonoBehaviour>().ToList()) if (mb.isActiveAndEnabled && mb.started) Messages.Call(mb, "OnGUI");
			GUI.EndFrame();

			foreach (var mb in Live<MonoBehaviour>().ToList())
				foreach (var c in mb.coroutines.Where(c => c.atEndOfFrame).ToList()) { c.atEndOfFrame = false; c.Step(); }

			while (toDestroy.Count > 0) {
				var list = toDestroy.ToList(); toDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			objects.RemoveAll(o => o.destroyed);
			Input.EndFrame();

			if (pendingScene != null) LoadPending();
		}

		static void LoadPending() {
			string scene = pendingScene; pendingScene = null;
			foreach (var go in AllObjects().Where(g => g.transform.parent == null && !g.keptOnLoad)) DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			var kept = AllObjects().ToList();
			SceneManagement.SceneManager.Loaded(scene);
			foreach (var go in kept.Where(g => g.activeInHierarchy && !g.destroyed))
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb.isActiveAndEnabled) Messages.CallWithValue(mb, "OnLevelWasLoaded", SceneManagement.SceneManager.BuildIndex(scene), true);
		}
	}
}

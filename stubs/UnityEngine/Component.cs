// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine), for running the game's scripts headless on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Component : Object {
		internal Component() { }
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

		// Per-frame work of the engine's own components (animation, audio, navigation...).
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component {
		internal Behaviour() { }
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (value == isEnabled) return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}
		internal bool isActiveAndEnabled { get { return isEnabled && !destroyed && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

		public MonoBehaviour() { }

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var method = Messages.Find(GetType(), methodName);
			if (method == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var args = method.GetParameters().Length == 0 ? new object[0] : new object[] { Messages.Convert(value, method.GetParameters()[0].ParameterType) };
			return Coroutine.Start(this, (IEnumerator)method.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToList()) if (c.methodName == methodName) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		/// <summary>
		/// Internal in this stub, while Unity's MonoBehaviour.StopAllCoroutines is public, so game
		/// scripts cannot call it here.
		/// </summary>
		internal void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

		public void Invoke(string methodName, float time) { invocations.Add(new Engine.Invocation(methodName, Time.time + time, -1f)); }
		/// <summary>
		/// The repeat rate is not checked: a rate of zero or less gives a single call, whereas
		/// Unity rejects a rate that is not above a small positive limit.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { invocations.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate)); }
	}
}

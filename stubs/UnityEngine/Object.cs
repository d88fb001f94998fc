// Stand-in for Unity's Object (UnityEngine), for running the game's scripts headless on .NET.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		internal Object() { }
		string objectName = "";
		internal bool destroyed;

		public string name {
			get { return this is Component ? ((Component)this).gameObject.name : objectName; }
			set { if (this is Component) ((Component)this).gameObject.name = value; else objectName = value; }
		}

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Uses the short type name, so a cube prints as "Cube (GameObject)"; Unity's ToString uses
		/// the full name, "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.Root().gameObject.keptOnLoad = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.AllObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => typeof(GameObject).IsAssignableFrom(typeof(T)) ? new Object[] { g } : g.components.Cast<Object>())
				.OfType<T>().Where(o => !IsNull(o)).ToArray();
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
	}
}

// Stand-in for Unity's message dispatch (SendMessage and the engine's own messages), for running the game's scripts headless on .NET. Not a Unity API (internal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	internal static class Messages {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Candidates(Type type, string name) {
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
					&& !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				if (list.Count > 0) break;
			}
			return cache[(type, name)] = list.ToArray();
		}

		internal static MethodInfo Find(Type type, string name) { return Candidates(type, name).FirstOrDefault(); }

		internal static object Convert(object value, Type type) {
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.ToObject(type, value);
			return System.Convert.ChangeType(value, type);
		}

		static MethodInfo Pick(Component c, string name, object value, bool hasValue) {
			var cands = Candidates(c.GetType(), name);
			if (!hasValue) return cands.FirstOrDefault(m => m.GetParameters().Length == 0) ?? cands.FirstOrDefault();
			return cands.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? cands.FirstOrDefault(m => m.GetParameters().Length == 1) ?? cands.FirstOrDefault();
		}

		static object Invoke(Component c, MethodInfo m, object value) {
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { Convert(value, m.GetParameters()[0].ParameterType) };
			try {
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) return ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
				return result;
			} catch (TargetInvocationException e) {
				Engine.ReportException(e.InnerException);
				return null;
			}
		}

		// Engine messages (Awake, Update...): only the method of that name with no parameter, or with the given argument.
		internal static void Call(MonoBehaviour mb, string name, params object[] args) {
			var m = Candidates(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length);
			if (m != null) Invoke(mb, m, args.Length > 0 ? args[0] : null);
		}

		internal static bool CallWithValue(Component c, string name, object value, bool hasValue) {
			var m = Pick(c, name, value, hasValue);
			if (m == null) return false;
			if (!hasValue && m.GetParameters().Length == 1 && !m.GetParameters()[0].IsOptional) {
				Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": calling a function with a parameter without a value");
				return true;
			}
			Invoke(c, m, hasValue ? value : (m.GetParameters().Length == 1 ? m.GetParameters()[0].DefaultValue : null));
			return true;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			SendTo(new List<GameObject> { go }, name, value, hasValue, options);
		}

		internal static void SendTo(List<GameObject> targets, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			foreach (var go in targets) {
				if (Object.IsNull(go) || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToList())
					if (!c.destroyed && (c is MonoBehaviour) && CallWithValue(c, name, value, hasValue)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}

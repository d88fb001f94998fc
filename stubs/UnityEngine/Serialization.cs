// Stand-in for Unity's serialization: the defaults a new component gets and the deep copy Instantiate makes. Not a Unity API (internal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

	internal static class Serialization {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static IEnumerable<FieldInfo> Fields(Type type) {
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Flags | BindingFlags.DeclaredOnly)) yield return f;
		}

		internal static bool IsSerialized(FieldInfo f) {
			// Private fields marked [SerializeField] fail this test, unlike Unity, which
			// serializes them.
			return !f.IsInitOnly && !f.IsNotSerialized && f.IsPublic;
		}

		static bool IsSerializableClass(Type t) {
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.IsSerializable || t == typeof(AnimationCurve) || t == typeof(Gradient)) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// Unity's serializer never leaves a serialized array, list, string or serializable class null.
		internal static void ApplyDefaults(object target, int depth = 0) {
			if (depth > 7 || IsEngineType(target.GetType()) && target is Component) return;
			foreach (var f in Fields(target.GetType()).Where(IsSerialized)) {
				object value = f.GetValue(target);
				Type t = f.FieldType;
				if (value == null) {
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
					else if (IsSerializableClass(t)) value = Activator.CreateInstance(t);
					if (value != null) f.SetValue(target, value);
				}
				if (value != null && IsSerializableClass(t) && !t.IsArray) ApplyDefaults(value, depth + 1);
				else if (value is Array && IsSerializableClass(t.GetElementType()))
					foreach (var e in (Array)value) if (e != null) ApplyDefaults(e, depth + 1);
			}
		}
	}

	internal static class Cloner {
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject rootGo = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (rootGo == null) return CloneAsset(original);

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject copyRoot = CopyHierarchy(rootGo.transform, null, map, pairs);
			foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
			Transform root = copyRoot.transform;
			root.parentTransform = null;
			if (position.HasValue) { root.localPos = position.Value; root.localRot = rotation.Value; }
			else { root.localPos = rootGo.transform.position; root.localRot = rootGo.transform.rotation; root.localScl = rootGo.transform.localScale; }

			if (copyRoot.activeInHierarchy) {
				var behaviours = root.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
					.SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().ToList();
				// All Awake calls run before any OnEnable, whereas Unity calls each script's
				// OnEnable right after its own Awake.
				foreach (var mb in behaviours) if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
				foreach (var mb in behaviours) if (mb.enabled && !mb.destroyed) Messages.Call(mb, "OnEnable");
			}
			return (Object)map[original];
		}

		static GameObject CopyHierarchy(Transform src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
			var go = new GameObject(src.gameObject.name, false);
			map[src.gameObject] = go;
			go.tag = src.gameObject.tag; go.layer = src.gameObject.layer; go.isStatic = src.gameObject.isStatic;
			go.active = src.gameObject.activeSelf;
			foreach (var c in src.gameObject.components) {
				var copy = (Component)(Serialization.IsEngineType(c.GetType()) ? RuntimeHelpers.GetUninitializedObject(c.GetType()) : Activator.CreateInstance(c.GetType(), true));
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			var t = go.transform;
			t.children = new List<Transform>();
			t.parentTransform = parent;
			if (parent != null) parent.children.Add(t);
			foreach (var child in src.children) CopyHierarchy(child, t, map, pairs);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			bool engine = Serialization.IsEngineType(src.GetType());
			foreach (var f in Serialization.Fields(src.GetType())) {
				if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component)) continue;
				if (f.DeclaringType == typeof(Transform) && (f.Name == "children" || f.Name == "parentTransform")) continue;
				if (f.DeclaringType == typeof(MonoBehaviour) || (f.DeclaringType == typeof(Behaviour) && !f.Name.Contains("Enabled"))) continue;
				if (!engine && !Serialization.IsSerialized(f) && f.DeclaringType != typeof(Behaviour)) continue;
				if (f.IsInitOnly && !engine) continue;
				f.SetValue(dst, Copy(f.GetValue(src), map, engine));
			}
		}

		static object Copy(object value, Dictionary<object, object> map, bool engine) {
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
			if (value is Object) { object m; return map.TryGetValue(value, out m) ? m : value; }
			if (value.GetType().IsValueType) return value;
			object done;
			// A plain object met twice is copied once and shared by both references, whereas
			// Unity, without [SerializeReference], gives each reference its own copy.
			if (map.TryGetValue(value, out done)) return done;
			if (value is Array) {
				var a = (Array)value;
				var b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				map[value] = b;
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map, engine), i);
				return b;
			}
			if (value is IList && value.GetType().IsGenericType) {
				var b = (IList)Activator.CreateInstance(value.GetType());
				map[value] = b;
				foreach (var e in (IList)value) b.Add(Copy(e, map, engine));
				return b;
			}
			// Dictionaries in public script fields are deep-copied here, though Unity does not
			// serialize them, so its copy keeps what the script's initializers set.
			if (value is IDictionary) {
				var b = (IDictionary)Activator.CreateInstance(value.GetType());
				map[value] = b;
				foreach (DictionaryEntry e in (IDictionary)value) b.Add(e.Key, Copy(e.Value, map, engine));
				return b;
			}
			if (value.GetType().IsSerializable || Serialization.IsEngineType(value.GetType())) {
				object b = RuntimeHelpers.GetUninitializedObject(value.GetType());
				map[value] = b;
				foreach (var f in Serialization.Fields(value.GetType())) f.SetValue(b, Copy(f.GetValue(value), map, engine));
				return b;
			}
			return value;
		}

		// Assets (materials, clips, scriptable objects...) are copied field by field.
		static Object CloneAsset(Object original) {
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			map[original] = copy;
			foreach (var f in Serialization.Fields(original.GetType())) f.SetValue(copy, Copy(f.GetValue(original), map, true));
			copy.destroyed = false;
			return copy;
		}
	}
}

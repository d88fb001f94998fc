// Stand-in for Unity's ScriptableObject, the editor attributes the scripts carry and Gizmos (UnityEngine), for running the game's scripts headless on .NET.
// The attributes only mark code; Gizmos draw nothing (OnDrawGizmos is never called).
using System;

namespace UnityEngine {

	public class ScriptableObject : Object {
		public ScriptableObject() { }

		// Unity's CreateInstance: a new asset of type T with the serializer's defaults (no null arrays, strings or serializable classes).
		internal static T CreateInstance<T>() where T : ScriptableObject {
			var o = (T)Activator.CreateInstance(typeof(T), true);
			Serialization.ApplyDefaults(o);
			o.name = typeof(T).Name;
			return o;
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class CreateAssetMenuAttribute : Attribute {
		public CreateAssetMenuAttribute() { }
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
		public ExecuteInEditMode() { }
	}

	public sealed class HideInInspector : Attribute {
		public HideInInspector() { }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public sealed class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) { }
	}

	public static class Gizmos {
		public static Color color { set { } }
		public static Matrix4x4 matrix { set { } }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

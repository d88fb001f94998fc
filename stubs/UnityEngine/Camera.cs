// Stand-in for Unity's Camera, GUILayer and AudioListener (UnityEngine), for running the game's scripts headless on .NET.
// Nothing is drawn; the camera's projection (perspective or orthographic) maps between screen and world.
using System;
using System.Linq;

namespace UnityEngine {

	public enum CameraClearFlags { Nothing = 4 }

	public sealed class Camera : Behaviour {
		internal Camera() { }
		// Perspective by default, as in Unity; the host sets orthographic.
		internal bool orthographic;
		internal float fieldOfView = 60f, nearClipPlane = 0.3f;
		float orthoSize = 5f;
		Color background = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				return Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
					.SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled);
			}
		}

		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }
		public float orthographicSize { get { return orthoSize; } set { orthoSize = value; } }
		public Color backgroundColor { get { return background; } set { background = value; } }
		public CameraClearFlags clearFlags { set { } }
		public RenderTexture targetTexture { set { } }

		public void Render() { }

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight(float depth) { return orthographic ? orthoSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

		// Screen pixels (0,0 bottom left; z the distance in front of the camera) to world space.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float h = HalfHeight(position.z);
			float nx = Screen.width == 0 ? 0f : 2f * position.x / Screen.width - 1f, ny = Screen.height == 0 ? 0f : 2f * position.y / Screen.height - 1f;
			Vector3 view = new Vector3(nx * h * aspect, ny * h, position.z);
			return transform.position + transform.rotation * view;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float depth = view.z;
			if (!orthographic && Math.Abs(depth) < 1e-7f) depth = depth < 0f ? -1e-7f : 1e-7f;
			float h = HalfHeight(depth);
			float nx = view.x / (h * aspect), ny = view.y / h;
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, view.z);
		}

		// From the near plane through the screen point: away from the camera's position (perspective) or along its forward (orthographic).
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}

	public sealed class GUILayer : Behaviour { internal GUILayer() { } }

	public sealed class AudioListener : Behaviour { internal AudioListener() { } }
}

// Stand-in for Unity's Transform (UnityEngine), for running the game's scripts headless on .NET.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		internal Transform() { }
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;   // kept normalized, as Unity keeps it
		internal Vector3 localScl = Vector3.one;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = Quaternion.Normalize(value); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } }

		internal Vector3 lossyScale {
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = Quaternion.Normalize(parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// Points map through world position, rotation and lossyScale, so under a non-uniformly
		/// scaled parent with a rotated child this drops the shear that Unity's full
		/// parent-by-local matrix keeps; localToWorldMatrix and InverseTransformPoint share this.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		internal Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays) {
			if (newParent == parentTransform) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(ps.x == 0 ? 0 : scl.x / ps.x, ps.y == 0 ? 0 : scl.y / ps.y, ps.z == 0 ? 0 : scl.z / ps.z);
			}
			if (wasActive != gameObject.activeInHierarchy) Engine.HierarchyActiveChanged(gameObject, !wasActive);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform FindChild(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
		public void Rotate(float x, float y, float z) { localRotation = localRot * Quaternion.Euler(x, y, z); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(Vector3 translation) { position = position + rotation * translation; }

		internal Transform Root() { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; }
		internal IEnumerable<Transform> SelfAndDescendants() {
			yield return this;
			foreach (var c in children.ToList()) foreach (var d in c.SelfAndDescendants()) yield return d;
		}
	}
}

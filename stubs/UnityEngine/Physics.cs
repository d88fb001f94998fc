// Stand-in for Unity's physics (UnityEngine), for running the game's scripts headless on .NET.
// No physics engine: colliders are plain shapes (oriented boxes, spheres, capsules) that follow their transform,
// queried by rays and spheres, and checked once a frame for trigger overlaps. Rigidbodies are not modelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Collider : Component {
		internal Collider() { }
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger { internal get; set; }

		// The collider's shape in world space; false when it has none.
		internal virtual bool WorldShape(out Shape shape) { shape = default(Shape); return false; }

		internal bool Queryable { get { return isEnabled && !destroyed && owner != null && !owner.destroyed && owner.activeInHierarchy; } }

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class BoxCollider : Collider {
		internal BoxCollider() { }
		Vector3 boxCenter, boxSize = Vector3.one;
		public Vector3 center { set { boxCenter = value; } }
		public Vector3 size { get { return boxSize; } set { boxSize = value; } }
		internal override bool WorldShape(out Shape shape) {
			Transform t = transform;
			shape = Shape.Box(t.TransformPoint(boxCenter), t.rotation, Vector3.Scale(Abs(t.lossyScale), Abs(boxSize)) * 0.5f);
			return true;
		}
	}

	public class SphereCollider : Collider {
		internal SphereCollider() { }
		float sphereRadius = 0.5f;
		internal Vector3 center;
		public float radius { get { return sphereRadius; } internal set { sphereRadius = value; } }
		internal override bool WorldShape(out Shape shape) {
			Vector3 s = Abs(transform.lossyScale);
			Vector3 c = transform.TransformPoint(center);
			shape = Shape.Round(c, c, Math.Abs(sphereRadius) * Math.Max(s.x, Math.Max(s.y, s.z)));
			return true;
		}
	}

	public class CapsuleCollider : Collider {
		internal CapsuleCollider() { }
		Vector3 capsuleCenter;
		float capsuleRadius = 0.5f, capsuleHeight = 2f;
		internal int direction = 1;
		public Vector3 center { set { capsuleCenter = value; } }
		public float radius { internal get { return capsuleRadius; } set { capsuleRadius = value; } }
		public float height { internal get { return capsuleHeight; } set { capsuleHeight = value; } }
		internal override bool WorldShape(out Shape shape) {
			Transform t = transform;
			Vector3 s = Abs(t.lossyScale);
			int d = direction < 0 || direction > 2 ? 1 : direction;
			float along = d == 0 ? s.x : d == 1 ? s.y : s.z;
			float across = d == 0 ? Math.Max(s.y, s.z) : d == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
			float r = Math.Abs(capsuleRadius) * across;
			float half = Math.Max(Math.Abs(capsuleHeight) * along * 0.5f, r) - r;
			Vector3 axis = t.rotation * (d == 0 ? Vector3.right : d == 1 ? Vector3.up : Vector3.forward);
			Vector3 c = t.TransformPoint(capsuleCenter);
			shape = Shape.Round(c - axis * half, c + axis * half, r);
			return true;
		}
	}

	// No meshes here: a mesh collider is the object's unit box, centred on the transform.
	public class MeshCollider : Collider {
		internal MeshCollider() { }
		internal override bool WorldShape(out Shape shape) {
			shape = Shape.Box(transform.position, transform.rotation, Abs(transform.lossyScale) * 0.5f);
			return true;
		}
	}

	public struct RaycastHit {
		internal Vector3 hitPoint, hitNormal;
		internal float hitDistance;
		internal Collider hitCollider;
		public Vector3 point { get { return hitPoint; } }
		public Vector3 normal { get { return hitNormal; } }
		public float distance { get { return hitDistance; } }
		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
	}

	// A collider's world shape: an oriented box, or a "round" shape (all points within radius of the segment a-b:
	// a sphere when a == b, else a capsule).
	internal struct Shape {
		internal bool isBox;
		internal Vector3 center, half, a, b;
		internal Quaternion rotation;
		internal float radius;

		internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 half) {
			return new Shape { isBox = true, center = center, rotation = Quaternion.Normalize(rotation), half = half, a = center, b = center };
		}
		internal static Shape Round(Vector3 a, Vector3 b, float radius) {
			return new Shape { isBox = false, center = (a + b) * 0.5f, rotation = Quaternion.identity, a = a, b = b, radius = radius };
		}

		// A sphere around the shape, for quick rejection.
		internal float BoundingRadius { get { return isBox ? half.magnitude : (b - a).magnitude * 0.5f + radius; } }

		internal Vector3 ToLocal(Vector3 p) { return Quaternion.Inverse(rotation) * (p - center); }

		// Distance from p to the shape (0 inside).
		internal float Distance(Vector3 p) {
			if (isBox) {
				Vector3 l = ToLocal(p);
				Vector3 c = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
				return (l - c).magnitude;
			}
			return Math.Max(0f, (p - Geometry.ClosestOnSegment(p, a, b)).magnitude - radius);
		}

		internal bool Overlaps(Shape o) {
			float reach = BoundingRadius + o.BoundingRadius;
			if ((o.center - center).sqrMagnitude > reach * reach * 1.0001f + 1e-6f) return false;
			if (isBox && o.isBox) return Geometry.BoxesOverlap(this, o);
			if (isBox) return Geometry.SegmentBoxDistance(o.a, o.b, this) <= o.radius;
			if (o.isBox) return Geometry.SegmentBoxDistance(a, b, o) <= radius;
			return Geometry.SegmentSegmentDistance(a, b, o.a, o.b) <= radius + o.radius;
		}

		// The first point where a ray from origin (dir normalized) enters the shape; a ray starting inside hits nothing.
		internal bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
			return isBox ? Geometry.RayBox(origin, dir, this, out distance, out normal) : Geometry.RayRound(origin, dir, a, b, radius, out distance, out normal);
		}
	}

	internal static class Geometry {
		internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b) {
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		// Closest points of two segments p1-q1 and p2-q2, by minimising over both parameters.
		internal static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2) {
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r);
			float s, t;
			const float eps = 1e-12f;
			if (a <= eps && e <= eps) { s = t = 0f; }
			else if (a <= eps) { s = 0f; t = Mathf.Clamp01(f / e); }
			else {
				float c = Vector3.Dot(d1, r);
				if (e <= eps) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else {
					float bb = Vector3.Dot(d1, d2), denom = a * e - bb * bb;
					s = denom > eps ? Mathf.Clamp01((bb * f - c * e) / denom) : 0f;
					t = (bb * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - c) / a); }
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
		}

		// The distance from a point on the segment to a convex box is convex along the segment: a ternary search finds its minimum.
		internal static float SegmentBoxDistance(Vector3 a, Vector3 b, Shape box) {
			Vector3 la = box.ToLocal(a), lb = box.ToLocal(b);
			Func<float, float> dist = t => {
				Vector3 p = la + (lb - la) * t;
				Vector3 c = new Vector3(Mathf.Clamp(p.x, -box.half.x, box.half.x), Mathf.Clamp(p.y, -box.half.y, box.half.y), Mathf.Clamp(p.z, -box.half.z, box.half.z));
				return (p - c).magnitude;
			};
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 60 && hi - lo > 1e-7f; i++) {
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (dist(m1) <= dist(m2)) hi = m2; else lo = m1;
			}
			return Math.Min(dist((lo + hi) * 0.5f), Math.Min(dist(0f), dist(1f)));
		}

		// Separating-axis test: the box faces and the cross products of their edges.
		internal static bool BoxesOverlap(Shape p, Shape q) {
			Vector3[] ax = { p.rotation * Vector3.right, p.rotation * Vector3.up, p.rotation * Vector3.forward };
			Vector3[] bx = { q.rotation * Vector3.right, q.rotation * Vector3.up, q.rotation * Vector3.forward };
			float[] ah = { p.half.x, p.half.y, p.half.z }, bh = { q.half.x, q.half.y, q.half.z };
			Vector3 d = q.center - p.center;
			var axes = new List<Vector3>(ax.Concat(bx));
			foreach (var u in ax) foreach (var v in bx) { Vector3 c = Vector3.Cross(u, v); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
			foreach (var l in axes) {
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++) { ra += ah[i] * Math.Abs(Vector3.Dot(ax[i], l)); rb += bh[i] * Math.Abs(Vector3.Dot(bx[i], l)); }
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb + 1e-5f) return false;
			}
			return true;
		}

		// Slab test in the box's own frame.
		internal static bool RayBox(Vector3 origin, Vector3 dir, Shape box, out float distance, out Vector3 normal) {
			distance = 0f; normal = Vector3.zero;
			Vector3 o = box.ToLocal(origin), d = Quaternion.Inverse(box.rotation) * dir;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { box.half.x, box.half.y, box.half.z };
			if (Math.Abs(oo[0]) <= hh[0] && Math.Abs(oo[1]) <= hh[1] && Math.Abs(oo[2]) <= hh[2]) return false;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(dd[i]) < 1e-12f) { if (Math.Abs(oo[i]) > hh[i]) return false; continue; }
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
				if (enter > tmin) { tmin = enter; axis = i; sign = dd[i] > 0 ? -1f : 1f; }
				if (exit < tmax) tmax = exit;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			Vector3 n = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
			distance = tmin; normal = box.rotation * n;
			return true;
		}

		// A ray against the points within radius of segment a-b: the cylinder's side and the two end spheres.
		internal static bool RayRound(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, float radius, out float distance, out Vector3 normal) {
			distance = 0f; normal = Vector3.zero;
			if ((origin - ClosestOnSegment(origin, a, b)).magnitude <= radius) return false;
			float best = float.PositiveInfinity, t;
			if (RaySphere(origin, dir, a, radius, out t)) best = Math.Min(best, t);
			if (RaySphere(origin, dir, b, radius, out t)) best = Math.Min(best, t);
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 1e-6f) {
				Vector3 u = ab / len, m = origin - a;
				Vector3 md = m - u * Vector3.Dot(m, u), ddir = dir - u * Vector3.Dot(dir, u);
				float A = ddir.sqrMagnitude, B = Vector3.Dot(md, ddir), C = md.sqrMagnitude - radius * radius;
				float disc = B * B - A * C;
				if (A > 1e-12f && disc >= 0f) {
					t = (-B - (float)Math.Sqrt(disc)) / A;
					float s = Vector3.Dot(m + dir * t, u);
					if (t >= 0f && s >= 0f && s <= len) best = Math.Min(best, t);
				}
			}
			if (float.IsPositiveInfinity(best)) return false;
			distance = best;
			Vector3 p = origin + dir * best;
			normal = (p - ClosestOnSegment(p, a, b)).normalized;
			return true;
		}

		static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 c, float r, out float t) {
			t = 0f;
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, dir), cc = m.sqrMagnitude - r * r;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}
	}

	public static class Physics {
		// Every layer but 2, "Ignore Raycast".
		internal const int DefaultRaycastLayers = ~(1 << 2);

		static IEnumerable<Collider> Colliders() {
			foreach (var go in Engine.AllObjects())
				if (go.activeInHierarchy)
					foreach (var c in go.components.ToList()) { var col = c as Collider; if (col != null && col.Queryable) yield return col; }
		}

		static bool InMask(Collider c, int layerMask) { int l = c.gameObject.layer; return l >= 0 && l < 32 && (layerMask & (1 << l)) != 0; }

		// All hits along the ray within maxDistance, nearest first.
		internal static List<RaycastHit> RaycastAllSorted(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero || maxDistance < 0f || float.IsNaN(maxDistance)) return hits;
			foreach (var c in Colliders()) {
				Shape s;
				if (!InMask(c, layerMask) || !c.WorldShape(out s)) continue;
				float d; Vector3 n;
				if (s.Raycast(origin, dir, out d, out n) && d <= maxDistance)
					hits.Add(new RaycastHit { hitPoint = origin + dir * d, hitNormal = n, hitDistance = d, hitCollider = c });
			}
			return hits.OrderBy(h => h.hitDistance).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			var hits = RaycastAllSorted(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			Vector3 d = end - start;
			return d.magnitude > 0f && RaycastAllSorted(start, d, d.magnitude, layerMask).Count > 0;
		}

		// Colliders touching or inside the sphere, nearest first.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			var found = new List<(Collider, float, float)>();
			foreach (var c in Colliders()) {
				Shape s;
				if (!InMask(c, layerMask) || !c.WorldShape(out s)) continue;
				float d = s.Distance(position);
				if (d <= radius) found.Add((c, d, (s.center - position).sqrMagnitude));
			}
			return found.OrderBy(f => f.Item2).ThenBy(f => f.Item3).Select(f => f.Item1).ToArray();
		}

		// Trigger pairs overlapping at the last check, in the order found.
		struct Pair { internal Collider a, b; }
		sealed class PairComparer : IEqualityComparer<Pair> {
			public bool Equals(Pair x, Pair y) { return ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b); }
			public int GetHashCode(Pair p) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.a) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.b); }
		}
		static List<Pair> touching = new List<Pair>();

		internal static void Reset() { touching = new List<Pair>(); }

		// Colliders on one object, or on an object and its descendant, count as one body and never trigger each other.
		static bool SameBody(GameObject x, GameObject y) {
			for (Transform t = y.transform; t != null; t = t.parent) if (t.gameObject == x) return true;
			for (Transform t = x.transform; t != null; t = t.parent) if (t.gameObject == y) return true;
			return false;
		}

		// Once a frame, after LateUpdate: OnTriggerExit for pairs that stopped overlapping (or were disabled or deactivated;
		// none when one was destroyed), then OnTriggerEnter for new pairs and OnTriggerStay for lasting ones, to both objects.
		internal static void UpdateTriggers() {
			var cols = new List<(Collider, Shape)>();
			foreach (var c in Colliders()) { Shape s; if (c.WorldShape(out s)) cols.Add((c, s)); }
			var now = new List<Pair>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider a = cols[i].Item1, b = cols[j].Item1;
					// Only the trigger flags are checked. In Unity a trigger message also needs a
					// Rigidbody on at least one of the two objects, while here any trigger
					// overlapping any other collider counts, even two static ones.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (SameBody(a.gameObject, b.gameObject)) continue;
					if (cols[i].Item2.Overlaps(cols[j].Item2)) now.Add(new Pair { a = a, b = b });
				}
			var cmp = new PairComparer();
			var before = new HashSet<Pair>(touching, cmp);
			var nowSet = new HashSet<Pair>(now, cmp);
			var ended = touching.Where(p => !nowSet.Contains(p)).ToList();
			touching = now;

			foreach (var p in ended) {
				if (Object.IsNull(p.a) || Object.IsNull(p.b) || p.a.gameObject.destroyed || p.b.gameObject.destroyed) continue;
				Send(p.a, p.b, "OnTriggerExit");
				Send(p.b, p.a, "OnTriggerExit");
			}
			foreach (var p in now) {
				// Here OnTriggerStay goes out once a frame; Unity sends it once per physics step,
				// so the number of calls in a frame can differ from Unity's.
				string message = before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(p.a, p.b, message);
				Send(p.b, p.a, message);
			}
		}

		// To every MonoBehaviour of the receiver's object, enabled or not, as Unity does.
		static void Send(Collider receiver, Collider other, string message) {
			if (Object.IsNull(receiver)) return;
			GameObject go = receiver.gameObject;
			if (go == null || go.destroyed || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToList())
				if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Messages.CallWithValue(c, message, other, true);
		}
	}
}

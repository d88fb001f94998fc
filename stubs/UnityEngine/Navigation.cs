// Stand-in for Unity's navigation (NavMeshAgent, NavMesh, OffMeshLink, NavMeshObstacle; UnityEngine), for running the game's
// scripts headless on .NET. No navmesh is baked: every path is the straight line from the agent to its destination.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath {
		internal Vector3[] points = new Vector3[0];
		internal NavMeshPathStatus pathStatus = NavMeshPathStatus.PathInvalid;
		public NavMeshPath() { }
		public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
		public NavMeshPathStatus status { get { return pathStatus; } }
	}

	public struct NavMeshHit {
		internal int hitMask;
		public int mask { get { return hitMask; } }
	}

	public static class NavMesh {
		public const int AllAreas = -1;

		// Area boxes the host registered (world min/max corners and the area mask they carry).
		static readonly List<(Vector3 min, Vector3 max, int mask)> areas = new List<(Vector3, Vector3, int)>();
		internal static void RegisterArea(Vector3 min, Vector3 max, int mask) { areas.Add((Vector3.Min(min, max), Vector3.Max(min, max), mask)); }
		internal static void Reset() { areas.Clear(); }

		// The straight path from source to target, always complete.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) {
			if (path == null) return false;
			path.points = new[] { sourcePosition, targetPosition };
			path.pathStatus = NavMeshPathStatus.PathComplete;
			return true;
		}

		// The position itself; its area is the registered box containing it (else the nearest within maxDistance) whose
		// mask is in areaMask, else area 0 (mask 1, "Walkable").
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			int mask = 1;
			float best = float.PositiveInfinity;
			foreach (var a in areas) {
				if ((a.mask & areaMask) == 0) continue;
				Vector3 c = Vector3.Max(a.min, Vector3.Min(a.max, sourcePosition));
				float d = (sourcePosition - c).magnitude;
				if (d <= maxDistance && d < best) { best = d; mask = a.mask; }
			}
			hit = new NavMeshHit { hitMask = mask };
			return true;
		}
	}

	// A link between two points the agent cannot walk between; the agent stops at its start until the script completes it.
	public sealed class OffMeshLink : Component {
		internal OffMeshLink() { }
		bool isActivated = true;
		Transform start, end;
		internal bool biDirectional = true;
		public Transform startTransform { get { return start; } internal set { start = value; } }
		public Transform endTransform { get { return end; } internal set { end = value; } }
		public bool activated { internal get { return isActivated; } set { isActivated = value; } }
	}

	public struct OffMeshLinkData {
		internal Vector3 start, end;
		internal OffMeshLink link;
		internal bool reversed;
		public Vector3 startPos { get { return start; } }
		public Vector3 endPos { get { return end; } }
		public OffMeshLink offMeshLink { get { return link; } }
	}

	public sealed class NavMeshObstacle : Behaviour { internal NavMeshObstacle() { } }

	// Walks straight to its destination at speed each frame and stops exactly on it; stops at an activated off-mesh link it
	// reaches until CompleteOffMeshLink. Warp, a disabled agent and ResetPath drop the path.
	public sealed class NavMeshAgent : Behaviour {
		internal NavMeshAgent() { }
		float agentSpeed = 3.5f;
		internal float radius = 0.5f, height = 2f;
		bool moveTransform = true, turnTransform = true;
		// The agent's own position, used while it does not move the transform (updatePosition false); otherwise the
		// transform's position is the agent's.
		Vector3 simulated;
		Vector3 target;
		bool hasTarget, stopped, wasEnabled = true;
		OffMeshLinkData link;
		bool onLink;

		internal Vector3 nextPosition { get { return moveTransform ? transform.position : simulated; } }
		void Place(Vector3 p) { simulated = p; if (moveTransform) transform.position = p; }

		internal bool isStopped { get { return stopped; } }
		bool Active { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

		public float speed { get { return agentSpeed; } set { agentSpeed = value; } }
		public Vector3 velocity { set { } }
		public bool updatePosition {
			set { if (value == moveTransform) return; if (!value) simulated = transform.position; moveTransform = value; }
		}
		public bool updateRotation { set { turnTransform = value; } }

		public bool pathPending { get { return false; } }
		public bool isOnNavMesh { get { return true; } }
		public bool hasPath { get { return Active && hasTarget; } }
		public bool isOnOffMeshLink { get { return Active && onLink; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return isOnOffMeshLink ? link : default(OffMeshLinkData); } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(nextPosition, target) : 0f; } }

		public NavMeshPath path {
			get {
				var p = new NavMeshPath();
				if (hasPath) { p.points = new[] { nextPosition, target }; p.pathStatus = NavMeshPathStatus.PathComplete; }
				return p;
			}
		}

		public bool SetDestination(Vector3 target) {
			if (!Active) return false;
			this.target = target; hasTarget = true;
			return true;
		}

		public bool SetPath(NavMeshPath path) {
			if (!Active || path == null || path.points.Length == 0) return false;
			target = path.points[path.points.Length - 1]; hasTarget = true;
			return true;
		}

		public void ResetPath() { hasTarget = false; }
		public void Stop() { stopped = true; }
		public void Resume() { stopped = false; }

		// Moves the agent and its transform, dropping its path and any link it was on.
		public bool Warp(Vector3 newPosition) {
			simulated = newPosition;
			transform.position = newPosition;
			hasTarget = false; onLink = false; link = default(OffMeshLinkData);
			return true;
		}

		// Leaves the link at its far end; the agent then goes on to its destination.
		public void CompleteOffMeshLink() {
			if (!onLink) return;
			Vector3 end = link.end;
			Transform far = link.link == null ? null : link.reversed ? link.link.startTransform : link.link.endTransform;
			if (far != null) end = far.position;
			onLink = false; link = default(OffMeshLinkData);
			Place(end);
		}

		internal override void EngineUpdate() {
			if (!enabled) {
				if (wasEnabled) { hasTarget = false; onLink = false; link = default(OffMeshLinkData); }
				wasEnabled = false;
				return;
			}
			wasEnabled = true;
			if (!hasTarget || stopped || onLink) return;
			float dt = Time.deltaTime;
			Vector3 from = nextPosition;
			Vector3 to = Vector3.MoveTowards(from, target, agentSpeed * dt);
			OffMeshLinkData reached;
			if (FindLink(from, to, out reached)) { to = reached.start; link = reached; onLink = true; }
			Place(to);
			Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
			if (turnTransform && flat.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.LookRotation(flat);
		}

		// The first activated link end that this step's move (from -> to) brings inside the agent's body (a cylinder of its
		// radius and height), entering it from outside. A link's start always counts; its end too (the link then taken
		// backwards) when it is two-way and its start is nearer the destination. A link end at the destination is not taken.
		bool FindLink(Vector3 from, Vector3 to, out OffMeshLinkData found) {
			found = default(OffMeshLinkData);
			float bestT = float.PositiveInfinity;
			foreach (var go in Engine.AllObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components) {
					var l = c as OffMeshLink;
					if (l == null || l.destroyed || !l.activated || l.startTransform == null || l.endTransform == null) continue;
					Vector3 s = l.startTransform.position, e = l.endTransform.position;
					TryEnd(from, to, s, e, l, false, ref bestT, ref found);
					if (l.biDirectional && Vector3.Distance(s, target) < Vector3.Distance(e, target)) TryEnd(from, to, e, s, l, true, ref bestT, ref found);
				}
			}
			return found.link != null;
		}

		bool Touches(Vector3 body, Vector3 point) {
			float dx = point.x - body.x, dz = point.z - body.z;
			return dx * dx + dz * dz <= radius * radius && Math.Abs(point.y - body.y) <= height;
		}

		void TryEnd(Vector3 from, Vector3 to, Vector3 enter, Vector3 leave, OffMeshLink l, bool reversed, ref float bestT, ref OffMeshLinkData found) {
			if (Touches(from, enter) || Touches(target, enter)) return;
			Vector3 d = to - from, flat = new Vector3(d.x, 0f, d.z);
			float t = flat.sqrMagnitude > 1e-12f ? Vector3.Dot(enter - from, flat) / flat.sqrMagnitude
				: d.sqrMagnitude > 1e-12f ? Vector3.Dot(enter - from, d) / d.sqrMagnitude : 0f;
			t = Mathf.Clamp01(t);
			if (!Touches(from + d * t, enter) || t >= bestT) return;
			bestT = t;
			found = new OffMeshLinkData { start = enter, end = leave, link = l, reversed = reversed };
		}
	}
}

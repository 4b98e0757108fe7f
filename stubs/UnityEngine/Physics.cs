// Stand-in for the Unity engine: a plain physics world, written from how the scripts call it.
// Rigidbodies integrate velocity and spin each fixed step; colliders are boxes, spheres and
// Y-axis capsules (transform scale is not applied); casts march along signed distances; overlaps
// are pushed apart along the contact normal and reported as collision and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Physics.Simulate runs each step in a fixed order: it integrates each active non-kinematic
	/// body once, makes four passes over solid pairs that push the bodies apart and stop them
	/// closing, and then compares this step's touching and overlapping pairs with the previous
	/// step's sets to choose which messages to send. Reset empties those sets and the ignored
	/// pairs. Casts and contacts both rely on each collider's Distance and Core, and Deepest works
	/// out each pair's contact.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public enum CollisionDetectionMode { Discrete, Continuous }

	public enum QueryTriggerInteraction { UseGlobal, Ignore }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float drag;
		public float angularDrag = 0.05f;
		/// <summary>
		/// This stays at the local origin unless it is set; Unity instead works the centre of mass
		/// out from the attached colliders.
		/// </summary>
		public Vector3 centerOfMass;
		/// <summary>
		/// No step reads this mode, so fast bodies are never swept, unlike Unity's continuous
		/// modes.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode;
		const float max_angular_velocity = 7f;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// The transform moves at once, whereas Unity applies the move during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		/// <summary>
		/// No body ever sleeps in this stub, so waking it does nothing.
		/// </summary>
		public void WakeUp() { }

		// The body has unit mass and a plain unit inertia; forces last one fixed step.
		static Vector3 Change(Vector3 f, ForceMode mode)
		{
			return mode == ForceMode.Force || mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f;
		}

		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += Change(torque, mode);
			// The spin is capped only here, when torque is added; Unity also caps it during
			// simulation through maxAngularVelocity.
			if (angularVelocity.magnitude > max_angular_velocity) angularVelocity = angularVelocity.normalized * max_angular_velocity;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 point, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(point - transform.TransformPoint(centerOfMass), force), mode);
		}

		internal Vector3 Offset(Vector3 point) { return point - transform.TransformPoint(centerOfMass); }

		internal Vector3 Point_Velocity(Vector3 point) { return velocity + Vector3.Cross(angularVelocity, Offset(point)); }

		// How much the point's speed along n changes for a unit impulse along n.
		internal float Response(Vector3 point, Vector3 n)
		{
			return 1f + (freezeRotation ? 0f : Vector3.Cross(Offset(point), n).sqrMagnitude);
		}

		internal void Apply_Impulse(Vector3 point, Vector3 impulse)
		{
			velocity += impulse;
			if (!freezeRotation) angularVelocity += Vector3.Cross(Offset(point), impulse);
		}

		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity = freezeRotation ? Vector3.zero : angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
			transform.position += velocity * dt;
			if (angularVelocity == Vector3.zero) return;
			Vector3 pivot = transform.TransformPoint(centerOfMass);
			Quaternion turn = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity);
			transform.rotation = turn * transform.rotation;
			transform.position = pivot + turn * (transform.position - pivot);
		}
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}

		public abstract Bounds bounds { get; }

		// Signed distance from p to the surface, negative inside, and the outward normal there.
		internal abstract float Distance(Vector3 p, out Vector3 normal);

		// The normal a ray gets where it meets the surface near p.
		internal virtual Vector3 Ray_Normal(Vector3 p, Vector3 normal) { return normal; }

		// Spheres and capsules: the segment whose points lie radius inside the surface.
		internal virtual bool Core(out Vector3 a, out Vector3 b, out float radius)
		{
			a = b = Vector3.zero;
			radius = 0f;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			return Physics.Cast(this, ray.origin, ray.direction, 0f, maxDistance, out hit);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 h = size * 0.5f;
				Vector3 x = r * new Vector3(h.x, 0, 0), y = r * new Vector3(0, h.y, 0), z = r * new Vector3(0, 0, h.z);
				Vector3 e = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
				return new Bounds(transform.TransformPoint(center), e * 2f);
			}
		}

		// The offset from the centre in the box's axes, and how far outside each face's slab it is.
		void Local(Vector3 p, out Vector3 l, out Vector3 q)
		{
			l = transform.InverseTransformPoint(p) - center;
			Vector3 h = size * 0.5f;
			q = new Vector3(Mathf.Abs(l.x) - h.x, Mathf.Abs(l.y) - h.y, Mathf.Abs(l.z) - h.z);
		}

		// The face whose slab the point is farthest outside of (or least inside).
		Vector3 Face(Vector3 l, Vector3 q)
		{
			if (q.x >= q.y && q.x >= q.z) return transform.rotation * new Vector3(Mathf.Sign(l.x), 0, 0);
			if (q.y >= q.z) return transform.rotation * new Vector3(0, Mathf.Sign(l.y), 0);
			return transform.rotation * new Vector3(0, 0, Mathf.Sign(l.z));
		}

		internal override float Distance(Vector3 p, out Vector3 normal)
		{
			Local(p, out Vector3 l, out Vector3 q);
			if (q.x <= 0f && q.y <= 0f && q.z <= 0f)
			{
				normal = Face(l, q);
				return Mathf.Max(q.x, Mathf.Max(q.y, q.z));
			}
			Vector3 h = size * 0.5f;
			Vector3 outside = l - new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			normal = transform.rotation * outside.normalized;
			return outside.magnitude;
		}

		// A ray meets a face, even at an edge where the distance's normal is rounded.
		internal override Vector3 Ray_Normal(Vector3 p, Vector3 normal)
		{
			Local(p, out Vector3 l, out Vector3 q);
			return Face(l, q);
		}

		internal Vector3[] Corners()
		{
			var corners = new Vector3[8];
			Vector3 h = size * 0.5f;
			for (int i = 0; i < 8; i++)
				corners[i] = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
			return corners;
		}
	}

	public abstract class Rounded_Collider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Core(out Vector3 a, out Vector3 b, out float r);
				Vector3 min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - Vector3.one * r;
				Vector3 max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + Vector3.one * r;
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal override float Distance(Vector3 p, out Vector3 normal)
		{
			Core(out Vector3 a, out Vector3 b, out float r);
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
			Vector3 off = p - (a + ab * t);
			normal = off.sqrMagnitude < 1e-12f ? transform.up : off.normalized;
			return off.magnitude - r;
		}
	}

	public class SphereCollider : Rounded_Collider
	{
		internal override bool Core(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center);
			r = radius;
			return true;
		}
	}

	public class CapsuleCollider : Rounded_Collider
	{
		public float height = 2f;

		internal override bool Core(out Vector3 a, out Vector3 b, out float r)
		{
			r = radius;
			float half = Mathf.Max(height * 0.5f - radius, 0f);
			a = transform.TransformPoint(center + Vector3.up * half);
			b = transform.TransformPoint(center - Vector3.up * half);
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider otherCollider;
		internal float depth;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float contact_offset = 0.01f;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
			overlapping.Clear();
		}

		public static void IgnoreCollision(Collider a, Collider b)
		{
			ignored.Add((a, b));
			ignored.Add((b, a));
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject g in Player_Loop.objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Collider col && !c.is_destroyed) list.Add(col);
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Raycast(origin, direction, out hit, maxDistance, ~4, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			return SphereCast(origin, 0f, direction, out hit, maxDistance, layerMask, query);
		}

		// The nearest hit; colliders the cast starts inside are not hit.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			hit = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
				if (Cast(c, origin, direction, radius, maxDistance, out RaycastHit h) && (!found || h.distance < hit.distance))
				{
					hit = h;
					found = true;
				}
			}
			return found;
		}

		internal static bool Cast(Collider c, Vector3 origin, Vector3 direction, float radius, float max, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			direction = direction.normalized;
			float t = 0f;
			for (int i = 0; i < 256 && t <= max; i++)
			{
				float d = c.Distance(origin + direction * t, out Vector3 n) - radius;
				if (d < 0f && i == 0) return false;
				if (d < 1e-4f)
				{
					Vector3 point = origin + direction * t - n * (d + radius);
					if (radius == 0f) n = c.Ray_Normal(point, n);
					hit = new RaycastHit { point = point, normal = n, distance = t, collider = c };
					return true;
				}
				t += d;
			}
			return false;
		}

		// Where a and b touch: the point on b, the normal out of b toward a, and how deep a sinks
		// in (below zero: the gap between them).
		static ContactPoint Deepest(Collider a, Collider b)
		{
			if (a.Core(out Vector3 p, out Vector3 q, out float r))
			{
				// The distance to b is convex along a's core, so a golden-section search finds its least.
				float lo = 0f, hi = 1f;
				for (int i = 0; i < 40 && (q - p).sqrMagnitude > 1e-10f; i++)
				{
					float m1 = hi - (hi - lo) * 0.618034f, m2 = lo + (hi - lo) * 0.618034f;
					if (b.Distance(p + (q - p) * m1, out _) < b.Distance(p + (q - p) * m2, out _)) hi = m2; else lo = m1;
				}
				Vector3 at = p + (q - p) * ((lo + hi) * 0.5f);
				float d = b.Distance(at, out Vector3 n);
				return new ContactPoint { point = at - n * d, normal = n, depth = r - d, otherCollider = b };
			}
			if (b.Core(out _, out _, out _))
			{
				ContactPoint c = Deepest(b, a);
				return new ContactPoint { point = c.point, normal = -c.normal, depth = c.depth, otherCollider = b };
			}
			var deepest = new ContactPoint { depth = float.NegativeInfinity, otherCollider = b };
			foreach (Vector3 corner in ((BoxCollider)a).Corners())
			{
				float d = b.Distance(corner, out Vector3 n);
				if (-d > deepest.depth) { deepest.depth = -d; deepest.normal = n; deepest.point = corner - n * d; }
			}
			foreach (Vector3 corner in ((BoxCollider)b).Corners())
			{
				float d = a.Distance(corner, out Vector3 n);
				if (-d > deepest.depth) { deepest.depth = -d; deepest.normal = -n; deepest.point = corner; }
			}
			return deepest;
		}

		static Rigidbody Dynamic(Collider c)
		{
			Rigidbody r = c.attachedRigidbody;
			return r && !r.isKinematic ? r : null;
		}

		static bool Near(Collider a, Collider b)
		{
			Bounds x = a.bounds, y = b.bounds;
			Vector3 gap = x.center - y.center;
			Vector3 reach = x.extents + y.extents + Vector3.one * (2f * contact_offset);
			return Mathf.Abs(gap.x) <= reach.x && Mathf.Abs(gap.y) <= reach.y && Mathf.Abs(gap.z) <= reach.z;
		}

		internal static void Simulate(float dt)
		{
			List<Collider> colliders = Colliders();
			var bodies = new HashSet<Rigidbody>();
			foreach (GameObject g in Player_Loop.objects.ToArray())
				if (g.activeInHierarchy && g.GetComponent<Rigidbody>() is Rigidbody r && !r.isKinematic && bodies.Add(r)) r.Integrate(dt);

			// Solid pairs are pushed apart, and an impulse at the contact stops them closing. A later
			// pass may take back what a pair pushed and gave before, so that a body pressed between
			// two colliders comes to rest against both rather than pushed off one by the other.
			var given = new Dictionary<(Collider, Collider), (float push, float impulse)>();
			for (int pass = 0; pass < 4; pass++)
				for (int i = 0; i < colliders.Count; i++)
					for (int j = i + 1; j < colliders.Count; j++)
					{
						Collider a = colliders[i], b = colliders[j];
						Rigidbody ra = Dynamic(a), rb = Dynamic(b);
						bool before = given.TryGetValue((a, b), out var total);
						if (a.isTrigger || b.isTrigger || ra == null && rb == null || Excluded(a, b) || !before && !Near(a, b)) continue;
						ContactPoint c = Deepest(a, b);
						float push = Mathf.Max(c.depth, -total.push);
						if (!before && push <= 0f) continue;
						float share = ra != null && rb != null ? 0.5f : 1f;
						if (ra != null) ra.transform.position += c.normal * push * share;
						if (rb != null) rb.transform.position -= c.normal * push * share;
						Vector3 va = ra != null ? ra.Point_Velocity(c.point) : Vector3.zero, vb = rb != null ? rb.Point_Velocity(c.point) : Vector3.zero;
						float closing = Vector3.Dot(va - vb, c.normal);
						float impulse = -closing / ((ra != null ? ra.Response(c.point, c.normal) : 0f) + (rb != null ? rb.Response(c.point, c.normal) : 0f));
						// Apart, the pair gives nothing; touching, it stops the closing.
						impulse = c.depth - push > -contact_offset ? Mathf.Max(impulse, -total.impulse) : -total.impulse;
						if (ra != null) ra.Apply_Impulse(c.point, c.normal * impulse);
						if (rb != null) rb.Apply_Impulse(c.point, -c.normal * impulse);
						given[(a, b)] = (total.push + push, total.impulse + impulse);
					}

			var now_touching = new HashSet<(Collider, Collider)>();
			var now_overlapping = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (Excluded(a, b) || !a.attachedRigidbody && !b.attachedRigidbody || !Near(a, b)) continue;
					ContactPoint c = Deepest(a, b);
					if (a.isTrigger || b.isTrigger)
					{
						if (c.depth <= 0f) continue;
						now_overlapping.Add((a, b));
						if (!overlapping.Contains((a, b))) Trigger_Message("OnTriggerEnter", a, b);
					}
					else if (c.depth > -contact_offset && (Dynamic(a) || Dynamic(b)))
					{
						now_touching.Add((a, b));
						string message = touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
						Collision_Message(message, a, b, c);
						Collision_Message(message, b, a, new ContactPoint { point = c.point, normal = -c.normal, depth = c.depth, otherCollider = a });
					}
				}
			foreach ((Collider a, Collider b) in overlapping)
				if (!now_overlapping.Contains((a, b)) && a && b) Trigger_Message("OnTriggerExit", a, b);
			// Pairs that stop touching are dropped without a message: this stub never sends
			// OnCollisionExit or OnTriggerStay, both of which Unity sends.
			touching = now_touching;
			overlapping = now_overlapping;
		}

		// Pairs that never touch: ignored ones, and colliders of one rigidbody.
		static bool Excluded(Collider a, Collider b)
		{
			Rigidbody r = a.attachedRigidbody;
			return ignored.Contains((a, b)) || r != null && r == b.attachedRigidbody;
		}

		static void Trigger_Message(string message, Collider a, Collider b)
		{
			Send(a, message, b);
			Send(b, message, a);
		}

		// The collider's object gets the message, and its rigidbody's object when that is another.
		static void Send(Collider to, string message, object argument)
		{
			var targets = new List<GameObject> { to.gameObject };
			Rigidbody r = to.attachedRigidbody;
			if (r && r.gameObject != to.gameObject) targets.Add(r.gameObject);
			foreach (GameObject g in targets)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour m && m.awoken && g.activeInHierarchy) Player_Loop.Call(m, message, argument);
		}

		static void Collision_Message(string message, Collider self, Collider other, ContactPoint contact)
		{
			Rigidbody r = self.attachedRigidbody, o = other.attachedRigidbody;
			var collision = new Collision
			{
				contacts = new[] { contact },
				relativeVelocity = (o ? o.velocity : Vector3.zero) - (r ? r.velocity : Vector3.zero)
			};
			Send(self, message, collision);
		}
	}
}

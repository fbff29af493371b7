// Stands in for the Unity engine's physics, plainly: bodies under gravity, forces and drag, box
// colliders seen as world boxes round their rotated extents, pushed apart along the axis of least
// overlap, with collision and trigger messages. As in Unity, a pair needs a Rigidbody on one side.
// A FixedJoint makes a child body a rigid part of its parent body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	/// <summary>
	/// Empty in this stub, and contacts here stop two boxes' approach with no friction and no
	/// bounce, whereas in Unity a collider's material sets friction and bounciness.
	/// </summary>
	public class PhysicMaterial : Object { }

	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}

	/// <summary>Holds its body, a child of connectedBody, rigidly in place: the body moves as a part
	/// of connectedBody (its forces push and turn that body, its contacts move it), and the two do
	/// not collide.</summary>
	public class FixedJoint : Joint { }

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f;
		/// <summary>
		/// centerOfMass is not read anywhere in this stub, so bodies turn about the transform's
		/// position; in Unity it sets the point the body turns about and forces act around.
		/// </summary>
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool isKinematic;
		/// <summary>
		/// Stored but never read here: the transform moves only in whole physics steps, while in
		/// Unity Interpolate or Extrapolate smooths the transform between steps.
		/// </summary>
		public RigidbodyInterpolation interpolation;
		Vector3 dv, dw;

		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			dv += mode switch
			{
				ForceMode.Force => force * (Time.fixedDeltaTime / mass),
				ForceMode.Impulse => force / mass,
				_ => force,
			};
		}

		/// <summary>Over the inertia of a box of this mass and the body's collider size.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			Vector3 s = GetComponent<BoxCollider>()?.size ?? new Vector3(1, 1, 1);
			Vector3 t = transform.InverseTransformDirection(torque);
			float k = mode == ForceMode.Force ? Time.fixedDeltaTime : 1;
			var local = new Vector3(t.x / (s.y * s.y + s.z * s.z), t.y / (s.x * s.x + s.z * s.z), t.z / (s.x * s.x + s.y * s.y)) * (12 * k / mass);
			dw += transform.TransformDirection(local);
		}
		public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));

		/// <summary>The body that a FixedJoint holds this one to, or null.</summary>
		internal Rigidbody holder => GetComponent<FixedJoint>() is FixedJoint j && j.connectedBody && j.connectedBody.gameObject.activeInHierarchy ? j.connectedBody : null;

		/// <summary>A held body hands its forces to its holder, at its own position.</summary>
		internal void PassOn()
		{
			if (holder is not Rigidbody h) return;
			Vector3 p = dv * mass;
			h.AddForce(p, ForceMode.Impulse);
			h.AddTorque(Vector3.Cross(transform.position - h.transform.position, p), ForceMode.Impulse);
			dv = dw = Vector3.zero;
		}

		/// <summary>A held body moves with its holder: it takes the velocity of its point of it.</summary>
		internal void Follow()
		{
			if (holder is not Rigidbody h) return;
			velocity = h.velocity + Vector3.Cross(h.angularVelocity, transform.position - h.transform.position);
			angularVelocity = h.angularVelocity;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic || holder) { dv = dw = Vector3.zero; return; }
			velocity += Physics.gravity * dt + dv;
			angularVelocity += dw;
			dv = dw = Vector3.zero;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f) transform.rotation = (Quaternion.AngleAxis(w * dt * 180 / (float)Math.PI, angularVelocity) * transform.rotation).Normalized();
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		internal Vector3 min, max;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody rb && rb) return rb;
				return null;
			}
		}
		internal virtual void Bounds() { min = max = transform.position; }
		internal bool Active => enabled && !destroyed && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override void Bounds()
		{
			Vector3 c = transform.TransformPoint(center), l = transform.lossyScale, h = new Vector3(size.x * l.x, size.y * l.y, size.z * l.z) * 0.5f;
			Vector3 ex = transform.right * h.x, ey = transform.up * h.y, ez = transform.forward * h.z;
			var e = new Vector3(Math.Abs(ex.x) + Math.Abs(ey.x) + Math.Abs(ez.x), Math.Abs(ex.y) + Math.Abs(ey.y) + Math.Abs(ez.y), Math.Abs(ex.z) + Math.Abs(ey.z) + Math.Abs(ez.z));
			min = c - e; max = c + e;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
		const float skin = 0.01f;

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignoredLayers[a, b] = ignoredLayers[b, a] = ignore; }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (ignore) { ignoredPairs.Add((a, b)); ignoredPairs.Add((b, a)); }
			else { ignoredPairs.Remove((a, b)); ignoredPairs.Remove((b, a)); }
		}

		internal static void Clear() { colliders.Clear(); bodies.Clear(); ignoredPairs.Clear(); touching.Clear(); Array.Clear(ignoredLayers); }

		static List<Collider> ActiveColliders()
		{
			var list = colliders.Where(c => c.Active).ToList();
			foreach (var c in list) c.Bounds();
			return list;
		}

		static bool Ignored(Collider a, Collider b) => ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignoredPairs.Contains((a, b));

		internal static void Step(float dt)
		{
			var moving = bodies.Where(rb => !rb.destroyed && rb.gameObject.activeInHierarchy).ToList();
			foreach (var rb in moving) rb.PassOn();
			foreach (var rb in moving) rb.Integrate(dt);
			var list = ActiveColliders();
			var body = list.ToDictionary(c => c, c => c.attachedRigidbody is Rigidbody r ? r.holder ?? r : null);
			list.Sort((a, b) => a.min.x != b.min.x ? a.min.x.CompareTo(b.min.x) : a.id.CompareTo(b.id));
			var now = new Dictionary<(Collider, Collider), bool>();
			var events = new List<(Collider, Collider, bool, Vector3)>();
			for (int i = 0; i < list.Count; i++)
				for (int j = i + 1; j < list.Count && list[j].min.x <= list[i].max.x + skin; j++)
				{
					Collider a = list[i], b = list[j];
					Rigidbody ra = body[a], rb = body[b];
					if ((ra == null && rb == null) || ra == rb || Ignored(a, b)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					a.Bounds(); b.Bounds();
					float gap = trigger ? 0 : skin;
					if (a.min.x > b.max.x + gap || b.min.x > a.max.x + gap || a.min.y > b.max.y + gap || b.min.y > a.max.y + gap || a.min.z > b.max.z + gap || b.min.z > a.max.z + gap) continue;
					if (trigger && (a.min.x >= b.max.x || b.min.x >= a.max.x || a.min.y >= b.max.y || b.min.y >= a.max.y || a.min.z >= b.max.z || b.min.z >= a.max.z)) continue;
					var key = a.id < b.id ? (a, b) : (b, a);
					now[key] = trigger;
					// As Unity reports it: the other body's velocity relative to this one (a falling ball sees it upward).
					Vector3 rel = (rb ? rb.velocity : Vector3.zero) - (ra ? ra.velocity : Vector3.zero);
					if (!trigger) Resolve(a, b, ra, rb);
					events.Add((key.Item1, key.Item2, trigger, key.Item1 == a ? rel : -rel));
				}
			foreach (var (a, b, trigger, rel) in events)
				Send(a, b, trigger, touching.ContainsKey((a, b)) ? "Stay" : "Enter", rel);
			foreach (var old in touching)
				if (!now.ContainsKey(old.Key) && old.Key.Item1.Active && old.Key.Item2.Active)
					Send(old.Key.Item1, old.Key.Item2, old.Value, "Exit", Vector3.zero);
			touching = now;
			foreach (var rb in moving) rb.Follow();
		}

		static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

		static void Resolve(Collider a, Collider b, Rigidbody ra, Rigidbody rb)
		{
			float[] over = { a.max.x - b.min.x, b.max.x - a.min.x, a.max.y - b.min.y, b.max.y - a.min.y, a.max.z - b.min.z, b.max.z - a.min.z };
			int k = 0;
			for (int i = 1; i < 6; i++) if (over[i] < over[k]) k = i;
			var axis = k < 2 ? Vector3.right : k < 4 ? Vector3.up : Vector3.forward;
			Vector3 n = k % 2 == 0 ? -axis : axis; // from b to a
			float depth = Math.Max(over[k], 0);
			float ia = Dynamic(ra) ? 1 / ra.mass : 0, ib = Dynamic(rb) ? 1 / rb.mass : 0;
			if (ia + ib == 0) return;
			if (ia > 0) ra.transform.position += n * (depth * ia / (ia + ib));
			if (ib > 0) rb.transform.position -= n * (depth * ib / (ia + ib));
			float vn = Vector3.Dot((ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero), n);
			if (vn >= 0) return;
			float j = -vn / (ia + ib);
			if (ia > 0) ra.velocity += n * (j * ia);
			if (ib > 0) rb.velocity -= n * (j * ib);
		}

		static void Send(Collider a, Collider b, bool trigger, string phase, Vector3 rel)
		{
			if (!a.Active || !b.Active) return;
			To(a, b, trigger, phase, rel);
			if (a.Active && b.Active) To(b, a, trigger, phase, -rel);
		}

		static void To(Collider self, Collider other, bool trigger, string phase, Vector3 rel)
		{
			object arg = trigger ? other : new Collision { gameObject = other.gameObject, collider = other, relativeVelocity = rel };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Messages.SendAll(self.gameObject, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Messages.SendAll(rb.gameObject, message, arg);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
				(new Vector3(Mathf.Clamp(position.x, c.min.x, c.max.x), Mathf.Clamp(position.y, c.min.y, c.max.y), Mathf.Clamp(position.z, c.min.z, c.max.z)) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>The nearest box the ray enters within maxDistance; a box it starts in is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (var c in ActiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float near = 0, far = float.MaxValue;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, v = i == 0 ? d.x : i == 1 ? d.y : d.z;
					float lo = i == 0 ? c.min.x : i == 1 ? c.min.y : c.min.z, hi = i == 0 ? c.max.x : i == 1 ? c.max.y : c.max.z;
					if (Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					miss = near > far;
				}
				if (miss || near <= 0 || near > best) continue;
				best = near; found = true;
				hitInfo = new RaycastHit { distance = near, collider = c };
			}
			return found;
		}
	}
}

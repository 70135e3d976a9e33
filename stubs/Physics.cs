// Stand-in for UnityEngine's physics (Rigidbody, colliders, CharacterController, Physics.Raycast): the Unity engine is not available here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float drag, angularDrag = 0.05f, mass = 1;
		public bool useGravity = true, isKinematic, freezeRotation;
		[NonSerialized] internal Vector3? moveTo;

		public void MovePosition(Vector3 p) { moveTo = p; }
		public void AddTorque(Vector3 t)
		{
			angularVelocity += t / mass * Time.fixedDeltaTime;
			if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
		}
		public bool SweepTest(Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Physics.Sweep(this, direction.normalized, maxDistance, out hit);
		}
	}

	public class Collider : Component
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		bool _enabled = true;
		public bool isTrigger;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
		// world AABB of an oriented box
		internal Bounds Box(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			Vector3 e = Vector3.Scale(t.lossyScale, size) * 0.5f;
			Vector3 ext = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
			return new Bounds(t.TransformPoint(center), ext * 2);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return Box(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public Vector3 velocity;
		public override Bounds bounds { get { return Box(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2)); } }
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = motion / Time.fixedDeltaTime;
			return CollisionFlags.None;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Rigidbody rigidbody;
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		static List<Collider> Colliders(bool triggers)
		{
			List<Collider> r = new List<Collider>();
			foreach (GameObject g in World.objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.comps)
				{
					Collider col = c as Collider;
					if (col != null && !col.destroyed && col.enabled && (triggers || !col.isTrigger)) r.Add(col);
				}
			}
			return r;
		}

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (GameObject g in World.objects.ToArray())
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray())
				{
					Rigidbody rb = c as Rigidbody;
					if (rb == null || rb.destroyed) continue;
					if (rb.moveTo != null) { rb.transform.position = rb.moveTo.Value; rb.moveTo = null; }
					if (rb.isKinematic) continue;
					if (rb.useGravity) rb.velocity += gravity * dt;
					rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
					rb.transform.position += rb.velocity * dt;
					if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0)
					{
						rb.angularVelocity *= Math.Max(0, 1 - rb.angularDrag * dt);
						Vector3 w = rb.angularVelocity;
						rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
					}
				}
			}
			Contacts();
		}

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				float r = sa.WorldRadius + sb.WorldRadius;
				return (sa.bounds.center - sb.bounds.center).sqrMagnitude <= r * r;
			}
			if (sa != null || sb != null)
			{
				SphereCollider s = sa ?? sb;
				Bounds box = (sa != null ? b : a).bounds, sbnd = s.bounds;
				Vector3 c = sbnd.center, mn = box.min, mx = box.max;
				Vector3 p = new Vector3(Mathf.Clamp(c.x, mn.x, mx.x), Mathf.Clamp(c.y, mn.y, mx.y), Mathf.Clamp(c.z, mn.z, mx.z));
				float r = s.WorldRadius;
				return (p - c).sqrMagnitude <= r * r;
			}
			return a.bounds.Intersects(b.bounds);
		}

		static void Contacts()
		{
			List<Collider> cols = Colliders(true);
			int n = cols.Count;
			Rigidbody[] rbs = new Rigidbody[n];
			Bounds[] bs = new Bounds[n];
			for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; bs[i] = cols[i].bounds; }
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			List<(Collider, Collider)> enter = new List<(Collider, Collider)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (a._go == (object)b._go) continue;
					if (rbs[i] == null && rbs[j] == null && !(a is CharacterController) && !(b is CharacterController)) continue;
					if (rbs[i] != null && (object)rbs[i] == rbs[j]) continue;
					if (!bs[i].Intersects(bs[j]) || !Overlap(a, b)) continue;
					var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
					now.Add(key);
					if (!touching.Contains(key)) enter.Add((a, b));
				}
			touching = now;
			foreach (var p in enter)
			{
				Collider a = p.Item1, b = p.Item2;
				if (a.destroyed || b.destroyed) continue;
				if (a.isTrigger || b.isTrigger)
				{
					Deliver(a, "OnTriggerEnter", b);
					Deliver(b, "OnTriggerEnter", a);
				}
				else
				{
					Deliver(a, "OnCollisionEnter", Hit(b));
					Deliver(b, "OnCollisionEnter", Hit(a));
				}
			}
		}

		static Collision Hit(Collider other)
		{
			Collision c = new Collision();
			c.collider = other;
			c.rigidbody = other.attachedRigidbody;
			c.gameObject = c.rigidbody != null ? c.rigidbody._go : other._go;
			return c;
		}

		static void Deliver(Collider to, string method, object arg)
		{
			World.Send(to._go, method, arg);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb._go != (object)to._go) World.Send(rb._go, method, arg);
		}

		// ray against a box; returns entry distance, or -1 when missed or when the origin is inside
		static float RayBox(Vector3 o, Vector3 d, Bounds b)
		{
			Vector3 mn = b.min, mx = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				if (Math.Abs(d[k]) < 1e-8f)
				{
					if (o[k] < mn[k] || o[k] > mx[k]) return -1;
					continue;
				}
				float t1 = (mn[k] - o[k]) / d[k], t2 = (mx[k] - o[k]) / d[k];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < tmin || tmin < 0) return -1;
			return tmin;
		}

		static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r;
			if (cc <= 0) return -1;
			float disc = b * b - cc;
			if (b > 0 || disc < 0) return -1;
			return -b - (float)Math.Sqrt(disc);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			if (layerMask == 0) return false;
			float best = float.PositiveInfinity;
			foreach (Collider c in Colliders(false))
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				SphereCollider s = c as SphereCollider;
				float t = s != null ? RaySphere(ray.origin, ray.direction, s.bounds.center, s.WorldRadius) : RayBox(ray.origin, ray.direction, c.bounds);
				if (t >= 0 && t <= maxDistance && t < best)
				{
					best = t;
					hit.distance = t;
					hit.point = ray.GetPoint(t);
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}

		internal static bool Sweep(Rigidbody rb, Vector3 dir, float dist, out RaycastHit hit)
		{
			hit = new RaycastHit();
			List<Collider> all = Colliders(false), own = new List<Collider>(), others = new List<Collider>();
			foreach (Collider c in all)
				if (c.attachedRigidbody == (object)rb) own.Add(c); else others.Add(c);
			float best = float.PositiveInfinity;
			foreach (Collider c in own)
			{
				Bounds b = c.bounds;
				foreach (Collider o in others)
				{
					Bounds ob = o.bounds;
					Bounds grown = new Bounds(ob.center, ob.size + b.size);
					float t = RayBox(b.center, dir, grown);
					if (t >= 0 && t <= dist && t < best)
					{
						best = t;
						hit.distance = t;
						hit.collider = o;
						hit.point = b.center + dir * t;
					}
				}
			}
			return hit.collider != null;
		}
	}
}

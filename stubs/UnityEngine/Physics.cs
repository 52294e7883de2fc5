// Stand-in for Unity's physics: colliders are world boxes; raycasts, rigidbodies and contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct LayerMask
	{
		public static int NameToLayer(string name)
		{
			switch (name)
			{
				case "Default": return 0;
				case "Zombie": return 8;
				case "Hostage": return 9;
				case "Interactive": return 10;
				case "InteractionIcon": return 11;
				default: return -1;
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform => collider.transform;
	}

	public struct ContactPoint { public Vector3 point, normal; }

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public abstract Bounds bounds { get; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 min = Vector3.one * float.MaxValue, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1) * 2 - Vector3.one;
					Vector3 p = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, corner));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic;
		Vector3 _acc, _dv, _angAcc, _dw;

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { Add(ref _acc, ref _dv, f, mode); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { Add(ref _angAcc, ref _dw, t, mode); }
		public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode = ForceMode.Force)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(pos - transform.position, f), mode);
		}
		// Torques use the mass as the moment of inertia.
		void Add(ref Vector3 acc, ref Vector3 dv, Vector3 f, ForceMode mode)
		{
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) f /= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acc += f; else dv += f;
		}

		// Only the yaw (y) part of the angular velocity is kept, as if x and z rotation were frozen.
		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity = (velocity + _acc * dt + _dv) * Mathf.Clamp01(1 - drag * dt);
				float yaw = (angularVelocity.y + _angAcc.y * dt + _dw.y) * Mathf.Clamp01(1 - angularDrag * dt);
				angularVelocity = new Vector3(0, Mathf.Clamp(yaw, -7, 7), 0);
				transform.position += velocity * dt;
				transform.rotation = Quaternion.AngleAxis(angularVelocity.y * Mathf.Rad2Deg * dt, Vector3.up) * transform.rotation;
			}
			_acc = _dv = _angAcc = _dw = Vector3.zero;
		}
	}

	public static class Physics
	{
		const int DefaultLayers = ~(1 << 2);

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject root in Engine.roots)
				foreach (Collider c in root.GetComponentsInChildren<Collider>())
					if (c.enabled) list.Add(c);
			return list;
		}

		// Ray against every box grown by the radius; boxes holding the origin are not hit.
		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int mask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				if ((mask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds, grown = new Bounds(b.center, b.size + Vector3.one * (2 * radius));
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				Vector3 normal = Vector3.zero;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++)
				{
					float o = ray.origin[k], d = ray.direction[k], lo = grown.min[k], hi = grown.max[k];
					if (Mathf.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (Mathf.Min(t1, t2) > enter) { enter = Mathf.Min(t1, t2); normal = Vector3.zero; normal[k] = d > 0 ? -1 : 1; }
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				}
				if (miss || enter > exit || enter < 0 || enter > maxDistance) continue;
				hits.Add(new RaycastHit { collider = c, distance = enter, normal = normal, point = b.ClosestPoint(ray.GetPoint(enter)) });
			}
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
		{
			hit = default;
			foreach (RaycastHit h in hits)
				if (hit.collider == null || h.distance < hit.distance) hit = h;
			return hit.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultLayers)
			=> Nearest(Cast(ray, 0, maxDistance, layerMask), out hit);

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultLayers)
			=> Nearest(Cast(ray, radius, maxDistance, layerMask), out hit);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultLayers)
			=> Cast(new Ray(origin, direction), 0, maxDistance, layerMask).ToArray();

		public static bool CheckSphere(Vector3 pos, float radius, int layerMask = DefaultLayers)
		{
			foreach (Collider c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.bounds.ClosestPoint(pos) - pos).sqrMagnitude <= radius * radius)
					return true;
			return false;
		}

		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		// Called by the frame loop after each fixed step's FixedUpdate calls.
		internal static void Step(float dt)
		{
			foreach (GameObject root in Engine.roots)
				foreach (Rigidbody body in root.GetComponentsInChildren<Rigidbody>())
					body.Integrate(dt);

			List<Collider> all = Colliders();
			List<Rigidbody> bodies = all.ConvertAll(c => c.attachedRigidbody);
			List<Bounds> boxes = all.ConvertAll(c => c.bounds);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(int, int, bool)> events = new List<(int, int, bool)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody ri = bodies[i], rj = bodies[j];
					Bounds a = boxes[i], b = boxes[j];
					if (ri == rj || a.min.x >= b.max.x || a.max.x <= b.min.x || a.min.y >= b.max.y || a.max.y <= b.min.y || a.min.z >= b.max.z || a.max.z <= b.min.z)
						continue;
					bool trigger = all[i].isTrigger || all[j].isTrigger;
					// Collision messages need a body that is not kinematic; triggers need any body.
					if (!trigger && (ri == null || ri.isKinematic) && (rj == null || rj.isKinematic)) continue;
					bool first = !_touching.Contains((all[i], all[j])) && !_touching.Contains((all[j], all[i]));
					now.Add((all[i], all[j]));
					if (first || !trigger) events.Add((i, j, first));
				}
			_touching = now;

			foreach ((int i, int j, bool first) in events)
			{
				Collider ci = all[i], cj = all[j];
				if (ci == null || cj == null) continue;
				if (ci.isTrigger || cj.isTrigger)
				{
					Send(ci, bodies[i], "OnTriggerEnter", cj);
					Send(cj, bodies[j], "OnTriggerEnter", ci);
					continue;
				}
				Bounds a = boxes[i], b = boxes[j];
				Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), depth = hi - lo, normal = Vector3.zero;
				int k = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
				normal[k] = a.center[k] >= b.center[k] ? 1 : -1;
				Vector3 point = (lo + hi) * 0.5f, vi = bodies[i] != null ? bodies[i].velocity : Vector3.zero, vj = bodies[j] != null ? bodies[j].velocity : Vector3.zero;
				string msg = first ? "OnCollisionEnter" : "OnCollisionStay";
				Send(ci, bodies[i], msg, new Collision { gameObject = cj.gameObject, collider = cj, relativeVelocity = vi - vj, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
				Send(cj, bodies[j], msg, new Collision { gameObject = ci.gameObject, collider = ci, relativeVelocity = vj - vi, contacts = new[] { new ContactPoint { point = point, normal = Vector3.zero - normal } } });
			}
		}

		// To the collider's object and, if elsewhere, to its rigidbody's object.
		static void Send(Collider c, Rigidbody body, string msg, object arg)
		{
			if (c == null) return;
			c.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != c.gameObject) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}

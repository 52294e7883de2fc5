// Stand-in for Unity's physics: colliders are world boxes; raycasts, rigidbodies and contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse }

	public struct LayerMask
	{
		public static int NameToLayer(string name)
		{
			// Only these names are known here. Unity's other built-in layers (TransparentFX,
			// Ignore Raycast, Water, UI) and any layer set up in the project give -1 here, while
			// Unity returns their numbers.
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
		public Vector3 point;
		public float distance;
	}

	public struct ContactPoint { public Vector3 point, normal; }

	public class Collision
	{
		public GameObject gameObject;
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
			// No gravity is applied in this stub, unlike Unity, where a body with useGravity (on
			// by default) falls.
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
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++)
				{
					float o = ray.origin[k], d = ray.direction[k], lo = grown.min[k], hi = grown.max[k];
					if (Mathf.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					enter = Mathf.Max(enter, Mathf.Min(t1, t2));
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				}
				if (miss || enter > exit || enter < 0 || enter > maxDistance) continue;
				hits.Add(new RaycastHit { collider = c, distance = enter, point = b.ClosestPoint(ray.GetPoint(enter)) });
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

		// Boxes this close count as touching, so a body pushed out of a collider stays in contact.
		const float ContactOffset = 0.01f;

		// Whether a solid collider of the scenery stands between two points. Bodies are not part of
		// the nav mesh, so the mover's and its target's colliders never block.
		internal static bool Blocked(Vector3 from, Vector3 to)
		{
			foreach (RaycastHit h in Cast(new Ray(from, to - from), 0, Vector3.Distance(from, to), ~0))
				if (!h.collider.isTrigger && h.collider.attachedRigidbody == null) return true;
			return false;
		}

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
			List<(int i, int j, bool first, Vector3 normal, Vector3 point, Vector3 velocity)> events = new List<(int, int, bool, Vector3, Vector3, Vector3)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody ri = bodies[i], rj = bodies[j];
					Bounds a = boxes[i], b = boxes[j];
					Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), depth = hi - lo;
					if (ri == rj || Mathf.Min(depth.x, Mathf.Min(depth.y, depth.z)) < -ContactOffset)
						continue;
					bool trigger = all[i].isTrigger || all[j].isTrigger, moveI = ri != null && !ri.isKinematic, moveJ = rj != null && !rj.isKinematic;
					// Collision messages need a body that is not kinematic; triggers need any body.
					if (!trigger && !moveI && !moveJ) continue;
					bool first = !_touching.Contains((all[i], all[j])) && !_touching.Contains((all[j], all[i]));
					now.Add((all[i], all[j]));
					if (trigger)
					{
						if (first) events.Add((i, j, true, default, default, default));
						continue;
					}
					int k = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
					Vector3 normal = Vector3.zero;
					normal[k] = a.center[k] >= b.center[k] ? 1 : -1;
					Vector3 velocity = (ri != null ? ri.velocity : Vector3.zero) - (rj != null ? rj.velocity : Vector3.zero);
					events.Add((i, j, first, normal, (lo + hi) * 0.5f, velocity));
					// Moving bodies are pushed out along the normal and lose their speed into each
					// other, shared by their inverse masses (half each when both are alike).
					float wi = moveI ? 1 / ri.mass : 0, wj = moveJ ? 1 / rj.mass : 0, push = Mathf.Max(depth[k], 0) / (wi + wj);
					float closing = Mathf.Min(Vector3.Dot(velocity, normal), 0) / (wi + wj);
					if (moveI) Separate(ri, normal * (push * wi), normal * (-closing * wi), all, bodies, boxes);
					if (moveJ) Separate(rj, normal * (-push * wj), normal * (closing * wj), all, bodies, boxes);
				}
			_touching = now;

			foreach ((int i, int j, bool first, Vector3 normal, Vector3 point, Vector3 velocity) in events)
			{
				Collider ci = all[i], cj = all[j];
				if (ci == null || cj == null) continue;
				// Only OnTriggerEnter, OnCollisionEnter and OnCollisionStay are sent; unlike Unity
				// there is no OnTriggerStay, OnTriggerExit or OnCollisionExit.
				if (ci.isTrigger || cj.isTrigger)
				{
					Send(ci, bodies[i], "OnTriggerEnter", cj);
					Send(cj, bodies[j], "OnTriggerEnter", ci);
					continue;
				}
				string msg = first ? "OnCollisionEnter" : "OnCollisionStay";
				Send(ci, bodies[i], msg, new Collision { gameObject = cj.gameObject, relativeVelocity = velocity, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
				Send(cj, bodies[j], msg, new Collision { gameObject = ci.gameObject, relativeVelocity = -velocity, contacts = new[] { new ContactPoint { point = point, normal = -normal } } });
			}
		}

		// Moves the body and changes its velocity, then refreshes the boxes of its colliders.
		static void Separate(Rigidbody body, Vector3 move, Vector3 dv, List<Collider> all, List<Rigidbody> bodies, List<Bounds> boxes)
		{
			body.transform.position += move;
			body.velocity += dv;
			for (int m = 0; m < all.Count; m++)
				if (bodies[m] == body) boxes[m] = all[m].bounds;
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

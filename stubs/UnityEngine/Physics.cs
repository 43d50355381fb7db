// Stand-in for the Unity engine: plain physics. Colliders are boxes or spheres (no rotation); raycasts,
// character controller moves, falling rigidbodies, collision and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal bool isLive { get { return enabled && !m_destroyed && m_gameObject.isLive; } }
		internal bool isSolid { get { return isLive && !isTrigger; } }
	}

	public class BoxCollider : Collider
	{
		// Host side: the box in the object's space (it scales with the transform).
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 offset = center;
				offset.Scale(scale);
				Vector3 worldSize = size;
				worldSize.Scale(new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
				return new Bounds(transform.position + offset, worldSize);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { Vector3 offset = center; offset.Scale(transform.lossyScale); return transform.position + offset; } }

		internal float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		public override Bounds bounds
		{
			get { float r = worldRadius; return new Bounds(worldCenter, new Vector3(2f * r, 2f * r, 2f * r)); }
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal Collider m_thisCollider;

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public Collider thisCollider { get { return m_thisCollider; } }
	}

	public class Collision
	{
		internal Vector3 m_relativeVelocity;
		internal ContactPoint[] m_contacts;
		internal GameObject m_gameObject;
		internal Rigidbody m_rigidbody;

		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
		public GameObject gameObject { get { return m_gameObject; } }
		public Rigidbody rigidbody { get { return m_rigidbody; } }
	}

	public class ControllerColliderHit
	{
		internal Vector3 m_normal;

		public Vector3 normal { get { return m_normal; } }
	}

	public struct RaycastHit
	{
		private Vector3 m_point;
		private Vector3 m_normal;
		private float m_distance;
		private Transform m_transform;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Transform transform)
		{
			m_point = point;
			m_normal = normal;
			m_distance = distance;
			m_transform = transform;
		}

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Transform transform { get { return m_transform; } }
	}

	// A box of the controller's height and twice its radius; it stops at solid colliders, axis by axis.
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float height = 2f;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get { return new Bounds(transform.position + center, new Vector3(2f * radius, height, 2f * radius)); }
		}

		public CollisionFlags Move(Vector3 motion)
		{
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			Vector3 position = transform.position;
			for (int axis = 0; axis < 3; axis++)
			{
				float distance = Math.Abs(motion[axis]);
				if (distance == 0f)
				{
					continue;
				}
				float sign = Math.Sign(motion[axis]);
				Bounds box = new Bounds(position + center, bounds.size);
				float allowed = distance;
				Vector3 normal = Vector3.zero;
				bool hit = false;
				foreach (Collider other in Physics.solids())
				{
					// Colliders that carry a rigidbody, and other character controllers, never
					// block the move here. In Unity a character controller is stopped by those
					// colliders too.
					if (other == this || other.GetComponent<Rigidbody>() != null || other is CharacterController)
					{
						continue;
					}
					Vector3 hitNormal;
					float travel = Physics.sweep(box, other, axis, sign, distance, out hitNormal);
					if (travel < allowed || (travel == allowed && !hit && travel < distance))
					{
						allowed = travel;
						normal = hitNormal;
						hit = true;
					}
				}
				position[axis] += sign * allowed;
				if (hit)
				{
					ControllerColliderHit controllerHit = new ControllerColliderHit();
					controllerHit.m_normal = normal;
					hits.Add(controllerHit);
				}
			}
			transform.position = position;
			foreach (ControllerColliderHit controllerHit in hits)
			{
				Engine.sendToObject(m_gameObject, "OnControllerColliderHit", controllerHit);
			}
			// Always returns None. Unity instead sets flags such as Below, Sides or Above for what
			// the move touched.
			return CollisionFlags.None;
		}
	}

	public static class Physics
	{
		private const float ms_epsilon = 1e-4f;
		private const int ms_ignoreRaycastLayer = 2;
		private static readonly Vector3 ms_gravity = new Vector3(0f, -9.81f, 0f);
		private static HashSet<KeyValuePair<Collider, Collider>> ms_contacts = new HashSet<KeyValuePair<Collider, Collider>>();
		private static HashSet<KeyValuePair<Collider, Collider>> ms_triggers = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static List<Collider> solids()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (Component component in Engine.ms_components)
			{
				Collider collider = component as Collider;
				if (collider != null && collider.isSolid)
				{
					colliders.Add(collider);
				}
			}
			return colliders;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance);
		}

		// The nearest solid collider along the ray; colliders that hold the origin, or on the "Ignore Raycast"
		// layer, are not seen, as in the engine.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			// Only solid colliders are tested here, so a trigger is never hit. In Unity, raycasts
			// hit triggers by default, because queriesHitTriggers starts true.
			foreach (Collider collider in solids())
			{
				if (collider.gameObject.layer == ms_ignoreRaycastLayer)
				{
					continue;
				}
				Vector3 normal;
				float distance = rayDistance(ray, collider, out normal);
				if (distance <= maxDistance && distance < nearest)
				{
					nearest = distance;
					hitInfo = new RaycastHit(ray.m_origin + ray.m_direction * distance, normal, distance, collider.transform);
				}
			}
			return nearest != float.PositiveInfinity;
		}

		private static float rayDistance(Ray ray, Collider collider, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 origin = ray.m_origin, direction = ray.m_direction;
			SphereCollider sphere = collider as SphereCollider;
			if (sphere != null)
			{
				Vector3 toOrigin = origin - sphere.worldCenter;
				float r = sphere.worldRadius;
				float c = toOrigin.sqrMagnitude - r * r;
				if (c <= 0f)
				{
					return float.PositiveInfinity;
				}
				float b = Vector3.Dot(toOrigin, direction);
				float discriminant = b * b - c;
				if (b > 0f || discriminant < 0f)
				{
					return float.PositiveInfinity;
				}
				float t = -b - (float)Math.Sqrt(discriminant);
				normal = (origin + direction * t - sphere.worldCenter).normalized;
				return t;
			}
			Bounds box = collider.bounds;
			if (strictlyInside(box, origin))
			{
				return float.PositiveInfinity;
			}
			float enter = 0f, exit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				float d = direction[axis], o = origin[axis], lo = box.min[axis], hi = box.max[axis];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
					{
						return float.PositiveInfinity;
					}
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2)
				{
					float swap = t1; t1 = t2; t2 = swap;
				}
				if (t1 > enter)
				{
					enter = t1;
					enterAxis = axis;
				}
				exit = Math.Min(exit, t2);
				if (enter > exit)
				{
					return float.PositiveInfinity;
				}
			}
			if (enterAxis < 0)
			{
				return float.PositiveInfinity;
			}
			normal[enterAxis] = -Math.Sign(direction[enterAxis]);
			return enter;
		}

		private static bool strictlyInside(Bounds box, Vector3 point)
		{
			for (int axis = 0; axis < 3; axis++)
			{
				if (point[axis] <= box.min[axis] || point[axis] >= box.max[axis])
				{
					return false;
				}
			}
			return true;
		}

		// How far a box may travel along one axis before it touches the collider (infinity if it never does
		// within the distance, or if they already overlap).
		internal static float sweep(Bounds box, Collider other, int axis, float sign, float distance, out Vector3 normal)
		{
			normal = Vector3.zero;
			SphereCollider sphere = other as SphereCollider;
			if (sphere != null)
			{
				if (boxSphereOverlap(box, sphere))
				{
					return float.PositiveInfinity;
				}
				Vector3 step = Vector3.zero;
				step[axis] = sign * distance;
				if (!boxSphereOverlap(new Bounds(box.center + step, box.size), sphere))
				{
					return float.PositiveInfinity;
				}
				float free = 0f, blocked = distance;
				for (int i = 0; i < 24; i++)
				{
					float middle = (free + blocked) * 0.5f;
					step[axis] = sign * middle;
					if (boxSphereOverlap(new Bounds(box.center + step, box.size), sphere))
						blocked = middle;
					else
						free = middle;
				}
				step[axis] = sign * blocked;
				Bounds touching = new Bounds(box.center + step, box.size);
				normal = (closestPoint(touching, sphere.worldCenter) - sphere.worldCenter).normalized;
				return free;
			}
			Bounds target = other.bounds;
			for (int o = 0; o < 3; o++)
			{
				if (o != axis && (box.max[o] <= target.min[o] + ms_epsilon || box.min[o] >= target.max[o] - ms_epsilon))
				{
					return float.PositiveInfinity;
				}
			}
			float gap = sign > 0f ? target.min[axis] - box.max[axis] : box.min[axis] - target.max[axis];
			if (gap < -ms_epsilon || gap > distance)
			{
				return float.PositiveInfinity;
			}
			normal[axis] = -sign;
			return Math.Max(gap, 0f);
		}

		private static Vector3 closestPoint(Bounds box, Vector3 point)
		{
			Vector3 result = point;
			for (int axis = 0; axis < 3; axis++)
			{
				result[axis] = Math.Max(box.min[axis], Math.Min(box.max[axis], point[axis]));
			}
			return result;
		}

		private static bool boxSphereOverlap(Bounds box, SphereCollider sphere)
		{
			float r = sphere.worldRadius - ms_epsilon;
			return (closestPoint(box, sphere.worldCenter) - sphere.worldCenter).sqrMagnitude < r * r;
		}

		private static bool overlap(Collider a, Collider b)
		{
			SphereCollider sphereA = a as SphereCollider, sphereB = b as SphereCollider;
			if (sphereA != null && sphereB != null)
			{
				float r = sphereA.worldRadius + sphereB.worldRadius;
				return (sphereA.worldCenter - sphereB.worldCenter).sqrMagnitude < r * r;
			}
			if (sphereA != null)
			{
				return boxSphereOverlap(b.bounds, sphereA);
			}
			if (sphereB != null)
			{
				return boxSphereOverlap(a.bounds, sphereB);
			}
			return a.bounds.Intersects(b.bounds);
		}

		// One fixed step: rigidbodies fall and move, stopping at solid colliders; then the trigger overlaps.
		internal static void step(float dt)
		{
			HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
			List<Collider> solidColliders = solids();
			foreach (Component component in Engine.ms_components.ToArray())
			{
				Rigidbody body = component as Rigidbody;
				if (body == null || body.m_destroyed || !body.m_gameObject.isLive)
				{
					continue;
				}
				moveBody(body, dt, solidColliders, contacts);
			}
			ms_contacts = contacts;
			updateTriggers();
		}

		private static void moveBody(Rigidbody body, float dt, List<Collider> solidColliders, HashSet<KeyValuePair<Collider, Collider>> contacts)
		{
			// Gravity always applies here, since this Rigidbody has no useGravity, isKinematic or
			// mass, which Unity's Rigidbody has.
			body.velocity = body.velocity + ms_gravity * dt;
			Collider own = body.GetComponent<Collider>();
			Vector3 motion = body.velocity * dt;
			if (own == null || !own.isSolid)
			{
				body.transform.position = body.transform.position + motion;
				return;
			}
			Vector3 impactVelocity = body.velocity;
			bool blocked = false;
			List<KeyValuePair<Collider, Vector3>> touched = new List<KeyValuePair<Collider, Vector3>>();
			foreach (Collider other in solidColliders)
			{
				// Colliders with a rigidbody and character controllers are left out of both the
				// touch test and the sweep, so two bodies never collide here, unlike in Unity.
				if (other != own && other.GetComponent<Rigidbody>() == null && !(other is CharacterController) && overlap(own, other))
				{
					touched.Add(new KeyValuePair<Collider, Vector3>(other, own.bounds.center.y >= other.bounds.center.y ? Vector3.up : Vector3.down));
				}
			}
			// a body is swept as its bounding box
			for (int axis = 0; axis < 3; axis++)
			{
				float distance = Math.Abs(motion[axis]);
				if (distance == 0f)
				{
					continue;
				}
				float sign = Math.Sign(motion[axis]);
				Bounds box = own.bounds;
				float allowed = distance;
				Collider blocker = null;
				Vector3 normal = Vector3.zero;
				foreach (Collider other in solidColliders)
				{
					if (other == own || other.GetComponent<Rigidbody>() != null || other is CharacterController)
					{
						continue;
					}
					Vector3 hitNormal;
					float travel = sweep(box, other, axis, sign, distance, out hitNormal);
					if (travel <= allowed && travel < float.PositiveInfinity)
					{
						allowed = travel;
						blocker = other;
						normal = hitNormal;
					}
				}
				Vector3 position = body.transform.position;
				position[axis] += sign * allowed;
				body.transform.position = position;
				if (blocker != null)
				{
					touched.Add(new KeyValuePair<Collider, Vector3>(blocker, normal));
					blocked = true;
				}
			}
			if (blocked)
			{
				// Any block zeroes the whole velocity on every axis, with no bounce or sliding.
				// Unity resolves a contact along its normal and keeps the rest of the motion.
				body.velocity = Vector3.zero;
			}
			foreach (KeyValuePair<Collider, Vector3> contact in touched)
			{
				KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(own, contact.Key);
				if (contacts.Add(pair) && !ms_contacts.Contains(pair))
				{
					sendCollision(own, contact.Key, contact.Value, impactVelocity);
				}
			}
		}

		private static void sendCollision(Collider own, Collider other, Vector3 normal, Vector3 velocity)
		{
			// The one contact point is taken from the bounds centre and the vertical extent along
			// the normal. It is not the actual touching point that Unity would report.
			Vector3 point = own.bounds.center - normal * own.bounds.extents.y;
			Collision toBody = new Collision();
			toBody.m_relativeVelocity = velocity;
			toBody.m_gameObject = other.gameObject;
			toBody.m_rigidbody = null;
			toBody.m_contacts = new ContactPoint[] { contact(point, normal, own) };
			Collision toOther = new Collision();
			toOther.m_relativeVelocity = velocity;
			toOther.m_gameObject = own.gameObject;
			toOther.m_rigidbody = own.GetComponent<Rigidbody>();
			toOther.m_contacts = new ContactPoint[] { contact(point, normal * -1f, other) };
			// Only OnCollisionEnter is sent. This stub has no OnCollisionStay or OnCollisionExit,
			// which Unity also sends.
			Engine.sendToObject(own.gameObject, "OnCollisionEnter", toBody);
			Engine.sendToObject(other.gameObject, "OnCollisionEnter", toOther);
		}

		private static ContactPoint contact(Vector3 point, Vector3 normal, Collider thisCollider)
		{
			ContactPoint contactPoint = new ContactPoint();
			contactPoint.m_point = point;
			contactPoint.m_normal = normal;
			contactPoint.m_thisCollider = thisCollider;
			return contactPoint;
		}

		// Overlaps between a trigger and a collider that moves (it has a rigidbody, or is a character controller).
		private static void updateTriggers()
		{
			List<Collider> triggers = new List<Collider>();
			List<Collider> movers = new List<Collider>();
			foreach (Component component in Engine.ms_components)
			{
				Collider collider = component as Collider;
				if (collider == null || !collider.isLive)
				{
					continue;
				}
				if (collider.isTrigger)
				{
					triggers.Add(collider);
				}
				if (collider is CharacterController || collider.GetComponent<Rigidbody>() != null)
				{
					movers.Add(collider);
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> current = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in triggers)
			{
				foreach (Collider mover in movers)
				{
					if (mover.gameObject != trigger.gameObject && overlap(trigger, mover))
					{
						current.Add(new KeyValuePair<Collider, Collider>(trigger, mover));
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in ms_triggers)
			{
				if (!current.Contains(pair) && pair.Key.isLive && pair.Value.isLive)
				{
					sendTrigger("OnTriggerExit", pair);
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in current)
			{
				if (!ms_triggers.Contains(pair))
				{
					sendTrigger("OnTriggerEnter", pair);
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in current)
			{
				if (pair.Key.isLive && pair.Value.isLive)
				{
					sendTrigger("OnTriggerStay", pair);
				}
			}
			ms_triggers = current;
		}

		private static void sendTrigger(string message, KeyValuePair<Collider, Collider> pair)
		{
			Engine.sendToObject(pair.Key.gameObject, message, pair.Value);
			Engine.sendToObject(pair.Value.gameObject, message, pair.Key);
		}

		internal static void reset()
		{
			ms_contacts.Clear();
			ms_triggers.Clear();
		}
	}
}

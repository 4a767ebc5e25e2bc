// A stand-in for Unity's physics (Unity 3.x API), written for this project from what the game's
// scripts call: plain box-shaped colliders (every collider is an oriented box), CharacterController.Move
// (collide and slide, standing on what is below, hit and trigger messages), rigidbodies with gravity,
// forces, drag and resting contacts (no rotation, no bounce), raycasts, OverlapSphere, IgnoreCollision.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
		CollidedSides = 1,
		CollidedAbove = 2,
		CollidedBelow = 4
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		// each component wakes once, and a copy wakes anew
		internal override void OnWake() { Physics.colliders.Add(this); }
		internal override void OnRemoved() { Physics.colliders.Remove(this); }

		// takes part in the physics: alive, enabled, on an active object of the scene
		internal bool Live
		{
			get { return !destroyed && enabled && owner != null && !owner.destroyed && owner.active && !owner.isPrefab; }
		}

		// the collider as an oriented box in world space
		internal virtual Box WorldBox()
		{
			Transform t = transform;
			return new Box(t.position, Vector3.right, Vector3.up, Vector3.forward, Vector3.zero);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Box WorldBox()
		{
			Vector3 p, scale;
			Quaternion q;
			Physics.WorldPose(transform, out p, out q, out scale);
			Vector3 ax, ay, az;
			Physics.Axes(q, out ax, out ay, out az);
			float cx = scale.x * center.x, cy = scale.y * center.y, cz = scale.z * center.z;
			Vector3 c = new Vector3(p.x + ax.x * cx + ay.x * cy + az.x * cz, p.y + ax.y * cx + ay.y * cy + az.y * cz, p.z + ax.z * cx + ay.z * cy + az.z * cz);
			return new Box(c, ax, ay, az, new Vector3(Mathf.Abs(scale.x * size.x) * 0.5f, Mathf.Abs(scale.y * size.y) * 0.5f, Mathf.Abs(scale.z * size.z) * 0.5f));
		}
	}

	public class CharacterController : Collider
	{
		public float height = 2;
		public float radius = 0.5f;
		public Vector3 center;
		// the trigger colliders it is inside since its last move
		internal HashSet<Collider> triggersInside = Physics.NewSet();

		internal override void OnCloned()
		{
			base.OnCloned();
			triggersInside = Physics.NewSet();
		}

		// an upright box of radius*2 x height x radius*2 around center; the transform's rotation turns
		// the center but not the shape
		internal override Box WorldBox()
		{
			Vector3 p, scale;
			Quaternion q;
			Physics.WorldPose(transform, out p, out q, out scale);
			Vector3 c = p + q * Vector3.Scale(scale, center);
			float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
			return new Box(c, Vector3.right, Vector3.up, Vector3.forward, new Vector3(r, Mathf.Abs(height * scale.y) * 0.5f, r));
		}

		public CollisionFlags Move(Vector3 motion)
		{
			return Physics.MoveController(this, motion);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float mass = 1;
		public bool freezeRotation;
		public float drag;

		internal Vector3 pendingForce;     // added forces, applied at the next step
		internal bool sleeping;
		internal bool grounded;            // rested on something at the last step
		internal HashSet<Collider> contacts = Physics.NewSet();   // colliders touched at the last step
		internal HashSet<Collider> passing = Physics.NewSet();    // colliders it started inside of: not hit until apart

		public void AddForce(Vector3 force)
		{
			pendingForce += force;
			sleeping = false;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 position = transform.position;
			float distance = (position - explosionPosition).magnitude;
			if (explosionRadius > 0 && distance > explosionRadius) return;
			float scale = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
			Vector3 from = explosionPosition;
			from.y -= upwardsModifier;
			Vector3 direction = position - from;
			direction = direction.sqrMagnitude > 1e-12f ? direction / direction.magnitude : Vector3.up;
			AddForce(direction * (explosionForce * scale));
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			pendingForce = Vector3.zero;
			sleeping = true;
		}

		internal override void OnWake() { Physics.bodies.Add(this); }
		internal override void OnRemoved() { Physics.bodies.Remove(this); }

		internal override void OnCloned()
		{
			contacts = Physics.NewSet();
			passing = Physics.NewSet();
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force;
		public Vector3 relativeForce;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? Physics.AttachedBody(collider) : null; } }
	}

	public class Collision
	{
		readonly GameObject other;
		readonly Collider otherCollider;

		internal Collision(GameObject gameObject, Collider collider)
		{
			other = gameObject;
			otherCollider = collider;
		}

		public GameObject gameObject { get { return other; } }
		public Collider collider { get { return otherCollider; } }
	}

	public class ControllerColliderHit
	{
		internal CharacterController mover;
		internal Collider hitCollider;
		internal Vector3 hitPoint, hitNormal;

		public CharacterController controller { get { return mover; } }
		public Collider collider { get { return hitCollider; } }
		public GameObject gameObject { get { return hitCollider != null ? hitCollider.gameObject : null; } }
		public Vector3 point { get { return hitPoint; } }
		public Vector3 normal { get { return hitNormal; } }
	}

	// an oriented box in world space: center, three unit axes, half extents along them
	internal struct Box
	{
		internal Vector3 c, ax, ay, az, h;

		internal Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az, Vector3 h)
		{
			this.c = c; this.ax = ax; this.ay = ay; this.az = az; this.h = h;
		}

		internal Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
		internal float Half(int i) { return i == 0 ? h.x : i == 1 ? h.y : h.z; }
		internal float Bound { get { return h.magnitude; } }

		// half the length of the box's shadow on the unit axis L
		internal float Extent(Vector3 L)
		{
			return h.x * Mathf.Abs(Vector3.Dot(ax, L)) + h.y * Mathf.Abs(Vector3.Dot(ay, L)) + h.z * Mathf.Abs(Vector3.Dot(az, L));
		}

		internal Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - c;
			Vector3 q = c;
			for (int i = 0; i < 3; i++)
				q += Axis(i) * Mathf.Clamp(Vector3.Dot(d, Axis(i)), -Half(i), Half(i));
			return q;
		}

		internal bool Contains(Vector3 p)
		{
			Vector3 d = p - c;
			for (int i = 0; i < 3; i++)
				if (Mathf.Abs(Vector3.Dot(d, Axis(i))) >= Half(i)) return false;
			return true;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast", as in Unity

		const float Skin = 0.01f;       // within this, colliders touch
		const float Offset = 1e-4f;     // a stopped mover is left this far from the surface
		const float Penetrating = 1e-5f;
		const float Floor = 0.7f;       // normal.y above which a contact is below the mover
		const float Friction = 10f;     // damping of horizontal speed while resting, per second

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly HashSet<Pair> ignored = new HashSet<Pair>();

		// the world position, rotation and scale of a transform, in one walk up its parents
		internal static void WorldPose(Transform t, out Vector3 position, out Quaternion rotation, out Vector3 scale)
		{
			Transform parent = t.parentTransform;
			if (ReferenceEquals(parent, null))
			{
				position = t.localPosition;
				rotation = t.localRotation;
				scale = t.localScale;
				return;
			}
			Vector3 pp, ps;
			Quaternion pq;
			WorldPose(parent, out pp, out pq, out ps);
			position = pp + pq * Vector3.Scale(ps, t.localPosition);
			rotation = pq * t.localRotation;
			scale = Vector3.Scale(ps, t.localScale);
		}

		// the unit axes of a rotation
		internal static void Axes(Quaternion q, out Vector3 ax, out Vector3 ay, out Vector3 az)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			ax = new Vector3(1 - 2 * (yy + zz), 2 * (xy + wz), 2 * (xz - wy));
			ay = new Vector3(2 * (xy - wz), 1 - 2 * (xx + zz), 2 * (yz + wx));
			az = new Vector3(2 * (xz + wy), 2 * (yz - wx), 1 - 2 * (xx + yy));
		}

		internal static HashSet<Collider> NewSet()
		{
			return new HashSet<Collider>(ReferenceEqualityComparer.Instance);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null)) return;
			ignored.RemoveWhere(p => p.a.destroyed || p.b.destroyed);
			if (ignore) ignored.Add(new Pair(collider1, collider2));
			else ignored.Remove(new Pair(collider1, collider2));
		}

		static bool Ignored(Collider a, Collider b)
		{
			return ignored.Count > 0 && !ReferenceEquals(a, null) && ignored.Contains(new Pair(a, b));
		}

		// ---- queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		// the nearest collider along the ray, triggers included (as in Unity 3); a collider that holds the
		// origin is not hit
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float length = direction.magnitude;
			if (length < 1e-12f || float.IsNaN(length)) return false;
			Vector3 dir = direction / length;
			bool found = false;
			float best = distance;
			foreach (Collider c in colliders)
			{
				if (!c.Live || (layerMask & (1 << c.owner.layer)) == 0) continue;
				Box b = c.WorldBox();
				// its bounding sphere first
				float bound = b.Bound;
				float rx = b.c.x - origin.x, ry = b.c.y - origin.y, rz = b.c.z - origin.z;
				float along = rx * dir.x + ry * dir.y + rz * dir.z;
				if (along < -bound || along - bound > best || rx * rx + ry * ry + rz * rz - along * along > bound * bound) continue;
				float t;
				Vector3 normal;
				if (!RayBox(origin, dir, b, out t, out normal) || t > best) continue;
				found = true;
				best = t;
				hitInfo.point = origin + dir * t;
				hitInfo.normal = normal;
				hitInfo.distance = t;
				hitInfo.collider = c;
			}
			return found;
		}

		// every enabled collider of the scene whose box comes within radius of position
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in colliders)
			{
				if (!c.Live) continue;
				Box b = c.WorldBox();
				if ((b.Closest(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		internal static Rigidbody AttachedBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parentTransform)
			{
				Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
				if (body != null) return body;
			}
			return null;
		}

		// ---- the character controller ----

		internal static CollisionFlags MoveController(CharacterController cc, Vector3 motion)
		{
			GameObject go = cc.gameObject;
			Transform t = cc.transform;
			Box a = cc.WorldBox();
			Vector3 start = a.c;
			List<Obstacle> obstacles = Gather(go, cc, false, a, motion);
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			HashSet<Collider> hitSet = NewSet();
			CollisionFlags flags = CollisionFlags.None;
			Vector3 n;
			float depth;

			// out of anything it stands in
			for (int round = 0; round < 2; round++)
				foreach (Obstacle o in obstacles)
					if (Overlap(a, o.box, 0, out n, out depth) && depth > Penetrating)
					{
						a.c += n * (depth + Offset);
						flags |= Touch(cc, o, a, n, hits, hitSet);
					}

			// collide and slide
			Vector3 remaining = motion;
			for (int iteration = 0; iteration < 5 && remaining.sqrMagnitude > 1e-14f; iteration++)
			{
				float toi;
				Obstacle hit = FirstHit(a, remaining, obstacles, null, out toi, out n);
				if (hit == null)
				{
					a.c += remaining;
					break;
				}
				a.c += remaining * toi + n * Offset;
				flags |= Touch(cc, hit, a, n, hits, hitSet);
				Vector3 rest = remaining * (1 - toi);
				if (n.y > Floor && rest.y < 0) rest.y = 0;   // standing: no sliding down
				float into = Vector3.Dot(rest, n);
				if (into < 0) rest -= n * into;
				remaining = rest;
			}

			// what it rests against
			foreach (Obstacle o in obstacles)
				if (!hitSet.Contains(o.collider) && Overlap(a, o.box, Skin, out n, out depth))
					flags |= Touch(cc, o, a, n, hits, hitSet);

			if (a.c != start) t.position += a.c - start;

			// triggers: entered when it ends inside one or passed through it on the way
			List<Collider> entered = new List<Collider>();
			HashSet<Collider> inside = NewSet();
			Vector3 moved = a.c - start;
			Box from = a;
			from.c = start;
			foreach (Obstacle o in Gather(go, cc, true, from, moved))
			{
				bool isInside = Overlap(a, o.box, 0, out n, out depth) && depth >= 0;
				float toi;
				if (isInside) inside.Add(o.collider);
				if ((isInside || (moved.sqrMagnitude > 0 && Sweep(from, moved, o.box, out toi, out n))) && !cc.triggersInside.Contains(o.collider))
					entered.Add(o.collider);
			}
			cc.triggersInside = inside;

			foreach (ControllerColliderHit h in hits) go.SendMessage("OnControllerColliderHit", h);
			foreach (Collider trigger in entered)
			{
				go.SendMessage("OnTriggerEnter", trigger);
				if (trigger) trigger.gameObject.SendMessage("OnTriggerEnter", cc);
			}
			return flags;
		}

		static CollisionFlags Touch(CharacterController cc, Obstacle o, Box a, Vector3 normal, List<ControllerColliderHit> hits, HashSet<Collider> hitSet)
		{
			if (hitSet.Add(o.collider))
			{
				ControllerColliderHit h = new ControllerColliderHit();
				h.mover = cc;
				h.hitCollider = o.collider;
				h.hitPoint = o.box.Closest(a.c);
				h.hitNormal = normal;
				hits.Add(h);
			}
			if (normal.y > Floor) return CollisionFlags.Below;
			if (normal.y < -Floor) return CollisionFlags.Above;
			return CollisionFlags.Sides;
		}

		// ---- rigidbodies ----

		internal static void Step(float dt)
		{
			if (dt <= 0) return;
			foreach (Rigidbody body in bodies.ToArray()) StepBody(body, dt);
		}

		static void StepBody(Rigidbody body, float dt)
		{
			if (body.destroyed || body.isKinematic) return;
			GameObject go = body.gameObject;
			if (go == null || !go.active || go.isPrefab) return;
			Transform t = go.transform;

			Vector3 force = body.pendingForce;
			body.pendingForce = Vector3.zero;
			foreach (Component c in go.components)
			{
				ConstantForce cf = c as ConstantForce;
				if (cf != null && !cf.destroyed && cf.enabled) force += cf.force + t.rotation * cf.relativeForce;
			}
			Vector3 v = body.velocity;
			if (body.sleeping)
			{
				if (force == Vector3.zero && v == Vector3.zero) return;
				body.sleeping = false;
			}
			if (body.useGravity) v += gravity * dt;
			v += force * (dt / (body.mass > 0 ? body.mass : 1));
			if (body.drag > 0) v *= Mathf.Max(0, 1 - body.drag * dt);
			if (body.grounded)
			{
				float keep = Mathf.Max(0, 1 - Friction * dt);
				v.x *= keep;
				v.z *= keep;
				if (v.x * v.x + v.z * v.z < 0.0025f) { v.x = 0; v.z = 0; }
			}

			Collider shape = BodyShape(go);
			if (shape == null)
			{
				// no collider: nothing to hit
				t.position += v * dt;
				body.velocity = v;
				body.grounded = false;
				body.contacts.Clear();
				return;
			}

			Box a = shape.WorldBox();
			Vector3 start = a.c;
			Vector3 motion = v * dt;
			List<Obstacle> obstacles = Gather(go, shape, false, a, motion);
			HashSet<Collider> touching = NewSet();
			HashSet<Collider> passing = NewSet();
			bool grounded = false;
			Vector3 n;
			float depth;

			// overlaps at the start: out of what it rested on, through what it started inside of
			foreach (Obstacle o in obstacles)
			{
				if (!Overlap(a, o.box, 0, out n, out depth) || depth <= Penetrating) continue;
				if (body.contacts.Contains(o.collider) && !body.passing.Contains(o.collider))
				{
					a.c += n * (depth + Offset);
					touching.Add(o.collider);
					if (n.y > Floor) grounded = true;
					float vn = Vector3.Dot(v, n);
					if (vn < 0) v -= n * vn;
				}
				else passing.Add(o.collider);
			}
			body.passing = passing;

			motion = v * dt;
			for (int iteration = 0; iteration < 4 && motion.sqrMagnitude > 1e-14f; iteration++)
			{
				float toi;
				Obstacle hit = FirstHit(a, motion, obstacles, passing, out toi, out n);
				if (hit == null)
				{
					a.c += motion;
					break;
				}
				a.c += motion * toi + n * Offset;
				touching.Add(hit.collider);
				if (n.y > Floor) grounded = true;
				float vn = Vector3.Dot(v, n);
				if (vn < 0) v -= n * vn;
				Vector3 rest = motion * (1 - toi);
				float into = Vector3.Dot(rest, n);
				if (into < 0) rest -= n * into;
				motion = rest;
			}

			foreach (Obstacle o in obstacles)
				if (!passing.Contains(o.collider) && !touching.Contains(o.collider) && Overlap(a, o.box, Skin, out n, out depth))
				{
					touching.Add(o.collider);
					if (n.y > Floor) grounded = true;
				}

			if (a.c != start) t.position += a.c - start;
			body.velocity = v;
			body.grounded = grounded;

			List<Collider> fresh = new List<Collider>();
			foreach (Collider c in touching)
				if (!body.contacts.Contains(c)) fresh.Add(c);
			body.contacts = touching;
			foreach (Collider c in fresh)
			{
				Rigidbody other = AttachedBody(c);
				if (other != null && !ReferenceEquals(other, body) && other.contacts.Contains(shape)) continue;   // told already
				go.SendMessage("OnCollisionEnter", new Collision(c.gameObject, c));
				if (c) c.gameObject.SendMessage("OnCollisionEnter", new Collision(go, shape));
			}
		}

		static Collider BodyShape(GameObject go)
		{
			foreach (Component c in go.components)
			{
				Collider col = c as Collider;
				if (col != null && !col.destroyed && col.enabled && !col.isTrigger) return col;
			}
			foreach (Component c in go.GetComponentsInChildren(typeof(Collider)))
			{
				Collider col = (Collider)c;
				if (col.Live && !col.isTrigger) return col;
			}
			return null;
		}

		// ---- shared by movers ----

		internal sealed class Obstacle
		{
			internal Collider collider;
			internal Box box;
		}

		// the live colliders (triggers or solid ones) a mover of the object self, shaped like box and going
		// by motion, may meet: not its own or its children's, not ignored pairs
		static List<Obstacle> Gather(GameObject self, Collider selfCollider, bool triggers, Box box, Vector3 motion)
		{
			List<Obstacle> list = new List<Obstacle>();
			Transform root = self.transform;
			float reach = box.Bound + Skin + 1;   // with room for pushing out of overlaps
			Vector3 from = box.c, to = box.c + motion;
			foreach (Collider c in colliders)
			{
				if (!c.Live || c.isTrigger != triggers || Inside(c.transform, root) || Ignored(selfCollider, c)) continue;
				Box b = c.WorldBox();
				float r = reach + b.Bound;
				if (SegmentDistanceSq(b.c, from, to) > r * r) continue;
				Obstacle o = new Obstacle();
				o.collider = c;
				o.box = b;
				list.Add(o);
			}
			return list;
		}

		static bool Inside(Transform t, Transform root)
		{
			for (; t != null; t = t.parentTransform)
				if (ReferenceEquals(t, root)) return true;
			return false;
		}

		static float SegmentDistanceSq(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = ab.sqrMagnitude;
			float s = len > 0 ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len) : 0;
			return (a + ab * s - p).sqrMagnitude;
		}

		static Obstacle FirstHit(Box a, Vector3 motion, List<Obstacle> obstacles, HashSet<Collider> skip, out float toi, out Vector3 normal)
		{
			Obstacle first = null;
			toi = 2;
			normal = Vector3.zero;
			foreach (Obstacle o in obstacles)
			{
				if (skip != null && skip.Contains(o.collider)) continue;
				float t;
				Vector3 n;
				if (Sweep(a, motion, o.box, out t, out n) && t < toi)
				{
					first = o;
					toi = t;
					normal = n;
				}
			}
			return first;
		}

		// separating axes of two boxes: their faces and the crossings of their edges
		static readonly Vector3[] axes = new Vector3[15];

		static int Axes(Box a, Box b)
		{
			int count = 0;
			for (int i = 0; i < 3; i++) axes[count++] = a.Axis(i);
			for (int i = 0; i < 3; i++) axes[count++] = b.Axis(i);
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					Vector3 cross = Vector3.Cross(a.Axis(i), b.Axis(j));
					float m = cross.magnitude;
					if (m > 1e-3f) axes[count++] = cross / m;
				}
			return count;
		}

		// do a and b overlap, or come within skin? normal: the way out for a (from b toward a) along the
		// axis of least penetration; depth: that penetration (negative when apart within skin)
		internal static bool Overlap(Box a, Box b, float skin, out Vector3 normal, out float depth)
		{
			normal = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 d = a.c - b.c;
			float reach = a.Bound + b.Bound + skin;
			if (d.sqrMagnitude > reach * reach) return false;
			int count = Axes(a, b);
			for (int i = 0; i < count; i++)
			{
				Vector3 L = axes[i];
				float s = Vector3.Dot(d, L);
				float o = a.Extent(L) + b.Extent(L) - Mathf.Abs(s);
				if (o < -skin) return false;
				if (o < depth - (i >= 6 ? 1e-4f : 0))   // faces win ties over edges
				{
					depth = o;
					normal = s >= 0 ? L : -L;
				}
			}
			return true;
		}

		// a moving by motion against b at rest: the fraction of the motion at first contact and the
		// contact normal (from b toward a). Not a hit when they already overlap at the start or part.
		internal static bool Sweep(Box a, Vector3 motion, Box b, out float toi, out Vector3 normal)
		{
			toi = 0;
			normal = Vector3.zero;
			Vector3 d = a.c - b.c;
			int count = Axes(a, b);
			float first = float.NegativeInfinity, last = float.PositiveInfinity;
			float least = float.PositiveInfinity;
			for (int i = 0; i < count; i++)
			{
				Vector3 L = axes[i];
				float r = a.Extent(L) + b.Extent(L);
				float s = Vector3.Dot(d, L);
				float v = Vector3.Dot(motion, L);
				least = Mathf.Min(least, r - Mathf.Abs(s));
				if (Mathf.Abs(v) < 1e-9f)
				{
					if (Mathf.Abs(s) >= r - Penetrating) return false;   // beside it and not moving toward it
					continue;
				}
				float t1 = (-r - s) / v, t2 = (r - s) / v;
				float enter = Mathf.Min(t1, t2), exit = Mathf.Max(t1, t2);
				if (enter > first)
				{
					first = enter;
					normal = v > 0 ? -L : L;
				}
				if (exit < last) last = exit;
				if (first > last) return false;
			}
			if (least > Penetrating) return false;   // already inside it
			if (first > 1 || last <= 0 || float.IsNegativeInfinity(first)) return false;
			toi = Mathf.Max(first, 0);
			return true;
		}

		// ray (unit direction) against a box: distance to the face it enters; false when it misses or
		// starts inside
		static bool RayBox(Vector3 origin, Vector3 dir, Box b, out float t, out Vector3 normal)
		{
			t = 0;
			normal = Vector3.zero;
			Vector3 rel = origin - b.c;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				Vector3 L = b.Axis(i);
				float h = b.Half(i);
				float e = Vector3.Dot(rel, L);
				float f = Vector3.Dot(dir, L);
				if (Mathf.Abs(f) < 1e-9f)
				{
					if (Mathf.Abs(e) > h) return false;
					continue;
				}
				float t1 = (-h - e) / f, t2 = (h - e) / f;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = f > 0 ? -L : L;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0 || tmin < 0) return false;   // behind, or the origin is inside
			t = tmin;
			return true;
		}

		// an unordered pair of colliders, by reference
		struct Pair : IEquatable<Pair>
		{
			internal readonly Collider a, b;

			internal Pair(Collider a, Collider b) { this.a = a; this.b = b; }

			public bool Equals(Pair o)
			{
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}

			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

			public override int GetHashCode()
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
			}
		}
	}
}

/*
 * Stand-in for UnityEngine.Physics2D (the engine is not here), handed on to the served package Aether.Physics2D:
 * one static world holds a body per Rigidbody2D and per collider without one; the queries (ray and circle casts,
 * overlaps) ask that world. HostStep is the engine's physics step, called by the player loop after FixedUpdate:
 * it reads transforms moved by script into the bodies, steps the world, writes the bodies back to the transforms
 * and sends the collision and trigger messages. 1 unit = 1 metre.
 */
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;
using ATransform = nkast.Aether.Physics2D.Common.Transform;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		/// <summary>The length a query of infinite distance is cast to.</summary>
		const float k_MaxQueryDistance = 100000f;

		/// <summary>Whether queries report trigger colliders.</summary>
		public static bool queriesHitTriggers = true;
		/// <summary>Whether a query that starts inside a collider reports it (at distance 0).</summary>
		public static bool queriesStartInColliders = true;

		static World s_World;
		static Vector2 s_Gravity = new Vector2(0f, -9.81f);
		static readonly int[] s_LayerCollisionMasks = NewLayerMasks();
		static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
		static Dictionary<long, ContactPair> s_Touching = new Dictionary<long, ContactPair>();

		internal static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		internal static readonly List<Collider2D> s_StaticColliders = new List<Collider2D>();

		/// <summary>The touching state of one collider pair in one step (a is the collider with the lower id).</summary>
		class ContactPair
		{
			public Collider2D a;
			public Collider2D b;
			public bool trigger;
			public bool enabled = true;
			/// <summary>Normal from a towards b.</summary>
			public Vector2 normal;
			public readonly List<Vector2> points = new List<Vector2>();
		}

		static int[] NewLayerMasks()
		{
			int[] masks = new int[32];
			for (int i = 0; i < masks.Length; i++)
				masks[i] = AllLayers;
			return masks;
		}

		internal static World World
		{
			get
			{
				if (s_World == null)
				{
					s_World = new World(ToAether(s_Gravity));
					s_World.ContactManager.ContactFilter = (fixtureA, fixtureB) => ShouldCollide(fixtureA.Tag as Collider2D, fixtureB.Tag as Collider2D);
				}
				return s_World;
			}
		}

		internal static AVector2 ToAether(Vector2 v) { return new AVector2(v.x, v.y); }
		internal static Vector2 ToUnity(AVector2 v) { return new Vector2(v.X, v.Y); }

		public static Vector2 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; World.Gravity = ToAether(value); }
		}

		static long PairKey(Collider2D a, Collider2D b)
		{
			int ia = a.GetInstanceID(), ib = b.GetInstanceID();
			return ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
		}

		static bool ShouldCollide(Collider2D a, Collider2D b)
		{
			if (a == null || b == null)
				return false;
			if ((s_LayerCollisionMasks[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0)
				return false;
			return !s_IgnoredPairs.Contains(PairKey(a, b));
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
		{
			long key = PairKey(collider1, collider2);
			if (ignore ? s_IgnoredPairs.Add(key) : s_IgnoredPairs.Remove(key))
			{
				collider1.Refilter();
				collider2.Refilter();
			}
		}

		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
		{
			return s_IgnoredPairs.Contains(PairKey(collider1, collider2));
		}

		/// <summary>The layer collision matrix: whether colliders on the two layers touch.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				s_LayerCollisionMasks[layer1] &= ~(1 << layer2);
				s_LayerCollisionMasks[layer2] &= ~(1 << layer1);
			}
			else
			{
				s_LayerCollisionMasks[layer1] |= 1 << layer2;
				s_LayerCollisionMasks[layer2] |= 1 << layer1;
			}
			foreach (Collider2D collider in AllColliders())
				collider.Refilter();
		}

		static List<Collider2D> AllColliders()
		{
			List<Collider2D> all = new List<Collider2D>(s_StaticColliders);
			foreach (Rigidbody2D body in s_Bodies)
				all.AddRange(body.m_Colliders);
			return all;
		}

		static bool Accept(Collider2D collider, int layerMask, float minDepth, float maxDepth)
		{
			if (collider == null || (layerMask & (1 << collider.gameObject.layer)) == 0)
				return false;
			if (!queriesHitTriggers && collider.isTrigger)
				return false;
			float z = collider.transform.position.z;
			return z >= minDepth && z <= maxDepth;
		}

		/// <summary>Hits sorted by distance, the nearest per collider, copied into results; returns how many.</summary>
		static int Store(Dictionary<Collider2D, RaycastHit2D> nearest, RaycastHit2D[] results)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>(nearest.Values);
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
				results[i] = hits[i];
			return count;
		}

		static void Keep(Dictionary<Collider2D, RaycastHit2D> nearest, RaycastHit2D hit)
		{
			RaycastHit2D old;
			if (!nearest.TryGetValue(hit.collider, out old) || hit.distance < old.distance)
				nearest[hit.collider] = hit;
		}

		/// <summary>The colliders along the ray (nearest hit of each), nearest first; returns how many were stored.</summary>
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity)
		{
			SyncTransforms();
			Dictionary<Collider2D, RaycastHit2D> nearest = new Dictionary<Collider2D, RaycastHit2D>();
			Vector2 dir = direction.normalized;
			float length = float.IsInfinity(distance) ? k_MaxQueryDistance : distance;
			AVector2 start = ToAether(origin);
			if (queriesStartInColliders)
			{
				foreach (Fixture fixture in FixturesAt(new AABB(start, start)))
				{
					Collider2D collider = fixture.Tag as Collider2D;
					if (Accept(collider, layerMask, minDepth, maxDepth) && fixture.TestPoint(ref start))
						Keep(nearest, new RaycastHit2D(collider, origin, origin, -dir, 0f, 0f));
				}
			}
			if (length > 0f && dir != Vector2.zero)
			{
				World.RayCast((fixture, point, normal, fraction) =>
				{
					Collider2D collider = fixture.Tag as Collider2D;
					if (!Accept(collider, layerMask, minDepth, maxDepth))
						return -1f;
					Vector2 p = ToUnity(point);
					Keep(nearest, new RaycastHit2D(collider, p, p, ToUnity(normal), fraction * length, fraction));
					return 1f;
				}, start, ToAether(origin + dir * length));
			}
			return Store(nearest, results);
		}

		/// <summary>
		/// Sweeps a circle along the direction; each collider it would touch is reported where the circle first touches
		/// it (time of impact computed by Aether), nearest first. Colliders it starts in are hit at distance 0.
		/// </summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity)
		{
			SyncTransforms();
			Dictionary<Collider2D, RaycastHit2D> nearest = new Dictionary<Collider2D, RaycastHit2D>();
			Vector2 dir = direction.normalized;
			float length = float.IsInfinity(distance) ? k_MaxQueryDistance : Math.Max(distance, 0f);
			Vector2 end = origin + dir * length;
			CircleShape circle = new CircleShape(radius, 1f);
			DistanceProxy circleProxy = new DistanceProxy(circle, 0);
			AABB box = new AABB(ToAether(Vector2.Min(origin, end) - Vector2.one * radius), ToAether(Vector2.Max(origin, end) + Vector2.one * radius));
			foreach (Fixture fixture in FixturesAt(box))
			{
				Collider2D collider = fixture.Tag as Collider2D;
				if (!Accept(collider, layerMask, minDepth, maxDepth))
					continue;
				ATransform xf;
				fixture.Body.GetTransform(out xf);
				for (int child = 0; child < fixture.Shape.ChildCount; child++)
				{
					DistanceProxy shapeProxy = new DistanceProxy(fixture.Shape, child);
					TOIInput input = new TOIInput();
					input.ProxyA = circleProxy;
					input.ProxyB = shapeProxy;
					input.SweepA = new Sweep { C0 = ToAether(origin), C = ToAether(end) };
					input.SweepB = new Sweep { C0 = xf.p, C = xf.p, A0 = fixture.Body.Rotation, A = fixture.Body.Rotation };
					input.TMax = 1f;
					TOIOutput output;
					TimeOfImpact.CalculateTimeOfImpact(out output, ref input);
					float t;
					if (output.State == TOIOutputState.Overlapped)
						t = 0f;
					else if (output.State == TOIOutputState.Touching)
						t = output.T;
					else
						continue;
					Vector2 centre = Vector2.LerpUnclamped(origin, end, t);
					DistanceInput distanceInput = new DistanceInput();
					distanceInput.ProxyA = circleProxy;
					distanceInput.ProxyB = shapeProxy;
					distanceInput.TransformA = new ATransform(ToAether(centre), 0f);
					distanceInput.TransformB = xf;
					distanceInput.UseRadii = false;
					DistanceOutput distanceOutput;
					SimplexCache cache;
					Distance.ComputeDistance(out distanceOutput, out cache, distanceInput);
					Vector2 normal = ToUnity(distanceOutput.PointA - distanceOutput.PointB);
					normal = normal.sqrMagnitude > 1e-10f ? normal.normalized : -dir;
					Vector2 point = ToUnity(distanceOutput.PointB) + normal * fixture.Shape.Radius;
					Keep(nearest, new RaycastHit2D(collider, centre, point, normal, t * length, t));
				}
			}
			return Store(nearest, results);
		}

		/// <summary>A collider that overlaps the circle, or null.</summary>
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity)
		{
			SyncTransforms();
			CircleShape circle = new CircleShape(radius, 1f);
			ATransform circleXf = new ATransform(ToAether(point), 0f);
			AABB box = new AABB(ToAether(point - Vector2.one * radius), ToAether(point + Vector2.one * radius));
			foreach (Fixture fixture in FixturesAt(box))
			{
				Collider2D collider = fixture.Tag as Collider2D;
				if (Accept(collider, layerMask, minDepth, maxDepth) && Overlaps(circle, circleXf, fixture))
					return collider;
			}
			return null;
		}

		static bool Overlaps(Shape shape, ATransform xf, Fixture fixture)
		{
			ATransform fixtureXf;
			fixture.Body.GetTransform(out fixtureXf);
			for (int i = 0; i < shape.ChildCount; i++)
				for (int j = 0; j < fixture.Shape.ChildCount; j++)
					if (Collision.TestOverlap(shape, i, fixture.Shape, j, ref xf, ref fixtureXf))
						return true;
			return false;
		}

		/// <summary>The fixtures (once each) whose boxes overlap the box.</summary>
		static List<Fixture> FixturesAt(AABB box)
		{
			List<Fixture> found = new List<Fixture>();
			World.QueryAABB(fixture =>
			{
				if (!found.Contains(fixture))
					found.Add(fixture);
				return true;
			}, ref box);
			return found;
		}

		/// <summary>
		/// Reads into the world what scripts changed on transforms since the last look (poses, scales, layers), as
		/// Unity syncs transforms before each step and each query.
		/// </summary>
		static void SyncTransforms()
		{
			foreach (Collider2D collider in s_StaticColliders.ToArray())
			{
				Transform t = collider.transform;
				if (t.lossyScale != collider.m_SyncedScale)
					collider.Rebuild();
				else if (t.position != collider.m_SyncedPosition || t.rotation != collider.m_SyncedRotation)
				{
					collider.m_SyncedPosition = t.position;
					collider.m_SyncedRotation = t.rotation;
					collider.m_StaticBody.SetTransform(new AVector2(t.position.x, t.position.y), t.rotation.eulerAngles.z * Mathf.Deg2Rad);
				}
			}
			foreach (Collider2D collider in AllColliders())
			{
				if (collider.gameObject.layer != collider.m_SyncedLayer)
				{
					collider.m_SyncedLayer = collider.gameObject.layer;
					collider.Refilter();
				}
			}
			foreach (Rigidbody2D rb in s_Bodies)
			{
				Transform t = rb.transform;
				if (t.position != rb.m_SyncedPosition || t.rotation != rb.m_SyncedRotation)
				{
					Body body = rb.m_Body;
					float angle = body.Rotation + Mathf.DeltaAngle(rb.m_SyncedRotation.eulerAngles.z, t.rotation.eulerAngles.z) * Mathf.Deg2Rad;
					body.SetTransform(new AVector2(t.position.x, t.position.y), angle);
					body.Awake = true;
					rb.m_SyncedPosition = t.position;
					rb.m_SyncedRotation = t.rotation;
					rb.m_SyncedAngle = angle;
				}
			}
		}

		/// <summary>The engine's physics step of dt seconds (see the file comment).</summary>
		public static void HostStep(float dt)
		{
			if (dt <= 0f)
				return;
			World world = World;
			SyncTransforms();

			List<Rigidbody2D> bodies = new List<Rigidbody2D>(s_Bodies);
			AVector2[] savedVelocities = new AVector2[bodies.Count];
			float[] savedAngularVelocities = new float[bodies.Count];
			for (int i = 0; i < bodies.Count; i++)
			{
				Rigidbody2D rb = bodies[i];
				Body body = rb.m_Body;
				// MovePosition and MoveRotation give the body the velocity that reaches the target in this step and
				// hand its own velocity back afterwards.
				savedVelocities[i] = body.LinearVelocity;
				savedAngularVelocities[i] = body.AngularVelocity;
				if (rb.m_HasMovePosition)
					body.LinearVelocity = (ToAether(rb.m_MovePosition) - body.Position) / dt;
				if (rb.m_HasMoveRotation)
					body.AngularVelocity = (rb.m_MoveRotation * Mathf.Deg2Rad - body.Rotation) / dt;
				if (rb.m_HasMovePosition || rb.m_HasMoveRotation)
					body.Awake = true;
				if (body.BodyType == BodyType.Dynamic && rb.gravityScale != 1f && rb.gravityScale != 0f && body.Awake)
					body.ApplyForce(ToAether(s_Gravity * (rb.gravityScale * body.Mass)));
			}

			world.Step(dt);

			for (int i = 0; i < bodies.Count; i++)
			{
				Rigidbody2D rb = bodies[i];
				Body body = rb.m_Body;
				if (body == null)
					continue;
				if (rb.m_HasMovePosition)
					body.LinearVelocity = savedVelocities[i];
				if (rb.m_HasMoveRotation)
					body.AngularVelocity = savedAngularVelocities[i];
				rb.m_HasMovePosition = rb.m_HasMoveRotation = false;
				Transform t = rb.transform;
				if (body.BodyType != BodyType.Static && (body.Position.X != t.position.x || body.Position.Y != t.position.y || body.Rotation != rb.m_SyncedAngle))
				{
					t.position = new Vector3(body.Position.X, body.Position.Y, t.position.z);
					t.rotation = Quaternion.AngleAxis((body.Rotation - rb.m_SyncedAngle) * Mathf.Rad2Deg, Vector3.forward) * t.rotation;
					rb.m_SyncedPosition = t.position;
					rb.m_SyncedRotation = t.rotation;
					rb.m_SyncedAngle = body.Rotation;
				}
			}

			SendContactMessages(CollectContacts(world));
		}

		static Dictionary<long, ContactPair> CollectContacts(World world)
		{
			Dictionary<long, ContactPair> touching = new Dictionary<long, ContactPair>();
			foreach (Contact contact in world.ContactList)
			{
				if (!contact.IsTouching)
					continue;
				Collider2D a = contact.FixtureA.Tag as Collider2D, b = contact.FixtureB.Tag as Collider2D;
				if (!ShouldCollide(a, b))
					continue;
				ContactPair pair = GetPair(touching, a, b, contact.FixtureA.IsSensor || contact.FixtureB.IsSensor);
				if (pair.trigger)
					continue;
				AVector2 normal;
				FixedArray2<AVector2> points;
				contact.GetWorldManifold(out normal, out points);
				pair.normal = pair.a == a ? ToUnity(normal) : -ToUnity(normal);
				pair.enabled = contact.Enabled;
				for (int i = 0; i < contact.Manifold.PointCount; i++)
					pair.points.Add(ToUnity(points[i]));
			}
			// Box2D makes no contacts unless a body is dynamic, but Unity reports triggers between a kinematic body
			// and static or kinematic colliders: test those overlaps here.
			foreach (Rigidbody2D rb in s_Bodies)
			{
				if (rb.m_Body.BodyType != BodyType.Kinematic || !rb.m_Body.Enabled)
					continue;
				foreach (Collider2D collider in rb.m_Colliders)
				{
					ATransform xf;
					rb.m_Body.GetTransform(out xf);
					foreach (Fixture fixture in collider.m_Fixtures)
					{
						for (int child = 0; child < fixture.Shape.ChildCount; child++)
						{
							AABB box;
							fixture.Shape.ComputeAABB(out box, ref xf, child);
							foreach (Fixture other in FixturesAt(box))
							{
								Collider2D otherCollider = other.Tag as Collider2D;
								if (other.Body == rb.m_Body || other.Body.BodyType == BodyType.Dynamic || !other.Body.Enabled || !(fixture.IsSensor || other.IsSensor))
									continue;
								if (ShouldCollide(collider, otherCollider) && Overlaps(fixture.Shape, xf, other))
									GetPair(touching, collider, otherCollider, true);
							}
						}
					}
				}
			}
			return touching;
		}

		static ContactPair GetPair(Dictionary<long, ContactPair> pairs, Collider2D a, Collider2D b, bool trigger)
		{
			long key = PairKey(a, b);
			ContactPair pair;
			if (!pairs.TryGetValue(key, out pair))
			{
				pair = new ContactPair();
				bool ordered = a.GetInstanceID() < b.GetInstanceID();
				pair.a = ordered ? a : b;
				pair.b = ordered ? b : a;
				pair.trigger = trigger;
				pairs.Add(key, pair);
			}
			return pair;
		}

		static void SendContactMessages(Dictionary<long, ContactPair> touching)
		{
			Dictionary<long, ContactPair> previous = s_Touching;
			s_Touching = touching;
			foreach (KeyValuePair<long, ContactPair> entry in touching)
				Send(entry.Value, previous.ContainsKey(entry.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<long, ContactPair> entry in previous)
				if (!touching.ContainsKey(entry.Key))
					Send(entry.Value, "Exit");
		}

		static void Send(ContactPair pair, string phase)
		{
			if (pair.trigger)
			{
				Notify(pair.a, "OnTrigger" + phase + "2D", pair.b);
				Notify(pair.b, "OnTrigger" + phase + "2D", pair.a);
			}
			else
			{
				Notify(pair.a, "OnCollision" + phase + "2D", MakeCollision(pair, pair.a, pair.b, -pair.normal));
				Notify(pair.b, "OnCollision" + phase + "2D", MakeCollision(pair, pair.b, pair.a, pair.normal));
			}
		}

		/// <summary>The collision as the owner of self sees it: the normals point from other towards self.</summary>
		static Collision2D MakeCollision(ContactPair pair, Collider2D self, Collider2D other, Vector2 normal)
		{
			Collision2D collision = new Collision2D();
			collision.m_Collider = other;
			collision.m_OtherCollider = self;
			collision.m_Enabled = pair.enabled;
			collision.m_Contacts = new ContactPoint2D[pair.points.Count];
			for (int i = 0; i < pair.points.Count; i++)
				collision.m_Contacts[i] = new ContactPoint2D(pair.points[i], normal, other, self);
			Rigidbody2D otherBody = other ? other.attachedRigidbody : null, selfBody = self ? self.attachedRigidbody : null;
			collision.m_RelativeVelocity = (otherBody ? otherBody.velocity : Vector2.zero) - (selfBody ? selfBody.velocity : Vector2.zero);
			return collision;
		}

		/// <summary>Sends the message to the collider's object and, when it differs, to its rigidbody's object.</summary>
		static void Notify(Collider2D collider, string message, object argument)
		{
			if (!collider)
				return;
			GameObject go = collider.gameObject;
			go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D rb = collider.attachedRigidbody;
			if (rb && rb.gameObject != go)
				rb.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}
	}
}

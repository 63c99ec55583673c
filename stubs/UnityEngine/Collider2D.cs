/*
 * Stand-in for UnityEngine.Collider2D (the engine is not here): the base of the 2D collider kinds. While live, its
 * shape is one or more Aether.Physics2D fixtures: on the body of the Rigidbody2D in its parents (placed by its pose
 * relative to that body), or else on a static body of its own. Triggers are sensor fixtures.
 */
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		bool m_IsTrigger;
		PhysicsMaterial2D m_SharedMaterial;
		Vector2 m_Offset;

		[NonSerialized] internal Rigidbody2D m_Attached;
		[NonSerialized] internal Body m_StaticBody;
		[NonSerialized] internal List<Fixture> m_Fixtures;
		/// <summary>The pose, scale and layer the fixtures were built from, to see moves made by script.</summary>
		[NonSerialized] internal Vector3 m_SyncedPosition;
		[NonSerialized] internal Quaternion m_SyncedRotation;
		[NonSerialized] internal Vector3 m_SyncedScale;
		[NonSerialized] internal int m_SyncedLayer;

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; Rebuild(); }
		}

		public PhysicsMaterial2D sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; Rebuild(); }
		}

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; Rebuild(); }
		}

		public Rigidbody2D attachedRigidbody { get { return m_Attached; } }

		/// <summary>The world-space box around the collider's shape (z is the object's depth).</summary>
		public Bounds bounds
		{
			get
			{
				List<Vector3> points = new List<Vector3>();
				float radius = GetWorldPoints(points);
				if (points.Count == 0)
					return new Bounds(transform.position, Vector3.zero);
				Bounds b = new Bounds(points[0], Vector3.zero);
				foreach (Vector3 p in points)
					b.Encapsulate(p);
				b.Expand(new Vector3(radius * 2f, radius * 2f, 0f));
				return b;
			}
		}

		/// <summary>
		/// The shape's points in world space (the centre for a circle) and the radius around them; the shape is a
		/// polygon when closed, else a chain of edges.
		/// </summary>
		internal abstract float GetWorldPoints(List<Vector3> points);
		internal virtual bool IsClosed { get { return true; } }

		protected internal override void HostEnabled() { Attach(); }
		protected internal override void HostDisabled() { Detach(); }
		protected internal override void HostDestroyed() { Detach(); }

		/// <summary>Rebuilds the fixtures after a change of shape, material or trigger state.</summary>
		internal void Rebuild()
		{
			if (m_Fixtures == null)
				return;
			Detach();
			Attach();
		}

		internal void Attach()
		{
			if (m_Fixtures != null)
				return;
			Transform t = transform;
			m_SyncedPosition = t.position;
			m_SyncedRotation = t.rotation;
			m_SyncedScale = t.lossyScale;
			m_SyncedLayer = gameObject.layer;
			Rigidbody2D rb = null;
			for (Transform p = t; p != null && rb == null; p = p.parent)
			{
				rb = p.GetComponent<Rigidbody2D>();
				if (rb != null && rb.m_Body == null)
					rb = null;
			}
			Body body;
			if (rb != null)
			{
				body = rb.m_Body;
				m_Attached = rb;
				rb.m_Colliders.Add(this);
			}
			else
			{
				body = Physics2D.World.CreateBody(new AVector2(m_SyncedPosition.x, m_SyncedPosition.y), m_SyncedRotation.eulerAngles.z * Mathf.Deg2Rad, BodyType.Static);
				body.Tag = this;
				m_StaticBody = body;
				Physics2D.s_StaticColliders.Add(this);
			}
			m_Fixtures = new List<Fixture>();
			List<Vector3> points = new List<Vector3>();
			float radius = GetWorldPoints(points);
			// The shape in the body's frame, placed by the pose of the body's transform.
			Transform frame = rb != null ? rb.transform : t;
			Vector3 origin = frame.position;
			float angle = -frame.rotation.eulerAngles.z * Mathf.Deg2Rad, cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
			List<AVector2> local = new List<AVector2>();
			foreach (Vector3 p in points)
			{
				AVector2 v = new AVector2(cos * (p.x - origin.x) - sin * (p.y - origin.y), sin * (p.x - origin.x) + cos * (p.y - origin.y));
				if (local.Count == 0 || (v - local[local.Count - 1]).LengthSquared() > 0.0001f)
					local.Add(v);
			}
			if (IsClosed && local.Count > 1 && (local[0] - local[local.Count - 1]).LengthSquared() <= 0.0001f)
				local.RemoveAt(local.Count - 1);
			Shape shape = null;
			if (local.Count == 1 && radius > 0f)
				shape = new CircleShape(radius, 1f) { Position = local[0] };
			else if (IsClosed && local.Count >= 3 && new Vertices(local).GetArea() > 1e-6f)
				shape = new PolygonShape(new Vertices(local), 1f);
			else if (!IsClosed && local.Count >= 2)
				shape = new ChainShape(new Vertices(local), false);
			if (shape != null)
			{
				Fixture fixture = body.CreateFixture(shape);
				fixture.Tag = this;
				fixture.IsSensor = m_IsTrigger;
				fixture.Friction = m_SharedMaterial != null ? m_SharedMaterial.friction : 0.4f;
				fixture.Restitution = m_SharedMaterial != null ? m_SharedMaterial.bounciness : 0f;
				m_Fixtures.Add(fixture);
			}
			if (m_Attached != null)
				m_Attached.UpdateMass();
		}

		internal void Detach()
		{
			if (m_Fixtures == null)
				return;
			if (m_StaticBody != null)
			{
				Physics2D.s_StaticColliders.Remove(this);
				Physics2D.World.Remove(m_StaticBody);
				m_StaticBody = null;
			}
			else if (m_Attached != null)
			{
				if (m_Attached.m_Body != null)
				{
					foreach (Fixture fixture in m_Fixtures)
						m_Attached.m_Body.Remove(fixture);
				}
				m_Attached.m_Colliders.Remove(this);
				m_Attached.UpdateMass();
				m_Attached = null;
			}
			m_Fixtures = null;
		}

		/// <summary>Makes the world test this collider's pairs again (after an ignore or layer change).</summary>
		internal void Refilter()
		{
			if (m_Fixtures == null)
				return;
			foreach (Fixture fixture in m_Fixtures)
			{
				fixture.CollidesWith = Category.None;
				fixture.CollidesWith = Category.All;
			}
		}
	}
}

/*
 * Stand-in for UnityEngine.Rigidbody2D (the engine is not here): a body of the one Aether.Physics2D world that
 * Physics2D steps. Velocities, forces, mass and pose are the package's; the colliders on this object and its
 * children are the body's fixtures. Values set while the object is inactive are kept and handed to the body.
 */
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Dynamics;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		float m_Mass = 1f;
		float m_GravityScale = 1f;
		float m_Drag;
		bool m_IsKinematic;
		bool m_Simulated = true;
		/// <summary>The body's velocities (radians for the turn) kept while there is no body.</summary>
		[NonSerialized] Vector2 m_Velocity;
		[NonSerialized] float m_AngularVelocity;

		[NonSerialized] internal Body m_Body;
		[NonSerialized] internal List<Collider2D> m_Colliders;
		/// <summary>The transform pose last read into or written from the body, to see moves made by script.</summary>
		[NonSerialized] internal Vector3 m_SyncedPosition;
		[NonSerialized] internal Quaternion m_SyncedRotation;
		[NonSerialized] internal float m_SyncedAngle;
		[NonSerialized] internal bool m_HasMovePosition;
		[NonSerialized] internal Vector2 m_MovePosition;
		[NonSerialized] internal bool m_HasMoveRotation;
		[NonSerialized] internal float m_MoveRotation;

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Math.Max(value, 0.0001f); UpdateMass(); }
		}

		public float gravityScale
		{
			get { return m_GravityScale; }
			set { m_GravityScale = value; if (m_Body != null) m_Body.IgnoreGravity = value != 1f; }
		}

		/// <summary>Linear damping of the body.</summary>
		public float drag
		{
			get { return m_Drag; }
			set { m_Drag = value; if (m_Body != null) m_Body.LinearDamping = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set
			{
				m_IsKinematic = value;
				if (m_Body != null)
				{
					m_Body.BodyType = value ? BodyType.Kinematic : BodyType.Dynamic;
					UpdateMass();
				}
			}
		}

		/// <summary>False takes the body out of the simulation (no contacts, no queries hit it) until set again.</summary>
		public bool simulated
		{
			get { return m_Simulated; }
			set { m_Simulated = value; if (m_Body != null) m_Body.Enabled = value; }
		}

		public Vector2 velocity
		{
			get { return m_Body != null ? Physics2D.ToUnity(m_Body.LinearVelocity) : m_Velocity; }
			set { m_Velocity = value; if (m_Body != null) m_Body.LinearVelocity = Physics2D.ToAether(value); }
		}

		public Vector2 position
		{
			get { return m_Body != null ? Physics2D.ToUnity(m_Body.Position) : (Vector2)transform.position; }
			set
			{
				if (m_Body != null)
				{
					m_Body.SetTransform(Physics2D.ToAether(value), m_Body.Rotation);
					m_Body.Awake = true;
				}
				else
					transform.position = new Vector3(value.x, value.y, transform.position.z);
			}
		}

		/// <summary>Degrees, not wrapped: turns add up as the body spins.</summary>
		public float rotation
		{
			get { return m_Body != null ? m_Body.Rotation * Mathf.Rad2Deg : transform.eulerAngles.z; }
			set
			{
				if (m_Body != null)
				{
					m_Body.SetTransform(m_Body.Position, value * Mathf.Deg2Rad);
					m_Body.Awake = true;
				}
				else
					transform.rotation = Quaternion.Euler(0f, 0f, value);
			}
		}

		/// <summary>Moves the body to the position during the next physics step, sweeping through contacts on the way.</summary>
		public void MovePosition(Vector2 position)
		{
			m_HasMovePosition = true;
			m_MovePosition = position;
		}

		/// <summary>Turns the body to the angle (degrees) at the next physics step.</summary>
		public void MoveRotation(float angle)
		{
			m_HasMoveRotation = true;
			m_MoveRotation = angle;
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		/// <summary>Force acts over the next step; Impulse changes the velocity now (by impulse / mass).</summary>
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_Body == null || m_Body.BodyType != BodyType.Dynamic)
				return;
			if (mode == ForceMode2D.Impulse)
				m_Body.ApplyLinearImpulse(Physics2D.ToAether(force));
			else
				m_Body.ApplyForce(Physics2D.ToAether(force));
		}

		public Vector2 GetPointVelocity(Vector2 point)
		{
			return m_Body != null ? Physics2D.ToUnity(m_Body.GetLinearVelocityFromWorldPoint(Physics2D.ToAether(point))) : m_Velocity;
		}

		/// <summary>The velocity at a point given in the body's local space.</summary>
		public Vector2 GetRelativePointVelocity(Vector2 relativePoint)
		{
			return m_Body != null ? Physics2D.ToUnity(m_Body.GetLinearVelocityFromLocalPoint(Physics2D.ToAether(relativePoint))) : m_Velocity;
		}

		protected internal override void HostEnabled()
		{
			if (m_Body != null)
				return;
			if (m_Colliders == null)
				m_Colliders = new List<Collider2D>();
			Transform t = transform;
			m_SyncedPosition = t.position;
			m_SyncedRotation = t.rotation;
			m_SyncedAngle = m_SyncedRotation.eulerAngles.z * Mathf.Deg2Rad;
			m_Body = Physics2D.World.CreateBody(new AVector2(m_SyncedPosition.x, m_SyncedPosition.y), m_SyncedAngle, m_IsKinematic ? BodyType.Kinematic : BodyType.Dynamic);
			m_Body.Tag = this;
			m_Body.IgnoreGravity = m_GravityScale != 1f;
			m_Body.LinearDamping = m_Drag;
			m_Body.AngularDamping = 0.05f;
			m_Body.LinearVelocity = Physics2D.ToAether(m_Velocity);
			m_Body.AngularVelocity = m_AngularVelocity;
			Physics2D.s_Bodies.Add(this);
			// Colliders already live on this object or its children were static bodies until now.
			foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
				if (collider.m_Fixtures != null && collider.attachedRigidbody != this)
					collider.Rebuild();
			m_Body.Enabled = m_Simulated;
			UpdateMass();
		}

		protected internal override void HostDisabled()
		{
			if (m_Body == null)
				return;
			m_Velocity = velocity;
			m_AngularVelocity = m_Body.AngularVelocity;
			Physics2D.s_Bodies.Remove(this);
			Physics2D.World.Remove(m_Body);
			m_Body = null;
			// Colliders that stay live fall back to static bodies.
			foreach (Collider2D collider in m_Colliders.ToArray())
			{
				collider.m_Fixtures = null;
				collider.m_Attached = null;
				if (collider.m_Live)
					collider.Attach();
			}
			m_Colliders.Clear();
		}

		protected internal override void HostDestroyed()
		{
			HostDisabled();
		}

		/// <summary>Gives the body the set mass, scaling the inertia the fixtures' shapes give it to match.</summary>
		internal void UpdateMass()
		{
			if (m_Body == null || m_Body.BodyType != BodyType.Dynamic)
				return;
			m_Body.ResetMassData();
			float shapeMass = m_Body.Mass;
			float shapeInertia = m_Body.Inertia;
			m_Body.Mass = m_Mass;
			if (shapeMass > 0f && shapeInertia > 0f)
				m_Body.Inertia = shapeInertia * m_Mass / shapeMass;
		}
	}
}

/*
 * Stand-in for UnityEngine.ContactPoint2D (the engine is not here): one contact point of a Collision2D, taken from
 * the Aether.Physics2D contact manifold. The normal points towards otherCollider (the receiver's own collider).
 */
namespace UnityEngine
{
	public struct ContactPoint2D
	{
		Vector2 m_Point;
		Vector2 m_Normal;
		Collider2D m_Collider;
		Collider2D m_OtherCollider;

		internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_Collider = collider;
			m_OtherCollider = otherCollider;
		}

		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }
		/// <summary>The incoming collider (the one the receiver touched).</summary>
		public Collider2D collider { get { return m_Collider; } }
		/// <summary>The receiver's own collider.</summary>
		public Collider2D otherCollider { get { return m_OtherCollider; } }
	}
}

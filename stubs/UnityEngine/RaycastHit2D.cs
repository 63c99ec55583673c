/*
 * Stand-in for UnityEngine.RaycastHit2D (the engine is not here): one hit of a Physics2D ray or circle cast,
 * as Aether.Physics2D computed it. Converts to false when nothing was hit.
 */
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		Vector2 m_Centroid;
		Vector2 m_Point;
		Vector2 m_Normal;
		float m_Distance;
		float m_Fraction;
		Collider2D m_Collider;

		internal RaycastHit2D(Collider2D collider, Vector2 centroid, Vector2 point, Vector2 normal, float distance, float fraction)
		{
			m_Collider = collider;
			m_Centroid = centroid;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
			m_Fraction = fraction;
		}

		/// <summary>The cast shape's centre where it hit (the point itself for a ray).</summary>
		public Vector2 centroid { get { return m_Centroid; } set { m_Centroid = value; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public float fraction { get { return m_Fraction; } set { m_Fraction = value; } }
		public Collider2D collider { get { return m_Collider; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody2D body = rigidbody;
				if (body != null)
					return body.transform;
				return m_Collider != null ? m_Collider.transform : null;
			}
		}

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}
}

/*
 * Stand-in for UnityEngine.Collision2D (the engine is not here): what OnCollisionEnter2D/Stay2D/Exit2D receive,
 * built by Physics2D.HostStep from the touching Aether.Physics2D contacts of one collider pair.
 */
namespace UnityEngine
{
	public class Collision2D
	{
		internal Collider2D m_Collider;
		internal Collider2D m_OtherCollider;
		internal ContactPoint2D[] m_Contacts;
		internal Vector2 m_RelativeVelocity;
		internal bool m_Enabled = true;

		/// <summary>The incoming collider (the one the receiver touched).</summary>
		public Collider2D collider { get { return m_Collider; } }
		/// <summary>The receiver's own collider.</summary>
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
		/// <summary>The incoming body's velocity relative to the receiver's.</summary>
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
		/// <summary>Whether the contact was solved (false when the pair is ignored).</summary>
		public bool enabled { get { return m_Enabled; } }
	}
}

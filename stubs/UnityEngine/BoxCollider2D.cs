/*
 * Stand-in for UnityEngine.BoxCollider2D (the engine is not here): a rectangle of the given size around the
 * offset, in the object's space; an Aether.Physics2D polygon fixture while live.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; Rebuild(); }
		}

		internal override float GetWorldPoints(List<Vector3> points)
		{
			Transform t = transform;
			Vector2 h = m_Size * 0.5f;
			Vector2 c = offset;
			points.Add(t.TransformPoint(new Vector3(c.x - h.x, c.y - h.y, 0f)));
			points.Add(t.TransformPoint(new Vector3(c.x + h.x, c.y - h.y, 0f)));
			points.Add(t.TransformPoint(new Vector3(c.x + h.x, c.y + h.y, 0f)));
			points.Add(t.TransformPoint(new Vector3(c.x - h.x, c.y + h.y, 0f)));
			return 0f;
		}
	}
}

/*
 * Stand-in for UnityEngine.EdgeCollider2D (the engine is not here): an open line through the given points (in
 * the object's space, moved by the offset); an Aether.Physics2D chain fixture while live.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
		Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		/// <summary>A copy of the points; setting them rebuilds the shape.</summary>
		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = value != null ? (Vector2[])value.Clone() : new Vector2[0]; Rebuild(); }
		}

		internal override bool IsClosed { get { return false; } }

		internal override float GetWorldPoints(List<Vector3> points)
		{
			Transform t = transform;
			foreach (Vector2 p in m_Points)
				points.Add(t.TransformPoint(p + offset));
			return 0f;
		}
	}
}

/*
 * Stand-in for UnityEngine.CircleCollider2D (the engine is not here): a circle of the given radius around the
 * offset, scaled by the larger of the object's x and y scale; an Aether.Physics2D circle fixture while live.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; Rebuild(); }
		}

		internal override float GetWorldPoints(List<Vector3> points)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			points.Add(t.TransformPoint(offset));
			return m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
		}
	}
}

/*
 * Serializable profile description: a shape type, a height, and spline nodes each holding t, a
 * value, and either automatic or explicit left and right tangents.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainChunkShape
{
	public enum ShapeType
	{
		Sine180 = 0,
		Sine360,
		Spline
	}
	
	public ShapeType shapeType;
	public float height;
	
	[Serializable]
	public class SplineNode
	{
		public float t;
		public float value;
		
		public bool autoTangent;
		public float leftTangent;
		public float rightTangent;
	}
	
	public SplineNode[] splineNodes;
}

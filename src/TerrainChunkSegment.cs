/*
 * Serializable pair of a position and a normal vector.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainChunkSegment
{
	public Vector3 position;
	public Vector3 normal;
}

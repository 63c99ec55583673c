/*
 * Serializable built chunk variant: its length and height change, segment width, segments, layers,
 * local bounds, mesh object and the settings it holds.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainChunkVariant
{
	public float length;
	public float heightDelta;
	
	public float segmentWidth;
	public TerrainChunkSegment[] segments;
	public TerrainChunkLayer[] layers;
	
	public Bounds localBounds;
	
	public GameObject mesh;
	
	public TerrainChunkVariantSettings settings;
}

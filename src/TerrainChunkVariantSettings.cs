/*
 * Serializable inputs for one chunk variant: length, shape, layer settings, cave entrance, tunnel
 * and exit sizes with ceiling and surface shapes, and a spawn occurrence count.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainChunkVariantSettings
{
	public float length;
	
	public TerrainChunkShape shape;
	
	public TerrainChunkLayerSettings[] layers;
	
	public float caveEntranceLength;
	public float caveTunnelHeight;
	public float caveSurfaceHeight;
	public TerrainChunkShape caveCeilingShape;
	public TerrainChunkShape caveSurfaceShape;
	public float caveExitLength;
	
	public int spawnOccurances = 1;
}

/*
 * Serializable bundle of mesh parameters for a chunk: a mesh type, plus distances, heights,
 * materials and texture tiling for the foreground, surface, middle layer, background, cave, far
 * surface and ground plane.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainChunkMeshSettings
{
	public enum MeshType
	{
		None = 0,
		Custom,
		Normal,
		Mountain,
		Cave,
		/// <summary>
		/// Background is pinned to 100, so its stored value stays apart from the sequential values
		/// before it.
		/// </summary>
		Background = 100
	}
	
	public MeshType meshType;
	
	public float foregroundDistance;
	public float foregroundTopHeight;
	public float foregroundBottomHeight;
	public Material foregroundMaterial;
	public float foregroundTextureTileDistance;
	public float foregroundTopTextureRatio;
	public bool foregroundTexturePingPong;
	
	public PhysicsMaterial2D surfacePhysicsMaterial;
	public Material surfaceMaterial;
	public float surfaceTextureTileDistance;
	public float surfaceTextureVerticalRatio;
	public bool surfaceTexturePingPong;
	
	public Material middleLayerSurfaceMaterial;

	public float backgroundDistance;

	public float caveWallDistance;
	public Material caveMaterial;
	
	public float farSurfaceDistance;
	public float farSurfaceHeightOffset;
	public bool farSurfaceIsFlat;
	public Material farSurfaceMaterial;
	
	public float groundPlaneDistance;
	public float heightAboveGroundPlane;
}

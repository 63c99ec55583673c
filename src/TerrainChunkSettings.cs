/*
 * Serializable holder for one segment width setting.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainChunkSettings
{
	public float segmentWidth;
}

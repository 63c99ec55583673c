/*
 * Serializable placement rules for a chunk: required distance, optional elevation limits, a repeat
 * count range, spawn avoidance radii, follow-on chunks, a category, challenge flags and an
 * occurrence count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TerrainChunkSpawnSettings
{
	public float requiredDistance;
	
	public bool checkElevation;
	public float minElevation;
	public float maxElevation;
	
	public int minRepeatCount;
	public int maxRepeatCount;
	
	public bool preventSpawning;
	public float startSpawnAvoidanceRadius;
	public float endSpawnAvoidanceRadius;
	
	public TerrainChunk[] nextChunks;
	
	public string chunkCategory = "undefined";
	
	public List<string> challengeFlags = new List<string>();
	
	public int occurances = 1;
}

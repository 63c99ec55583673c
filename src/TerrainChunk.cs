/*
 * Defines a chunk and its layer data. Variants are handed out by a shuffled queue where each
 * variant appears spawnOccurances times, reshuffled once exhausted. Spawn criteria check a
 * required distance, waived when a terrain modifier covering this chunk's category says so, and an
 * optional elevation range. Reset rebuilds the queue for this chunk and every chunk reachable
 * through nextChunks, visiting each once through resetList even when the links loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TerrainChunkLayer
{
	public float leftInset;
	public float rightInset;
	public TerrainChunkSegment[] lowerSegments;
	public TerrainChunkSegment[] upperSegments;
};

[Serializable]
public class TerrainChunkLayerLine
{
	public TerrainChunkShape shape;
	public float startHeight;
	public float endHeight;
};

[Serializable]
public class TerrainChunkLayerSettings
{
	public float leftInset;
	public float rightInset;
	public TerrainChunkLayerLine lowerLine;
	public TerrainChunkLayerLine upperLine;
};

[ExecuteInEditMode]
public class TerrainChunk : MonoBehaviour
{
	public TerrainChunkSettings settings;
	public TerrainChunkSpawnSettings spawnSettings;
	public TerrainChunkMeshSettings meshSettings;
	public TerrainChunkVariant[] variants;
	public int version = 0;
	List<TerrainChunkVariant> m_variantQueue;
	int m_variantQueueIndex;

	/// <summary>
	/// Variants A with 2 occurrences and B with 1 build a queue of three, so each full pass yields
	/// A twice and B once before reshuffling.
	/// </summary>
	public TerrainChunkVariant GetVariant()
	{
		if (m_variantQueue == null || m_variantQueue.Count == 0)
			InitialiseVariantJukebox();

		if (m_variantQueueIndex >= m_variantQueue.Count)
		{
			m_variantQueueIndex = 0;
			m_variantQueue.Shuffle();
		}
		
		return m_variantQueue[m_variantQueueIndex++];
	}

	public bool CheckCriteria(int distance, float elevation)
	{
		// Distance must reach requiredDistance unless waived. Elevation bounds are inclusive when
		// checked.
		return (distance >= spawnSettings.requiredDistance || CheckIfDistanceIsIgnored()) &&
			   (!spawnSettings.checkElevation || (elevation >= spawnSettings.minElevation && elevation <= spawnSettings.maxElevation));
	}

	private bool CheckIfDistanceIsIgnored()
	{
		if (Terrain.Instance)
		{
			foreach (Modifier_TerrainChunk modifier in Terrain.Instance.Modifiers)
			{
				if (modifier.chunkCategories.Contains(spawnSettings.chunkCategory) && modifier.ignoreRequiredDistance)
					return true;
			}
		}

		return false;
	}

	public void Reset(List<TerrainChunk> resetList)
	{
		// Skipping chunks already in resetList stops the recursion on cyclic nextChunks links.
		if (!resetList.Contains(this))
		{
			InitialiseVariantJukebox();
			resetList.Add(this);
			foreach (TerrainChunk chunk in spawnSettings.nextChunks)
			{
				if (!chunk)
					continue;

				chunk.Reset(resetList);
			}
		}
	}

	void InitialiseVariantJukebox()
	{
		int totalSize = 0;
		foreach (TerrainChunkVariant variant in variants)
		{
			totalSize += variant.settings.spawnOccurances;
		}
		
		m_variantQueue = new List<TerrainChunkVariant>(totalSize);
		
		foreach (TerrainChunkVariant variant in variants)
		{
			for (int i = 0; i < variant.settings.spawnOccurances; i++)
			m_variantQueue.Add(variant);
		}
		
		m_variantQueue.Shuffle();
	}
}

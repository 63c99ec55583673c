/*
 * A run of collectables laid along the path CollectableManager projects: NodeCount copies of the
 * collectable prefab, one radius apart, at the nodes it hands to SpawnChain. The spawn settings
 * are the rules the manager checks before it lays a chain. A chain has collectables while any of
 * them is still uncollected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectableChain : MonoBehaviour
{
	[Serializable]
	public class SpawnSettings
	{
		public float minSeparation = 50f;
		public float maxSeparation = 100f;
		public float minHeightAboveGround = 1f;
		public float maxInitialHeightAboveGround = 3f;
		public float minDistanceToCeiling = 2f;
		public float minDistanceAfterLaunch = 0f;
		public float maxDistanceAfterLaunch = 1000f;
		public float minClearDistanceAfterSpawn = 5f;
	}

	public SpawnSettings spawnSettings = new SpawnSettings();
	public Collectable collectablePrefab;
	public int nodeCount = 5;
	public float radius = 2f;
	public float height = 1f;

	private List<Collectable> m_collectables = new List<Collectable>();
	private Vector3 m_lastSpawnedPosition;

	public int NodeCount { get { return nodeCount; } }

	public bool HasCollectables
	{
		get
		{
			return m_collectables.Exists(c => c && c.gameObject.activeSelf && !c.IsCollected);
		}
	}

	public Vector3 LastSpawnedPosition { get { return m_lastSpawnedPosition; } }

	public void SpawnChain(CollectableManager.PositionNode[] nodes)
	{
		foreach (CollectableManager.PositionNode node in nodes)
		{
			Collectable collectable = Pool.Spawn(collectablePrefab, node.position, GeometryUtils.QuaternionFromUp(node.normal));
			collectable.transform.parent = transform;
			m_collectables.Add(collectable);
			m_lastSpawnedPosition = node.position;
		}
	}

	public void DespawnAll()
	{
		foreach (Collectable collectable in m_collectables)
		{
			if (collectable)
			{
				Pool.Despawn(collectable.gameObject);
			}
		}
		m_collectables.Clear();
	}
}

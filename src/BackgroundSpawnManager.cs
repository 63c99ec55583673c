/*
 * Fills each background layer with props ahead of the camera and despawns them once they fall
 * behind it. For each layer, a shuffled queue holds every prefab as many times as its occurances,
 * and posX marks where the next prop's left edge goes. TrySpawn walks the queue looking for a
 * prefab whose own next valid x has been reached and whose footprint avoids blacklisted terrain
 * chunks. FixedUpdate sets up spawn positions once per location, then culls and spawns; LateUpdate
 * pins props without terrain height to the skybox ground plane. When the location origin moves,
 * all stored x values shift together.
 */
using UnityEngine;
using System.Collections.Generic;


public class BackgroundSpawnManager : Singleton<BackgroundSpawnManager>
{
    [System.Serializable]
	private class SpawnInfo
	{
		public BackgroundObject prefab;
		/// <summary>
		/// Earliest x at which this prefab may spawn again. It is set to the cursor after its last
		/// spawn plus a random separation, or pushed forward to a terrain-safe x.
		/// </summary>
		public float nextValidSpawnPosX;
	}

    [System.Serializable]
    private class LayerInfo
    {
        /// <summary>
        /// Layer cursor: the x where the next prop's left bounds edge is placed.
        /// </summary>
        public float posX;
        /// <summary>
        /// Equals the queue size after each shuffle, which caps one TrySpawn scan at a full queue
        /// of candidates.
        /// </summary>
        public int maxObjectCount;
        /// <summary>
        /// Deepest bounds z among the layer's prefabs, used to ask the camera how wide the view is
        /// at that depth.
        /// </summary>
        public float maxPosZ;
        /// <summary>
        /// Visible widths left and right of the camera's x at maxPosZ. Props are culled beyond the
        /// left width and spawned up to the right width.
        /// </summary>
        public float leftCameraWidth;
        public float rightCameraWidth;
        
        public List<SpawnInfo> queue = new List<SpawnInfo>();
    }

    [System.Serializable]
    private class SpawnedObject
    {
        public BackgroundObject obj;
        /// <summary>
        /// World position of the prop's bounds max corner; only its x is used, for culling.
        /// </summary>
        public Vector3 cullPos;
    }

    private const int MaxIterationsPerUpdate = 10;
    private Transform m_container;
    private BackgroundObject[] m_prefabs;

    private SpawnInfo[] m_spawnInfoList;
    private LayerInfo[] m_layers;
    private List<SpawnedObject> m_spawnedObjects = new List<SpawnedObject>();

    private bool m_isSpawnPosInitialised;

    private void UpdateCulling()
    {
        Camera mainCamera = Camera.main;
        if (!mainCamera)
            return;

        float cameraX = mainCamera.transform.position.x;

		// The index only advances when nothing is removed, because RemoveAt shifts the next item
		// into slot i.
		for(int i = 0; i < m_spawnedObjects.Count;)
		{
            LayerInfo info = m_layers[(int)m_spawnedObjects[i].obj.layer];
            float minCameraX = cameraX - info.leftCameraWidth;

			// This tests the prop's right bounds edge, so a prop is only removed once it has fully
			// left the layer's view. For example, a camera at 50 with a left width of 30 culls
			// anything whose right edge is below 20.
			if(m_spawnedObjects[i].cullPos.x < minCameraX)
			{
				Pool.Despawn(m_spawnedObjects[i].obj);
				m_spawnedObjects.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
	}

    private bool TrySpawn(int layerIndex)
	{
        LayerInfo info = m_layers[layerIndex];
		SpawnInfo spawnInfo = null;
        // Tracks the smallest terrain-safe x among rejected candidates, so the cursor can jump to
        // it when nothing fits.
        float nextValidSpawnPosX = float.MaxValue;
        for(int i = 0; i < info.maxObjectCount;++i)
        {
            // Candidates still within their separation are not checked but are still dropped from
            // the queue front below.
            if(info.posX >= info.queue[0].nextValidSpawnPosX)
            {
                BackgroundObject prefabCandidate = info.queue[0].prefab;
                bool isMaskingTerrainFeatures = false;
                // Asks the terrain for the first x at or after posX where a span as wide as the
                // prefab's full bounds avoids its blacklisted chunk categories.
                float terrainCheckPosX = Singleton<Terrain>.Instance.GetNextPosWithoutChunkCategories(info.posX,
                                                                                                      prefabCandidate.LocalBounds.extents.x * 2.0f,
                                                                                                      prefabCandidate.terrainChunkBlackList,
                                                                                                      ref isMaskingTerrainFeatures);

                if((terrainCheckPosX == info.posX && isMaskingTerrainFeatures == true) ||
                   (terrainCheckPosX <= info.posX && prefabCandidate.terrainChunkBlackList.Count == 0))
                {
                    spawnInfo = info.queue[0];
                    break;
                }
                else
                {
                    // On rejection, the prefab is held back until the terrain-safe x, and the
                    // smallest such x across rejects is remembered.
                    info.queue[0].nextValidSpawnPosX = terrainCheckPosX;
                    nextValidSpawnPosX = Mathf.Min(nextValidSpawnPosX, terrainCheckPosX);
                }
            }

            // Every scanned candidate except the accepted one is removed from the front, whether
            // skipped or rejected. An emptied queue is refilled and reshuffled at once, so the
            // next iteration always has a front item.
            info.queue.RemoveAt(0);
            if(info.queue.Count == 0)
            {
                ShuffleSpawnQueue(layerIndex);
            }
        }

        if(spawnInfo == null)
        {
            // No rejects means every candidate was still within its separation, so the cursor may
            // jump to the earliest next valid x among the layer's prefabs.
            if(nextValidSpawnPosX == float.MaxValue)
            {
                foreach(var candidate in m_spawnInfoList)
                {
                    if((int)candidate.prefab.layer == layerIndex)
                    {
                        nextValidSpawnPosX = Mathf.Min(nextValidSpawnPosX, candidate.nextValidSpawnPosX);
                    }
                }
            }
            // Max keeps the cursor from moving back; for example, posX 40 with a smallest safe x
            // of 55 moves it to 55, and the next step tries again from there.
            info.posX = Mathf.Max(info.posX, nextValidSpawnPosX);
            return false;
        }

		BackgroundObject prefab = spawnInfo.prefab;

        float cutOff = MainCamera.Instance.transform.position.x + info.rightCameraWidth;
        // The cursor is past the right edge of the visible area, so spawning stops for now; the
        // chosen candidate is not consumed and stays at the queue front.
        if(info.posX > cutOff)
        {
            return false;
        }

        Vector3 pos = new Vector3(info.posX, 0);
        // Offsetting by the bounds' min x puts the prop's left edge exactly at the cursor.
        pos.x -= prefab.LocalBounds.min.x;
        if(prefab.matchTerrainHeight)
        {
            pos.y = Singleton<Terrain>.Instance.GetExtrapolatedHeight(pos.x);
        }
        else
        {
            pos.y = 0.0f;
        }

        Quaternion rotation = prefab.randomiseRotation ? Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up) : Quaternion.identity;

        GameObject go = Pool.Spawn(prefab.gameObject, pos, rotation);

        SpawnedObject spawnedObject = new SpawnedObject();
        spawnedObject.obj = go.GetComponent<BackgroundObject>();
        // Computed from the spawn position; LateUpdate may change y later, but culling only reads
        // x.
        spawnedObject.cullPos = pos + prefab.LocalBounds.max;
        m_spawnedObjects.Add(spawnedObject);

        go.transform.parent = m_container;

        // The cursor advances by the full bounds width less boundsTrimX; for example, a width of
        // 12 and a trim of 2 moves it by 10, so neighbours overlap by 2.
        info.posX += prefab.LocalBounds.extents.x * 2.0f;
        info.posX -= prefab.boundsTrimX;
        // The prefab itself must then wait a random separation beyond the new cursor before it can
        // spawn again.
        spawnInfo.nextValidSpawnPosX = info.posX + prefab.separation.GetRandomValue();

        info.queue.RemoveAt(0);
        if(info.queue.Count == 0)
        {
            ShuffleSpawnQueue(layerIndex);
        }

        return true;
	}

	private void UpdateSpawning(int layerIndex)
	{
        LayerInfo info = m_layers[layerIndex];

        if(info.queue.Count == 0)
        {
            return;
        }

		// Allows up to MaxIterationsPerUpdate + 1 spawns per layer per step, stopping at the first
		// failed attempt.
		for(int i = 0; i <= MaxIterationsPerUpdate && TrySpawn(layerIndex);++i);
	}

    private void UpdateSpawning()
    {
        for(int i = 0; i < m_layers.Length; ++i)
        {
            UpdateSpawning(i);
        }
    }

    /// <summary>
    /// Rebuilds the layer's queue with each of that layer's prefabs repeated occurances times; for
    /// example, A with 2 and B with 1 gives three entries in random order. maxObjectCount follows
    /// the new size.
    /// </summary>
    private void ShuffleSpawnQueue(int layerIndex)
    {
        LayerInfo info = m_layers[layerIndex];
        info.queue.Clear();
        foreach(var candidate in m_spawnInfoList)
        {
            if((int)candidate.prefab.layer == layerIndex)
            {
                for(int i = 0; i < candidate.prefab.occurances; ++i)
                {
                    info.queue.Add(candidate);
                }
            }
        }
        info.queue.Shuffle();
        info.maxObjectCount = info.queue.Count;
    }

    private void ClearCurrentSpawns()
    {
        foreach(var spawnedObject in m_spawnedObjects)
        {
            Pool.Despawn(spawnedObject.obj);
        }
        m_spawnedObjects.Clear();

        for(int i = 0; i < m_layers.Length; ++i)
        {
            m_layers[i].queue.Clear();
        }
    }

    private void OnLocationLoaded()
    {
        // Clearing the flag makes the next FixedUpdate rebuild spawn state for the new location's
        // prefabs.
        m_isSpawnPosInitialised = false;
        m_prefabs = Location.Instance.spawnSettings.backgroundObjects;
    }

    private void OnLocationUnloaded()
    {
        ClearCurrentSpawns();

        m_spawnInfoList = new SpawnInfo[0];
    }

    /// <summary>
    /// Every stored x moves by the same offset as the props, so cursors, next valid positions and
    /// cull points stay consistent with the shifted world.
    /// </summary>
    private void OnLocationOriginChanged(Vector3 offset)
    {
        TransformUtils.MoveChildren(m_container, offset);

        foreach(var info in m_spawnInfoList)
        {
            info.nextValidSpawnPosX += offset.x;
        }

        foreach(var info in m_layers)
        {
            info.posX += offset.x;
        }

        foreach(var spawnedObject in m_spawnedObjects)
        {
            spawnedObject.cullPos += offset;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        Location.Loaded += OnLocationLoaded;
        Location.Unloaded += OnLocationUnloaded;
        Location.OriginChanged += OnLocationOriginChanged;

        m_spawnInfoList = new SpawnInfo[0];

        // There is one LayerInfo per BackgroundLayer value, indexed by the enum's integer value.
        int layerCount = System.Enum.GetNames(typeof(BackgroundLayer)).Length;
        m_layers = new LayerInfo[layerCount];
        for(int i = 0; i < layerCount; ++i)
        {
            m_layers[i] = new LayerInfo();
        }

        GameObject containerGo = new GameObject("Background");
        containerGo.transform.parent = transform;

        m_container = containerGo.transform;

    }


    private void FixedUpdate()
    {
        if(!Location.Instance)
		{
			return;
		}

        // A location without background prefabs spawns and culls nothing.
        if(m_prefabs.Length == 0)
        {
            return;
        }
        
        if(!m_isSpawnPosInitialised)
        {
			m_spawnInfoList = new SpawnInfo[m_prefabs.Length];
			for(int i = 0; i < m_prefabs.Length; ++i)
			{
				m_spawnInfoList[i] = new SpawnInfo();
				m_spawnInfoList[i].prefab = m_prefabs[i];
			}

            for(int i = 0; i < m_layers.Length; ++i)
            {
                ShuffleSpawnQueue(i);
            }

            // Setup order: build spawn info, fill the queues, measure each layer's depth and view
            // widths, place each cursor one left width before the mission start, then give each
            // prefab a random first offset.
            float missionStartPosX = Mission.Instance.StartPos.x;
            for(int i = 0; i < m_layers.Length; ++i)
            {
                LayerInfo info = m_layers[i];
                info.maxPosZ = 0.0f;

                for(int j = 0; j < m_spawnInfoList.Length; ++j)
                {
                    if((int)m_spawnInfoList[j].prefab.layer == i)
                    {
                        info.maxPosZ = Mathf.Max(info.maxPosZ, m_spawnInfoList[j].prefab.LocalBounds.max.z);
                    }
                }

                MainCamera.Instance.GetMaximumWorldWidth(info.maxPosZ, out info.leftCameraWidth, out info.rightCameraWidth);
                // Starting one left width before the mission start lets props fill the whole
                // visible area from the first steps.
                info.posX = missionStartPosX - info.leftCameraWidth;
            }

            for(int i = 0; i < m_spawnInfoList.Length; ++i)
            {
                LayerInfo info = m_layers[(int)m_spawnInfoList[i].prefab.layer];

                m_spawnInfoList[i].nextValidSpawnPosX = info.posX + m_spawnInfoList[i].prefab.separation.GetRandomValue();
            }

            for(int i = 0; i < m_layers.Length; ++i)
            {
                LayerInfo info = m_layers[i];

                // Each layer cursor then moves to the earliest of its prefabs' first valid x
                // values; for example, a cursor at -20 with separations 5 and 8 starts at -15. A
                // layer with no prefabs keeps float.MaxValue.
                info.posX = float.MaxValue;
                for(int j = 0; j < m_spawnInfoList.Length; ++j)
                {
                    if((int)m_spawnInfoList[j].prefab.layer == i)
                    {
                        info.posX = Mathf.Min(info.posX, m_spawnInfoList[j].nextValidSpawnPosX);
                    }
                }
            }

            m_isSpawnPosInitialised = true;
        }

        UpdateCulling();
        UpdateSpawning();
    }

    private void LateUpdate()
    {
        for(int i = 0; i < m_spawnedObjects.Count; ++i)
        {
            SpawnedObject instance = m_spawnedObjects[i];
            // Props that do not follow terrain height are pinned every frame to the skybox ground
            // plane, replacing their spawn y of 0.
            if(instance.obj.matchTerrainHeight == false && SkyBox.Instance)
            {
                Vector3 position = instance.obj.transform.position;
                position.y = SkyBox.Instance.transform.position.y + SkyBox.Instance.groundPlaneOffset;
                instance.obj.transform.position = position;
            }
        }
    }

    /// <summary>
    /// Editor aid that draws each layer cursor at terrain height, magenta while it is inside the
    /// spawn window and red once it is past the right cutoff.
    /// </summary>
    void OnDrawGizmos()
    {
        if(Singleton<Terrain>.Instance)
        {
            foreach(LayerInfo info in m_layers)
            {
                Gizmos.color = Color.magenta;
                float cutoff = MainCamera.Instance.transform.position.x + info.rightCameraWidth;
                if(info.posX > cutoff)
                {
                    Gizmos.color = Color.red;
                }
                float h = Singleton<Terrain>.Instance.GetExtrapolatedHeight(info.posX);
                Gizmos.DrawLine(new Vector3(info.posX, h, info.maxPosZ), new Vector3(info.posX, h + 100.0f, info.maxPosZ));
                Gizmos.DrawLine(new Vector3(info.posX, h, 0.0f), new Vector3(info.posX, h, info.maxPosZ));
            }
        }
    }

}

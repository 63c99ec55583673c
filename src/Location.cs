/*
 * The loaded level: what the world systems spawn from (initial chunk set, powerups, background
 * objects, distance markers, collectable chains, the threat) and its environment (camera framing, title pivot). Loaded
 * is raised once a mission exists to start the world from, Reload raises Unloaded and then Loaded
 * again, and destroying the location raises Unloaded. It also keeps a floating origin: once the local player is further than
 * originShiftDistance from zero along x, everything is moved back by that x through
 * PreOriginChanged, OriginChanged(offset) and PostOriginChanged, and the shifts add up in
 * AccumulatedOriginOffset, so the world x of a point is its x less that offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Location : MonoBehaviour
{
	[Serializable]
	public class SpawnSettings
	{
		public TerrainChunkSet initialChunkSet;
		public List<Powerup> powerups = new List<Powerup>();
		public BackgroundObject[] backgroundObjects = new BackgroundObject[0];
		public SpawnParams distanceMarkerSpawnParams;
		public float playerSpawnHeightOffset;
		public Threat threatPrefab;
		public List<CollectableChain> collectableChains = new List<CollectableChain>();
	}

	[Serializable]
	public class EnvironmentSettings
	{
		public CameraSettings cameraSettings;
		public Vector3 titlePivotOffset;
	}

	public static Location Instance;

	public static Action Loaded;
	public static Action Unloaded;
	public static Action PreOriginChanged;
	public static Action<Vector3> OriginChanged;
	public static Action PostOriginChanged;

	public SpawnSettings spawnSettings = new SpawnSettings();
	public EnvironmentSettings environmentSettings = new EnvironmentSettings();
	public Pool.Preallocation[] preallocations = new Pool.Preallocation[0];
	public float originShiftDistance = 10000f;

	private Vector3 m_accumulatedOriginOffset;
	private bool m_isLoaded;

	public Vector3 AccumulatedOriginOffset { get { return m_accumulatedOriginOffset; } }

	/// <summary>
	/// Puts the threat on the ground at x, replacing any threat there is.
	/// </summary>
	public void SpawnThreat(float posX)
	{
		if (!spawnSettings.threatPrefab)
		{
			return;
		}
		if (Threat.Instance)
		{
			Destroy(Threat.Instance.gameObject);
		}
		Vector3 position = new Vector3(posX, Terrain.Instance.GetExtrapolatedHeight(posX), 0f);
		Threat threat = Instantiate(spawnSettings.threatPrefab, position, Quaternion.identity);
		threat.transform.parent = GameManager.Instance.transform;
	}

	/// <summary>
	/// Unloads the level and loads it afresh from the origin.
	/// </summary>
	public void Reload()
	{
		Unload();
		m_accumulatedOriginOffset = Vector3.zero;
		if (Mission.Instance)
		{
			Load();
		}
	}

	private void Load()
	{
		m_isLoaded = true;
		if (CollectableManager.Instance)
		{
			CollectableManager.Instance.AddChainPrefabs(spawnSettings.collectableChains);
		}
		if (Loaded != null)
		{
			Loaded();
		}
	}

	private void Unload()
	{
		if (!m_isLoaded)
		{
			return;
		}
		m_isLoaded = false;
		if (Unloaded != null)
		{
			Unloaded();
		}
	}

	private void ShiftOrigin(Vector3 offset)
	{
		if (PreOriginChanged != null)
		{
			PreOriginChanged();
		}
		m_accumulatedOriginOffset += offset;
		if (OriginChanged != null)
		{
			OriginChanged(offset);
		}
		if (PostOriginChanged != null)
		{
			PostOriginChanged();
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (!m_isLoaded && Mission.Instance)
		{
			Load();
		}
	}

	private void LateUpdate()
	{
		if (Player.Instance && Mathf.Abs(Player.Instance.transform.position.x) > originShiftDistance)
		{
			ShiftOrigin(new Vector3(-Player.Instance.transform.position.x, 0f, 0f));
		}
	}

	private void OnDestroy()
	{
		Unload();
		if (Instance == this)
		{
			Instance = null;
		}
	}
}

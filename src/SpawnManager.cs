/*
 * Places things along the run for one spawn layer. Each automatic SpawnParams gets copies placed on
 * the ground ahead of the camera at its separation (scaled by the separation modifiers), once the
 * run has passed its required distance, while fewer than its maximum are active, never inside a
 * spawn-avoidance interval, and never for a category a modifier prevents. Queued spawns are placed
 * once the spawn frontier reaches their x; manual spawns are placed at once. Spawns left behind
 * the camera are despawned. Loading the location starts over from the mission's start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
	[Flags]
	public enum SpawnFlags
	{
		None = 0,
		IgnoreSpawnLimit = 1
	}

	private class QueuedSpawn
	{
		public SpawnParams spawnParams;
		public SpawnFlags flags;
		public float posX;
		public Action<GameObject> callback;
	}

	private class Spawned
	{
		public SpawnParams spawnParams;
		public GameObject instance;
	}

	private static Dictionary<SpawnLayer, SpawnManager> s_instances = new Dictionary<SpawnLayer, SpawnManager>();

	public SpawnLayer layer;
	public List<SpawnParams> spawnParams = new List<SpawnParams>();
	public float spawnAheadDistance = 50f;
	public float cullDistance = 50f;
	public LayerMask groundLayerMask;

	private Dictionary<SpawnParams, float> m_nextSpawnX = new Dictionary<SpawnParams, float>();
	private Dictionary<string, float> m_separationMultipliers = new Dictionary<string, float>();
	private List<Vector2> m_avoidance = new List<Vector2>();
	private List<QueuedSpawn> m_queue = new List<QueuedSpawn>();
	private List<Spawned> m_spawned = new List<Spawned>();
	private float m_startX;

	public static SpawnManager GetInstance(SpawnLayer layer)
	{
		SpawnManager instance;
		s_instances.TryGetValue(layer, out instance);
		return instance;
	}

	public void QueueSpawn(SpawnParams spawnParams, SpawnFlags flags, float posX, Action<GameObject> callback)
	{
		m_queue.Add(new QueuedSpawn { spawnParams = spawnParams, flags = flags, posX = posX, callback = callback });
	}

	public GameObject ManualSpawn(SpawnParams spawnParams, Vector3 position, Quaternion rotation, SpawnFlags flags)
	{
		if (!CanSpawn(spawnParams, flags))
		{
			return null;
		}
		GameObject instance = Pool.Spawn(spawnParams.prefab, position, rotation);
		m_spawned.Add(new Spawned { spawnParams = spawnParams, instance = instance });
		return instance;
	}

	/// <summary>
	/// Keeps automatic spawns out of the x interval between the two points.
	/// </summary>
	public void AddSpawnAvoidance(Vector3 from, Vector3 to)
	{
		m_avoidance.Add(new Vector2(Mathf.Min(from.x, to.x), Mathf.Max(from.x, to.x)));
	}

	public void RecalculateSeparation(string category)
	{
		m_separationMultipliers[category] = Modifier_SpawnParamsSeparationMultiplier.GetValue(category);
	}

	private float GetSeparationMultiplier(string category)
	{
		float multiplier;
		return m_separationMultipliers.TryGetValue(category, out multiplier) ? multiplier : 1f;
	}

	private bool CanSpawn(SpawnParams spawnParams, SpawnFlags flags)
	{
		if (!spawnParams.prefab || Modifier_SpawnParamsPreventSpawning.Test(spawnParams.category))
		{
			return false;
		}
		if ((flags & SpawnFlags.IgnoreSpawnLimit) != 0)
		{
			return true;
		}
		int active = m_spawned.FindAll(s => s.spawnParams == spawnParams).Count;
		return active < spawnParams.maxActiveSpawns * Modifier_SpawnParamsMaxActiveSpawns.GetValue(spawnParams.category);
	}

	private bool IsAvoided(float posX)
	{
		return m_avoidance.Exists(a => posX >= a.x && posX <= a.y);
	}

	private GameObject SpawnOnGround(SpawnParams spawnParams, float posX, SpawnFlags flags)
	{
		float height = 0f;
		Vector2 normal = Vector2.up;
		if (!PhysicsManager.Instance.GetDynamicHeightAndNormal(posX, groundLayerMask, ref height, ref normal))
		{
			return null;
		}
		Vector3 position = new Vector3(posX, height, 0f) + (Vector3)normal * spawnParams.heightAboveGround;
		Quaternion rotation = spawnParams.alignToGround ? GeometryUtils.QuaternionFromUp(normal) : Quaternion.identity;
		return ManualSpawn(spawnParams, position, rotation, flags);
	}

	private void UpdateAutomaticSpawns(float frontierX)
	{
		foreach (SpawnParams p in spawnParams)
		{
			float nextX;
			if (!m_nextSpawnX.TryGetValue(p, out nextX))
			{
				nextX = m_startX + p.separation.GetRandomValue();
			}
			if (nextX <= frontierX)
			{
				float distance = nextX - m_startX;
				if ((distance >= p.requiredDistance || Modifier_SpawnParamsIgnoreRequiredDistance.Test(p.category)) && !IsAvoided(nextX))
				{
					SpawnOnGround(p, nextX, SpawnFlags.None);
				}
				nextX += p.separation.GetRandomValue() * GetSeparationMultiplier(p.category);
			}
			m_nextSpawnX[p] = nextX;
		}
	}

	private void UpdateQueue(float frontierX)
	{
		for (int i = 0; i < m_queue.Count; )
		{
			QueuedSpawn queued = m_queue[i];
			if (queued.posX > frontierX)
			{
				i++;
				continue;
			}
			m_queue.RemoveAt(i);
			GameObject instance = SpawnOnGround(queued.spawnParams, Mathf.Max(queued.posX, frontierX), queued.flags);
			if (instance && queued.callback != null)
			{
				queued.callback(instance);
			}
		}
	}

	private void UpdateCulling(float cameraLeftX)
	{
		for (int i = m_spawned.Count - 1; i >= 0; i--)
		{
			GameObject instance = m_spawned[i].instance;
			if (!instance || !instance.activeInHierarchy || instance.transform.position.x < cameraLeftX - cullDistance)
			{
				if (instance && instance.activeInHierarchy)
				{
					Pool.Despawn(instance);
				}
				m_spawned.RemoveAt(i);
			}
		}
		m_avoidance.RemoveAll(a => a.y < cameraLeftX - cullDistance);
	}

	private void OnLocationLoaded()
	{
		m_startX = Mission.Instance.StartPos.x;
		m_nextSpawnX.Clear();
		m_queue.Clear();
	}

	private void OnLocationUnloaded()
	{
		foreach (Spawned spawned in m_spawned)
		{
			if (spawned.instance && spawned.instance.activeInHierarchy)
			{
				Pool.Despawn(spawned.instance);
			}
		}
		m_spawned.Clear();
		m_avoidance.Clear();
		m_queue.Clear();
	}

	private void OnLocationOriginChanged(Vector3 offset)
	{
		m_startX += offset.x;
		foreach (SpawnParams p in new List<SpawnParams>(m_nextSpawnX.Keys))
		{
			m_nextSpawnX[p] += offset.x;
		}
		for (int i = 0; i < m_avoidance.Count; i++)
		{
			m_avoidance[i] += new Vector2(offset.x, offset.x);
		}
		foreach (QueuedSpawn queued in m_queue)
		{
			queued.posX += offset.x;
		}
	}

	private void Awake()
	{
		s_instances[layer] = this;
		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;
	}

	private void OnDestroy()
	{
		if (GetInstance(layer) == this)
		{
			s_instances.Remove(layer);
		}
		Location.Loaded -= OnLocationLoaded;
		Location.Unloaded -= OnLocationUnloaded;
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	private void FixedUpdate()
	{
		if (!Location.Instance || !Mission.Instance || !MainCamera.Instance)
		{
			return;
		}
		float frontierX = MainCamera.Instance.GetCameraRightPosX(0f) + spawnAheadDistance;
		UpdateQueue(frontierX);
		UpdateAutomaticSpawns(frontierX);
		UpdateCulling(MainCamera.Instance.GetCameraLeftPosX(0f));
	}
}

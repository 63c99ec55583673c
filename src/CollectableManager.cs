/*
 * Walks a simulated launch path ahead of the camera over the terrain and turns stretches of it
 * into node lists from which collectable chains are spawned. FixedUpdate runs four steps in order
 * inside one seeded random scope: cave check, culling, path movement, then spawning.
 * UpdateMovement steps the path cursor and hands each recorded point to AddPositionToHistory,
 * which stores it in a ring buffer and advances every enabled spawn state's node list.
 * UpdateSpawning spawns a chain once a state's list is full and enough clear path has followed,
 * then resets all states. ClearPositionHistory is the shared reset whenever the path breaks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CollectableManager : Singleton<CollectableManager>
{
	/// <summary>
	/// One sampled path point; heightAboveGround is only written for history entries, since chain
	/// nodes get just position and normal.
	/// </summary>
	public struct PositionNode
	{
		public Vector3 position;
		public Vector3 normal;
		public float heightAboveGround;
	}

	/// <summary>
	/// Spawn progress for one chain prefab: a random separation to wait, a node list sized to the
	/// prefab's NodeCount, the path length carried since the last node, and how much clear path has
	/// run since the list filled.
	/// </summary>
	[System.Serializable]
	private class CollectableSpawnState
	{
		public CollectableChain chainPrefab;
		public bool enabled;
		public float distanceToNextSpawn;
		public float distanceSinceLastSpawn;

		public PositionNode[] nextSpawnNodes;
		public int nextSpawnNodeCount;
		public Vector3 betweenSpawnPosition;
		public float betweenSpawnDistance;
		public float endClearanceDistance;

		public float separationMultiplier;

		public CollectableSpawnState(CollectableChain chainPrefab)
		{
			this.chainPrefab = chainPrefab;
            // Mirrors the collectable's CanSpawn at creation; RefreshCanSpawnStates re-reads it
            // later.
            this.enabled = chainPrefab.collectablePrefab.CanSpawn;
			this.distanceToNextSpawn = Random.Range(chainPrefab.spawnSettings.minSeparation, chainPrefab.spawnSettings.maxSeparation);
			this.nextSpawnNodes = new PositionNode[chainPrefab.NodeCount];

			// Starts at 1 so separation is unscaled until MultiplySeparation changes it.
			separationMultiplier = 1;
		}
	}

	/// <summary>
	/// Path points are only recorded between cameraRightPosX + minSpawnAheadDistance and
	/// cameraRightPosX + maxSpawnAheadDistance, both rounded up.
	/// </summary>
	public int maxSpawnAheadDistance = 20;
	public int minSpawnAheadDistance = 2;
	/// <summary>
	/// stepDistance / speed is the simulated time per step: 1 / 40 = 0.025 s.
	/// </summary>
	public float stepDistance = 1;
	/// <summary>
	/// The ground probe starts this far above each next point; sinking more than
	/// minHeightStepDistance below ground breaks the path.
	/// </summary>
	public float maxHeightStepDistance = 5;
	public float minHeightStepDistance = 1;
	public FloatRange validAngleRange = new FloatRange(-45, 45);
	public float speed = 40;
	public float gravity = -9.8f;
	/// <summary>
	/// Sizes the history ring buffer as maxHistoryDistance / stepDistance, rounded up: 20 / 1 = 20
	/// entries.
	/// </summary>
	public float maxHistoryDistance = 20;
	public float cullDistance = 50;

	public float insideCaveCheckPeriod = 1;
	public float minVelocityX = 2;

	public LayerMask collisionLayerMask;

	private List<CollectableSpawnState> m_spawnStateList = new List<CollectableSpawnState>();
	private List<CollectableChain> m_spawnedChains = new List<CollectableChain>();
	private List<CollectableChain> m_chainPrefabs = new List<CollectableChain>();
	private List<CollectableClearRegion> m_clearRegions = new List<CollectableClearRegion>();

	private Transform m_container;

	private int m_randomSeed;
	private Vector3 m_currentPosition;
	private Vector3 m_currentNormal;
	private float m_currentAngle;
	private Vector3 m_currentVelocity;

	/// <summary>
	/// Ring buffer of recorded path points; m_positionHistoryIndex is the newest entry and
	/// m_positionHistoryCount grows up to the array length.
	/// </summary>
	private PositionNode[] m_positionHistory;
	private int m_positionHistoryIndex;
	private int m_positionHistoryCount;
	/// <summary>
	/// Path length travelled since the cursor last touched ground.
	/// </summary>
	private float m_lastGroundDistance;
	private float m_checkInsideCaveTimer;

	public Vector3 CurrentPosition { get { return m_currentPosition; } }

	/// <summary>
	/// Repeated prefabs are kept once; the stored list is what OnLocationLoaded rebuilds spawn
	/// states from.
	/// </summary>
	public void AddChainPrefabs(List<CollectableChain> prefabs)
	{
		for(int i = 0, count = prefabs.Count; i < count; ++i)
		{
			if(!m_chainPrefabs.Contains(prefabs[i]))
			{
				m_chainPrefabs.Add(prefabs[i]);
			}
		}

        // Each prefab passed in gets a new state only if it has none yet, so a repeated prefab
        // keeps a single spawn state.
        foreach (CollectableChain chain in prefabs)
        {
            if(!m_spawnStateList.Exists(s => s.chainPrefab == chain))
            {
                m_spawnStateList.Add(new CollectableSpawnState(chain));
            }
        }
    }

	/// <summary>
	/// Looks the state up by name, which works for spawned instances because SpawnChain names them
	/// after their prefab; calls compound, so 0.5 twice gives 0.25.
	/// </summary>
	public void MultiplySeparation(CollectableChain chainInstance, float amount)
	{
		CollectableSpawnState state = m_spawnStateList.Find(s => s.chainPrefab.name == chainInstance.name);
		if(state != null)
		{
			state.separationMultiplier *= amount;
		}
	}

    public void RefreshCanSpawnStates()
    {
        foreach(CollectableSpawnState state in m_spawnStateList)
        {
            state.enabled = state.chainPrefab.collectablePrefab.CanSpawn;
        }
    }

	/// <summary>
	/// Also forgets the prefabs, so after the next location load no spawn states exist until
	/// AddChainPrefabs runs again.
	/// </summary>
	public void Clear()
	{
		ClearCurrentSpawns();
		m_chainPrefabs.Clear();
	}

	/// <summary>
	/// The chain joins m_spawnedChains, so it is culled like automatic spawns, but no spawn state
	/// is touched.
	/// </summary>
	public void ManualSpawnChain(CollectableChain prefab, PositionNode[] nodes)
	{
		SpawnChain(prefab, nodes);
	}

	public void AddClearRegion(CollectableClearRegion region)
	{
		m_clearRegions.Add(region);
	}

	public void RemoveClearRegion(CollectableClearRegion region)
	{
		m_clearRegions.Remove(region);
	}

	/// <summary>
	/// Drops spawn states too; OnLocationLoaded rebuilds them afterwards.
	/// </summary>
	private void ClearCurrentSpawns()
	{
		m_spawnStateList.Clear();

		foreach(var spawned in m_spawnedChains)
		{
			spawned.DespawnAll();
			Pool.Despawn(spawned);
		}

		m_spawnedChains.Clear();
	}

	private void UpdateCulling(float cameraLeftPosX)
	{
		UpdateCulling(cameraLeftPosX, m_spawnedChains);
	}

	/// <summary>
	/// The index only advances when nothing was removed, because RemoveAt shifts the next chain
	/// into slot i. A chain goes when it is empty or its last spawned x is more than cullDistance
	/// behind the left edge: with left edge 100 and cullDistance 50, x 49 is culled.
	/// </summary>
	private void UpdateCulling(float cameraLeftPosX, List<CollectableChain> chains)
	{
		for(int i = 0; i < chains.Count; )
		{
			CollectableChain chain = chains[i];

			if(!chain.HasCollectables || cameraLeftPosX - chain.LastSpawnedPosition.x > cullDistance)
			{
				chain.DespawnAll();
				Pool.Despawn(chain);
				chains.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
	}

	/// <summary>
	/// Every insideCaveCheckPeriod seconds, if the player and the path cursor disagree about being
	/// inside a cave and the one outside is above it, the cursor jumps to the player with the
	/// player's velocity and the history is dropped.
	/// </summary>
	private void UpdateCaveState()
	{
		if(Player.Instance)
		{
			m_checkInsideCaveTimer = Mathf.Max(0, m_checkInsideCaveTimer - Time.deltaTime);
			if(m_checkInsideCaveTimer <= 0)
			{
				bool playerInCave = Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position);
				bool currentPosInCave = Singleton<PhysicsManager>.Instance.IsPointInCave(m_currentPosition);

				if(playerInCave != currentPosInCave)
				{
					bool doReset = false;

					if(playerInCave)
					{
						// If we were not in the cave but now are but are still launching from above then reset
						if(Singleton<PhysicsManager>.Instance.IsPointAboveCave(m_currentPosition))
						{
							doReset = true;
						}
					}
					else
					{
						// If we were in the cave but now aren't and are not launching from above then do the reset
						if(Singleton<PhysicsManager>.Instance.IsPointAboveCave(Player.Instance.transform.position))
						{
							doReset = true;
						}
					}

					if(doReset)
					{
						m_currentPosition = Player.Instance.transform.position;
						m_currentVelocity = Player.Instance.Actor.Velocity;
						// Keeps the cursor moving forward, even if the player is stalled or moving
						// left.
						m_currentVelocity.x = Mathf.Max(m_currentVelocity.x, minVelocityX);
						m_lastGroundDistance = 0;
						ClearPositionHistory();
					}
				}

				// The timer restarts after every check, whether or not a reset happened.
				m_checkInsideCaveTimer = insideCaveCheckPeriod;
			}
		}
	}

	/// <summary>
	/// Takes at most 10 steps per call and stops once the cursor reaches the far edge of the
	/// window. Example: cameraRightPosX 100.3 gives a window from 103 to 121.
	/// </summary>
	private void UpdateMovement(Terrain terrain, float cameraRightPosX)
	{
		int maxIterations = 10;
		float secondsPerStep = stepDistance / speed;
		int ceilingCameraLeftPosX = Mathf.CeilToInt(cameraRightPosX + minSpawnAheadDistance);
		int ceilingCameraRightPosX = Mathf.CeilToInt(cameraRightPosX + maxSpawnAheadDistance);

		// A cursor behind the window leaves a gap before the next recorded point, so any partial
		// path is dropped.
		if(m_currentPosition.x < ceilingCameraLeftPosX)
		{
			ClearPositionHistory();
		}

		int iterations = 0;
		while(m_currentPosition.x < ceilingCameraRightPosX && iterations++ < maxIterations)
		{
			Vector3 nextVelocity = m_currentVelocity;
			// Gravity changes the velocity first and the position then moves by the new velocity;
			// at 0.025 s per step the y velocity drops by 0.245 each step.
			nextVelocity.y += gravity * secondsPerStep;

			Vector3 nextPos = m_currentPosition + nextVelocity * secondsPerStep;

			float rayTerrainHeight = 0;
			Vector2 rayTerrainNormal = Vector2.up;

			// If no ground is found, the whole update ends with the cursor left where it was.
			if(!Singleton<PhysicsManager>.Instance.GetDynamicHeightAndNormal(nextPos + Vector3.up * maxHeightStepDistance, collisionLayerMask, ref rayTerrainHeight, ref rayTerrainNormal))
			{
				return;
			}

			float heightAboveGround = nextPos.y - rayTerrainHeight;
			// On hitting ground the point snaps to the surface and the velocity turns along the
			// surface at full speed: normal (nx, ny) gives (ny, -nx) * speed, so flat ground (0,
			// 1) gives (speed, 0). Landing deeper than minHeightStepDistance counts as a break.
			if(heightAboveGround <= 0)
			{
				if(-heightAboveGround > minHeightStepDistance)
				{
					ClearPositionHistory();
				}

				heightAboveGround = 0;

				nextPos.y = rayTerrainHeight;
				nextVelocity.x = rayTerrainNormal.y * speed;
				nextVelocity.y = -rayTerrainNormal.x * speed;
				m_currentNormal = rayTerrainNormal;
				m_lastGroundDistance = 0;
			}
			else
			{
				// In the air the normal is the travel direction rotated a quarter turn
				// counterclockwise.
				Vector3 normal = nextPos - m_currentPosition;
				normal.Normalize();

				m_currentNormal = new Vector3(-normal.y, normal.x);
			}

			float distanceStep = Vector3.Distance(nextPos, m_currentPosition);
			if(heightAboveGround > 0)
			{
				// Only airborne steps add to it; ground contact sets it back to 0.
				m_lastGroundDistance += distanceStep;
			}

			float nextAngle = Mathf.Atan2(m_currentNormal.y, m_currentNormal.x) * Mathf.Rad2Deg;
			// DeltaAngle wraps to -180..180, so a sudden turn outside validAngleRange (default
			// -45..45) breaks the path.
			float deltaAngle = Mathf.DeltaAngle(m_currentAngle, nextAngle);
			m_currentAngle = nextAngle;

			if(!validAngleRange.IsInRange(deltaAngle))
			{
				ClearPositionHistory();
			}

			m_currentPosition = nextPos;
			m_currentVelocity = nextVelocity;

			// Steps before the window still move the cursor but are not recorded.
			if(m_currentPosition.x < ceilingCameraLeftPosX)
			{
				continue;
			}

			bool isInClearRegion = false;
			foreach(CollectableClearRegion region in m_clearRegions)
			{
				if(region.WorldBounds.Contains(m_currentPosition))
				{
					isInClearRegion = true;
					break;
				}					
			}

			// Clear regions break the path, so no chain can run across one.
			if(isInClearRegion)
			{
				ClearPositionHistory();
				continue;
			}

			// Starts at float.MaxValue so it passes the ceiling checks unless the query lowers it;
			// the probe starts 0.1 above the point.
			float distanceToCeiling = float.MaxValue;
			Singleton<PhysicsManager>.Instance.GetDistanceToCeiling(nextPos + new Vector3(0, .1f), ref distanceToCeiling);
			AddPositionToHistory(m_currentPosition, m_currentNormal, heightAboveGround, distanceToCeiling, distanceStep);
		}
	}

	/// <summary>
	/// Only the history and partial node lists reset; distanceSinceLastSpawn and
	/// endClearanceDistance keep their values.
	/// </summary>
	private void ClearPositionHistory()
	{
		m_positionHistoryCount = 0;
		foreach(CollectableSpawnState state in m_spawnStateList)
		{
			state.nextSpawnNodeCount = 0;
		}
	}

	/// <summary>
	/// Writes the point into the ring buffer, then advances each enabled state. Example: with 20
	/// slots and index 19, the next write goes to 0 while the count stays 20.
	/// </summary>
	private void AddPositionToHistory(Vector3 position, Vector3 normal, float heightAboveGround, float distanceToCeiling, float distanceSinceLast)
	{
		if(m_positionHistoryCount == 0)
		{
			m_positionHistoryIndex = 0;
			m_positionHistoryCount = 1;
		}
		else
		{
			m_positionHistoryIndex = (m_positionHistoryIndex + 1);
			if(m_positionHistoryIndex >= m_positionHistory.Length)
			{
				m_positionHistoryIndex = 0;
			}

			if(m_positionHistoryCount < m_positionHistory.Length)
			{
				m_positionHistoryCount++;
			}
		}

		m_positionHistory[m_positionHistoryIndex].position = position;
		m_positionHistory[m_positionHistoryIndex].normal = normal;
		m_positionHistory[m_positionHistoryIndex].heightAboveGround = heightAboveGround;

		foreach(CollectableSpawnState state in m_spawnStateList)
		{
			if(!state.enabled)
			{
				continue;
			}

			// Increase how far along the nodes list we have reached
			state.distanceSinceLastSpawn += distanceSinceLast;

			// First handle if we have hit the end of our clearance distance early so we can back out
			CollectableChain.SpawnSettings spawnSettings = state.chainPrefab.spawnSettings;
			// With a full node list the state only accumulates endClearanceDistance while the
			// height and ceiling rules hold; breaking them drops the list, so that chain is never
			// spawned.
			if(state.nextSpawnNodeCount == state.chainPrefab.NodeCount)
			{
				// If we are above the ground and we have up ceiling clearance then keep moving forwards until resetting the clearance distance
				if(heightAboveGround >= spawnSettings.minHeightAboveGround && distanceToCeiling >= spawnSettings.minDistanceToCeiling)
				{
					Vector3 pos = position;
					pos.y += state.chainPrefab.height;

					Vector3 d = pos - state.betweenSpawnPosition;
					float distance = d.magnitude;

					state.endClearanceDistance += distance;
					state.betweenSpawnPosition = pos;
				}
				else
				{
					state.nextSpawnNodeCount = 0;
				}
			}
			else if(state.nextSpawnNodeCount < state.chainPrefab.NodeCount && 
				state.distanceSinceLastSpawn >= state.distanceToNextSpawn * state.separationMultiplier && 
				m_lastGroundDistance >= spawnSettings.minDistanceAfterLaunch &&  
				m_lastGroundDistance <= spawnSettings.maxDistanceAfterLaunch && 
				heightAboveGround >= spawnSettings.minHeightAboveGround && 
				distanceToCeiling >= spawnSettings.minDistanceToCeiling)
			{
				// Reached only when the scaled separation has passed, the airborne distance is
				// within the launch window, and there is enough height and ceiling room. Nodes sit
				// at the path height plus the prefab's height.
				Vector3 pos = position;
				pos.y += state.chainPrefab.height;

				if(state.nextSpawnNodeCount == 0)
				{
					// A chain may only start this close to the ground.
					if(heightAboveGround <= spawnSettings.maxInitialHeightAboveGround)
					{
						state.nextSpawnNodes[0].position = pos;
						state.nextSpawnNodes[0].normal = normal;
						state.nextSpawnNodeCount = 1;
						state.betweenSpawnPosition = pos;
						state.betweenSpawnDistance = 0;
						state.endClearanceDistance = 0;
					}
				}
				else
				{
					// d runs from the last node or last sample; betweenSpawnDistance holds the
					// path length carried since the last node.
					Vector3 d = pos - state.betweenSpawnPosition;
					float distance = d.magnitude;

					float totalBetweenSpawnDistance = state.betweenSpawnDistance + distance;

					const float declinationMultiplier = 2;

					// At 2x the radius we abanon all hope of completing the chain and reset the spawn back to the start of the chain
					if(totalBetweenSpawnDistance >= state.chainPrefab.radius * declinationMultiplier)
					{
						state.nextSpawnNodeCount = 0;
					}
					// At 1x the radius we mark this position as a node and progress onwards
					else if(totalBetweenSpawnDistance >= state.chainPrefab.radius)
					{
						// Places the node exactly radius along the path from the last node.
						// Example: radius 1, carried 0.6, segment 0.8 gives fraction 0.5, so the
						// node lands halfway along d.
						float distToNodeFraction = (state.chainPrefab.radius - state.betweenSpawnDistance) / distance;

						Vector3 nodePos = state.betweenSpawnPosition + d * distToNodeFraction;

						if(state.nextSpawnNodeCount == state.nextSpawnNodes.Length)
						{
							for(int i = 0; i < state.nextSpawnNodes.Length - 1; ++i)
							{
								state.nextSpawnNodes[i] = state.nextSpawnNodes[i + 1];
							}
						}
						else
						{
							state.nextSpawnNodeCount++;
						}

						// The node's normal is perpendicular to the segment it was cut from.
						d.Normalize();
						state.nextSpawnNodes[state.nextSpawnNodeCount - 1].position = nodePos;
						state.nextSpawnNodes[state.nextSpawnNodeCount - 1].normal = new Vector3(-d.y, d.x);

						// Measuring restarts from the node itself with no carried length.
						state.betweenSpawnPosition = nodePos;
						state.betweenSpawnDistance = 0;
					}
					else
					{
						// Still short of radius: remember this sample and the total so far.
						state.betweenSpawnPosition = pos;
						state.betweenSpawnDistance = totalBetweenSpawnDistance;
					}
				}
			}
		}
	}

	/// <summary>
	/// A state spawns once its list is full and at least minClearDistanceAfterSpawn of clear path
	/// has followed; it then draws a new separation and every state's partial list is dropped.
	/// </summary>
	private void UpdateSpawning(Terrain terrain)
	{
		for(int i = 0; i < m_spawnStateList.Count; ++i)
		{
			CollectableSpawnState state = m_spawnStateList[i];
			if(!state.enabled)
			{
				continue;
			}

			if(state.nextSpawnNodeCount == state.chainPrefab.NodeCount)
			{
				if(state.endClearanceDistance >= state.chainPrefab.spawnSettings.minClearDistanceAfterSpawn)
				{
					SpawnChain(state.chainPrefab, state.nextSpawnNodes);

					state.distanceToNextSpawn = Random.Range(state.chainPrefab.spawnSettings.minSeparation, state.chainPrefab.spawnSettings.maxSeparation);
					state.distanceSinceLastSpawn = 0;

					foreach(CollectableSpawnState otherState in m_spawnStateList)
					{
						otherState.nextSpawnNodeCount = 0;

						if(otherState != state)
						{
							// Other states are held back so their remaining distance is at least
							// the two radii combined. Example: wants 10 * 1, has run 9, so 1
							// remains; radii 2 + 1 = 3, so distanceSinceLastSpawn drops by 2 to 7,
							// leaving 3.
							float wantedSeparation = otherState.distanceToNextSpawn * otherState.separationMultiplier - otherState.distanceSinceLastSpawn;
							float minSeparation = state.chainPrefab.radius + otherState.chainPrefab.radius;
							if(wantedSeparation < minSeparation)
							{
								otherState.distanceSinceLastSpawn -= minSeparation - wantedSeparation;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The instance is parented to the container, named after the prefab for MultiplySeparation's
	/// lookup, and placed at the first node.
	/// </summary>
	private void SpawnChain(CollectableChain prefab, PositionNode[] nodes)
	{
		CollectableChain spawned = TransformUtils.Instantiate<CollectableChain>(prefab, m_container, true, true);
		spawned.name = prefab.name;
		spawned.transform.position = nodes[0].position;
		m_spawnedChains.Add(spawned);

		spawned.SpawnChain(nodes);
	}

	void OnLocationLoaded()
	{
		// Seeds the random scope and keeps the resulting state in m_randomSeed, which FixedUpdate
		// resumes so random draws continue one sequence.
		RandomUtils.BeginSeed(RandomUtils.InitialSeed, gameObject);

		ClearCurrentSpawns();

		m_positionHistoryCount = 0;
		m_positionHistoryIndex = 0;
		m_currentPosition = Mission.Instance.StartPos;
		m_currentNormal = Vector3.up;
		m_currentAngle = 0;
		// The cursor starts at the mission start moving right at full speed.
		m_currentVelocity = Vector3.right * speed;
		m_lastGroundDistance = 0;	
		foreach(CollectableChain chain in m_chainPrefabs)
		{
			m_spawnStateList.Add(new CollectableSpawnState(chain));
		}

		m_randomSeed = RandomUtils.EndSeed();
	}

	void OnLocationUnloaded()
	{
		ClearCurrentSpawns();
	}

	void OnLocationOriginChanged(Vector3 offset)
	{
		// Spawned chains move with the world when its origin shifts.
		m_container.MoveChildren(offset);
	}

	protected override void Awake()
	{
		base.Awake();

		// Location events drive reset, teardown and origin shifts.
		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;

		m_positionHistory = new PositionNode[Mathf.CeilToInt(maxHistoryDistance / stepDistance)];

		GameObject container = new GameObject("Collectables");
		container.transform.parent = transform;
		m_container = container.transform;
	}
	
	/// <summary>
	/// Order matters: the cave reset moves the cursor before it steps, culling runs against the
	/// current camera, and spawning sees the nodes added this frame. The random state is restored
	/// before and saved after.
	/// </summary>
	void FixedUpdate()
	{
		if(!Location.Instance)
		{
			return;
		}

		Terrain terrain = Singleton<Terrain>.Instance;
		if(!terrain)
		{
			return;
		}

		RandomUtils.BeginSeed(m_randomSeed, gameObject);

		UpdateCaveState();

		float cameraZ = terrain.transform.position.z;
		int cameraLeftPosX = MainCamera.Instance.GetCameraLeftPosX(cameraZ);
		int cameraRightPosX = MainCamera.Instance.GetCameraRightPosX(cameraZ);
		UpdateCulling(cameraLeftPosX);		
		UpdateMovement(terrain, cameraRightPosX);
		UpdateSpawning(terrain);
	
		m_randomSeed = RandomUtils.EndSeed();
	}

	void OnDrawGizmos()
	{
		if(m_positionHistoryCount > 0)
		{
			Gizmos.color = Color.blue;

			// Walks back from the newest entry, wrapping at 0, drawing one segment fewer than the
			// number of points.
			int index = m_positionHistoryIndex;
			for(int i = 1; i < m_positionHistoryCount; ++i)
			{
				int previousIndex = index - 1;
				if(previousIndex < 0)
				{
					previousIndex = m_positionHistory.Length - 1;
				}

				Gizmos.DrawLine(m_positionHistory[index].position, m_positionHistory[previousIndex].position);
				Gizmos.DrawSphere(m_positionHistory[index].position, .1f);

				Gizmos.DrawLine(m_positionHistory[index].position, m_positionHistory[index].position + m_positionHistory[index].normal);

				index = previousIndex;
			}
		}
	}
}

/*
 * Streams terrain chunks from a chain of chunk sets. Each FixedUpdate drops at most one chunk that
 * has fallen behind the camera's left edge. It spawns at most one chunk while the next start lies
 * within the right edge plus spawnAheadDistance. Chunks are kept left to right in m_chunkInfoList
 * with world-space bounds, and the height, category and spawn-position queries scan that list.
 * Spawning runs under a saved random seed, so chunk choices continue one sequence across calls.
 * When a set runs out, a random follower set replaces it at its end. Location events load the
 * initial set, clear everything, and shift stored positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Terrain : Singleton<Terrain>
{
	enum LineInterceptionFlags
	{
		None = 0,
		CalculateNormal = 0x1,
		CheckDynamicLines = 0x2,
		PrintDebug = 0x400,
	}
	
	[System.Serializable]
	class ChunkInfo
	{
		public TerrainChunk chunk;
		public TerrainChunkVariant variant;
		public Vector3 position;
		public Bounds bounds;
		public GameObject mesh;
	};
	
	public float spawnAheadDistance = 400.0f;
	/// <summary>
	/// Sizes m_segmentContacts, whose entries are all invalidated in Awake.
	/// </summary>
	public int maxSegmentContacts = 4;
	
	TerrainChunkSet m_initialChunkSet;
	/// <summary>
	/// Seeded random state saved after each spawning pass and restored before the next.
	/// </summary>
	int m_randomSeed;
	TerrainChunkSet m_currentChunkSet;
	List<ChunkInfo> m_chunkInfoList = new List<ChunkInfo>();
	/// <summary>
	/// Screen widths left and right of the camera, measured once at the terrain's depth in
	/// GenerateInitialChunks and used for the despawn and spawn edges.
	/// </summary>
	float m_worldLeftWidth;
	float m_worldRightWidth;
	GeometryUtils.ContactInfo[] m_segmentContacts;
	List<Modifier_TerrainChunk> m_modifiers = new List<Modifier_TerrainChunk>();
	/// <summary>
	/// Set whenever the modifier list changes; the next SpawnNextChunk reshuffles the current set's
	/// queue and clears it.
	/// </summary>
	bool m_forceChunkSetShuffle;
	
	public List<Modifier_TerrainChunk> Modifiers
	{ get { return m_modifiers; } }

	public void AddModifier(Modifier_TerrainChunk modifier)
	{
		m_modifiers.Add(modifier);
		m_forceChunkSetShuffle = true;
	}

	public void RemoveModifier(Modifier_TerrainChunk modifier)
	{
		m_modifiers.Remove(modifier);
		m_forceChunkSetShuffle = true;
	}
	
	/// <summary>
	/// Relies on the list being ordered left to right, spanning the first chunk's min to the last
	/// chunk's max, edges included.
	/// </summary>
	public bool IsPositionInBounds(float posX)
	{
		if (m_chunkInfoList.Count == 0)
			return false;
		
		return posX >= m_chunkInfoList[0].bounds.min.x &&
			   posX <= m_chunkInfoList[m_chunkInfoList.Count - 1].bounds.max.x;
	}

	public float GetMaxBoundsX()
	{
		if (m_chunkInfoList.Count == 0)
			return 0.0f;

		return m_chunkInfoList[m_chunkInfoList.Count - 1].bounds.max.x;
	}
	
	/// <summary>
	/// Uses the physics ground height when available. Otherwise it extends the terrain linearly
	/// from the nearer end with the current set's average gradient. For example, 10 units left of
	/// the first chunk with gradient 0.5 gives that chunk's first segment height minus 5. Positions
	/// inside the chunk bounds that physics misses, or an empty list, return 0.
	/// </summary>
	public float GetExtrapolatedHeight(float posX)
	{
		float posY = 0.0f;
		if (PhysicsManager.Instance.GetGroundHeight(posX, ref posY))
			return posY;
		
		if (m_chunkInfoList.Count > 0)
		{
			ChunkInfo chunkInfo = m_chunkInfoList[0];
			
			if (posX <= chunkInfo.bounds.min.x)
			{
				float diff = chunkInfo.bounds.min.x - posX;
				float extrapolatedY = -diff * m_currentChunkSet.AverageGradient;
				return chunkInfo.position.y + chunkInfo.variant.segments[0].position.y + extrapolatedY;
			}
			else
			{
				chunkInfo = m_chunkInfoList[m_chunkInfoList.Count - 1];
				
				if (posX >= chunkInfo.bounds.max.x)
				{
					float diff = posX - chunkInfo.bounds.max.x;
					float extrapolatedY = diff * m_currentChunkSet.AverageGradient;
					return chunkInfo.position.y + chunkInfo.variant.segments[chunkInfo.variant.segments.Length - 1].position.y + extrapolatedY;
				}
			}
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Reads a straight line between the first and last chunk origins and needs at least two
	/// chunks. With start (0, 10), end (100, 30) and posX 25, pos is 0.25 and the result is 15. pos
	/// is not clamped, so positions outside extrapolate the line.
	/// </summary>
	public float GetSmoothedHeight(float posX)
	{
		if (m_chunkInfoList.Count > 1)
		{
			Vector3 start = m_chunkInfoList[0].position;
			Vector3 end = m_chunkInfoList[m_chunkInfoList.Count - 1].position;
			float pos = (posX - start.x) / (end.x - start.x);
			return (start + (end - start) * pos).y;
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// Returns the category of the first chunk whose right edge lies beyond posX. Positions left of
	/// all chunks get the first chunk's category, and positions past the last chunk get an empty
	/// string.
	/// </summary>
	public string GetChunkCategory(float posX)
	{
		for (int i = 0; i < m_chunkInfoList.Count; i++)
		{
			ChunkInfo chunkInfo = m_chunkInfoList[i];
			
			if (posX < chunkInfo.bounds.max.x)
				return chunkInfo.chunk.spawnSettings.chunkCategory;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// A chunk counts if it overlaps the range posX to posX + distanceX, with touching edges
	/// included.
	/// </summary>
	public bool ContainsAnyChunkCategories(float posX, float distanceX, List<string> chunkCategories)
	{
		float limitX = posX + distanceX;
		
		// I need to find the range of starting positions, and see if they stumble onto a non-restricted area.
		foreach (ChunkInfo chunkInfo in m_chunkInfoList)
		{
			if (limitX >= chunkInfo.bounds.min.x && posX <= chunkInfo.bounds.max.x)
			{
				if (chunkCategories.Contains(chunkInfo.chunk.spawnSettings.chunkCategory))
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Finds the leftmost start at or after posX where a run of distanceX fits inside allowed
	/// chunks. A run may span consecutive allowed chunks, since the start is only reset after a
	/// restricted chunk.
	/// </summary>
	public float GetNextPosWithoutChunkCategories(float posX, float distanceX, List<string> chunkCategories, ref bool foundTerrain)
	{
		int infoIndex = 0;
		
		for (; infoIndex < m_chunkInfoList.Count; infoIndex++)
		{
			// Chunks are ordered left to right, so this stops at index 0 unless posX is left of
			// every chunk or the list is empty. In both of those cases posX comes back with
			// foundTerrain true.
			if (posX >= m_chunkInfoList[infoIndex].bounds.min.x)
				break;
			
		}
		
		if (infoIndex == m_chunkInfoList.Count)
		{
			foundTerrain = true;
			return posX;
		}
		
		// I need to find the range of starting positions, and see if they stumble onto a non-restricted area.
		bool startPosCandidate = false;
		for (; infoIndex < m_chunkInfoList.Count; infoIndex++)
		{
			ChunkInfo chunkInfo = m_chunkInfoList[infoIndex];
			
			if (!chunkCategories.Contains(chunkInfo.chunk.spawnSettings.chunkCategory))
			{
				if (!startPosCandidate)
				{
					posX = Mathf.Max(posX, chunkInfo.bounds.min.x);
					startPosCandidate = true;
				}
				
				// Example: allowed [0,50], restricted [50,80], allowed [80,200], posX 30, distance
				// 40. The run 30 to 70 overruns 50, the restricted chunk resets the candidate, and
				// the result is 80, since 120 ≤ 200.
				if (posX + distanceX <= chunkInfo.bounds.max.x)
				{
					foundTerrain = true;
					return posX;
				}
			}
			else
			{
				startPosCandidate = false;
			}
		}
		
		foundTerrain = false;
		// With no fit, foundTerrain is false and the result is the right edge of the last chunk.
		return m_chunkInfoList[m_chunkInfoList.Count - 1].bounds.max.x;
	}

	public bool GetMinWaterHeight(float posX, float desiredDepth, ref float height, ref Vector3 normal, ref float depth)
	{
		return false;
	}

	public float CalculateWaterDepth(Vector3 start, Vector3 direction, float distance, LayerMask layerMask)
	{
		// A near-zero distance or a missing ocean gives no depth.
		if (distance <= Mathf.Epsilon)
			return 0.0f;
		
		if (!Ocean.Instance)
			return 0.0f;
		
		// First calculate how deep the water is on this raycast.
		Vector3 end = start + direction * distance;
		// Vector3.Min and Vector3.Max work per component, giving the corners of the segment's
		// axis-aligned box for the ocean raycast.
		Vector3 bottomLeft = Vector3.Min(start, end);
		Vector3 topRight = Vector3.Max(start, end);

		float minWaterY = float.MaxValue;
		float terrainWaterIntersectionY = 0.0f;

		if (Ocean.Instance.Raycast(start, end, bottomLeft, topRight, ref terrainWaterIntersectionY))
		{
			
			if (minWaterY < float.MaxValue)
			{
				float waterHeight = minWaterY > Mathf.Epsilon ? Mathf.Sqrt(minWaterY) : 0.0f;
				return Mathf.Max(0.0f, waterHeight - terrainWaterIntersectionY);
			}
			else
			{
				// Returns the distance minus the value the ocean raycast wrote; for example,
				// distance 10 and value 3 give 7.
				return distance - terrainWaterIntersectionY;
			}
		}
		
		return 0.0f;
	}

	/// <summary>
	/// Setting enabled false and then true makes Unity run OnDisable then OnEnable when the object
	/// is active. The chunk list itself is not cleared here.
	/// </summary>
	public void Reset()
	{
		enabled = false;
		enabled = true;
	}

	bool FindLineColliderInterceptionAtPosX(float posX, float maxInterceptPosY, LineInterceptionFlags flags, LayerMask layerMask, int minLane, int maxLane, ref float interceptPosY, ref Vector3 interceptNormal, ref int interceptLane)
	{
		return false;
	}

	/// <summary>
	/// Scans every chunk whose min ≤ posX &lt; max. It tests each layer's upper segments, last
	/// layer first, shifted by the layer's left inset and capped at maxInterceptPosY. It then tests
	/// the main segments with no cap. A hit only replaces interceptPosY when it is higher, so the
	/// result is the highest surface, and the caller's starting interceptPosY acts as the floor. A
	/// non-positive segmentWidth selects the scan for unevenly spaced segments.
	/// </summary>
	bool FindChunkInterceptionAtPosX(float posX, float maxInterceptPosY, LineInterceptionFlags flags, ref float interceptPosY, ref Vector3 interceptNormal)
	{
		bool calculateNormal = ((flags & LineInterceptionFlags.CalculateNormal) != 0);
		bool foundIntercept = false;
		
		foreach (ChunkInfo chunkInfo in m_chunkInfoList)
		{
			if (posX < chunkInfo.bounds.min.x)
				continue;
			
			if (posX >= chunkInfo.bounds.max.x)
				continue;
			
			float localPosX = posX - chunkInfo.position.x;
			
			if (chunkInfo.variant.segmentWidth <= 0.0f)
			{
				for (int i = chunkInfo.variant.layers.Length - 1; i >= 0; i--)
				{
					float curLocalPosX = localPosX - chunkInfo.variant.layers[i].leftInset;
					if (FindNonUniformSegmentInterceptionX(curLocalPosX, maxInterceptPosY, chunkInfo.variant.layers[i].upperSegments, calculateNormal, chunkInfo.position.y, ref interceptPosY, ref interceptNormal))
						foundIntercept = true;
				}
				
				if (FindNonUniformSegmentInterceptionX(localPosX, float.MaxValue, chunkInfo.variant.segments, calculateNormal, chunkInfo.position.y, ref interceptPosY, ref interceptNormal))
					foundIntercept = true;
			}
			else
			{
				for (int i = chunkInfo.variant.layers.Length - 1; i >= 0; i--)
				{
					float curLocalPosX = localPosX - chunkInfo.variant.layers[i].leftInset;
					if (FindUniformSegmentInterceptionX(curLocalPosX, maxInterceptPosY, chunkInfo.variant.layers[i].upperSegments, chunkInfo.variant.segmentWidth, calculateNormal, chunkInfo.position.y, ref interceptPosY, ref interceptNormal))
						foundIntercept = true;
				}
				
				if (FindUniformSegmentInterceptionX(localPosX, float.MaxValue, chunkInfo.variant.segments, chunkInfo.variant.segmentWidth, calculateNormal, chunkInfo.position.y, ref interceptPosY, ref interceptNormal))
					foundIntercept = true;
			}
		}
		
		return foundIntercept;
	}

	/// <summary>
	/// Walks segment pairs and skips pairs whose x does not increase. At the first pair that spans
	/// localPosX and yields a height above interceptPosY but not above maxInterceptPosY, it stores
	/// that height plus basePosY and returns. Pairs that span but fail the height test do not stop
	/// the scan. The normal comes from the pair's endpoints.
	/// </summary>
	bool FindNonUniformSegmentInterceptionX(float localPosX, float maxInterceptPosY, TerrainChunkSegment[] segments, bool calculateNormal, float basePosY, ref float interceptPosY, ref Vector3 interceptNormal)
	{
		for (int segmentIndex = 0; segmentIndex < segments.Length - 1; segmentIndex++)
		{
			TerrainChunkSegment segment = segments[segmentIndex];
			TerrainChunkSegment nextSegment = segments[segmentIndex + 1];
			
			if (localPosX >= segment.position.x && localPosX <= nextSegment.position.x && segment.position.x < nextSegment.position.x)
			{
				float segmentPosX = (localPosX - segment.position.x) / (nextSegment.position.x - segment.position.x);
				float segmentPosY = basePosY + Mathf.Lerp(segment.position.y, nextSegment.position.y, segmentPosX);
				
				if (segmentPosY > interceptPosY && segmentPosY <= maxInterceptPosY)
				{
					interceptPosY = segmentPosY;
					
					if (calculateNormal)
						GeometryUtils.CalculateNormal(segment.position, nextSegment.position, out interceptNormal);

					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Indexes directly. With width 4 and localPosX 10, segmentPos is 2.5, so the height blends
	/// segments 2 and 3 halfway. Positions before 0, or at or past the last segment's start, give
	/// false.
	/// </summary>
	bool FindUniformSegmentInterceptionX(float localPosX, float maxInterceptPosY, TerrainChunkSegment[] segments, float segmentWidth, bool calculateNormal, float basePosY, ref float interceptPosY, ref Vector3 interceptNormal)
	{
		float segmentPos = localPosX / segmentWidth;
		int segmentIndex = Mathf.FloorToInt(segmentPos);
		
		if (segmentIndex < 0 || segmentIndex >= segments.Length - 1)
		{
			return false;
		}
		
		float offsetIntoSeg = segmentPos - segmentIndex;
		float segmentPosY = basePosY + Mathf.Lerp(segments[segmentIndex].position.y,
												  segments[segmentIndex + 1].position.y,
												  offsetIntoSeg);
		
		if (segmentPosY > interceptPosY && segmentPosY <= maxInterceptPosY)
		{
			interceptPosY = segmentPosY;

			if (calculateNormal)
			{
				// Exactly on a segment point, the stored normal of that point is used.
				if (offsetIntoSeg <= float.Epsilon)
					interceptNormal = segments[segmentIndex].normal;
				else if (offsetIntoSeg >= 1.0f)
					interceptNormal = segments[segmentIndex + 1].normal;
				else
					GeometryUtils.CalculateNormal(segments[segmentIndex].position, segments[segmentIndex + 1].position, out interceptNormal);
			}
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// When the current set has no chunk left, a random follower set is instantiated at the old
	/// set's next start, optionally at its forced height. It replaces the old set and the call
	/// returns without spawning, so the next call draws from the new set. With no followers,
	/// nothing changes and every later call returns here too.
	/// </summary>
	void SpawnNextChunk()
	{
		if (m_forceChunkSetShuffle)
		{
			m_currentChunkSet.ShuffleChunkQueue();
			m_forceChunkSetShuffle = false;
		}

		TerrainChunk nextChunk = null;
		TerrainChunkVariant nextVariant = null;
		Vector3 nextPosition = Vector3.zero;
		
		if (!m_currentChunkSet.MoveToNextChunk(ref nextChunk, ref nextVariant, ref nextPosition))
		{
			if (m_currentChunkSet.nextChunkSets.Length > 0)
			{
				// Random.Range with int arguments excludes the maximum, so every follower can be
				// picked.
				TerrainChunkSet nextChunkSet = m_currentChunkSet.nextChunkSets[Random.Range(0, m_currentChunkSet.nextChunkSets.Length)];
				Vector3 nextChunkSetPos = m_currentChunkSet.NextChunkStartPos;
				
				if (nextChunkSet.forceStartingHeight)
					nextChunkSetPos.y = nextChunkSet.startingHeight;
				
				TerrainChunkSet newChunkSet = (TerrainChunkSet)Instantiate(nextChunkSet, nextChunkSetPos, Quaternion.identity);
				newChunkSet.transform.parent = transform;
				Destroy(m_currentChunkSet.gameObject);
				m_currentChunkSet = newChunkSet;
			}
			
			return;
		}

		ChunkInfo newChunkInfo = new ChunkInfo();
		newChunkInfo.chunk = nextChunk;
		newChunkInfo.variant = nextVariant;
		newChunkInfo.position = nextPosition;
		newChunkInfo.bounds = nextVariant.localBounds;
		// Bounds move into world space by the chunk position. For example, a local centre (20, 0)
		// at position (100, 5) becomes (120, 5).
		newChunkInfo.bounds.center += nextPosition;

		if (nextVariant.mesh)
		{
			newChunkInfo.mesh = Pool.Spawn(nextVariant.mesh, nextPosition, Quaternion.identity);
			newChunkInfo.mesh.transform.parent = transform;
		}

		m_chunkInfoList.Add(newChunkInfo);

		// preventSpawning blocks one interval from the start minus the start radius to the end
		// plus the end radius. Otherwise, only positive radii block intervals around the start and
		// the end. With length 50, radii 10 and 5, at x 100: [90,155] as one interval, or [90,110]
		// and [145,155].
		if (nextChunk.spawnSettings.preventSpawning)
		{
			SpawnManager.GetInstance(SpawnLayer.Game).AddSpawnAvoidance
			(
				nextPosition - new Vector3(nextChunk.spawnSettings.startSpawnAvoidanceRadius, 0.0f),
				nextPosition + new Vector3(nextVariant.length + nextChunk.spawnSettings.endSpawnAvoidanceRadius, 0.0f)
			);
		}
		else
		{
			if (nextChunk.spawnSettings.startSpawnAvoidanceRadius > 0.0f)
			{
				SpawnManager.GetInstance(SpawnLayer.Game).AddSpawnAvoidance
				(
					nextPosition - new Vector3(nextChunk.spawnSettings.startSpawnAvoidanceRadius, 0.0f),
					nextPosition + new Vector3(nextChunk.spawnSettings.startSpawnAvoidanceRadius, 0.0f)
				);
			}
			
			if (nextChunk.spawnSettings.endSpawnAvoidanceRadius > 0.0f)
			{
				SpawnManager.GetInstance(SpawnLayer.Game).AddSpawnAvoidance
				(
					nextPosition + new Vector3(nextVariant.length - nextChunk.spawnSettings.endSpawnAvoidanceRadius, 0.0f),
					nextPosition + new Vector3(nextVariant.length + nextChunk.spawnSettings.endSpawnAvoidanceRadius, 0.0f)
				);
			}
		}
	}
	
	/// <summary>
	/// Runs only when the list is empty and an initial set is loaded. It places the set one
	/// first-variant length left of x 0 at its starting height. It then spawns until the next start
	/// passes the right edge plus spawnAheadDistance, and stores the seeded random state for
	/// FixedUpdate.
	/// </summary>
	public void GenerateInitialChunks()
	{
		if (m_chunkInfoList.Count > 0)
			return;

		if (!m_initialChunkSet)
			return;
		
		RandomUtils.BeginSeed(RandomUtils.InitialSeed, gameObject);

		MainCamera camera = MainCamera.Instance;
		camera.GetMaximumWorldWidth(transform.position.z, out m_worldLeftWidth, out m_worldRightWidth);
		
		// generate enough to cover the width of the screen
		Vector3 nextPos = new Vector3(-m_initialChunkSet.initialChunk.variants[0].length, m_initialChunkSet.startingHeight, transform.position.z);
		m_currentChunkSet = (TerrainChunkSet)Instantiate(m_initialChunkSet, nextPos, Quaternion.identity);
		m_currentChunkSet.transform.parent = transform;

		int maxAttempts = 100;
		for (int i = 0; i < maxAttempts; i++)
		{
			SpawnNextChunk();
			
			// The 100-attempt cap ends the loop when the chain of sets stops producing chunks.
			if (m_currentChunkSet.NextChunkStartPos.x >= camera.transform.position.x + m_worldRightWidth + spawnAheadDistance)
				break;
		}
		
		m_randomSeed = RandomUtils.EndSeed();
	}
	
	/// <summary>
	/// The set is destroyed immediately and nulled, so the next FixedUpdate regenerates from the
	/// initial set if one is loaded.
	/// </summary>
	void ClearCurrentSpawns()
	{
		foreach (ChunkInfo chunkInfo in m_chunkInfoList)
		{
			if (chunkInfo.mesh != null)
				Pool.Despawn(chunkInfo.mesh);
		}
		
		m_chunkInfoList.Clear();
		
		if (m_currentChunkSet)
			DestroyImmediate(m_currentChunkSet.gameObject);
		
		m_currentChunkSet = null;
	}
	
	void OnLocationLoaded()
	{
		m_initialChunkSet = Location.Instance.spawnSettings.initialChunkSet;
	}
	
	void OnLocationUnloaded()
	{
		ClearCurrentSpawns();
		m_initialChunkSet = null;
	}
	
	/// <summary>
	/// Moves child objects such as meshes and the set. It lets the set shift its own stored
	/// positions and shifts the cached bounds and positions, so queries match the moved meshes.
	/// </summary>
	void OnLocationOriginChanged(Vector3 offset)
	{
		TransformUtils.MoveChildren(transform, offset);
		
		if (m_currentChunkSet)
			m_currentChunkSet.OnOriginChanged(offset);
		
		foreach (ChunkInfo chunkInfo in m_chunkInfoList)
		{
			chunkInfo.bounds.center += offset;
			chunkInfo.position += offset;
		}
	}
	
	/// <summary>
	/// Subscribes to Location events for the component's lifetime and preallocates the contact
	/// buffer.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Location.Loaded += OnLocationLoaded;
		Location.Unloaded += OnLocationUnloaded;
		Location.OriginChanged += OnLocationOriginChanged;
		m_segmentContacts = new GeometryUtils.ContactInfo[maxSegmentContacts];
		for (int i = 0; i < maxSegmentContacts; i++)
			m_segmentContacts[i].Invalidate();
	}

	/// <summary>
	/// Does nothing until both a location and a mission exist, and generates the first chunks when
	/// no set is present.
	/// </summary>
	void FixedUpdate()
	{
		if (!Location.Instance)
			return;
		
		if (!Mission.Instance)
			return;
		
		if (!m_currentChunkSet)
			GenerateInitialChunks();

		// Restores the saved seed so spawn choices continue the same sequence; EndSeed saves it
		// back at the end.
		RandomUtils.BeginSeed(m_randomSeed, gameObject);

		MainCamera camera = MainCamera.Instance;
		
		if (m_chunkInfoList.Count > 0)
		{
			if (m_chunkInfoList[0].bounds.max.x < camera.transform.position.x - m_worldLeftWidth)
			{
				if (m_chunkInfoList[0].mesh)
					Pool.Despawn(m_chunkInfoList[0].mesh);
				
				m_chunkInfoList.RemoveAt(0);
			}
		}
		
		if (m_currentChunkSet)
		{
			if (m_currentChunkSet.NextChunkStartPos.x <= camera.transform.position.x + m_worldRightWidth + spawnAheadDistance)
				SpawnNextChunk();
		}

		m_randomSeed = RandomUtils.EndSeed();
	}
}

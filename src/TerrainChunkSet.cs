/*
 * Produces a run of terrain chunks, each with a chosen variant and start position, beginning at
 * this object's position. MoveToNextChunk selects a chunk and then a variant, and advances the
 * next start by the variant's size. Chunks come from the optional initial chunk, then from chain
 * repeats and follow-on links, then from a shuffled, occurrence-weighted queue filtered by each
 * chunk's criteria. When the end distance or height is reached, one outro chunk ends the run.
 * Reset, also run in Awake, starts a new run.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TerrainChunkSet : MonoBehaviour
{
	public bool forceStartingHeight;
	public float startingHeight;
	
	public bool checkDistance;
	public FloatRange endDistanceRange = new FloatRange(1000f, 1000f);
	public bool checkHeight;
	public FloatRange endHeightRange = new FloatRange(-1000f, -1000f);
	
	public TerrainChunk initialChunk;
	public TerrainChunk outroChunk;
	
	public TerrainChunk[] chunks;
	
	[HideInInspector] [SerializeField] float m_averageGradient;
	
	public TerrainChunkSet[] nextChunkSets;
	
	List<TerrainChunk> m_chunkQueue = new List<TerrainChunk>();
	
	Vector3 m_initialPos;
	
	TerrainChunk m_chainStartChunk;
	TerrainChunk m_currentChunk;
	int m_chainRepeatCount;
	int m_currentChunkRepeatCount;
	
	Vector3 m_currentChunkStartPos;
	Vector3 m_nextChunkStartPos;
	
	TerrainChunkVariant m_currentVariant;
	
	float m_endDistance;
	float m_endHeight;
	bool m_hasFinishedInitialChunks;
	bool m_hasUsedOutroChunk;
	
	public Vector3 NextChunkStartPos {
		get {
			return m_nextChunkStartPos;
		}
	}
	
	public float AverageGradient {
		get {
			return m_averageGradient;
		}
	}
	
	public void Reset()
	{
		m_chainStartChunk = null;
		m_chainRepeatCount = 0;
		
		m_currentChunk = null;
		m_currentChunkRepeatCount = 0;
		
		m_nextChunkStartPos = transform.position;
		
		m_hasFinishedInitialChunks = false;
		m_hasUsedOutroChunk = false;
		
		m_currentVariant = null;
		
		// Each end value is rolled only when its check is on; otherwise it keeps an old value but
		// is never read.
		if (checkDistance) {
			m_endDistance = endDistanceRange.GetRandomValue();
		}
		if (checkHeight) {
			m_endHeight = endHeightRange.GetRandomValue();
		}
		
		ResetChunks();
		
		ShuffleChunkQueue();
	}
	
	/// <summary>
	/// Returns false, leaving the ref arguments untouched, when no chunk or variant is found.
	/// Example: a variant of length 40 and heightDelta -5 starting at (100, 20) moves the next
	/// start to (140, 15).
	/// </summary>
	public bool MoveToNextChunk(ref TerrainChunk chunk, ref TerrainChunkVariant variant, ref Vector3 startPos)
	{
		if (!SelectNextChunk()) {
			return false;
		}
		
		if (!SelectVariant()) {
			return false;
		}
		
		chunk = m_currentChunk;
		variant = m_currentVariant;
		startPos = m_nextChunkStartPos;
		
		m_nextChunkStartPos.x += variant.length;
		m_nextChunkStartPos.y += variant.heightDelta;
		return true;
	}
	
	/// <summary>
	/// Shifts every stored position by the same offset, so distances and heights measured from
	/// m_initialPos stay unchanged.
	/// </summary>
	public void OnOriginChanged(Vector3 offset)
	{
		m_initialPos += offset;
		m_currentChunkStartPos += offset;
		m_nextChunkStartPos += offset;
	}
	
	bool SelectVariant()
	{
		if (m_currentChunk.variants == null || m_currentChunk.variants.Length == 0) {
			m_currentVariant = null;
			return false;
		}
		
		m_currentVariant = m_currentChunk.GetVariant();
		
		return (m_currentVariant != null);
	}
	
	bool SelectNextChunk()
	{
		if (!m_currentChunk) {
			m_initialPos = m_nextChunkStartPos;
			
			if (initialChunk) {
				StartChunkChain(initialChunk);
				return true;
			}
		}
		
		int posWidth = Mathf.RoundToInt(m_nextChunkStartPos.x);
		int posDist = Mathf.RoundToInt(m_nextChunkStartPos.x - m_initialPos.x);
		int posHeight = Mathf.RoundToInt(m_nextChunkStartPos.y - m_initialPos.y);
		
		if (m_currentChunk) {
			// A chain's start chunk never repeats itself here. A chunk reached through
			// ContinueChunkChain with a roll of 3 is placed three times, because the decrement
			// yields 2 and 1 before reaching 0.
			if (m_currentChunk != m_chainStartChunk) {
				if (--m_currentChunkRepeatCount > 0) {
					ContinueChunkChain(m_currentChunk);
					return true;
				}
			}
		
			if (m_currentChunk.spawnSettings.nextChunks.Length > 0) {
				int index = UnityEngine.Random.Range(0, m_currentChunk.spawnSettings.nextChunks.Length);
				TerrainChunk chunk = m_currentChunk.spawnSettings.nextChunks[index];
				if (chunk) {
					ContinueChunkChain(chunk);
					return true;
				}
			}
			
			// Next, the whole chain restarts from its start chunk until the chain count runs out.
			if (--m_chainRepeatCount > 0) {
				StartChunkChain(m_chainStartChunk);
				return true;
			}
			
			// Once the outro has been used this is true, so the branch below returns false and the
			// run ends.
			bool shouldUseOutroChunk = m_hasUsedOutroChunk;
			
			if (!shouldUseOutroChunk) {
				if (m_hasFinishedInitialChunks) {
					bool endHeightReached = false;
					if (checkHeight) {
						int chunkHeight = Mathf.RoundToInt(m_currentChunkStartPos.y - m_initialPos.y);
						
						// The end height is approached from whichever side the current chunk
						// started on. Example: with an end of -200 and a chunk starting at -150,
						// it is reached once the next start is at or below -200.
						if (chunkHeight > m_endHeight) {
							endHeightReached = posHeight <= m_endHeight;
						} else {
							endHeightReached = posHeight >= m_endHeight;
						}
					}
					
					bool endDistReached = checkDistance && (posDist >= m_endDistance);
					
					shouldUseOutroChunk = (endHeightReached || endDistReached);
				}
			}
			
			if (shouldUseOutroChunk) {
				if (!m_hasUsedOutroChunk && outroChunk) {
					m_hasUsedOutroChunk = true;
					StartChunkChain(outroChunk);
					return (outroChunk != null);
				} else {
					return false;
				}
			}
		}
		
		// The queue is tried up to three times: as it is, after a reshuffle, and after clearing
		// the chain start so that chunk may be picked again.
		m_hasFinishedInitialChunks = true;
		if (SelectNextChunkFromQueue(posDist)) { return true; }
		ShuffleChunkQueue();
		if (SelectNextChunkFromQueue(posDist)) { return true; }
		m_chainStartChunk = null;
		ShuffleChunkQueue();
		return SelectNextChunkFromQueue(posDist);
	}
	
	bool SelectNextChunkFromQueue(int posX)
	{
		// Rotates through the queue once, taking the first head that differs from the chain start
		// and meets its criteria. Chunks that are taken stay out of the queue until the next
		// shuffle.
		for (int q = 0; q < m_chunkQueue.Count; q++) {
			if (m_chunkQueue[0] != m_chainStartChunk && m_chunkQueue[0].CheckCriteria(posX, m_nextChunkStartPos.y)) {
				TerrainChunk chunk = m_chunkQueue[0];
				m_chunkQueue.RemoveAt(0);
				StartChunkChain(chunk);
				return true;
			} else {
				TerrainChunk chunk = m_chunkQueue[0];
				m_chunkQueue.RemoveAt(0);
				m_chunkQueue.Add(chunk);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each chunk is added occurances times, scaled by each matching terrain modifier. For example,
	/// 3 with multipliers 2 then 1.5 gives 6, then 9 copies.
	/// </summary>
	public void ShuffleChunkQueue()
	{
		m_chunkQueue.Clear();
		
		foreach (var chunk in chunks) {
			int occurrences = chunk.spawnSettings.occurances;
			if (Singleton<Terrain>.Instance) {
				foreach (var modifier in Singleton<Terrain>.Instance.Modifiers) {
					if (modifier.chunkCategories.Contains(chunk.spawnSettings.chunkCategory)) {
						occurrences = Mathf.RoundToInt(occurrences * modifier.occurancesMultiplier);
					}
				}
			}
			for (int i = 0; i < occurrences; i++) {
				m_chunkQueue.Add(chunk);
			}
		}
		
		m_chunkQueue.Shuffle();
	}
	
	/// <summary>
	/// A different chunk rolls a new chain count with Random.Range(min, max), where max is
	/// exclusive; restarting the same chunk keeps the remaining count.
	/// </summary>
	void StartChunkChain(TerrainChunk chunk)
	{
		if (chunk != m_chainStartChunk) {
			m_chainRepeatCount = UnityEngine.Random.Range(chunk.spawnSettings.minRepeatCount, chunk.spawnSettings.maxRepeatCount);
		}
		m_chainStartChunk = chunk;
		m_currentChunk = chunk;
		m_currentChunkStartPos = m_nextChunkStartPos;
	}
	
	/// <summary>
	/// Only a switch to a different chunk rolls a new repeat count, so self-repeats use up the
	/// existing one.
	/// </summary>
	void ContinueChunkChain(TerrainChunk chunk)
	{
		if (chunk != m_currentChunk) {
			m_currentChunkRepeatCount = UnityEngine.Random.Range(chunk.spawnSettings.minRepeatCount, chunk.spawnSettings.maxRepeatCount);			
		}
		m_currentChunk = chunk;
		m_currentChunkStartPos = m_nextChunkStartPos;
	}
	
	void ResetChunks()
	{
		List<TerrainChunk> resetChunks = new List<TerrainChunk>();
		
		if (initialChunk) { initialChunk.Reset(resetChunks); }
		
		foreach (var chunk in chunks) {
			chunk.Reset(resetChunks);
		}
		
		if (outroChunk) { outroChunk.Reset(resetChunks); }
	}
	
	void Awake()
	{
		Reset();
	}
}

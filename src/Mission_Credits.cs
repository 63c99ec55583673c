/*
 * Runs the credits: as the camera scrolls, entries are spawned one by one on the terrain ahead of
 * its right edge. They are spaced by each entry's offset and culled once far enough behind its
 * left edge. The mission finishes when every entry has been spawned and culled, or when the player
 * dies. A finished run opens the credits screen instead of the base stop handling, and score,
 * powerups and distance signs are off.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission_Credits : Mission
{
	[System.Serializable]
	public class Entry
	{
		public GameObject prefab;
		/// <summary>
		/// World x distance from the previous entry's actual spawn point; the first entry's offset
		/// is never read, since spawning starts as soon as the spawn point reaches 0.
		/// </summary>
		public int offset;
		/// <summary>
		/// Horizontal span over which ground height is sampled to place the entry.
		/// </summary>
		public int radius = 20;
	}

	[Header("Credits")]
	public Entry[] entries;
	public int spawnDistance = 100;
	public int cullDistance = 100;

	public float heightOffset = 20.0f;
	public float depthOffset = -10.0f;
	public float maxSlope = 45.0f;

	private int m_nextEntryIndex = 0;
	/// <summary>
	/// World x that the spawn point must reach before the next entry appears.
	/// </summary>
	private int m_nextSpawnPos = 0;
	private List<GameObject> m_entryInstances = new List<GameObject>();


	public override int Score
	{
		get { return 0; }
	}

	public override bool IsMultiplayer 
	{ 
		get 
		{
			return false;
		} 
	}

	public override bool EnablePowerups
	{
		get 
		{ 
			return false;
		} 
	}

	public virtual bool AllowStuntPoints
	{
		get 
		{ 
			return false; 
		}
	}

	public override bool ShowDistanceSigns 
	{ 
		get
		{
			return false; 
		}
	}

	public override bool ShowBestDistanceSign 
	{ 
		get 
		{
			return false;
		}
	}

	public override bool AllowRestart 
	{ 
		get 
		{
			return true;
		}
	}
	
	protected override void OnStartMission()
	{
		m_nextEntryIndex = 0;
		m_nextSpawnPos = 0;
	}
	
	protected override void OnStopMission(StopMissionResult result)
	{
		GUIPiece.Get<GUIPiece_GameNotification>().Hide();
		GUIPiece.Get<GUIPiece_GameScore>().Hide();
		
		// Destroy instanced entries
		foreach(var obj in m_entryInstances)
		{
			Destroy(obj);
		}
		m_entryInstances.Clear();
		
		// Only a finished run shows the credits screen; other results use the base behaviour.
		if(result == StopMissionResult.Finish)
		{
			GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_GameCredits>());
		}
		else
		{
			base.OnStopMission(result);
		}
	}

	protected override void OnUpdateMission()
	{
		UpdateSpawning();
		
		// Check for end of mission
		if(m_nextEntryIndex >= entries.Length && m_entryInstances.Count == 0)
		{
			Finish();
		}
	}

	protected override void OnPauseMission()
	{
		if(GUIScreen.Get<GUIScreen_Game>().IsOpen)
		{
			GUIScreenManager.PushScreen<GUIScreen_GamePause>();
		}
	}
	
	protected override void OnResumeMission()
	{
		if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
		{
			GUIScreenManager.PopScreen();
		}
	}

	protected override void OnGameLoaded()
	{
		InvokeSpawnPlayer();
	}

	protected override void OnPlayerSpawned()
	{
		GUIScreenManager.SetScreen<GUIScreen_Game>();
	}
	
	protected override void OnPlayerKilled()
	{
		Finish();
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);
	}

	private void UpdateSpawning()
	{
		int distance = MainCamera.Instance.GetCameraRightPosX(0f);
		// Culling is measured from the camera's left edge at this mission's depth, while spawning
		// uses the right edge at depth 0.
		int minDistance = MainCamera.Instance.GetCameraLeftPosX(transform.position.z);

		int i = 0;
		while(i < m_entryInstances.Count)
		{
			GameObject obj = m_entryInstances[i];
			int deltaPos = minDistance - Mathf.FloorToInt(obj.transform.position.x);
			
			// An instance goes once its x is more than cullDistance left of that edge: with the
			// edge at 400 and cullDistance 100, an entry at 290 is removed and one at 310 stays.
			// The index advances only when nothing was removed, since RemoveAt shifts the list.
			if(deltaPos > cullDistance)
			{
				Destroy(obj);
				m_entryInstances.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}

		if(m_nextEntryIndex < entries.Length)
		{
			// With the right edge at 500 and spawnDistance 100, the spawn point is 600.
			int spawnPos = distance + spawnDistance;
			
			if(spawnPos >= m_nextSpawnPos)
			{
				Entry entry = entries[m_nextEntryIndex];
				
				// A spawn point inside or above a cave, or with no ground at the far sample, is
				// skipped this frame and retried later, once the camera has moved on.
				if(PhysicsManager.Instance.IsPositionInOrAboveCave(spawnPos) == false)
				{
					float farHeight = 0f;
					if(PhysicsManager.Instance.GetGroundHeight(spawnPos + entry.radius, ref farHeight))
					{
						float nearHeight = 0f;
						PhysicsManager.Instance.GetGroundHeight(spawnPos, ref nearHeight);

						Quaternion rotation = Quaternion.identity;
						// The entry sits at the mean ground height of both samples plus
						// heightOffset: ground at 10 and 14 with an offset of 20 gives y 32.
						float average = (nearHeight + farHeight) * 0.5f;
						Vector3 instancePos = new Vector3(spawnPos, average + heightOffset, depthOffset);

						GameObject obj = Instantiate(entry.prefab, instancePos, rotation) as GameObject;
						m_entryInstances.Add(obj);

						m_nextEntryIndex++;
						if(m_nextEntryIndex < entries.Length)
						{
							// The next spawn point is relative to where this entry actually
							// spawned: spawned at 600 with a next offset of 50 gives 650.
							m_nextSpawnPos = spawnPos + entries[m_nextEntryIndex].offset;
						}
					}
				}
			}
		}
	}
}

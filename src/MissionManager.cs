/*
 * Owns the game's mission lists and decides which main mission is current. It stores that choice
 * in the save profile under one key and keeps one live Mission instance as a child of this object.
 * Load restores the saved mission. SelectMainMission and StartTemporaryMission both go through
 * LoadMission, which fades the screen and then swaps the instance. Online events are fetched by an
 * OnlineManager task and cached to a JSON file, which is read back on connection failures while it
 * is fresh; EventsLoaded reports each outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : Singleton<MissionManager>
{
	public List<Mission> mainMissions;
	public List<Mission> eventMissions;
	public List<Mission_Multiplayer> multiplayerMissions;
	public Mission creditsMission;

	/// <summary>
	/// Invoked after each events task finishes, with the current event list and the task result,
	/// whether or not the list changed.
	/// </summary>
	public Action<List<OnlineEvent>, OnlineClient.Result> EventsLoaded;

	private const string CurrentMainMissionKey = "current_mission";
	
	private DateTime m_eventsDate;
	/// <summary>
	/// Name of the mission whose fade is in progress; it is empty when nothing is loading, which is
	/// what IsLoadingMission tests.
	/// </summary>
	private string m_loadingMissionName;
	private Mission m_currentMainMission;

	/// <summary>
	/// When the server cannot be reached, cached events older than this many hours are discarded
	/// instead of loaded.
	/// </summary>
	public int offlineEventExpiryHours = 24;

	public Mission CurrentMainMission
	{
		get
		{
			return m_currentMainMission;
		}
	}
	
	public Mission NextDiscountedOrNewMission
	{
		get
		{
			// Prefers the first locked, discounted mission in list order. Only if there is none
			// does it fall back to the first mission flagged new, and it returns null when neither
			// matches.
			Mission nextMission = mainMissions.Find
			(
				(Mission m) => { return m.Unlocked == false && m.IsDiscounted == true; }
			);
			
			if(nextMission == null)
			{
				nextMission = mainMissions.Find
				(
					(Mission m) => { return m.IsNew == true; }
				);
			}
			
			return nextMission;
		}
	}

	private string EventsFilePath
	{
		get
		{
			string folder = Application.persistentDataPath;
			return System.IO.Path.Combine(folder, "events.dat");
		}
	}

	public List<OnlineEvent> Events { get; private set; }

	public bool IsLoadingMission
	{
		get { return !string.IsNullOrEmpty(m_loadingMissionName); }
	}

	public void ResetMainMission()
	{
		// Requires mainMissions to be non-empty; its first entry is the fallback mission.
		m_currentMainMission = mainMissions[0];
		SaveGameManager.SetProfileString(CurrentMainMissionKey, m_currentMainMission.name);
	}

	public void Load()
	{
		InitMissionData();
		RefreshCurrentCosts();

		m_currentMainMission = mainMissions.Find
		(
			(Mission m) => { return m.name == SaveGameManager.GetProfileString(CurrentMainMissionKey); }
		);

		// A saved name that matches no main mission falls back to mainMissions[0]. So does a
		// locked mission with no try-map uses left: a locked mission with a count of 0 resets,
		// while one with a count of 2 stays selected.
		if(m_currentMainMission == null || (!m_currentMainMission.Unlocked && SaveGameManager.GetTryMapCount(m_currentMainMission.name) <= 0))
		{
			ResetMainMission();
		}
		
		// Creates the instance directly, without the fade that LoadMission uses.
		CreateMissionInstance(m_currentMainMission);
		m_currentMainMission.IsNew = false;
	}

	public void SetConfig(List<OnlineItemConfig> itemConfigList)
	{
		// set item configs
		foreach(OnlineItemConfig itemConfig in itemConfigList)
		{
			// Config entries are matched to missions by name, treating each Mission as an Item;
			// entries with no matching mission are ignored.
			Item foundItem = mainMissions.Find((m) => { return m.name == itemConfig.itemName; });
			
			if(foundItem != null)
			{
				foundItem.SetConfig(itemConfig);
			}
		}
		
		// Costs are recomputed once, after every config has been applied.
		RefreshCurrentCosts();
	}
	
	public void RefreshCurrentCosts()
	{
		mainMissions.ForEach(m => m.RefreshCurrentCost());
	}

	public void SelectMainMission(Mission mission, bool startAutomatically = false)
	{
		// Missions outside mainMissions are ignored, so event or multiplayer missions never become
		// the persisted current mission.
		if(!mainMissions.Contains(mission))
		{
			return;
		}
		
		AnalyticsManager.SendEvent("select_location", "name", mission.MissionId);

		m_currentMainMission = mission;
		SaveGameManager.SetProfileString(CurrentMainMissionKey, m_currentMainMission.name);

		LoadMission(m_currentMainMission, startAutomatically);
	}
	
	public bool StartMultiplayerMission(string missionName)
	{
		Mission_Multiplayer mission = multiplayerMissions.Find((Mission_Multiplayer m) => { return m.name == missionName; });
		
		if(mission != null)
		{
			Title.Hide();
			
			// Multiplayer missions start as temporary and are not saved as the current main
			// mission.
			StartTemporaryMission(mission);
			
			return true;
		}
		
		return false;
	}

	public void StartTemporaryMission(Mission mission)
	{
		LoadMission(mission, true, true);
	}

	private void LoadMission(Mission mission, bool startAutomatically, bool isTemporary = false)
	{
		// While a fade is in progress, every further request is dropped, including one for the
		// same mission.
		if(IsLoadingMission)
		{
			if(mission.name == m_loadingMissionName)
			{
				return;
			}
			else
			{
				return;
			}
		}
		
		m_loadingMissionName = mission.name;

		// The swap runs in the fade-out callback, so the old instance lives until the screen is
		// covered; clearing the loading name there allows new requests again.
		Singleton<ScreenTransitionManager>.Instance.FadeOut(() =>
		{
			CreateMissionInstance(mission);
			m_loadingMissionName = string.Empty;
			GUIScreen.Get<GUIScreen_Title>().ClearAutoSelectButton();
		
			if(startAutomatically)
			{
				// Set before Begin so the mission knows whether it was started as temporary.
				Mission.Instance.IsTemporary = isTemporary;
				Mission.Instance.Begin();
			}
			else
			{
				GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
				GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
			}
		},
		mission.transitionName);
	}

	private void CreateMissionInstance(Mission mission)
	{
		// A live instance with the same name is reused; any other is destroyed first, so only one
		// Mission.Instance exists at a time.
		if(Mission.Instance != null)
		{
			if(Mission.Instance.name == mission.name)
			{
				return;
			}
			else
			{
				Destroy(Mission.Instance.gameObject);
			}
		}

		Mission obj = (Instantiate(mission) as Mission);
		// Unity changes the name of an instantiated clone, so the prefab name is restored for the
		// name comparison above.
		obj.name = mission.name;
		obj.transform.parent = transform;
		obj.OnInstantiated();
	}
	
	public int GetMedalCount(string medalName)
	{
		int count = 0;

		// Counts finalised medals of the given name, keyed by Id for loaded events and by name for
		// main missions. For example, one finalised event and two finalised missions give 3.
		foreach(OnlineEvent evnt in Events)
		{
			if(SaveGameManager.GetMedalIsFinalised(evnt.Id, medalName) == true)
			{
				++count;
			}
		}

		foreach(Mission mission in mainMissions)
		{
			if(SaveGameManager.GetMedalIsFinalised(mission.name, medalName) == true)
			{
				++count;
			}
		}
		
		return count;
	}

	public void InitMissionData()
	{
		// Covers all three lists plus the single credits mission.
		mainMissions. ForEach((m) => InitMissionData(m));
		eventMissions.ForEach((m) => InitMissionData(m));
		multiplayerMissions.ForEach((m) => InitMissionData(m));
		InitMissionData(creditsMission);
	}
	
	public Mission GetMissionByMissionName(string missionName)
	{
		foreach(Mission mission in mainMissions)
		{
			if(mission.name.Equals(missionName))
			{
				return mission;
			}
		}
		
		return null;
	}

	public void LoadEvents()
	{
		// Only one events task is queued at a time; calls made while one is pending are ignored.
		if(OnlineManager.Instance.FindTask<OnlineTask_LoadEvents>() == null)
		{
			OnlineManager.Instance.AddTask(new OnlineTask_LoadEvents(), OnLoadEventsTaskFinished);
		}
	}

	private void OnLoadEventsTaskFinished(OnlineTask task)
	{
		try
		{
			// Results other than OK and the two connection errors leave Events as it was.
			switch(task.LastResult)
			{
			case OnlineClient.Result.OK:
			{
				ArrayList eventDataList = (ArrayList)task.ResultObj;
				// Fresh data is timestamped now and written to the cache before it is loaded.
				m_eventsDate = DateTime.UtcNow;

				SaveEventsFromArray(eventDataList);
				LoadEventsFromArray(eventDataList);
			}
			break;

			case OnlineClient.Result.CouldNotConnect:
			case OnlineClient.Result.DNSError:
			{
				// load from cached file
				string eventsFilePath = EventsFilePath;
		
				if(System.IO.File.Exists(eventsFilePath) == true)
				{
					string eventsData = System.IO.File.ReadAllText(eventsFilePath, System.Text.Encoding.UTF8);
					Hashtable hashtable = (Hashtable)(eventsData.hashtableFromJson());
					DateTime date = HashtableUtils.GetDate(hashtable, "date");
	
					// With the default of 24, a cache 10 hours old is loaded and keeps its stored
					// date, while one 30 hours old empties Events.
					if(((DateTime.Now - date).TotalHours) <= offlineEventExpiryHours)
					{
						LoadEventsFromArray(HashtableUtils.GetArrayList(hashtable, "events"));
						m_eventsDate = date;
					}
					else
					{
						Events.Clear();
					}
				}
			}
			break;
			}
		}
		catch(Exception)
		{
		}
		
		// Exceptions from parsing or file access are swallowed above, so listeners are still
		// notified.
		if(EventsLoaded != null)
		{
			EventsLoaded(Events, task.LastResult);
		}
	}
	
	private void SaveEventsFromArray(ArrayList eventDataList)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			// The cache is a JSON object holding a "date" and the raw "events" array, which the
			// offline branch reads back.
			HashtableUtils.SetDate(hashtable, "date", m_eventsDate);
			hashtable["events"] = eventDataList;
			
			System.IO.File.WriteAllText(EventsFilePath, hashtable.toJson(), System.Text.Encoding.UTF8);
		}
		catch(Exception)
		{
		}
	}
	
	private void LoadEventsFromArray(ArrayList eventDataList)
	{
		Events.Clear();
		
		foreach(Hashtable hashtable in eventDataList)
		{
			OnlineEvent evnt = new OnlineEvent();
			evnt.FromHashtable(hashtable);
		
			// Events whose Mission does not resolve are dropped from the list.
			if(evnt.Mission != null)
			{
				Events.Add(evnt);
			}
		}
	}
	
	private void InitMissionData(Mission missionPrefab)
	{
		// mission
		string missionName = missionPrefab.MissionId;
		// MissionId, not the object name, is the key used to register save data, medals and
		// leaderboards.
		SaveGameManager.CreateMission(missionName, missionPrefab.Units, missionPrefab.Sorting);
		
		// medals
		foreach(MissionMedal medalPrefab in missionPrefab.medals)
		{
			SaveGameManager.CreateMedal(missionName, medalPrefab.name);
		}
		
		// leaderboard
		if(missionPrefab.HasLeaderboard)
		{
			Singleton<LeaderboardManager>.Instance.AddLeaderboardGroup(missionName, missionPrefab);
		}
		
		// Only challenges of non-multiplayer missions are tagged with the mission id.
		if(missionPrefab.IsMultiplayer == false)
		{
			foreach(Challenge challenge in missionPrefab.challenges)
			{
				challenge.SetChalType(missionName);
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Created in Awake, before Start queues the events task, so the task callback and
		// GetMedalCount have a list to use.
		Events = new List<OnlineEvent>();
	}
	
	void Start()
	{
		InitMissionData();
		GUIScreen_Rating.RegionMissonStarted();
		// The events a link or the news may open are known from the start.
		LoadEvents();
	}
	
	public Mission GetDefaultLockMission()
	{
		// Returns the first locked main mission in list order, or null when all are unlocked.
		foreach(Mission mission in mainMissions)
		{
			if(mission.Unlocked == false)
			{
				return mission;
			}
		}
		
		return null;
    }
    
    public void UnlockAllMainMission()
    {
        foreach(Mission mission in mainMissions)
		{
			// Grants each main mission by name as a reward item with quantity 1.
			SaveGameManager.AddRewardItem(mission.name, 1, string.Empty);
		}
    }
}

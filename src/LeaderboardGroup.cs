/*
 * The leaderboards of one mission: its units and sorting, the local top ten from the save game,
 * and one online board per scope (all cached until ClearCachedData).
 */
using System;
using System.Collections.Generic;

public class LeaderboardGroup
{
	private readonly string m_missionId;
	private readonly LeaderboardUnits m_units;
	private readonly LeaderboardSorting m_sorting;
	private SaveGameLeaderboard m_localLeaderboard;
	private Dictionary<LeaderboardScope, OnlineLeaderboard> m_onlineLeaderboards = new Dictionary<LeaderboardScope, OnlineLeaderboard>();

	public LeaderboardGroup(string missionId, LeaderboardUnits units, LeaderboardSorting sorting)
	{
		m_missionId = missionId;
		m_units = units;
		m_sorting = sorting;
	}

	public string MissionId
	{
		get { return m_missionId; }
	}

	public LeaderboardUnits Units
	{
		get { return m_units; }
	}

	public LeaderboardSorting Sorting
	{
		get { return m_sorting; }
	}

	public ILeaderboard GetLocalLeaderboard()
	{
		if(m_localLeaderboard == null)
		{
			m_localLeaderboard = SaveGameManager.GetLeaderboard(m_missionId);
			if(m_localLeaderboard == null)
			{
				return new SaveGameLeaderboard(m_units, m_sorting);
			}
		}
		return m_localLeaderboard;
	}

	/// <summary>
	/// The online board of a scope, loading it when it is not loaded yet; onLoaded hears the result
	/// of the load this call starts.
	/// </summary>
	public OnlineLeaderboard GetOnlineLeaderboard(LeaderboardScope scope, Action<OnlineLeaderboard, OnlineClient.Result> onLoaded)
	{
		OnlineLeaderboard leaderboard;
		if(!m_onlineLeaderboards.TryGetValue(scope, out leaderboard))
		{
			leaderboard = new OnlineLeaderboard(m_missionId, m_units, scope, onLoaded);
			m_onlineLeaderboards[scope] = leaderboard;
		}
		if(!leaderboard.IsLoaded)
		{
			leaderboard.Load();
		}
		return leaderboard;
	}

	public void ClearCachedData()
	{
		m_localLeaderboard = null;
		foreach(OnlineLeaderboard leaderboard in m_onlineLeaderboards.Values)
		{
			leaderboard.ClearCachedData();
		}
		m_onlineLeaderboards.Clear();
	}
}

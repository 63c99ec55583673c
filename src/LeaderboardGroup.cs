/*
 * The leaderboards of one mission: its units and sorting, and the local top ten from the save
 * game (cached until ClearCachedData).
 */
public class LeaderboardGroup
{
	private readonly string m_missionId;
	private readonly LeaderboardUnits m_units;
	private readonly LeaderboardSorting m_sorting;
	private SaveGameLeaderboard m_localLeaderboard;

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

	public void ClearCachedData()
	{
		m_localLeaderboard = null;
	}
}

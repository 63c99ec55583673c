/*
 * Keeps one leaderboard group per mission with a leaderboard, and names score units for display.
 */
using System.Collections.Generic;

public class LeaderboardManager : Singleton<LeaderboardManager>
{
	public string pointsUnitsTerm = "UNITS_POINTS";
	public string metresUnitsTerm = "UNITS_METRES";
	public string secondsUnitsTerm = "UNITS_SECONDS";

	private Dictionary<string, LeaderboardGroup> m_groups = new Dictionary<string, LeaderboardGroup>();

	public void AddLeaderboardGroup(string missionId, Mission mission)
	{
		if(!m_groups.ContainsKey(missionId))
		{
			m_groups[missionId] = new LeaderboardGroup(missionId, mission.Units, mission.Sorting);
		}
	}

	public LeaderboardGroup GetLeaderboardGroup(string missionId)
	{
		LeaderboardGroup group;
		return m_groups.TryGetValue(missionId, out group) ? group : null;
	}

	public void ClearCachedData()
	{
		foreach(LeaderboardGroup group in m_groups.Values)
		{
			group.ClearCachedData();
		}
	}

	/// <summary>
	/// The translated units word for a score.
	/// </summary>
	public string GetUnitsString(LeaderboardUnits units, int score)
	{
		switch(units)
		{
			case LeaderboardUnits.Metre:
				return GUIUtils.GetTermTranslation(metresUnitsTerm, score);
			case LeaderboardUnits.Second:
				return GUIUtils.GetTermTranslation(secondsUnitsTerm, score / 1000);
			case LeaderboardUnits.None:
				return string.Empty;
			default:
				return GUIUtils.GetTermTranslation(pointsUnitsTerm, score);
		}
	}
}

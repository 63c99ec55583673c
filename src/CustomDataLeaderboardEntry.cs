/*
 * Holds one leaderboard row whose values are set in the constructor and exposes them through the
 * read-only getters of ILeaderboardEntry.
 */
using System;

public class CustomDataLeaderboardEntry : ILeaderboardEntry
{

	/// <summary>
	/// Unlike the other fields this one is public, so callers can change the category after
	/// construction, and Category returns the current value.
	/// </summary>
	public LeaderboardEntryCategory m_category;
	private String m_iconName;
	private String m_playerId;
	private String m_playerName;
	private int m_score;
	private Difficulty m_difficulty;
	private MissionMedal m_medal;

	/// <summary>
	/// No argument is checked, so null strings pass straight through to the getters.
	/// </summary>
	public CustomDataLeaderboardEntry( LeaderboardEntryCategory category, String iconName, String playerId, String displayName, int score, Difficulty difficulty, MissionMedal medal ) 
	{
		m_category = category;
		m_iconName = iconName;
		m_playerId = playerId;
		m_playerName = displayName;
		m_score = score;
		m_difficulty = difficulty;
		m_medal = medal;
	}

	public LeaderboardEntryCategory Category
	{
		get { return m_category; }
	}

	public String IconName
	{
		get { return m_iconName; }
	}

	public String PlayerId
	{
		get { return m_playerId; }
	}

	public String PlayerName
	{
		get { return m_playerName; }
	}

	public int Score
	{
		get { return m_score; }
	}

	public Difficulty Difficulty
	{
		get { return m_difficulty; }
	}

	public MissionMedal Medal
	{
		get { return m_medal; }
	}
}

/*
 * A leaderboard list: one line per entry with its place, player name and score in the board's
 * units, the highlighted entry marked. The local scope shows the mission's saved board; the
 * friends and global scopes show its online board, filled in when the load comes back.
 */
using System.Text;
using UnityEngine;

public class GUILeaderboard : MonoBehaviour
{
	public LeaderboardScope LeaderboardScope = LeaderboardScope.Local;
	public UILabel entriesLabel;
	public GameObject emptyObject;
	public GameObject loadingObject;
	/// <summary> Marks the highlighted entry's line. </summary>
	public string highlightPrefix = "> ";

	private LeaderboardGroup m_group;
	private ILeaderboard m_leaderboard;
	private SaveGameLeaderboardEntry m_highlight;

	public void Setup(LeaderboardGroup group, LeaderboardScope scope)
	{
		Setup(group, scope, null);
	}

	public void Setup(LeaderboardGroup group, LeaderboardScope scope, SaveGameLeaderboardEntry highlight)
	{
		LeaderboardScope = scope;
		m_group = group;
		m_highlight = highlight;
		if (scope == LeaderboardScope.Local)
			m_leaderboard = group.GetLocalLeaderboard();
		else
			m_leaderboard = group.GetOnlineLeaderboard(scope, OnOnlineLeaderboardLoaded);
		Fill();
	}

	private void OnOnlineLeaderboardLoaded(OnlineLeaderboard leaderboard, OnlineClient.Result result)
	{
		if (this && leaderboard == m_leaderboard)
			Fill();
	}

	private void Fill()
	{
		OnlineLeaderboard online = m_leaderboard as OnlineLeaderboard;
		bool isLoading = online != null && !online.IsLoaded;
		if (loadingObject)
			loadingObject.SetActive(isLoading);

		StringBuilder text = new StringBuilder();
		for (int i = 0; i < m_leaderboard.EntryCount; ++i)
		{
			ILeaderboardEntry entry = m_leaderboard.GetEntry(i);
			if (m_highlight != null && entry == (ILeaderboardEntry)m_highlight)
				text.Append(highlightPrefix);
			text.Append(i + 1).Append(". ").Append(entry.PlayerName).Append(' ')
				.Append(entry.Score).Append(' ').Append(LeaderboardManager.Instance.GetUnitsString(m_group.Units, entry.Score)).Append('\n');
		}
		entriesLabel.text = text.ToString().TrimEnd('\n');
		if (emptyObject)
			emptyObject.SetActive(!isLoading && m_leaderboard.EntryCount == 0);
	}
}

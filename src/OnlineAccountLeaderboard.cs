/*
 * Maps a mission id to a leaderboard id; OnlineAccount matches entries by missionId.
 */
using System;

[Serializable]
public class OnlineAccountLeaderboard
{
	public String missionId;
	public String leaderboardId;
}

/*
 * Score comparison by leaderboard sorting, and score formatting by units.
 */
public static class LeaderboardUtils
{
	/// <summary>
	/// Whether score a beats score b: higher on a descending board, lower on an ascending one.
	/// </summary>
	public static bool IsScoreBetter(LeaderboardSorting sorting, int a, int b)
	{
		return sorting == LeaderboardSorting.Descending ? a > b : a < b;
	}

	public static bool IsScoreEqualOrBetter(LeaderboardSorting sorting, int a, int b)
	{
		return a == b || IsScoreBetter(sorting, a, b);
	}

	/// <summary>
	/// The score as shown: points and metres as grouped numbers, seconds from milliseconds.
	/// </summary>
	public static string FormatScore(this LeaderboardUnits units, int score)
	{
		switch(units)
		{
			case LeaderboardUnits.Second:
				return (score / 1000).ToString("N0");
			default:
				return score.ToString("N0");
		}
	}
}

/// <summary>
/// Unlocks once the current rank reaches requiredRank, checked on load and on each
/// RankManager.Loaded, and only when a RankManager instance exists.
/// </summary>
public class OnlineAchievement_AttainRank : OnlineAchievement
{
	public int requiredRank;

	public override void DoLoad()
	{
		RankManager.Loaded += CheckRank;

		CheckRank();
	}

	public override void DoUnload()
	{
		RankManager.Loaded -= CheckRank;
	}

	protected void CheckRank()
	{
		if( RankManager.Instance )
		{
			int rank = RankManager.Instance.CurrentRank;
			if( rank >= requiredRank )
			{
				HandleUnlocked();
			}
		}
	}
}

/*
 * The rank screen: stars won since they were last counted (challenges and medals complete but not
 * yet finalised) are finalised here with the starting mounts those stars reach, the rank is worked
 * out again, and each new rank's rewards are given. It shows the stars won, the rank and its name.
 * It is skipped while no stars are pending.
 */
using UnityEngine;

public class GUIScreen_Rank : GUIScreen
{
	/// <summary> The star total before the run's stars were counted (set by the game-over screen). </summary>
	public static int BeforeTotalCurrentStars;

	public UILabel starsLabel;
	public UILabel rankLabel;
	public UILabel rankNameLabel;
	public GUITransition rankUpTransition;
	public GUIButton continueButton;

	/// <summary> True while no main mission has stars waiting to be counted. </summary>
	public static bool CanSkipScreen()
	{
		return PendingStars() == 0;
	}

	public static void Show()
	{
		GUIScreenManager.PushScreen<GUIScreen_Rank>();
	}

	private static int PendingStars()
	{
		int stars = 0;
		foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
		{
			stars += mission.PendingStars;
		}
		return stars;
	}

	public override bool OnBack()
	{
		Continue();
		return true;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		RankManager rankManager = Singleton<RankManager>.Instance;
		int rankBefore = rankManager.CurrentRank;
		int starsWon = PendingStars();

		foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
		{
			foreach (Challenge challenge in mission.challenges)
			{
				if (challenge != null && challenge.IsComplete && !challenge.IsFinalised)
					challenge.IsFinalised = true;
			}
			foreach (MissionMedal medal in mission.medals)
			{
				if (medal.IsComplete && !medal.IsFinalised)
					medal.IsFinalised = true;
			}
			foreach (MissionStartingMount mount in mission.startingMounts)
			{
				if (mount.IsComplete && !mount.IsFinalised)
					mount.IsFinalised = true;
			}
		}
		rankManager.Load();

		for (int rank = rankBefore + 1; rank <= rankManager.CurrentRank; ++rank)
		{
			foreach (Reward reward in rankManager.GetRewardsForRank(rank) ?? new Reward[0])
			{
				reward.GiveToPlayer(System.Guid.NewGuid().ToString());
			}
		}
		SaveGameManager.Save();

		starsLabel.text = "+" + starsWon;
		rankLabel.text = rankManager.CurrentRank.ToString();
		GUIUtils.SetTerm(rankNameLabel, rankManager.CurrentRankDescriptor.name);
		rankUpTransition.SetVisible(rankManager.CurrentRank > rankBefore, false);
		if (rankManager.CurrentRank > rankBefore)
			SoundManager.Instance.PlaySound(rankManager.CurrentRankDescriptor.rankUpSound, SoundGroup.UI);
		BeforeTotalCurrentStars = ChallengeManager.Instance.TotalCurrentStars;
	}

	private void Continue()
	{
		// Reached by the game over's next: the run is left as its home button leaves it.
		if (GUIScreenManager.ScreenCount > 1 && GUIScreenManager.GetScreen(1) is GUIScreen_GameOver)
			GUIScreenManager.PopAndPushScreen(GUIScreen.Get<GUIScreen_GameRestart>());
		else if (!GUIScreenManager.PopScreen())
			GUIScreenManager.SetScreen<GUIScreen_Title>();
	}

	private void OnContinueButtonClicked(GUIButton button)
	{
		Continue();
	}

	protected override void Awake()
	{
		base.Awake();
		continueButton.Clicked += OnContinueButtonClicked;
	}
}

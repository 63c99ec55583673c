/*
 * Missions, challenges, the map, the shop and its texts, rewards, the save game, tutorials, difficulty and language, played
 * through the boot scene; then the rules they rest on: scoring, counting, medals, costs, saving and merging.
 */
using UnityEngine;
using Xunit;

public class MetaTests
{
	static Mission MainMission(int index)
	{
		return MissionManager.Instance.mainMissions[index];
	}

	/// <summary>Loads the main map and starts its run, as the title's go button does.</summary>
	static void BeginRun(Session session, Mission mission)
	{
		MissionManager.Instance.SelectMainMission(mission);
		session.Wait(1f);
		Mission.Instance.Begin();
		session.Wait(6f);
	}

	[Fact]
	public void PickingALockedMapPlaysOnlyItsTrials()
	{
		Session session = TestGame.Start();
		Mission timeTrial = MainMission(1);
		Assert.False(timeTrial.Unlocked);

		SaveGameManager.SetTryMapCount(timeTrial.name, 1);
		BeginRun(session, timeTrial);
		Assert.Equal(timeTrial.name, Mission.Instance.name);
		Assert.Equal(0, SaveGameManager.GetTryMapCount(timeTrial.name));

		MissionManager.Instance.Load();
		Assert.Same(MainMission(0), MissionManager.Instance.CurrentMainMission);
	}

	[Fact]
	public void AFinishedRunScoresAndSavesItsEntryAndMedalAndTheRankScreenCountsItsStar()
	{
		Session session = TestGame.Start();
		Mission timeTrial = MainMission(1);
		SaveGameManager.AddCoins(timeTrial.CoinCost);
		SaveGameManager.CoinBuyItem(timeTrial.CoinCost, timeTrial.name);
		BeginRun(session, timeTrial);
		for (int second = 0; second < 120 && Mission.Instance.IsRunning; ++second)
		{
			session.Wait(1f);
		}

		Assert.True(Mission.Instance.IsStopped);
		int score = Mission.Instance.Score;
		Assert.InRange(score, 1001, 9999);
		Assert.Contains("GUIScreen_GameOver", session.Execute("screen"));
		Assert.Equal(score, SaveGameManager.GetBestDistance(timeTrial.MissionId));

		Assert.True(session.WaitForScreen("GUIScreen_GameOver"));
		session.Execute("click submitButton");
		Assert.Equal(score, SaveGameManager.GetLeaderboard(timeTrial.MissionId).GetEntry(0).Score);
		Assert.Same(timeTrial.medals[0], timeTrial.GetBestAchievedMedal());
		Assert.Equal(1, timeTrial.PendingStars);

		session.Execute("click nextButtonTransition/nextButton");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_Rank>(GUIScreenManager.CurrentScreen);
		Assert.Contains("starsLabel: +1", session.Screen());
		Assert.Equal(0, timeTrial.PendingStars);
		// Continue leaves the run as the game over's home does.
		session.Execute("click continueButton");
		session.Execute("wait 1");
		Assert.False(GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_GameOver>()));
	}

	[Fact]
	public void EachMissionKindScoresItsOwnWay()
	{
		int[] scores = new int[5];
		int[] overDistance = new int[5];
		for (int i = 0; i < 5; ++i)
		{
			Session session = TestGame.Start();
			SaveGameManager.AddCoins(10000);
			SaveGameManager.CoinBuyItem(MainMission(i).CoinCost, MainMission(i).name);
			BeginRun(session, MainMission(i));
			session.Wait(5f);
			Assert.True(Mission.Instance.IsRunning);
			scores[i] = Mission.Instance.Score;
			overDistance[i] = scores[i] - Mathf.FloorToInt(Mission.Instance.CurrentDistance);
			if (i == 0 || i >= 3)
			{
				Player end = i == 0 ? Player.Instance.statePrefabs.dead : Player.Instance.statePrefabs.damaged;
				PlayerManager.ReplacePlayer(Player.Instance, end, Player.Instance.transform.position, Quaternion.identity, Vector2.zero, FlamePowerup.Level.None);
				session.Wait(i == 0 ? 15f : 1f);
				Assert.True(Mission.Instance.IsStopped);
			}
		}
		Assert.True(scores[0] > 100 && overDistance[0] >= -1);
		Assert.InRange(overDistance[1], -1, 0);
		Assert.Equal(0, scores[2]);
		Assert.InRange(overDistance[3], -1, 0);
		Assert.InRange(scores[4], 10000, 11050);
	}

	[Fact]
	public void AChallengeAttackScoresEachChallengeDoneWithItsTimeBonus()
	{
		Session session = TestGame.Start();
		MissionManager.Instance.StartTemporaryMission(MissionManager.Instance.eventMissions[0]);
		session.Wait(8f);
		// Swipes in the air: the first challenge asks for two tricks, the second for ten seconds on skis.
		for (int i = 0; i < 3; i++)
		{
			session.Execute("press 400 300");
			session.Wait(0.3f);
			session.Execute("release 700 300");
			session.Wait(1f);
		}
		// 100 for the challenge and a time bonus of 100 to 1000, rounded up to tens, for the time left.
		int first = Mission.Instance.Score;
		Assert.InRange(first, 200, 1100);
		Assert.Equal(0, first % 10);
		for (int second = 0; second < 60 && Mission.Instance.IsRunning; ++second)
		{
			session.Wait(1f);
		}
		Assert.True(Mission.Instance.IsStopped);
		Assert.True(Mission.Instance.Score >= first);
		Assert.Contains("GUIScreen_GameOver", session.Execute("screen"));
	}

	[Fact]
	public void CompletedChallengesGiveStarsThatRankUpAndUnlockMounts()
	{
		Session session = TestGame.Start();
		Mission escape = MainMission(0);
		MissionStartingMount penguinRide = escape.startingMounts[1];
		Assert.False(penguinRide.IsComplete);

		BeginRun(session, escape);
		Player tumble = Player.Instance.statePrefabs.damaged;
		for (int i = 0; i < 2; ++i)
		{
			PlayerManager.ReplacePlayer(Player.Instance, tumble, Player.Instance.transform.position, Quaternion.identity, Vector2.zero, FlamePowerup.Level.None);
			session.Wait(0.5f);
		}
		Challenge tumbleChallenge = escape.challenges.Find(c => c is Challenge_Tumble);
		Assert.True(tumbleChallenge.IsComplete);
		Assert.Equal(1, escape.PendingStars);

		escape.challenges.GetRange(0, 3).ForEach(c => c.ForceComplete());
		GUIScreen_Rank.Show();
		Assert.Equal(3, ChallengeManager.Instance.TotalCurrentStars);
		Assert.Equal(2, RankManager.Instance.CurrentRank);
		Assert.Equal(10, SaveGameManager.Tokens);
		Assert.True(penguinRide.IsComplete);
		Assert.True(penguinRide.IsFinalised);
	}

	[Fact]
	public void TheMapsTabsListTheMissionsBoardAndPickAFinalisedMountForTheNextRun()
	{
		Session session = TestGame.StartAtTitle();
		Mission escape = MainMission(0);
		BeginRun(session, escape);
		escape.challenges.GetRange(0, 3).ForEach(c => c.ForceComplete());
		PlayerManager.ReplacePlayer(Player.Instance, Player.Instance.statePrefabs.dead, Player.Instance.transform.position, Quaternion.identity, Vector2.zero, FlamePowerup.Level.None);
		Assert.True(session.WaitForScreen("GUIScreen_GameOver"));
		int score = Mission.Instance.Score;
		session.Execute("click submitButton");
		session.Execute("click nextButtonTransition/nextButton");
		session.Execute("wait 1");
		session.Execute("click continueButton");
		Assert.True(session.WaitForScreen("GUIScreen_TitleLoad"));
		session.Execute("click TitleButton");
		// The stars won open the challenges' tutorial on the way to the title.
		Assert.True(session.WaitForScreen("GUIScreen_Tutorials"));
		session.Execute("click closeButton");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));

		session.Execute("click locationButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubMainMissions"));
		GUIPiece_HubMission map = GUIPiece.Get<GUIPiece_HubMission>();
		session.Execute("click leaderboardsTab.button");
		Assert.StartsWith("1. " + SaveGameManager.LocalPlayerName + " " + score + " ", map.leaderboardRef.GetInstance<GUILeaderboard>().entriesLabel.text);
		session.Execute("click startingMountsTab.button");
		session.Execute("click startingMountPrefab(Clone)/button 2");
		Assert.Equal(1, escape.GetSelectedStartingMountIndex());
		session.Execute("click goButton");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		session.Execute("click GUIPiece_CommonGoButton/button");
		session.Wait(8f);
		Assert.Equal("Player_Penguin", Player.Instance.name);
	}

	/// <summary>Opens the shop's tab, taps the item's tile and the pedestal's buy button.</summary>
	static void Buy(Session session, string tab, string itemName)
	{
		session.Execute("click " + tab);
		UICamera.HostClick(GUIScreen.Get<GUIScreen_HubShop>().categoryList.GetElementAt<GUIElement_ShopItemSetCategory>(0).itemList.FindElement<GUIElement_ShopItem>(e => e.Item.name == itemName).button.gameObject);
		session.Execute("click itemPedestal.buyButton");
	}

	[Fact]
	public void AnItemBoughtInTheShopStaysEquippedAfterARestart()
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click shopButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubShop"));

		// Short of coins, then of tokens: the popup offers more.
		foreach (string[] item in new[] { new[] { "costumeTab", "Item_Costume_Penguin" }, new[] { "equipmentTab", "Item_Equipment_Snowboard" } })
		{
			Buy(session, item[0], item[1]);
			Assert.True(GUIPiece.Get<GUIPiece_HubGetCoins>().IsShowing);
			session.Execute("click cancelButton");
			session.Execute("wait 1");
		}
		SaveGameManager.AddCoins(600);
		SaveGameManager.AddTokens(20);
		Buy(session, "costumeTab", "Item_Costume_Penguin");
		Buy(session, "equipmentTab", "Item_Equipment_Snowboard");
		Assert.Equal(100, SaveGameManager.Coins);
		Assert.Equal(0, SaveGameManager.Tokens);

		TestGame.Start(Application.persistentDataPath);
		Assert.True(ItemManager.Instance.IsItemEquipped(ItemManager.Instance.GetItem("Item_Costume_Penguin")));
		Assert.True(ItemManager.Instance.IsItemEquipped(ItemManager.Instance.GetItem("Item_Equipment_Snowboard")));
	}

	[Fact]
	public void ABoosterIsBoughtAgainWhileOneIsHeld()
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click shopButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubShop"));
		Item_Booster magnet = (Item_Booster)ItemManager.Instance.GetItem("Item_Booster_CoinMagnet");
		SaveGameManager.AddCoins(400);
		Buy(session, "boosterTab", magnet.name);
		Buy(session, "boosterTab", magnet.name);
		Assert.Equal(2, magnet.CurrentCount);
		Assert.Equal(0, SaveGameManager.Coins);
	}

	[Fact]
	public void TheShopsTabsAndTheMapsMissionsShowTextNotTheirTerms()
	{
		// A label showing its term: a key (ITEM_..., Gift_...), a bare key (BUY) or an item set's name (booster).
		System.Text.RegularExpressions.Regex term = new System.Text.RegularExpressions.Regex(@": ([A-Z][A-Za-z0-9]*_[A-Za-z0-9_]+|[A-Z]{3,}|[a-z_]+)$", System.Text.RegularExpressions.RegexOptions.Multiline);
		Session session = TestGame.StartAtTitle();
		session.Execute("click shopButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubShop"));
		foreach (GUIScreen_HubShop.Tab tab in GUIScreen.Get<GUIScreen_HubShop>().tabs)
		{
			session.Execute("click " + tab.button.name);
			Assert.DoesNotMatch(term, session.Screen());
		}

		session.Execute("back");
		session.Execute("wait 2");
		session.Execute("click locationButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubMainMissions"));
		GUIElementList thumbnails = GUIPiece.Get<GUIPiece_HubMission>().thumbnailList;
		for (int i = 0; i < thumbnails.ElementCount; ++i)
		{
			UICamera.HostClick(thumbnails.GetElementAt<GUIElement_HubMissionThumbnail>(i).button.gameObject);
			session.Execute("wait 2");
			Assert.Contains("missionDescriptionLabel: " + MissionManager.Instance.mainMissions[i].Description, session.Screen());
			Assert.DoesNotMatch(term, session.Screen());
		}
	}

	[Fact]
	public void TheNoviceAwardIsClaimedOnceAndTheTitlesVideoButtonPaysOnce()
	{
		Session session = TestGame.Start();
		session.WaitForScreen("GUIScreen_Tutorials");
		session.Execute("click closeButton");
		session.WaitForScreen("GUIScreen_Title");
		session.Execute("wait 1");
		session.Execute("click claimButton");
		session.Execute("click claimButton");
		Assert.Equal(100, SaveGameManager.Coins);
		Assert.Equal(1, SaveGameManager.LoginSuccess);

		session.Execute("back");
		session.Execute("wait 1");
		session.Execute("click button_videoAd");
		session.Execute("wait 1");
		Assert.Equal(100 + Yodo1SDKManager.instance.AdRewardCount(), SaveGameManager.Coins);
		// The next video waits for the interval to pass.
		session.Execute("click button_videoAd");
		Assert.Equal(100 + Yodo1SDKManager.instance.AdRewardCount(), SaveGameManager.Coins);
	}

	[Fact]
	public void TheSaveGameOutlivesARestartUntilNuked()
	{
		TestGame.Start();
		SaveGameManager.AddCoins(1234);
		SaveGameManager.CoinBuyItem(1000, MainMission(1).name);
		SaveGameManager.Save();

		TestGame.Start(Application.persistentDataPath);
		Assert.Equal(234, SaveGameManager.Coins);
		Assert.True(MainMission(1).Unlocked);

		GameManager.Instance.NukeSaveGame();
		Assert.Equal(0, SaveGameManager.Coins);
		Assert.False(MainMission(1).Unlocked);
		Assert.True(TutorialManager.Instance.HasUnviewedPageSets());
	}

	[Fact]
	public void TheSaveFollowsThePlayerToANewInstallKeepingTheLargerValues()
	{
		Session session = TestGame.StartAtTitle();
		SaveGameManager.AddCoins(500);
		SaveGameManager.SetChallengeValue("Challenge_PenguinPeaks_Tumble", 1);
		SaveGameManager.SetChallengeValue("Challenge_PenguinPeaks_Travel", 7);
		SaveGameManager.Synchronise(false);
		session.Wait(3f);

		// The same device on an empty data folder: the title's synchronise downloads the server's copy and merges.
		string install = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ski-test-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(install);
		System.IO.File.Copy(System.IO.Path.Combine(Application.persistentDataPath, "device-id.txt"), System.IO.Path.Combine(install, "device-id.txt"));
		session = TestGame.Start(install);
		SaveGameManager.AddCoins(20);
		SaveGameManager.SetChallengeValue("Challenge_PenguinPeaks_Tumble", 2);
		session.WaitForScreen("GUIScreen_Tutorials");
		session.Execute("click closeButton");
		session.WaitForScreen("GUIScreen_Title");
		session.Wait(3f);
		Assert.Equal(500, SaveGameManager.Coins);
		Assert.Equal(2, SaveGameManager.GetChallengeValue("Challenge_PenguinPeaks_Tumble"));
		Assert.Equal(7, SaveGameManager.GetChallengeValue("Challenge_PenguinPeaks_Travel"));
	}

	[Fact]
	public void TutorialsShowOnce()
	{
		Session session = TestGame.Start();
		Assert.True(session.WaitForScreen("GUIScreen_Tutorials"));
		session.Execute("click closeButton");

		session = TestGame.Start(Application.persistentDataPath);
		session.Execute("wait 5");
		Assert.DoesNotContain("GUIScreen_Tutorials", session.Execute("screen"));
	}

	[Fact]
	public void HardDifficultyScoresMoreAndIsKept()
	{
		Session session = TestGame.Start();
		GUIPiece.Get<GUIPiece_HubChooseDifficulty>().Show();
		session.Execute("wait 1");
		session.Execute("click hardButton");
		session = TestGame.Start(Application.persistentDataPath);
		Assert.Equal(Difficulty.Hard, RankManager.Instance.CurrentDifficulty);

		BeginRun(session, MainMission(0));
		session.Wait(3f);
		Assert.True(Mission.Instance.Score - SaveGameManager.CurrentMissionTotalCoins * 10 >= 4 * Mathf.FloorToInt(Mission.Instance.CurrentDistance) - 4);
	}

	[Fact]
	public void ABoughtCostumesModifierActsInTheNextRun()
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click shopButton");
		Assert.True(session.WaitForScreen("GUIScreen_HubShop"));
		SaveGameManager.AddCoins(100);
		Buy(session, "costumeTab", "Item_Costume_Wukong");
		BeginRun(session, MainMission(0));
		float plainJump = session.Scene.PrefabRoot.transform.Find("Player_Skier").GetComponent<Actor_Skier>().minJumpImpulse.Value;
		Assert.Equal(plainJump + 23f, ((Actor_Skier)Player.Instance.Actor).minJumpImpulse.Value);
	}

	//--------------------------------------------------------------------------------------------------
	// Rules

	[Fact]
	public void AMedalNeedsAScoreStrictlyBetterInTheMissionsSorting()
	{
		Assert.True(LeaderboardUtils.IsScoreBetter(LeaderboardSorting.Descending, 1001, 1000));
		Assert.False(LeaderboardUtils.IsScoreBetter(LeaderboardSorting.Descending, 1000, 1000));
		Assert.True(LeaderboardUtils.IsScoreBetter(LeaderboardSorting.Ascending, 999, 1000));
		Assert.False(LeaderboardUtils.IsScoreBetter(LeaderboardSorting.Ascending, 1001, 1000));
	}

	[Fact]
	public void TheLocalLeaderboardKeepsTheTenBest()
	{
		SaveGameLeaderboard leaderboard = new SaveGameLeaderboard(LeaderboardUnits.Point, LeaderboardSorting.Descending);
		for (int score = 1; score <= 12; ++score)
		{
			leaderboard.AddEntry(SaveGameManager.GenerateLeaderboardEntry("", "p", score * 100, Difficulty.Easy, ""));
		}
		leaderboard.SortAndTrim();
		Assert.Equal(SaveGameLeaderboard.MaxEntries, leaderboard.EntryCount);
		Assert.Equal(1200, leaderboard.GetEntry(0).Score);
		Assert.Equal(300, leaderboard.GetEntry(9).Score);
	}

	[Fact]
	public void ATimeChallengeCompletesWhenItsTimeIsReachedAndKeepsTheTarget()
	{
		Session session = TestGame.Start();
		Mission escape = MainMission(0);
		Challenge_Time travel = (Challenge_Time)escape.challenges.Find(c => c is Challenge_TravelTime);
		travel.timeRequirements.time = 3;
		BeginRun(session, escape);
		session.Wait(5f);
		Assert.True(travel.IsComplete);
		Assert.Equal(3, SaveGameManager.GetChallengeValue(travel.name));
	}

	[Fact]
	public void ATransactionIsAppliedOnceAndCountsNeverGoNegative()
	{
		TestGame.Start();
		SaveGameManager.AddCoins(500, "order1");
		SaveGameManager.AddCoins(500, "order1");
		SaveGameManager.CoinBuyItem(200, "Item_Booster_CoinMagnet", 2, "buy1");
		SaveGameManager.CoinBuyItem(200, "Item_Booster_CoinMagnet", 2, "buy1");
		SaveGameManager.ConsumeItem("Item_Booster_CoinMagnet", 5);

		Assert.Equal(300, SaveGameManager.Coins);
		Assert.Equal(0, SaveGameManager.CurrentSaveGame.GetItemCount("Item_Booster_CoinMagnet"));
		Assert.True(SaveGameManager.HasTransaction("buy1"));
	}

	[Fact]
	public void ASavedFileLoadsBackAndMergesKeepingTheLargerValues()
	{
		TestGame.Start();
		string path = System.IO.Path.Combine(Application.persistentDataPath, "round.savegame");
		SaveGame local = new SaveGame();
		local.AddCoins(50, string.Empty);
		local.SetProperty("Tutorial-Tutorial_Controls", 1);
		local.SetChallengeValue("Challenge_PenguinPeaks_Tumble", 2);
		local.SetString("name", "local");
		Assert.True(local.Save(path));

		SaveGame loaded = new SaveGame();
		Assert.True(loaded.Load(path));
		Assert.Equal(50, loaded.Coins);
		Assert.Equal(2, loaded.GetChallengeValue("Challenge_PenguinPeaks_Tumble"));

		SaveGame downloaded = new SaveGame();
		downloaded.SetChallengeValue("Challenge_PenguinPeaks_Tumble", 1);
		downloaded.SetString("name", "downloaded");
		downloaded.ClearIsModified();
		downloaded.ApplyLocalChanges(loaded);
		Assert.True(downloaded.IsModified);
		Assert.Equal(2, downloaded.GetChallengeValue("Challenge_PenguinPeaks_Tumble"));
		Assert.Equal(1, downloaded.GetProperty("Tutorial-Tutorial_Controls"));
		Assert.Equal("downloaded", downloaded.GetString("name"));
		Assert.Equal(50, downloaded.Coins);
	}
}

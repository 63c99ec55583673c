/*
 * The platform's jobs through the boot scene and the vendor SDK stand-ins: the video
 * rewards (revive, double coins, lucky boost), the interstitial after a run, replays and shares on the photo
 * screen, purchases and restore, links handed in as a tapped notification does, KTPlay rewards; then the refusal paths (an
 * unpaid purchase, no video available, ads removed or switched off).
 */
using MitaTra;
using UnityEngine;
using Xunit;

public class PlatformTests
{
	[Fact]
	public void WithNoVideoAvailableNothingIsGranted()
	{
		Session session = TestGame.StartAtTitle();
		int tokens = SaveGameManager.Tokens;
		int shown = Yodo1U3dAdvert.RewardVideosShown;

		Yodo1U3dAdvert.VideoAdAvailable = false;
		try
		{
			Yodo1SDKManager.ShowAdVideo(Yodo1SDKManager.VideoStatus.FREETOKEN);
			session.Execute("wait 1");
		}
		finally
		{
			Yodo1U3dAdvert.VideoAdAvailable = true;
		}
		Assert.Equal(tokens, SaveGameManager.Tokens);
		Assert.Equal(shown, Yodo1U3dAdvert.RewardVideosShown);
		Assert.True(GUIPiece.Get<GUIPiece_Reward>().IsShowing);
	}

	static Session StartRun()
	{
		Session session = TestGame.StartAtTitle();
		UICamera.HostClick(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
		Assert.True(session.WaitForScreen("GUIScreen_Game"));
		return session;
	}

	static void EndRun(Session session)
	{
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		Assert.True(session.WaitForScreen("GUIScreen_GameOver"));
		session.Execute("wait 1");
	}

	[Fact]
	public void ARevivalVideoBringsTheDeadPlayerBack()
	{
		Session session = StartRun();
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		Assert.True(session.WaitForScreen("GUIScreen_GameDead"));
		Object.Destroy(Threat.Instance.gameObject);

		UICamera.HostClick(GUIScreen.Get<GUIScreen_GameDead>().adBooster.button.gameObject);
		session.Execute("wait 1");
		Assert.True(Mission.Instance.HasUsedAdvertRevice);
		Assert.IsNotType<Player_Dead>(Player.Instance);
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
	}

	[Fact]
	public void ShortOfTokensForASecondChanceAVideoEarnsThem()
	{
		Session session = StartRun();
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		Assert.True(session.WaitForScreen("GUIScreen_GameDead"));
		int tokens = SaveGameManager.Tokens;
		Assert.True(tokens < Mission.Instance.GetSecondchanceCost());

		UICamera.HostClick(GUIScreen.Get<GUIScreen_GameDead>().tokenBooster.button.gameObject);
		session.Execute("click earnButton");
		session.Execute("wait 1");
		Assert.Equal(tokens + Yodo1SDKManager.instance.AdRewardCount(), SaveGameManager.Tokens);
		Assert.True(GUIPiece.Get<GUIPiece_VideoReward>().IsShowing);
	}

	[Theory]
	[InlineData("on", false, 1)]
	[InlineData("off", false, 0)]
	[InlineData("on", true, 0)]
	public void ARunEndsWithAnInterstitialUnlessSwitchedOffOrAdsRemovedAndTheDoubleCoinVideoPaysTheRunAgain(string channelSwitch, bool removeAd, int interstitials)
	{
		Yodo1U3dUtils.ConfigParams["SHOWADEND_Yodo1"] = channelSwitch;
		Session session;
		try
		{
			session = StartRun();
		}
		finally
		{
			Yodo1U3dUtils.ConfigParams.Remove("SHOWADEND_Yodo1");
		}
		SaveGameManager.RemoveAd = removeAd;
		int shown = Yodo1U3dAdvert.InterstitialsShown;
		EndRun(session);
		Assert.Equal(shown + interstitials, Yodo1U3dAdvert.InterstitialsShown);

		// The coins the run picked up (how many depends on the world), paid once more by the video.
		SaveGameManager.CurrentMissionTotalCoins = 120;
		int coins = SaveGameManager.Coins;
		session.Execute("click rewardButton");
		session.Execute("wait 1");
		Assert.Equal(coins + 120, SaveGameManager.Coins);
		// Once: the reward panel hides with its button.
		Assert.Equal("no button rewardButton\n", session.Execute("click rewardButton"));
	}

	[Fact]
	public void TheLuckyVideoStartsTheNextRunWithABoost()
	{
		try
		{
			// The title's go offers the video before the run as well; skipping it starts the run.
			Session session = TestGame.StartAtTitle();
			Yodo1U3dUtils.ConfigParams["SWITCH_OPEN_LUCKYVIEW"] = "on";
			UICamera.HostClick(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
			session.Execute("wait 1");
			Assert.True(GUIPiece.Get<GUIPiece_Yodo1Video>().IsShowing);
			UICamera.HostClick(GUIPiece.Get<GUIPiece_Yodo1Video>().skipButton.gameObject);
			Assert.True(session.WaitForScreen("GUIScreen_Game"));
			MissionManager.Instance.UnlockAllMainMission();
			EndRun(session);
			session.Execute("click submitButton");
			session.Execute("click restartButton");
			session.Execute("wait 1");
			Assert.True(GUIPiece.Get<GUIPiece_Yodo1Video>().IsShowing);

			session.Execute("click watchButton");
			Assert.NotEqual(GUIPiece_Yodo1Video.Buffer.None, GUIPiece.Get<GUIPiece_Yodo1Video>().CurrentBuffer);
			Assert.True(session.WaitForScreen("GUIScreen_Game"));
		}
		finally
		{
			Yodo1U3dUtils.ConfigParams.Remove("SWITCH_OPEN_LUCKYVIEW");
		}
	}

	[Fact]
	public void AReplayIsRecordedPreviewedAndDiscardedOnThePhotoScreen()
	{
		Session session = StartRun();
		// The controller's photo button opens the photo screen this way.
		TrickShotManager.Instance.TakePauseTrickShot();
		Assert.True(session.WaitForScreen("GUIScreen_GamePhoto"));

		session.Execute("click takeVideoButton");
		session.Execute("wait 2");
		Assert.True(ReplayManager.Instance.IsRecording());
		Assert.Equal(1f, Time.timeScale);
		session.Execute("click stopVideoButton");
		session.Execute("wait 1");
		Assert.False(ReplayManager.Instance.IsRecording());
		Assert.True(session.WaitForScreen("GUIScreen_Game"));

		string previewError = null;
		System.Action<string> onPreview = error => previewError = error;
		ReplayManager.PreviewRecordingFinished += onPreview;
		ReplayManager.Instance.PreviewRecording();
		ReplayManager.PreviewRecordingFinished -= onPreview;
		Assert.Equal("No test recording to preview", previewError);
	}

	[Fact]
	public void APhotoFromTheRunIsSharedThroughTheSdk()
	{
		Session session = StartRun();
		int shares = Yodo1U3dUtils.Shares.Count;
		TrickShotManager.Instance.TakePauseTrickShot();
		Assert.True(session.WaitForScreen("GUIScreen_GamePhoto"));

		session.Execute("click takePhotoButton");
		session.Execute("wait 1");
		session.Execute("click shareButton");
		session.Execute("wait 2");
		Assert.Equal(shares + 1, Yodo1U3dUtils.Shares.Count);
		Assert.Equal("photo_1", Yodo1U3dUtils.Shares[shares].Image);
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
	}

	[Fact]
	public void AnUnpaidGiftPackIsRefusedAndRestoreAnswers()
	{
		Session session = TestGame.StartAtTitle();
		int coins = SaveGameManager.Coins;
		bool restored = false;
		StoreManager.Instance.OnRestoreTransactionsSucceeded += () => restored = true;

		session.Execute("click button_QGiftBag");
		session.Execute("wait 1");
		session.Execute("click BuyButton");
		session.Execute("wait 1");
		Assert.True(GUIPiece.Get<GUIPiece_Tip>().IsShowing);
		Assert.Equal(GUIUtils.GetTermTranslation("GIFT_FAIL"), GUIPiece.Get<GUIPiece_Tip>().titleLabel.text);
		Assert.Equal(coins, SaveGameManager.Coins);

		StoreManager.Instance.RestoreTransactions();
		Assert.True(restored);
	}

	[Theory]
	[InlineData("news://latest", typeof(GUIScreen_HubNews))]
	[InlineData("support://general", typeof(GUIScreen_HubSupport))]
	[InlineData("shop://Item_Scarf_Red", typeof(GUIScreen_HubShop))]
	[InlineData("event://Mission_Event_1", typeof(GUIScreen_HubEventMissions))]
	public void ADeepLinkOpensItsScreen(string url, System.Type screen)
	{
		Session session = TestGame.StartAtTitle();

		session.Execute("open " + url);
		session.Execute("wait 2");
		Assert.IsType(screen, GUIScreenManager.CurrentScreen);
	}

	[Fact]
	public void ARedeemCodeGrantsItsRewardsOnce()
	{
		Session session = TestGame.StartAtTitle();
		GUIScreen_Title.CdKey cdKey = GUIScreen.Get<GUIScreen_Title>().cdKey;
		int coins = SaveGameManager.Coins;
		int tokens = SaveGameManager.Tokens;
		// The redeem service issues no code; the test issues one.
		Yodo1U3dUtils.ConfigParams["ActivationCode.WELCOME"] = "coin:500,token:10";

		session.Execute("click settingsButton");
		session.Execute("wait 1");
		session.Execute("click cdKey.button");
		session.Execute("wait 1");
		session.Execute("click cdKey.cdkeyLabel");
		session.Execute("type WELCOME");
		session.Execute("click cdKey.cdKeySureButton");
		session.Execute("wait 1");
		Assert.Equal(coins + 500, SaveGameManager.Coins);
		Assert.Equal(tokens + 10, SaveGameManager.Tokens);
		Assert.True(cdKey.cdkeySureTransiton.IsShowing);

		session.Execute("click cdKey.cdKeySureButton");
		session.Execute("wait 1");
		Assert.Equal(coins + 500, SaveGameManager.Coins);
		Assert.True(cdKey.cdKeyErrorTransition.IsShowing);
		Assert.Equal("code already used", cdKey.errorLabel.text);
	}

	[Fact]
	public void KTPlayRewardsGrantCoinsAndTokens()
	{
		Session session = TestGame.StartAtTitle();
		int coins = SaveGameManager.Coins;
		int tokens = SaveGameManager.Tokens;

		KTPlay.HostDispatchRewards(new KTPlayRewardsItem { typeId = "coins", value = 300 }, new KTPlayRewardsItem { typeId = "tokens", value = 4 });
		session.Execute("wait 1");
		Assert.Equal(coins + 300, SaveGameManager.Coins);
		Assert.Equal(tokens + 4, SaveGameManager.Tokens);
	}
}

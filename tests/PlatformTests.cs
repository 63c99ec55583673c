/*
 * The platform's jobs through the boot scene and the vendor SDK stand-ins: the KTPlay login's nickname, the title's
 * video reward, purchases and restore, analytics, deep links, KTPlay rewards, notifications; then the refusal paths
 * (an unpaid purchase, no video available, ads removed).
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class PlatformTests
{
	[Fact]
	public void TheKTPlayLoginGivesThePlayerANickname()
	{
		TestGame.StartAtTitle();

		Assert.Equal(KTAccountManager.CurrentAccount.nickname, OnlineManager.Instance.PlayerName);
		Assert.False(string.IsNullOrEmpty(OnlineManager.Instance.PlayerName));
	}

	[Fact]
	public void TheTitlesVideoButtonGrantsCoinsOnce()
	{
		Session session = TestGame.StartAtTitle();
		int coins = SaveGameManager.Coins;

		session.Execute("click button_videoAd");
		session.Execute("wait 1");
		Assert.Equal(coins + Yodo1SDKManager.instance.AdRewardCount(), SaveGameManager.Coins);
		// The next video waits for the interval to pass.
		session.Execute("click button_videoAd");
		Assert.Equal(coins + Yodo1SDKManager.instance.AdRewardCount(), SaveGameManager.Coins);
	}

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

	[Fact]
	public void ARevivalVideoBringsTheDeadPlayerBack()
	{
		Session session = TestGame.StartAtTitle();
		UICamera.HostClick(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
		Assert.True(session.WaitForScreen("GUIScreen_Game"));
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
	public void AnInterstitialShowsUntilAdsAreRemoved()
	{
		TestGame.StartAtTitle();
		int shown = Yodo1U3dAdvert.InterstitialsShown;

		Yodo1SDKManager.showInterstitialAd();
		Assert.Equal(shown + 1, Yodo1U3dAdvert.InterstitialsShown);
		SaveGameManager.RemoveAd = true;
		Yodo1SDKManager.showInterstitialAd();
		Assert.Equal(shown + 1, Yodo1U3dAdvert.InterstitialsShown);
	}

	[Fact]
	public void AnUnpaidPurchaseFailsAndRestoreAnswers()
	{
		Session session = TestGame.StartAtTitle();
		int coins = SaveGameManager.Coins;
		string failure = null;
		bool restored = false;
		StoreManager.Instance.OnPurchaseProductFailed += reason => failure = reason;
		StoreManager.Instance.OnRestoreTransactionsSucceeded += () => restored = true;

		StoreManager.Instance.PurchaseProduct(ItemManager.Instance.GetItem("Item_Product_CoinPack1").ProductID);
		session.Execute("wait 1");
		Assert.Equal("fail", failure);
		Assert.Equal(coins, SaveGameManager.Coins);

		StoreManager.Instance.RestoreTransactions();
		Assert.True(restored);
	}

	[Fact]
	public void AnalyticsEventsReachTheStandIn()
	{
		Session session = TestGame.StartAtTitle();
		Yodo1U3dAnalytics.Events.Clear();

		session.Execute("click shopButton");
		session.Execute("wait 1");
		Assert.Contains(Yodo1U3dAnalytics.Events, e => e.name == "CLICK_TITLE_SHOP");
	}

	[Theory]
	[InlineData("news://latest", typeof(GUIScreen_HubNews))]
	[InlineData("support://general", typeof(GUIScreen_HubSupport))]
	[InlineData("shop://Item_Scarf_Red", typeof(GUIScreen_HubShop))]
	[InlineData("event://Mission_Event_1", typeof(GUIScreen_HubEventMissions))]
	public void ADeepLinkOpensItsScreen(string url, System.Type screen)
	{
		Session session = TestGame.StartAtTitle();

		DeepLink.CreateFromUrl(url).Open();
		session.Execute("wait 2");
		Assert.IsType(screen, GUIScreenManager.CurrentScreen);
	}

	[Fact]
	public void ANotificationsLinkOpensFromTheTitle()
	{
		Session session = TestGame.StartAtTitle();

		GoogleCloudMessagingManager.HostReceiveNotification(new System.Collections.Generic.Dictionary<string, object> { { "url", "support://general" } });
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_HubSupport>(GUIScreenManager.CurrentScreen);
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

	[Fact]
	public void NotificationsAreCancelledAtStartAndTheGcmIdGoesWithLogin()
	{
		int cancelled = EtceteraAndroid.CancelAllCount;
		TestGame.StartAtTitle();

		Assert.True(EtceteraAndroid.CancelAllCount > cancelled);
		Hashtable login = new Hashtable();
		NotificationManager.AppendDeviceData(login);
		Assert.StartsWith("gcm-", (string)login["gcm_id"]);
	}
}

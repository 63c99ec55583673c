/*
 * The online account's jobs against the game server's stand-in, through the boot scene: login with the player and
 * config, profile updates, events opened and played for tokens, leaderboards, friends,
 * news, support tickets, a save brought to another device through the link and save conflicts, and the cached events
 * with the server down; then OnlineClient's and OnlineManager's rules (the session cookie, the
 * stale cache fallback, the request back-off).
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using OnlineServer;

public class OnlineTests
{
	/// <summary>An address on this machine where nothing answers.</summary>
	static string DeadAddress()
	{
		System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	static bool Until(Session session, Func<bool> condition, float seconds = 10f)
	{
		// Real time passes too, for the server's replies.
		for (float t = 0f; t < seconds && !condition(); t += 0.1f)
		{
			System.Threading.Thread.Sleep(20);
			session.Wait(0.1f);
		}
		return condition();
	}

	static Session LoggedIn()
	{
		Session session = TestGame.StartAtTitle();
		Assert.True(Until(session, () => OnlineManager.Instance.IsLoggedIn && OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));
		return session;
	}

	/// <summary>Queues a task as the game does and runs frames until it finishes.</summary>
	static T Run<T>(Session session, T task) where T : OnlineTask
	{
		OnlineManager.Instance.AddTask(task);
		Assert.True(Until(session, () => task.Status == OnlineTaskStatus.Finished));
		return task;
	}

	[Fact]
	public void LoginAppliesThePlayerAndTheConfig()
	{
		LoggedIn();

		Assert.StartsWith("p", OnlineManager.Instance.Player.id);
		Assert.True(OnlineManager.Instance.GetConfigFlag("events_enabled"));
		Item scarf = ItemManager.Instance.GetItem("Item_Scarf_Red");
		Assert.Equal(200, scarf.BaseCoinCost);
		Assert.Equal(150, scarf.CoinCost);
	}

	[Fact]
	public void AProfileUpdateReachesTheServer()
	{
		Session session = LoggedIn();

		// A new name and the coins go up with the next save upload.
		OnlineManager.Instance.PlayerName = "Snowy";
		SaveGameManager.AddCoins(38);
		SaveGameManager.Synchronise();
		Assert.True(Until(session, () => OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));
		OnlineTask_LookupFriendsById lookup = Run(session, new OnlineTask_LookupFriendsById(new System.Collections.Generic.List<string> { OnlineManager.Instance.Player.id }));
		Assert.Equal("Snowy", lookup.FriendPlayers.Single().name);
		Assert.Equal(38, lookup.FriendPlayers.Single().coins);
	}

	[Fact]
	public void EventMissionsOpenAndClosePerTheServer()
	{
		Session session = LoggedIn();

		MissionManager.Instance.LoadEvents();
		Assert.True(Until(session, () => MissionManager.Instance.Events.Count == 2));
		// The data file's two events take turns: one is open while the other waits.
		OnlineEvent open = MissionManager.Instance.Events.Single(e => e.IsOpen);
		OnlineEvent closed = MissionManager.Instance.Events.Single(e => !e.IsOpen);
		Assert.True(open.HoursUntilClose > 0 && closed.HoursUntilOpen > 0);
		Assert.StartsWith("Mission_Event_", open.Mission.MissionId);

		// A score sent for it shows on its leaderboards tab, the server's board of all players.
		SaveGameManager.AddLeaderboardEntry(open.Id, SaveGameManager.GenerateLeaderboardEntry("", "me", 4321, Difficulty.Easy, ""));
		GameManager.Instance.SubmitHighScores();
		Assert.True(Until(session, () => OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));
		Assert.True(((SaveGameLeaderboardEntry)SaveGameManager.GetLeaderboard(open.Id).GetEntry(0)).IsSubmitted);
		SaveGameManager.AddTokens(5);
		int tokens = SaveGameManager.Tokens;
		session.Execute("open event://" + open.Id);
		Assert.True(session.WaitForScreen("GUIScreen_HubEventMissions"));
		Assert.True(Until(session, () => GUIScreen.Get<GUIScreen_HubEventMissions>().goButtonTransition.IsShowing));
		session.Execute("click leaderboardsTab.button");
		UILabel entries = GUIScreen.Get<GUIScreen_HubEventMissions>().leaderboardsTab.leaderboardRef.GetInstance<GUILeaderboard>().entriesLabel;
		OnlineLeaderboard global = LeaderboardManager.Instance.GetLeaderboardGroup(open.Id).GetOnlineLeaderboard(LeaderboardScope.Global, null);
		Assert.True(Until(session, () => global.EntryCount > 0 && entries.text.StartsWith("1. " + global.GetEntry(0).PlayerName + " 4321")));

		// The open one is played for its tokens.
		session.Execute("click goButton");
		Assert.True(Until(session, () => Mission.Instance.MissionId == open.Id && Mission.Instance.IsRunningOrStopped));
		Assert.Equal(tokens - open.Mission.tokensToPlay, SaveGameManager.Tokens);
	}

	[Fact]
	public void LinkedAccountsFindTheirFriends()
	{
		string friendAccount = "acc-" + Guid.NewGuid().ToString("N");
		Session session = LoggedIn();
		PlayerPrefs.SetString("account_test_id_Test", friendAccount);
		session.Execute("click toggleButton");
		Assert.True(Until(session, () => OnlineAccount.Instances.Single().IsLinked));
		string friend = OnlineManager.Instance.Player.id;

		session = LoggedIn();
		((OnlineAccount_Test)OnlineAccount.Instances.Single()).fakeFriendIds.Add(friendAccount);
		PlayerPrefs.SetString("account_test_id_Test", "acc-" + Guid.NewGuid().ToString("N"));
		session.Execute("click toggleButton");
		Assert.True(Until(session, () => OnlineManager.Instance.FriendPlayers.Exists(p => p.id == friend)));
	}

	[Fact]
	public void WithTheServerDownTheCachedEventsStandIn()
	{
		Session session = LoggedIn();
		string dataPath = Application.persistentDataPath;
		MissionManager.Instance.LoadEvents();
		Assert.True(Until(session, () => MissionManager.Instance.Events.Count == 2));

		// The start's server setting names a port where nothing answers.
		string server = Environment.GetEnvironmentVariable("SKI_SERVER");
		Environment.SetEnvironmentVariable("SKI_SERVER", DeadAddress());
		try
		{
			session = TestGame.Start(dataPath);
			MissionManager.Instance.LoadEvents();
			Assert.True(Until(session, () => MissionManager.Instance.Events.Count == 2));
			Assert.False(OnlineManager.Instance.IsLoggedIn);
		}
		finally
		{
			Environment.SetEnvironmentVariable("SKI_SERVER", server);
		}
	}

	[Fact]
	public void ALostSessionCookieLogsInAgain()
	{
		Session session = LoggedIn();

		bool loggedOut = false;
		OnlineManager.Instance.LoggedOut += () => loggedOut = true;
		bool loggedInWhenLoggedOut = true;
		OnlineManager.Instance.LoggedOut += () => loggedInWhenLoggedOut = OnlineManager.Instance.IsLoggedIn;
		OnlineClient.Instance.DebugResetCookie();
		Run(session, new OnlineTask_UpdateDevice());
		Assert.True(loggedOut);
		Assert.False(loggedInWhenLoggedOut);
		Assert.True(Until(session, () => OnlineManager.Instance.IsLoggedIn && OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));
		Assert.Equal(OnlineClient.Result.OK, Run(session, new OnlineTask_UpdateDevice()).LastResult);
	}

	[Fact]
	public void AFailedRequestFallsBackToTheStaleCache()
	{
		Session session = LoggedIn();
		OnlineClient.Instance.cacheSettings.Find(c => c.relativeUrlPath == "/news/combined").cacheDuration = 0.5f;
		OnlineClient.Instance.ClearCache();
		object news = null;
		OnlineClient.Instance.Get("/news/combined", (result, data, headers) => news = data);
		Assert.True(Until(session, () => news != null));
		session.Wait(1f);

		OnlineClient.Instance.serverAddress = DeadAddress();
		OnlineClient.Result stale = OnlineClient.Result.InProgress;
		object staleNews = null;
		OnlineClient.Instance.Get("/news/combined", (result, data, headers) => { stale = result; staleNews = data; });
		Assert.True(Until(session, () => stale != OnlineClient.Result.InProgress));
		Assert.Equal(OnlineClient.Result.OK, stale);
		Assert.Same(news, staleNews);

		// A POST to the same URL is another request: it gets its own error, not the GET's stale copy.
		OnlineClient.Result posted = OnlineClient.Result.InProgress;
		object postedData = null;
		OnlineClient.Instance.Post("/news/combined", new System.Collections.Hashtable { { "lb_id", "x" } }, (result, data, headers) => { posted = result; postedData = data; });
		Assert.True(Until(session, () => posted != OnlineClient.Result.InProgress));
		Assert.NotEqual(OnlineClient.Result.OK, posted);
		Assert.Null(postedData);
	}

	[Fact]
	public void MaintenanceBlocksRequestsForAMinute()
	{
		Session session = LoggedIn();

		GameServer.Maintenance = true;
		Assert.Equal(OnlineClient.Result.Maintenance, Run(session, new OnlineTask_ServerStatus()).LastResult);
		GameServer.Maintenance = false;
		Assert.Equal(OnlineClient.Result.Maintenance, OnlineManager.Instance.BlockRequestsReason);
		Assert.Equal(OnlineClient.Result.ServerBlocked, Run(session, new OnlineTask_ServerStatus()).LastResult);
		session.Wait(60f);
		Assert.Equal(OnlineClient.Result.OK, Run(session, new OnlineTask_ServerStatus()).LastResult);
	}

	[Fact]
	public void TheNewsScreenListsTheServersItemsAndRemembersTheSeenOnes()
	{
		Session session = LoggedIn();
		Assert.True(Until(session, () => GUIScreen_HubNews.NewNewsCount == 3));

		DeepLink.CreateFromUrl("news://").Open();
		Assert.True(session.WaitForScreen("GUIScreen_HubNews"));
		Assert.True(Until(session, () => GUIScreen.Get<GUIScreen_HubNews>().newsItemList.ElementCount == 3));
		string screen = session.Execute("screen");
		Assert.Contains("Welcome to the slopes", screen);
		Assert.Contains("Need help?", screen);
		// Seen: the title counts no new items any more.
		session.Execute("back");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		Assert.Equal(0, GUIScreen_HubNews.NewNewsCount);
	}

	[Fact]
	public void ASupportTicketIsSentAndAnErrorReplyShown()
	{
		// The news item's link opens the support screen.
		Session session = LoggedIn();
		DeepLink.CreateFromUrl("news://").Open();
		GUIElementList newsList = GUIScreen.Get<GUIScreen_HubNews>().newsItemList;
		Assert.True(Until(session, () => newsList.ElementCount == 3));
		UICamera.HostClick(newsList.FindElement<GUIElement_HubNewsItem>(n => n.NewsItem.Id == "n3").linkButton.gameObject);
		Assert.True(session.WaitForScreen("GUIScreen_HubSupport"));
		GUIScreen_HubSupport support = GUIScreen.Get<GUIScreen_HubSupport>();
		session.Wait(1f);
		session.Execute("click bug");
		session.Wait(1f);
		// Nothing typed: nothing to send.
		session.Execute("click sendButton");
		Assert.True(support.composeTransition.IsShowing);
		session.Execute("type The lift is stuck");
		session.Execute("click sendButton");
		Assert.True(Until(session, () => support.sentTransition.IsShowing));
		Assert.Equal("The lift is stuck", (string)GameServer.SupportTickets.Last()["body"]);
		Assert.Equal("bug", (string)GameServer.SupportTickets.Last()["category"]);
		Assert.True(session.WaitForScreen("GUIScreen_HubNews"));

		DeepLink.CreateFromUrl("support://").Open();
		Assert.True(session.WaitForScreen("GUIScreen_HubSupport"));
		session.Wait(1f);
		session.Execute("click general");
		session.Wait(1f);
		session.Execute("type Hello");
		GameServer.Maintenance = true;
		try
		{
			session.Execute("click sendButton");
			Assert.True(Until(session, () => support.failedTransition.IsShowing));
		}
		finally
		{
			GameServer.Maintenance = false;
		}
		Assert.Equal("ONLINE_ERROR_MAINTENANCE", support.failedReasonLabel.text);
	}

	[Fact]
	public void ALinkedAccountBringsItsSaveToAnotherDeviceThroughBothConflicts()
	{
		string account = "acc-" + Guid.NewGuid().ToString("N");
		Session session = LoggedIn();
		string first = OnlineManager.Instance.Player.id;
		PlayerPrefs.SetString("account_test_id_Test", account);
		session.Execute("click toggleButton");
		Assert.True(Until(session, () => OnlineAccount.Instances.Single().IsLinked));
		SaveGameManager.AddLeaderboardEntry("Mission_Main_PenguinPeaks", SaveGameManager.GenerateLeaderboardEntry("", "me", 777, Difficulty.Easy, ""));
		SaveGameManager.Synchronise();
		Assert.True(Until(session, () => OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));

		// Another device: another player with its own save, until the same account links there.
		session = LoggedIn();
		Assert.NotEqual(first, OnlineManager.Instance.Player.id);
		PlayerPrefs.SetString("account_test_id_Test", account);
		session.Execute("click toggleButton");
		Assert.True(session.WaitForScreen("GUIScreen_AccountLinkConflict"));
		session.Execute("click otherPlayerButton");
		Assert.True(Until(session, () => GUIScreenManager.CurrentScreen is GUIScreen_SaveGameConflict));
		Assert.True(Until(session, () => SaveGameManager.CurrentSaveGame.Id == first));
		Assert.Equal(first, OnlineManager.Instance.Player.id);
		Assert.Equal(777, SaveGameManager.GetLeaderboard("Mission_Main_PenguinPeaks").GetEntry(0).Score);
	}
}

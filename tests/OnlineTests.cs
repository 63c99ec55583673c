/*
 * The online account's jobs against the game server's stand-in, through the boot scene: login with the player and
 * config, server status with device and profile updates, events, leaderboards, save upload and download through
 * the account link's conflict, friends, and the cached events with the server down; then OnlineClient's and
 * OnlineManager's rules (error header mapping, the session cookie, the stale cache fallback, the request back-off).
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using OnlineServer;

public class OnlineTests : IDisposable
{
	// The server the start brings up in this process, on the default address.
	const string ServerAddress = "http://127.0.0.1:8420/";

	public OnlineTests()
	{
		Environment.SetEnvironmentVariable("SKI_SERVER", ServerAddress);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("SKI_SERVER", null);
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
		// One scene load a process in the game: the accounts of the last test's scene are gone.
		OnlineAccount.Instances.Clear();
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
	public void DeviceAndProfileUpdatesReachTheServer()
	{
		Session session = LoggedIn();

		Assert.Equal(OnlineClient.Result.OK, Run(session, new OnlineTask_ServerStatus()).LastResult);
		Assert.Equal(OnlineClient.Result.OK, Run(session, new OnlineTask_UpdateDevice()).LastResult);
		OnlineManager.Instance.PlayerName = "Snowy";
		OnlineTask_UpdateProfile update = Run(session, new OnlineTask_UpdateProfile());
		Assert.Equal("Snowy", update.UpdatedPlayer.name);
		OnlineTask_LookupFriendsById lookup = Run(session, new OnlineTask_LookupFriendsById(new System.Collections.Generic.List<string> { OnlineManager.Instance.Player.id }));
		Assert.Equal("Snowy", lookup.FriendPlayers.Single().name);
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
	}

	[Fact]
	public void ASubmittedScoreShowsOnTheGlobalAndFriendsBoards()
	{
		Session session = LoggedIn();
		string playerId = OnlineManager.Instance.Player.id;

		SaveGameManager.AddLeaderboardEntry("Mission_Main_PenguinPeaks", SaveGameManager.GenerateLeaderboardEntry("", "me", 4321, Difficulty.Easy, ""));
		SaveGameManager.Synchronise();
		Assert.True(Until(session, () => OnlineManager.Instance.CurrentTask == null && OnlineManager.Instance.QueuedTasks.Count == 0));
		LeaderboardGroup group = LeaderboardManager.Instance.GetLeaderboardGroup("Mission_Main_PenguinPeaks");
		foreach (LeaderboardScope scope in new[] { LeaderboardScope.Global, LeaderboardScope.Friends })
		{
			OnlineLeaderboard board = group.GetOnlineLeaderboard(scope, null);
			Assert.True(Until(session, () => board.IsLoaded));
			Assert.Equal(4321, board.FindEntry(e => e.PlayerId == playerId).Score);
		}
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
		Environment.SetEnvironmentVariable("SKI_SERVER", "http://127.0.0.1:8421/");
		try
		{
			session = TestGame.Start(dataPath);
			MissionManager.Instance.LoadEvents();
			Assert.True(Until(session, () => MissionManager.Instance.Events.Count == 2));
			Assert.False(OnlineManager.Instance.IsLoggedIn);
		}
		finally
		{
			Environment.SetEnvironmentVariable("SKI_SERVER", ServerAddress);
		}
	}

	[Fact]
	public void ErrorReasonHeadersMapToResults()
	{
		Session session = LoggedIn();

		Assert.Equal(OnlineClient.Result.LeaderboardNotFound, Run(session, new OnlineTask_LoadLeaderboard("", LeaderboardScope.Global, "/scores/list/global?lb_id=")).LastResult);
		Assert.Equal(OnlineClient.Result.DataConflict, Run(session, new OnlineTask_UploadSaveGame("stale-token")).LastResult);
	}

	[Fact]
	public void ALostSessionCookieLogsInAgain()
	{
		Session session = LoggedIn();

		bool loggedOut = false;
		OnlineManager.Instance.LoggedOut += () => loggedOut = true;
		OnlineClient.Instance.DebugResetCookie();
		Run(session, new OnlineTask_UpdateDevice());
		Assert.True(loggedOut);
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

		OnlineClient.Instance.serverAddress = "http://127.0.0.1:8421";
		OnlineClient.Result stale = OnlineClient.Result.InProgress;
		object staleNews = null;
		OnlineClient.Instance.Get("/news/combined", (result, data, headers) => { stale = result; staleNews = data; });
		Assert.True(Until(session, () => stale != OnlineClient.Result.InProgress));
		Assert.Equal(OnlineClient.Result.OK, stale);
		Assert.Same(news, staleNews);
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
}

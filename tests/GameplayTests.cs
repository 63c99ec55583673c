/*
 * The gameplay jobs, through the boot scene and the typed commands: a run starts from the title's mission and
 * the skier skis down the streamed terrain, taps jump, a full turn in the air is a backflip, a crash tumbles and
 * breaks the combo, touching a mount rides it until it tires, a reindeer leads followers, an updraft lifts a glider, collectables are picked
 * up, a trick shot is photographed, scenery triggers act, pylons zap for the zap challenges, a skier lands on a rope for a line slide and grinds along it, ice freezes, a boulder tumbles the skier and the storm breaks it, the threat kills, tokens revive, and a run from the title ends when the storm catches up.
 */
using System;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Boots, starts the title's mission as its GO button does and waits until the skier is on the slope; the
	/// mission's threat and the world's spawns are taken away so that only the test's own steps act on the skier. The
	/// mission's challenges that match completed are done before the run, so that the others are the ones it plays.
	/// </summary>
	static Session StartRun(Predicate<Challenge> completed = null)
	{
		Session session = TestGame.Start();
		session.Wait(1f);
		if (completed != null)
		{
			Mission.Instance.challenges.FindAll(completed).ForEach(c => c.ForceComplete());
		}
		Mission.Instance.Begin();
		for (int i = 0; i < 100 && !(Player.Instance && Player.Instance.Actor.OnGround); i++)
		{
			session.Wait(0.1f);
		}
		Assert.IsType<Player_Skier>(Player.Instance);
		if (Threat.Instance)
		{
			UnityEngine.Object.Destroy(Threat.Instance.gameObject);
		}
		SpawnManager.GetInstance(SpawnLayer.Game).enabled = false;
		CollectableManager.Instance.enabled = false;
		return session;
	}

	/// <summary>Spawns a copy of the scene's prefab named name on the player.</summary>
	static GameObject SpawnOnPlayer(Session session, string name)
	{
		GameObject prefab = session.Scene.PrefabRoot.transform.Find(name).gameObject;
		return Pool.Spawn(prefab, Player.Instance.transform.position, Quaternion.identity);
	}

	[Fact]
	public void ARunFromTheTitleEndsWhenTheStormCatchesUpAndIsSaved()
	{
		Session session = TestGame.StartAtTitle();
		UICamera.HostClick(GUIPiece.Get<GUIPiece_CommonGoButton>().button.gameObject);
		Assert.True(session.WaitForScreen("GUIScreen_Game"));
		Mission mission = Mission.Instance;
		int tricks = 0;
		Action<Player, Player.Trick, bool> onTrick = (p, trick, success) => tricks += success ? 1 : 0;
		Player.TrickFinished += onTrick;
		session.Execute("wait 2");
		session.Execute("press 400 300");
		session.Execute("wait 0.3");
		session.Execute("release 700 300");
		session.Execute("wait 1");
		Player.TrickFinished -= onTrick;
		Assert.Equal(1, tricks);

		for (int i = 0; i < 150 && mission.IsRunning; i++)
		{
			session.Execute("wait 1");
		}
		Assert.True(mission.IsStopped);
		session.Execute("wait 2");
		Assert.Contains("GUIScreen_GameOver", session.Execute("screen"));
		int coins = SaveGameManager.Coins;
		int distance = Mathf.FloorToInt(mission.CurrentDistance);
		Assert.Equal(SaveGameManager.CurrentMissionTotalCoins, coins);
		// A new player's game over offers next once the run is submitted: the rank screen, then home. A challenge
		// done in the run (the world's hazards may tumble the skier twice) brings the tutorial of challenges first.
		session.Execute("click submitButton");
		session.Execute("click nextButtonTransition/nextButton");
		Assert.True(session.WaitForScreen("GUIScreen_Rank"));
		session.Execute("click continueButton");
		if (session.WaitForScreen("GUIScreen_Tutorials"))
		{
			session.Execute("click closeButton");
		}
		Assert.True(session.WaitForScreen("GUIScreen_Title"));

		TestGame.Start(Application.persistentDataPath);
		Assert.Equal(coins, SaveGameManager.Coins);
		Assert.Equal(distance, SaveGameManager.GetBestDistance(mission.MissionId));
		Assert.True(SaveGameManager.GetChallengeValue("Challenge_PenguinPeaks_Travel") > 0);
		Assert.Equal(1, CommentManager.Instance.Runs);
	}

	[Fact]
	public void SkierSlidesDownhillOverStreamedTerrain()
	{
		Session session = StartRun();
		Vector3 start = Player.Instance.transform.position;
		session.Wait(5f);
		Assert.True(Player.Instance.transform.position.x > start.x + 50f);
		Assert.True(Player.Instance.transform.position.y < start.y);
		Assert.True(Mission.Instance.CurrentDistance > 50f);
		Assert.True(Terrain.Instance.GetMaxBoundsX() > Player.Instance.transform.position.x + 100f);
	}

	[Fact]
	public void TapJumpsOffTheGround()
	{
		Session session = StartRun();
		session.Wait(1f);
		int takeOffs = 0;
		Action<Player> onLeftGround = p => takeOffs++;
		Player.LeftGround += onLeftGround;
		session.Execute("tap");
		session.Wait(0.3f);
		Player.LeftGround -= onLeftGround;
		Assert.True(takeOffs > 0);
		Assert.True(Player.Instance.Actor.HeightAboveGround > 0.5f);
	}

	[Fact]
	public void HoldingForAFullTurnScoresABackflipOnLanding()
	{
		Session session = StartRun();
		int backflips = 0;
		string scored = null;
		Action<Player> onBackflipped = p => backflips++;
		StuntManager.OnPointsAddedDelegate onPoints = (points, combo, description, ignited) => scored = description;
		Player.Backflipped += onBackflipped;
		StuntManager.Instance.PointsAdded += onPoints;
		session.Execute("press");
		for (int i = 0; i < 150 && backflips == 0; i++)
		{
			session.Wait(EngineHost.FrameTime);
		}
		session.Execute("release");
		Assert.Null(scored);
		for (int i = 0; i < 150 && scored == null; i++)
		{
			session.Wait(EngineHost.FrameTime);
		}
		Player.Backflipped -= onBackflipped;
		StuntManager.Instance.PointsAdded -= onPoints;
		Assert.Equal(1, backflips);
		Assert.Equal("Backflip!", scored);
		Assert.True(Player.Instance.Actor.OnGround);
		Assert.IsType<Player_Skier>(Player.Instance);
		int score = Mission.Instance.Score;
		session.Wait(2f);
		Assert.True(Mission.Instance.Score >= score + 250 * 2);
	}

	[Fact]
	public void UpsideDownLandingTumblesAndBreaksTheCombo()
	{
		Session session = StartRun();
		StuntManager.Instance.Combo = 3;
		Player.Instance.Actor.ApplyJumpImpulse(new Vector2(0f, 15f));
		session.Wait(EngineHost.FrameTime);
		// Held upside down until it lands.
		for (int i = 0; i < 150 && Player.Instance is Player_Skier; i++)
		{
			Player.Instance.Actor.Rotation = 180f;
			session.Wait(EngineHost.FrameTime);
		}
		Assert.True(Player.Instance is Player_Tumble || Player.Instance is Player_Piledrive);
		Assert.Equal(0, StuntManager.Instance.Combo);
	}

	[Fact]
	public void TouchingAMountRidesItAndItTiresAfterItsDelay()
	{
		Session session = StartRun();
		Player skier = Player.Instance;
		Player dismounted = null;
		Action<Player, Player> onDismounted = (previous, current) => dismounted = previous;
		Player.Dismounted += onDismounted;
		SpawnAhead(session, "Mount_Penguin", 60f);
		for (int i = 0; i < 50 && Player.Instance == skier; i++)
		{
			session.Wait(0.1f);
		}
		Assert.Equal("penguin", Player.Instance.category);
		Assert.False(skier.gameObject.activeSelf);
		Player penguin = Player.Instance;
		((Player_Mounted)penguin).autoDismountSettings.delay = 1f;
		session.Wait(1.5f);
		Player.Dismounted -= onDismounted;
		Assert.Same(penguin, dismounted);
	}

	[Fact]
	public void AReindeerLeaderGathersFollowersAndScoresThem()
	{
		Session session = StartRun();
		string scored = null;
		StuntManager.OnPointsAddedDelegate onPoints = (points, combo, description, ignited) => scored = description;
		StuntManager.Instance.PointsAdded += onPoints;
		SpawnOnPlayer(session, "Follower_Reindeer");
		session.Wait(0.5f);
		Assert.Null(scored);

		SpawnAhead(session, "Mount_Reindeer", 30f);
		for (int i = 0; i < 50 && Player.Instance.category != "reindeer"; i++)
		{
			session.Wait(0.1f);
		}
		SpawnOnPlayer(session, "Follower_Reindeer");
		session.Wait(0.5f);
		StuntManager.Instance.PointsAdded -= onPoints;
		Assert.Single(Player.Instance.Followers);
		Assert.Equal("Dasher!", scored);
	}

	[Fact]
	public void AnUpdraftLiftsAGliderFlyingThroughIt()
	{
		Session session = StartRun();
		SpawnAhead(session, "Mount_Glider", 60f);
		for (int i = 0; i < 50 && Player.Instance.category != "glider"; i++)
		{
			session.Wait(0.1f);
		}
		session.Wait(1.5f);
		Assert.True(Player.Instance.Actor.Velocity.y < 1f);
		float climb = 0f;
		SpawnOnPlayer(session, "Updraft").transform.position += new Vector3(8f, 0f, 0f);
		for (int i = 0; i < 30; i++)
		{
			session.Wait(EngineHost.FrameTime);
			climb = Mathf.Max(climb, Player.Instance.Actor.Velocity.y);
		}
		Assert.True(climb > 5f);
	}

	[Fact]
	public void CoinsAndTokensAreCollectedOnceIntoTheRun()
	{
		Session session = StartRun();
		int collected = 0;
		int coins = SaveGameManager.CurrentMissionTotalCoins;
		Action<Player, Collectable> onCollect = (p, c) => collected++;
		Collectable.OnPlayerCollect += onCollect;
		GameObject coin = SpawnOnPlayer(session, "Coin");
		SpawnOnPlayer(session, "Token");
		session.Wait(0.5f);
		Collectable.OnPlayerCollect -= onCollect;
		Assert.Equal(2, collected);
		Assert.False(coin.activeSelf);
		Assert.Equal(coins + 1, SaveGameManager.CurrentMissionTotalCoins);
		Assert.Equal(1, SaveGameManager.CurrentMissionTotalTokens);
	}

	/// <summary>Spawns a copy of the scene's prefab named name on the ground dx ahead of the player.</summary>
	static void SpawnAhead(Session session, string name, float dx)
	{
		float posX = Player.Instance.transform.position.x + dx;
		float height = 0f;
		PhysicsManager.Instance.GetGroundHeight(posX, ref height);
		Pool.Spawn(session.Scene.PrefabRoot.transform.Find(name).gameObject, new Vector3(posX, height, 0f), Quaternion.identity);
	}

	[Fact]
	public void CoalsBurnAndBoostPadsIgniteTheSkier()
	{
		Session session = StartRun();
		int burns = 0;
		Action<Player> onBurned = p => burns++;
		Player.Burned += onBurned;
		SpawnAhead(session, "BurnCoals", 30f);
		session.Wait(2f);
		Player.Burned -= onBurned;
		Assert.Equal(1, burns);

		session = StartRun();
		SpawnAhead(session, "BoostPad", 30f);
		session.Wait(2f);
		Assert.Equal(FlamePowerup.Level.Yellow, Player.Instance.IgnitionLevel);
	}

	[Fact]
	public void PylonsZapThePassingSkierForTheZapChallenges()
	{
		Session session = StartRun(c => !(c is Challenge_ZapCount || c is Challenge_ZapTime));
		for (int i = 0; i < 2; i++)
		{
			SpawnAhead(session, "Pylon", 30f);
			session.Wait(4f);
		}
		Assert.Equal(2, SaveGameManager.GetChallengeValue("Challenge_PenguinPeaks_ZapCount"));
		Assert.Equal(2, SaveGameManager.GetChallengeValue("Challenge_PenguinPeaks_ZapTime"));
	}

	[Fact]
	public void ATrickAfterATrickShotPickupIsPhotographedAndScored()
	{
		Session session = StartRun();
		session.Wait(1f);
		int photos = 0;
		string scored = null;
		Action<int, bool> onPhoto = (id, automatic) => photos++;
		StuntManager.OnPointsAddedDelegate onPoints = (points, combo, description, ignited) => scored = scored ?? (points == 1000 ? description : null);
		TrickShotManager.PhotoTaken += onPhoto;
		StuntManager.Instance.PointsAdded += onPoints;
		SpawnOnPlayer(session, "TrickShot");
		session.Execute("press 400 300");
		session.Wait(0.3f);
		session.Execute("release 700 300");
		bool photographed = false;
		for (int i = 0; i < 40; i++)
		{
			session.Wait(0.1f);
			photographed |= GUIScreenManager.CurrentScreen is GUIScreen_GamePhoto;
		}
		TrickShotManager.PhotoTaken -= onPhoto;
		StuntManager.Instance.PointsAdded -= onPoints;
		Assert.True(photographed);
		Assert.Equal(1, photos);
		Assert.Equal("Trick shot!", scored);
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1f, Time.timeScale);

		// Pausing while time slows for the shot drops the shot and gives back full time on resume.
		SpawnOnPlayer(session, "TrickShot");
		for (int i = 0; i < 100 && TrickShotManager.Instance.CurrentState != TrickShotManager.State.Entering; i++)
		{
			session.Wait(EngineHost.FrameTime);
		}
		session.Wait(0.1f);
		session.Execute("back");
		session.Execute("wait 1");
		session.Execute("back");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SceneryTriggersSlowTimeSpinAndToppleForTheRightPlayer()
	{
		Session session = StartRun();
		SpawnOnPlayer(session, "SlowMotionGap");
		session.Wait(EngineHost.FrameTime);
		Assert.True(Time.timeScale < 0.5f);
		for (int i = 0; i < 50 && Time.timeScale < 1f; i++)
		{
			session.Wait(0.1f);
		}
		Assert.Equal(1f, Time.timeScale);

		int effects = 0;
		Action<Player, EffectTrigger> onEffect = (p, trigger) => effects++;
		EffectTrigger.OnPlayerTriggerEffect += onEffect;
		SpawnAhead(session, "Windmill", 20f);
		session.Wait(2f);
		EffectTrigger.OnPlayerTriggerEffect -= onEffect;
		Assert.Equal(1, effects);

		// A skier passes the tower; a snowball knocks it down.
		int toppled = 0;
		DestroyTrigger.TriggeredDelegate onToppled = (p, trigger) => toppled++;
		DestroyTrigger.Triggered += onToppled;
		SpawnAhead(session, "Tower", 20f);
		session.Wait(2f);
		Assert.Equal(0, toppled);
		SpawnOnPlayer(session, "Hazard_Snowball");
		session.Wait(0.2f);
		Assert.IsType<Player_Snowball>(Player.Instance);
		SpawnAhead(session, "Tower", 20f);
		session.Wait(2f);
		DestroyTrigger.Triggered -= onToppled;
		Assert.Equal(1, toppled);
	}

	[Fact]
	public void APoleHangsARopeToThePoleBehindItThatTheSkierLandsOnForALineSlideAndGrindsAlong()
	{
		Session session = StartRun();
		// Two poles at one height, so that the second is within the first's reach on a slope of any steepness.
		SpawnParams poles = SpawnManager.GetInstance(SpawnLayer.Game).spawnParams.Find(p => p.category == "rope");
		float height = 0f;
		PhysicsManager.Instance.GetGroundHeight(Player.Instance.transform.position.x + 20f, ref height);
		foreach (float dx in new[] { 20f, 60f })
		{
			Pool.Spawn(poles.prefab, new Vector3(Player.Instance.transform.position.x + dx, height + poles.heightAboveGround, 0f), Quaternion.identity);
		}
		session.Wait(EngineHost.FrameTime);
		Rope rope = Assert.Single(UnityEngine.Object.FindObjectsOfType<Rope>());
		Assert.Equal(40f, rope.TotalWidth, 1);

		CommentManager.Instance.GetComponentInChildren<Comment_LineSlide>().chance = 1f;
		Player.Instance.GetComponent<Rigidbody2D>().position = rope.CalculateAttachmentPosition(0.3f) + new Vector3(0f, 2f, 0f);
		session.Wait(1f);
		Assert.True(Player.Instance.Actor.OnGround && Player.Instance.transform.position.y > height);
		string screen = session.Execute("screen");
		Assert.Contains("Line slide!", screen);
		Assert.Contains(GUIUtils.GetTermTranslation("COMMENT_LINE_SLIDE"), screen);

		// Leaving the rope scores the grind.
		for (float started = Time.time; !screen.Contains("Grind!") && Time.time < started + 5f; screen = session.Execute("screen"))
		{
			session.Wait(0.2f);
		}
		Assert.Contains("Grind!", screen);
	}

	[Fact]
	public void IceFreezesTheSkierIntoAnIceCube()
	{
		Session session = StartRun();
		session.Wait(1.5f);
		SpawnOnPlayer(session, "Hazard_Ice");
		session.Wait(0.2f);
		Assert.IsType<Player_IceCube>(Player.Instance);
	}

	[Fact]
	public void ABoulderTumblesTheSkierIntoItsDebrisAndTheStormBreaksTheNext()
	{
		Session session = StartRun();
		session.Wait(1f);
		GameObject boulder = SpawnOnPlayer(session, "Hazard_Boulder");
		session.Wait(0.2f);
		Assert.IsType<Player_Tumble>(Player.Instance);
		Assert.False(boulder.GetComponent<Collider2D>().enabled);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<TimedDestroy>(), effect => effect.name.StartsWith("BoulderDebris"));

		boulder = Pool.Spawn(session.Scene.PrefabRoot.transform.Find("Hazard_Boulder").gameObject, Player.Instance.transform.position - new Vector3(30f, 0f, 0f), Quaternion.identity);
		Location.Instance.SpawnThreat(boulder.transform.position.x + 10f);
		session.Wait(0.1f);
		Assert.False(boulder.GetComponent<Collider2D>().enabled);
		Assert.Equal(2, Array.FindAll(UnityEngine.Object.FindObjectsOfType<TimedDestroy>(), effect => effect.name.StartsWith("BoulderDebris")).Length);
	}

	[Fact]
	public void TheCommentatorHintsToJumpOnceAfterHalfAMinuteOnTheGround()
	{
		Session session = StartRun();
		float started = Time.time;
		string screen = "", hint = GUIUtils.GetTermTranslation("COMMENT_TAP_TO_JUMP");
		while (!screen.Contains(hint) && Time.time < started + 40f)
		{
			session.Wait(0.5f);
			screen = session.Execute("screen");
		}
		Assert.Contains(hint, screen);
		Assert.True(Time.time > started + 25f);
		session.Wait(5f);
		Assert.DoesNotContain(hint, session.Execute("screen"));

		// Shown once: the next run starts with the hint switched off.
		MissionManager.Instance.Load();
		session.Wait(1f);
		Mission.Instance.Begin();
		for (int i = 0; i < 80; i++)
		{
			session.Wait(0.5f);
			Assert.DoesNotContain(hint, session.Execute("screen"));
		}
	}

	[Fact]
	public void ThreatCatchingThePlayerKillsIt()
	{
		Session session = StartRun();
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		session.Wait(0.5f);
		Assert.IsType<Player_Dead>(Player.Instance);
		session.Wait(1f);
		Assert.Contains("GUIScreen_GameDead", session.Execute("screen"));
	}

	[Fact]
	public void TokensOnTheDeadScreenReviveThePlayerWithASecondChance()
	{
		Session session = StartRun();
		SaveGameManager.AddTokens(10);
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		session.Wait(1f);
		GUIScreen_GameDead dead = GUIScreen.Get<GUIScreen_GameDead>();
		Assert.Same(dead, GUIScreenManager.CurrentScreen);
		UICamera.HostClick(dead.tokenBooster.button.gameObject);
		session.Wait(0.5f);
		Assert.Equal(5, SaveGameManager.Tokens);
		Assert.IsType<Player_SecondChance>(Player.Instance);
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);

		session.Wait(17f);
		Assert.True(Mission.Instance.IsRunning);
		Assert.False(Player.Instance is Player_SecondChance || Player.Instance is Player_Dead);
	}
}

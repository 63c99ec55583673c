/*
 * The gameplay jobs, through the boot scene and the typed commands: a run starts from the title's mission and
 * the skier skis down the streamed terrain, taps jump, a full turn in the air is a backflip, a crash tumbles and
 * breaks the combo, touching a mount rides it until it tires, collectables are picked up, ice freezes, and the
 * threat kills.
 */
using System;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Boots, starts the title's mission as its GO button does and waits until the skier is on the slope; the
	/// mission's threat is taken away so that only the test's own steps act on the skier.
	/// </summary>
	static Session StartRun()
	{
		Session session = TestGame.Start();
		session.Wait(1f);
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
		return session;
	}

	/// <summary>Spawns a copy of the scene's prefab named name on the player.</summary>
	static GameObject SpawnOnPlayer(Session session, string name)
	{
		GameObject prefab = session.Scene.PrefabRoot.transform.Find(name).gameObject;
		return Pool.Spawn(prefab, Player.Instance.transform.position, Quaternion.identity);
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
	public void FullTurnInTheAirIsABackflip()
	{
		Session session = StartRun();
		int backflips = 0;
		Action<Player> onBackflipped = p => backflips++;
		Player.Backflipped += onBackflipped;
		Player.Instance.Actor.ApplyJumpImpulse(new Vector2(10f, 25f));
		session.Wait(EngineHost.FrameTime);
		for (int i = 0; i < 14; i++)
		{
			Player.Instance.Actor.Rotation += 30f;
			session.Wait(EngineHost.FrameTime);
		}
		Player.Backflipped -= onBackflipped;
		Assert.Equal(1, backflips);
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
		float posX = skier.transform.position.x + 60f;
		float height = 0f;
		PhysicsManager.Instance.GetGroundHeight(posX, ref height);
		GameObject prefab = session.Scene.PrefabRoot.transform.Find("Mount_Penguin").gameObject;
		Pool.Spawn(prefab, new Vector3(posX, height, 0f), Quaternion.identity);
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
	public void CoinIsCollectedOnce()
	{
		Session session = StartRun();
		int collected = 0;
		Action<Player, Collectable> onCollect = (p, c) => collected++;
		Collectable.OnPlayerCollect += onCollect;
		GameObject coin = SpawnOnPlayer(session, "Coin");
		session.Wait(0.5f);
		Collectable.OnPlayerCollect -= onCollect;
		Assert.Equal(1, collected);
		Assert.False(coin.activeSelf);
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
	public void ThreatCatchingThePlayerKillsIt()
	{
		Session session = StartRun();
		Location.Instance.SpawnThreat(Player.Instance.transform.position.x + 10f);
		session.Wait(0.5f);
		Assert.IsType<Player_Dead>(Player.Instance);
		session.Wait(1f);
		Assert.Contains("GUIScreen_GameDead", session.Execute("screen"));
	}
}

/*
 * Starts the game for a test as the start does, on a fresh data folder, and waits for what the player waits for.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	public static Session Start(string dataPath = null)
	{
		EngineHost.ResetScene();
		// The accounts list is static: a boot starts with none of the earlier boots' accounts.
		OnlineAccount.Instances.Clear();
		Settings settings = Settings.FromEnvironment();
		settings.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "ski-test-" + Guid.NewGuid().ToString("N"));
		Session session = new Session(settings);
		// The login's reply configures items and missions; a test starts once it is in, not at whatever frame
		// the server's answer happens to arrive.
		for (int i = 0; i < 300 && !OnlineManager.Instance.IsLoggedIn; ++i)
		{
			System.Threading.Thread.Sleep(10);
			session.Wait(0.05f);
		}
		// The same world each time: the engine seeds its generator from the clock.
		UnityEngine.Random.InitState(1);
		return session;
	}

	/// <summary>Runs frames until the named screen is on top and takes input (at most a minute of game time).</summary>
	public static bool WaitForScreen(this Session session, string screen)
	{
		for (int i = 0; i < 600; ++i)
		{
			if (GUIScreenManager.CurrentScreen != null && GUIScreenManager.CurrentScreen.GetType().Name == screen && !GUIScreenManager.IsBlocked)
			{
				return true;
			}
			session.Wait(0.1f);
		}
		return false;
	}

	/// <summary>Boots, leaves the first-time tutorial for the title screen and closes the novice award it shows.</summary>
	public static Session StartAtTitle()
	{
		Session session = Start();
		session.WaitForScreen("GUIScreen_Tutorials");
		session.Execute("click closeButton");
		session.WaitForScreen("GUIScreen_Title");
		session.Wait(1f);
		if (GUIPiece.Get<GUIPiece_NoviceAward>().IsShowing)
		{
			session.Execute("back");
			session.Wait(1f);
		}
		return session;
	}
}

/*
 * Starts the game for a test as the start does, on a fresh data folder.
 */
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	public static Session Start()
	{
		EngineHost.ResetScene();
		Settings settings = Settings.FromEnvironment();
		settings.DataPath = Path.Combine(Path.GetTempPath(), "ski-test-" + System.Guid.NewGuid().ToString("N"));
		return new Session(settings);
	}
}

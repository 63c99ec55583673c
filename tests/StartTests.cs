/*
 * The program ends: the typed quit tells the game's scripts (OnApplicationQuit) and stops the player loop.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void QuitTellsTheScriptsAndStopsTheFrames()
	{
		Session session = TestGame.Start();
		session.Execute("wait 0.5");

		session.Execute("quit");
		int frame = Time.frameCount;
		session.Execute("wait 1");

		Assert.True(session.Quit);
		Assert.True(GameManager.HasApplicationQuit);
		Assert.Equal(frame, Time.frameCount);
	}
}

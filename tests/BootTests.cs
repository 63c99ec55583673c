/*
 * The program starts: the boot scene is built through the start's own code, GameManager.Awake instantiates its
 * manager prefabs, the frames advance, and the screens lead from the title load through the first-time tutorial to
 * the title, from which the hub screens open and the back key returns.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootInstantiatesTheManagersAndReachesTheTitle()
	{
		Session session = TestGame.Start();
		Assert.Same(session.Scene.GameManager, GameManager.Instance);
		foreach (GameObject prefab in session.Scene.ManagerPrefabs)
		{
			Assert.NotNull(GameObject.Find(prefab.name));
		}
		Assert.True(session.WaitForScreen("GUIScreen_Tutorials"));
		Assert.Contains("screens: GUIScreen_Tutorials, GUIScreen_TitleLoad", session.Execute("screen"));

		session.Execute("click closeButton");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
		Assert.True(GameManager.Instance.Initialising == false);
	}

	[Theory]
	[InlineData("shopButton", "GUIScreen_HubShop")]
	[InlineData("locationButton", "GUIScreen_HubMainMissions")]
	public void HubScreensOpenFromTheTitleAndBackReturns(string button, string screen)
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click " + button);
		Assert.True(session.WaitForScreen(screen));

		session.Execute("back");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
	}
}

/*
 * The program starts: the boot scene is built through the start's own code, GameManager.Awake instantiates its
 * manager prefabs, the frames advance, and the title load screen hands on to the first-time tutorial.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootInstantiatesTheManagersAndOpensTheFirstScreens()
	{
		Session session = TestGame.Start();
		Assert.Same(session.Scene.GameManager, GameManager.Instance);
		foreach (GameObject prefab in session.Scene.ManagerPrefabs)
		{
			Assert.NotNull(GameObject.Find(prefab.name));
		}
		Assert.True(session.WaitForScreen("GUIScreen_Tutorials"));
		Assert.Contains("screens: GUIScreen_Tutorials, GUIScreen_TitleLoad", session.Execute("screen"));
		Assert.False(GameManager.Instance.Initialising);
	}
}

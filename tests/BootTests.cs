/*
 * The program starts: the boot scene is built through the start's own code, GameManager.Awake instantiates its
 * manager prefabs and the frames advance.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootInstantiatesTheManagersAndRunsFrames()
	{
		Session session = TestGame.Start();
		int frame = Time.frameCount;
		session.Execute("wait 1");

		Assert.Same(session.Scene.GameManager, GameManager.Instance);
		foreach (GameObject prefab in session.Scene.ManagerPrefabs)
		{
			Assert.NotNull(GameObject.Find(prefab.name));
		}
		Assert.True(Time.frameCount >= frame + 30);
	}
}

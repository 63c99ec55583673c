/*
 * The GUI's jobs through the boot scene and the typed commands: boot reaches the title, and the screen stack's rules
 * the screens rest on (back reaches showing pieces before the top screen, pop returns to the screen below, input is
 * blocked while a screen transition runs).
 */
using UnityEngine;
using Xunit;

public class GuiTests
{
	/// <summary>Boots and answers the tutorials the title load screen pushes, as a player would.</summary>
	static Session StartAtTitle()
	{
		Session session = TestGame.Start();
		for (int i = 0; i < 20 && !(GUIScreenManager.CurrentScreen is GUIScreen_Title); ++i)
		{
			session.Execute("wait 0.5");
			if (GUIScreenManager.CurrentScreen is GUIScreen_Tutorials)
			{
				session.Execute("click closeButton");
			}
		}
		return session;
	}

	[Fact]
	public void BootReachesTheTitle()
	{
		Session session = StartAtTitle();

		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1, GUIScreenManager.ScreenCount);
		Assert.Contains("screens: GUIScreen_Title", session.Screen());
	}

	[Fact]
	public void BackClosesAShowingPieceBeforeThePushedScreenThenPopsIt()
	{
		Session session = StartAtTitle();
		GUIScreen_GamePause pause = GUIScreen.Get<GUIScreen_GamePause>();
		Assert.True(GUIScreenManager.PushScreen(pause));
		Assert.False(GUIScreenManager.PushScreen(pause));
		GUIPiece_Reward reward = GUIPiece.Get<GUIPiece_Reward>();
		reward.Show();
		session.Execute("wait 0.1");
		Assert.True(reward.IsShowing, "showing");
		string st = ""; for (int i = 0; i < GUIScreenManager.ScreenCount; ++i) st += GUIScreenManager.GetScreen(i).name + ":" + GUIScreenManager.GetScreen(i).IsTransitioning + "/" + GUIScreenManager.GetScreen(i).transitions.Length + (GUIScreenManager.GetScreen(i).transitions.Length > 0 ? GUIScreenManager.GetScreen(i).transitions[0].name + GUIScreenManager.GetScreen(i).transitions[0].IsShown + GUIScreenManager.GetScreen(i).transitions[0].gameObject.activeInHierarchy + GUIScreenManager.GetScreen(i).transitions[0].showDuration + GUIScreenManager.GetScreen(i).transitions[0].enabled : "") + " ";
		Assert.False(GUIScreenManager.IsBlocked, "blocked " + st);

		session.Execute("back");
		session.Execute("wait 0.1");
		Assert.False(reward.IsShowing);
		Assert.Same(pause, GUIScreenManager.CurrentScreen);

		session.Execute("back");
		session.Execute("wait 0.1");
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.False(pause.IsOpen);
		Assert.False(pause.gameObject.activeSelf);
	}

	[Fact]
	public void InputIsBlockedWhileAScreenTransitionRuns()
	{
		Session session = StartAtTitle();
		GUIScreen_GamePause pause = GUIScreen.Get<GUIScreen_GamePause>();
		GameObject content = new GameObject("content");
		content.transform.parent = pause.transform;
		GUITransition transition = content.AddComponent<GUITransition>();
		transition.showScale = 1f;
		transition.hideScale = 0f;
		pause.transitions = new GUITransition[] { transition };

		GUIScreenManager.PushScreen(pause);
		session.Execute("wait 0.1");
		Assert.True(GUIScreenManager.IsBlocked);
		session.Execute("back");
		session.Execute("click resumeButton");
		Assert.Same(pause, GUIScreenManager.CurrentScreen);

		session.Execute("wait 1");
		Assert.False(GUIScreenManager.IsBlocked);
		session.Execute("click resumeButton");
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
	}
}

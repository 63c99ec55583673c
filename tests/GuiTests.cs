/*
 * The GUI's jobs through the boot scene and the typed commands: boot reaches the title, hub screens open from it and
 * back returns, Go starts the run and back pauses and resumes it; then the screen stack's rules the screens rest on
 * (back reaches showing pieces before the top screen, pop returns to the screen below, input is blocked while a
 * screen transition runs).
 */
using UnityEngine;
using Xunit;

public class GuiTests
{
	[Fact]
	public void BootReachesTheTitle()
	{
		Session session = TestGame.StartAtTitle();

		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1, GUIScreenManager.ScreenCount);
		Assert.Contains("screens: GUIScreen_Title", session.Screen());
	}

	[Theory]
	[InlineData("shopButton", typeof(GUIScreen_HubShop))]
	[InlineData("locationButton", typeof(GUIScreen_HubMainMissions))]
	[InlineData("profileButton photosButton", typeof(GUIScreen_HubPhotos))]
	public void AHubScreenOpensFromTheTitleAndBackReturns(string buttons, System.Type screen)
	{
		Session session = TestGame.StartAtTitle();

		foreach (string button in buttons.Split(' '))
		{
			session.Execute("click " + button);
			session.Execute("wait 1");
		}
		session.Execute("wait 1");
		Assert.IsType(screen, GUIScreenManager.CurrentScreen);
		Assert.IsType<GUIScreen_HubScreenTransition>(GUIScreenManager.GetScreen(1));
		Assert.IsType<GUIScreen_Hub>(GUIScreenManager.GetScreen(2));
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.GetScreen(3));

		session.Execute("back");
		session.Execute("wait 2");
		Assert.IsType<GUIScreen_Hub>(GUIScreenManager.CurrentScreen);
		session.Execute("back");
		session.Execute("wait 2");
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1, GUIScreenManager.ScreenCount);
	}

	[Theory]
	[InlineData("info.tutorialsButton", typeof(GUIScreen_Tutorials))]
	[InlineData("info.supportButton", typeof(GUIScreen_HubSupport))]
	public void TheSettingsPanelOpensByAClickAndItsInfoButtonsPushTheirScreens(string button, System.Type screen)
	{
		Session session = TestGame.StartAtTitle();
		GUIScreen_Title title = GUIScreen.Get<GUIScreen_Title>();

		session.Execute("click settingsButton");
		session.Execute("wait 1");
		Assert.True(title.settingsExpandedTransitions[0].IsShown);
		session.Execute("click info.button");
		session.Execute("wait 1");
		Assert.True(title.info.transition.IsShown);
		session.Execute("click " + button);
		session.Execute("wait 2");
		Assert.IsType(screen, GUIScreenManager.CurrentScreen);

		session.Execute("back");
		session.Execute("wait 2");
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1, GUIScreenManager.ScreenCount);
		Assert.True(title.info.transition.IsShowing);
		session.Execute("back");
		session.Execute("wait 1");
		Assert.False(title.info.transition.IsShowing);
		Assert.True(title.settingsExpandedTransitions[0].IsShowing);
		session.Execute("click settingsButton");
		Assert.False(title.settingsExpandedTransitions[0].IsShowing);
	}

	[Fact]
	public void TheCreditsRunEndsOnTheCreditsScreenWithItsRemarkAndHomeReturnsToTheTitle()
	{
		Session session = TestGame.StartAtTitle();

		session.Execute("click settingsButton");
		session.Execute("wait 1");
		session.Execute("click info.button");
		session.Execute("wait 1");
		session.Execute("click info.creditsButton");
		Assert.True(session.WaitForScreen("GUIScreen_GameCredits"));
		string intro = "messageLabel: " + GUIUtils.GetTermTranslation("introComments");
		for (int i = 0; i < 100 && !session.Screen().Contains(intro); i++)
		{
			session.Wait(0.1f);
		}
		Assert.Contains(intro, session.Screen());

		session.Execute("click homeButton");
		Assert.True(session.WaitForScreen("GUIScreen_Title"));
	}

	[Fact]
	public void TheLanguagePanelSwitchesTermsAndFontsAndTheGeneralPanelTheMusic()
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click settingsButton");
		session.Execute("wait 1");
		Assert.Equal("购买金币", GUIUtils.GetTermTranslation("BUY_COINS"));
		Assert.NotNull(LocManager.Instance.fontReferences.title.replacement);

		session.Execute("click languages.button");
		session.Execute("wait 1");
		session.Execute("click languages.English");
		session.Execute("wait 1");
		Assert.Equal("Buy coins", GUIUtils.GetTermTranslation("BUY_COINS"));
		Assert.Null(LocManager.Instance.fontReferences.title.replacement);

		session.Execute("click generalSettings.button");
		session.Execute("wait 1");
		Assert.True(GUIScreen.Get<GUIScreen_Title>().generalSettings.musicButton.IsSelected);
		session.Execute("click generalSettings.musicButton");
		Assert.False(SoundManager.Instance.MusicEnabled);
		session.Execute("click generalSettings.musicButton");
		Assert.True(SoundManager.Instance.MusicEnabled);
	}

	[Fact]
	public void TheProfilesVersusPanelChangesThePlayersNameAndAvatar()
	{
		Session session = TestGame.StartAtTitle();
		session.Execute("click profileButton");
		session.Execute("wait 1");
		session.Execute("click versus.button");
		session.Execute("wait 1");

		session.Execute("click versus.playerName/avatarButton");
		Assert.Equal("Item_Avatar_Default", OnlineManager.Instance.PlayerAvatar);

		session.Execute("click versus.playerName/nameInput");
		session.Execute("type Ann");
		session.Execute("back");
		Assert.Equal("Ann", OnlineManager.Instance.PlayerName);
		Assert.True(GUIScreen.Get<GUIScreen_Title>().versus.transition.IsShowing);
		session.Execute("back");
		Assert.False(GUIScreen.Get<GUIScreen_Title>().versus.transition.IsShowing);

		// One name, kept by the quit's pause.
		session.Execute("quit");
		TestGame.Start(Application.persistentDataPath);
		Assert.Equal("Ann", OnlineManager.Instance.PlayerName);
		Assert.Equal("Ann", SaveGameManager.LocalPlayerName);
	}

	[Fact]
	public void TheChallengePanelListsTheMissionsChallengesAndItsNextMedal()
	{
		Session session = TestGame.StartAtTitle();

		session.Execute("click challengeButton");
		session.Execute("wait 1");
		session.Execute("click challenges.button");
		session.Execute("wait 1");

		GUIElementList list = GUIScreen.Get<GUIScreen_Title>().challenges.challengeList;
		Assert.Equal(Mission.Instance.GenerateChallengeList().Count + 1, list.ElementCount);
		Assert.Same(Mission.Instance.GetNextTargetMedal(), list.GetElementAt<GUIElement_HubChallenge>(list.ElementCount - 1).Objective);
	}

	[Fact]
	public void GoStartsTheRunAndBackPausesAndResumesItOnceThePauseScreenHasOpened()
	{
		Session session = TestGame.StartAtTitle();

		session.Execute("click GUIPiece_CommonGoButton/button");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_GameLoad>(GUIScreenManager.CurrentScreen);
		session.Execute("wait 5");
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);

		session.Execute("back");
		// Input is blocked while the pause screen's transition runs.
		Assert.True(GUIScreenManager.IsBlocked);
		session.Execute("back");
		session.Execute("click resumeButton");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_GamePause>(GUIScreenManager.CurrentScreen);
		Assert.Equal(0f, Time.timeScale);

		session.Execute("back");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
		Assert.Equal(1, GUIScreenManager.ScreenCount);
	}

	[Fact]
	public void BackClosesAShowingPieceBeforeThePushedScreenThenPopsIt()
	{
		Session session = TestGame.StartAtTitle();
		GUIScreen_GamePause pause = GUIScreen.Get<GUIScreen_GamePause>();
		Assert.True(GUIScreenManager.PushScreen(pause));
		Assert.False(GUIScreenManager.PushScreen(pause));
		GUIPiece_Reward reward = GUIPiece.Get<GUIPiece_Reward>();
		reward.Show();
		session.Execute("wait 1");
		Assert.False(GUIScreenManager.IsBlocked);

		session.Execute("back");
		session.Execute("wait 0.1");
		Assert.False(reward.IsShowing);
		Assert.Same(pause, GUIScreenManager.CurrentScreen);

		session.Execute("back");
		session.Execute("wait 1");
		Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		Assert.False(pause.IsOpen);
		Assert.False(pause.gameObject.activeSelf);
	}
}

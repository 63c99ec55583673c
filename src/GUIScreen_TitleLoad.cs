/*
 * Runs the title-loading screen, deciding each frame which screen follows it. While nothing is
 * transitioning and a location exists, OnUpdate walks a fixed priority chain: auto-start mission,
 * account-link conflict, save conflict, new tutorials, rank, rating, delayed hub, then plain
 * title. OnOpening resets the timer and both flags, so a later ShowAndTranisitionToHub must set
 * its flag afterwards. InternalShouldOpenOnRestart tests most of the same conditions, plus an
 * unseen-credits check, to say whether a restart should reopen this screen.
 */
using System;
using UnityEngine;

public class GUIScreen_TitleLoad : GUIScreen
{
    public const string CreditsShownForStarsKey = "credits_shown_for_stars";
    
    private bool m_loadMissionAfterFadeIn = false;
    private bool m_shouldAutomaticallyOpenHub = false;
    private float m_transitionTimer = 0.0f;

    public float tutorialShowDelay = 3.0f;
    public float autoShowHubDelay = 1.0f;

    public bool ShouldOpenOnRestart()
    {
        return InternalShouldOpenOnRestart();
    }

    public void ShowAndTranisitionToHub()
    {
        // The flag is set after the screen switch because OnOpening clears it.
        GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
        m_shouldAutomaticallyOpenHub = true;
    }
    
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // The camera sits at the mission start and borrows the title screen's settings, so it
        // matches the title screen's camera settings.
        currentTarget.pos = Mission.Instance.StartPos;
        currentTarget.ApplySettings(Get<GUIScreen_Title>().cameraTargetSettings);

        return true;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        //if we are connected and in game then don't show the title, show the net game points piece instead, 
        if (Singleton<NetClient>.Instance.IsConnected && Singleton<NetClient>.Instance.ClientBlackboard.IsInGame)
        {
            // While in a networked game, the points piece replaces the title.
            GUIPiece.Get<GUIPiece_GameNetPoints>().Show(string.Empty);
            Title.Hide();
        }
        else
        {
            Title.Show(true);
        }

        // Flag intro seen
        if(PlayerPrefs.GetInt("has_shown_intro") != 0)
        {
            GUIScreen.Get<GUIScreen_Tutorials>().HasShownIntro = true;
        }

        m_transitionTimer = 0.0f;
        m_loadMissionAfterFadeIn = false;
        m_shouldAutomaticallyOpenHub = false;
        
        // The login piece shows only when the SDK reports support, no social login is active, and
        // the guest preference is 0 or absent.
        if (Yodo1SDKManager.isSupportWechat() && !Yodo1SDKManager.instance.isQQorWechatLogin() && PlayerPrefs.GetInt("guestLogin") == 0){
            GUIPiece.Get<GUIPiece_wechatLogin>().Show(string.Empty);
        }
    }

    public override void OnClosing()
    {
        base.OnClosing();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!IsTransitioning && Location.Instance)
        {
            UpdateTransitionToNextScreen();
        }
    }
    
    private bool InternalShouldOpenOnRestart()
    {
        return Mission.Instance.StartAutomatically 
            || GUIScreen.Get<GUIScreen_Tutorials>().HasNewTutorials
            || !GUIScreen_Rank.CanSkipScreen()
            || GUIScreen_Rating.ShouldShow
            || (ChallengeManager.Instance.HasAllStars && SaveGameManager.GetProperty(CreditsShownForStarsKey) < ChallengeManager.Instance.TotalMaxStars);
    }

	/// <summary>
	/// Only the first listed substring whose counter is still at most 20 is counted, so a counter
	/// peaks at 21: going from 20 to 21 sends an event ending in "_COUNT_21", and later calls skip
	/// it.
	/// </summary>
	private void LogEvent(){
		if (Singleton<MissionManager>.Instance.CurrentMainMission != null) {
			string missionname = Singleton<MissionManager>.Instance.CurrentMainMission.name;
			if (missionname.Contains ("PenguinPeaks") && SaveGameManager.PenguinPeaksCount <= 20) {
				SaveGameManager.PenguinPeaksCount ++;
				Yodo1SDKManager.EventWithSwitchScreenAndType ((missionname.ToUpper ()) + "_COUNT_" + SaveGameManager.PenguinPeaksCount, Yodo1SDKManager.EventKind.NONE, string.Empty);
			} else if (missionname.Contains ("JurassicLark") && SaveGameManager.JurassicLarkCount <= 20) {
				SaveGameManager.JurassicLarkCount ++;
				Yodo1SDKManager.EventWithSwitchScreenAndType ((missionname.ToUpper ()) + "_COUNT_" + SaveGameManager.JurassicLarkCount, Yodo1SDKManager.EventKind.NONE, string.Empty);
			} else if (missionname.Contains ("TwisterCanyon") && SaveGameManager.TwisterCanyonCount <= 20) {
				SaveGameManager.TwisterCanyonCount ++;
				Yodo1SDKManager.EventWithSwitchScreenAndType ((missionname.ToUpper ()) + "_COUNT_" + SaveGameManager.TwisterCanyonCount, Yodo1SDKManager.EventKind.NONE, string.Empty);
			} else if (missionname.Contains ("MonsterMountain") && SaveGameManager.MonsterMountainCount <= 20) {
				SaveGameManager.MonsterMountainCount ++;
				Yodo1SDKManager.EventWithSwitchScreenAndType ((missionname.ToUpper ()) + "_COUNT_" + SaveGameManager.MonsterMountainCount, Yodo1SDKManager.EventKind.NONE, string.Empty);
			} else if (missionname.Contains ("NorthPole") && SaveGameManager.NorthPoleCount <= 20) {
				SaveGameManager.NorthPoleCount ++;
				Yodo1SDKManager.EventWithSwitchScreenAndType ((missionname.ToUpper ()) + "_COUNT_" + SaveGameManager.NorthPoleCount, Yodo1SDKManager.EventKind.NONE, string.Empty);
			}
			// Saves whenever a main mission exists, even if no counter changed.
			SaveGameManager.Save();
		}
	}

    private void UpdateTransitionToNextScreen()
    {

        if (Mission.Instance.StartAutomatically)
        {
            // The first frame with the hub background showing snaps it away and starts a fade; the
            // flag stops this repeating.
            if (!m_loadMissionAfterFadeIn && GUIPiece.Get<GUIPiece_HubScreenBackground>().IsShowing)
            {
                m_loadMissionAfterFadeIn = true;
                GUIPiece.Get<GUIPiece_HubScreenBackground>().SnapHide();
                Singleton<ScreenTransitionManager>.Instance.FadeIn();
            }
            
            // Begins the mission at once if no fade was started, otherwise only after the fade
            // stops running.
            if ( !m_loadMissionAfterFadeIn || !Singleton<ScreenTransitionManager>.Instance.IsRunning)
            {
				LogEvent();
                Mission.Instance.Begin();
            }
        }
        else if(GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
        {
            // Unlike the save conflict below, this branch falls through to the final FadeIn.
            GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
        }
        else if(GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
        {
            GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
            return;
        }
        else if (GUIScreen.Get<GUIScreen_Tutorials>().HasNewTutorials)
        {
            // The timer keeps counting across frames from the reset in OnOpening; at the default 3
            // seconds, tutorials push on the first frame past 3.0.
            m_transitionTimer += Time.deltaTime;
            if (m_transitionTimer > tutorialShowDelay)
            {
                GUIScreenManager.PushScreen<GUIScreen_Tutorials>();
            }
        }
        else if (!GUIScreen_Rank.CanSkipScreen())
        {
            GUIScreen_Rank.Show();
        }
        else if (GUIScreen_Rating.ShouldShow)
        {
            GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_Rating>(), GUIScreen.Get<GUIScreen_Title>());
        }
        else if (m_shouldAutomaticallyOpenHub)
        {
            // TimeSinceOpen is measured from the screen opening, so the hub waits autoShowHubDelay
            // seconds.
            if (TimeSinceOpen >= autoShowHubDelay)
            {
                GUIScreenManager.SetScreen<GUIScreen_Title>();
            }
        }
        else
        {
            // The save is synchronised before the title screen takes over.
            SaveGameManager.Synchronise(false);
            GUIScreenManager.SetScreen<GUIScreen_Title>();
        }

        // Runs on every branch except the save-conflict one, which returns first.
        Singleton<ScreenTransitionManager>.Instance.FadeIn();
    }
}

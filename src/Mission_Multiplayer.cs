/*
 * Drives an online match from the local player's side by using the network client's blackboard as
 * the shared source of truth. Starting a match consumes a token, reports analytics and subscribes
 * to disconnect, blackboard, podium and powerup events; stopping unsubscribes, may tear down the
 * connection and picks the next screen. Each update, the hosting instance advances the server
 * blackboard's screen state. The local GUI is then synchronised to the client blackboard's state,
 * and the player is spawned once both the shared and the local load have finished. A disconnect is
 * only recorded by its event and is turned into an abort during a later update.
 */
using UnityEngine;

/// <summary>
/// Mission data to handle gameplay where the player battles against other players online.
/// </summary>
public class Mission_Multiplayer : Mission
{
    /// <summary>
    /// Seconds since mission start after which the host leaves Loading even if not every player has
    /// loaded.
    /// </summary>
    public const float MAX_LOADING_WAIT_TIME = 10.0f;

    /// <summary>
    /// Line index 0 of this bag is spoken whenever the local player pauses.
    /// </summary>
    public SpeechBag speechOnPause = null;
    
    [Header("Multiplayer")]

    public string typeDisplayName = "Challenge attack";

    public int startingPoints = 3;
    public int maxPoints = 6;
    /// <summary>
    /// Copied into TimeUntilPodium each time a match starts.
    /// </summary>
    public float showWinnerDuration = 3.5f;

    /// <summary>
    /// Set when the local load finishes or the blackboard changes; cleared only after
    /// SynchroniseScreen reports success, so a failed sync is retried on the next update.
    /// </summary>
    private bool m_synchroniseScreen = false;
    /// <summary>
    /// Stays UserInitiated unless a disconnect event arrives; OnStopMission shows an error or
    /// reconnect screen only for other reasons.
    /// </summary>
    private NetDisconnectReason m_disconnectReason = NetDisconnectReason.UserInitiated;
    /// <summary>
    /// Set by the disconnect handler; OnUpdateMission acts on it and calls Abort only once the GUI
    /// is not blocked.
    /// </summary>
    private bool m_isDisconnected = false;
    private bool m_isLocalLoadComplete = false;
    /// <summary>
    /// Guards against spawning the player more than once per match.
    /// </summary>
    private bool m_hasInvokedSpawnPlayer = false;

    public override bool HasLeaderboard
    {
        get
        {
            return false;
        }
    }

    public override bool IsMultiplayer
    {
        get
        {
            return true;
        }
    }

    public override bool EnablePowerups
    {
        get
        {
            // Checks that the blackboard exists before reading its flag, so powerups are disabled
            // while there is no blackboard.
            return Singleton<NetClient>.Instance.ClientBlackboard && Singleton<NetClient>.Instance.ClientBlackboard.EnablePowerups;
        }
    }

    public override bool ShowDistanceSigns
    {
        get
        {
            return true;
        }
    }

    public override bool ShowBestDistanceSign
    {
        get
        {
            return false;
        }
    }

    public override bool AllowRestart
    {
        get
        {
            return false;
        }
    }

    public override bool AllowPhotos
    {
        get 
        {
            return false;
        }
    }

    protected bool IsLoadingComplete
    {
        get
        {
            // Every state other than Loading counts as complete, including Pause and Podium.
            return Singleton<NetClient>.Instance.ClientBlackboard.ScreenState != BlackboardScreenState.Loading;
        }
    }

    protected bool IsLocalLoadComplete
    {
        get
        {
            return m_isLocalLoadComplete;
        }
    }

    protected float TimeUntilPodium
    {
        get;
        set;
    }

    protected override void OnStartMission()
    {
		// Consumes one token for every match start.
		SaveGameManager.RemoveTokens(1);
        Yodo1DataAnalytics.TalkingDataOnPurchase("USE_FOR_PVP", 1, 1, Yodo1DataAnalytics.CurrencyType.TOKEN);
        Yodo1SDKManager.EventWithSwitchScreenAndType("PVP_START", Yodo1SDKManager.EventKind.NONE, string.Empty);
        Yodo1DataAnalytics.TrackDplusEvent("PVP_START");

        AnalyticsManager.SendEvent("multiplayer_started",
                "id", MissionId,
                "is_host", Singleton<NetServer>.Instance.IsHosting, 
                "player_count", Singleton<NetClient>.Instance.ClientBlackboard.Players.Count,
                "comm_type", Singleton<NetClient>.Instance.CommType);

        // These subscriptions are removed in OnStopMission; without that, handlers would build up
        // across matches and fire more than once.
        Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
        Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
        // The player moves to InGame here and to Loaded in OnGameLoaded.
        Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.InGame);

        // Reset so a new match does not inherit the load, spawn or disconnect flags of the
        // previous one.
        m_isLocalLoadComplete = false;
        m_hasInvokedSpawnPlayer = false;
        m_isDisconnected = false;
        m_disconnectReason = NetDisconnectReason.UserInitiated;
        TimeUntilPodium = showWinnerDuration;

        GUIScreen.Get<GUIScreen_GameNetPodium>().FinishedShowingPodium += OnFinishedShowingPodium;

        Singleton<PowerupManager>.Instance.ClientPowerupUsed += OnClientPowerupUsed;

        GUIPiece.Get<GUIPiece_GamePowerup>().Reset();
        GUIPiece.Get<GUIPiece_GamePowerup>().Show(string.Empty);
        GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().Reset();
        GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().Show(string.Empty);

    }

    protected override void OnStopMission(StopMissionResult result)
    {
        // Reports the blackboard's player count and the end of the match to the analytics SDK
        // before teardown.
        Yodo1SDKManager.EventWithJson("PVP_PLAYER_NUMBER", Singleton<NetClient>.Instance.ClientBlackboard.Players.Count.ToString());
        Yodo1SDKManager.EventWithSwitchScreenAndType("PVP_END", Yodo1SDKManager.EventKind.NONE, string.Empty);
        Yodo1DataAnalytics.TrackDplusEvent("PVP_END");

        Singleton<NetClient>.Instance.Disconnected -= OnClientDisconnected;
        Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;

        // && binds tighter than ||, so the connection is closed either when the match finished for
        // a reason other than ConnectionLost, or whenever fewer than 1 token remains. A finish
        // after ConnectionLost with 2 tokens keeps the client and server as they are.
        if (result == Mission.StopMissionResult.Finish && m_disconnectReason != NetDisconnectReason.ConnectionLost || SaveGameManager.Tokens < 1)
        {
            Singleton<NetClient>.Instance.Disconnect();
            Singleton<NetServer>.Instance.Shutdown();
        }

        GUIScreen.Get<GUIScreen_GameNetPodium>().FinishedShowingPodium -= OnFinishedShowingPodium;

        Singleton<PowerupManager>.Instance.ClientPowerupUsed -= OnClientPowerupUsed;

        // After a non-user disconnect, ConnectionLost leads to the reconnect screen, and any other
        // reason leads to a popup whose text comes from NetManager and which continues to the
        // restart screen. Otherwise the restart screen opens over the game screen.
        if (!Singleton<NetClient>.Instance.IsConnected && m_disconnectReason != NetDisconnectReason.UserInitiated)
        {
            if (m_disconnectReason == NetDisconnectReason.ConnectionLost)
            {
                GUIScreenManager.SetScreens(
                        GUIScreen.Get<GUIScreen_GameNetReconnect>(),
                        GUIScreen.Get<GUIScreen_Game>());
            }
            else
            {
                GUIScreen_GameNetDisconnected screen = GUIScreen.Get<GUIScreen_GameNetDisconnected>();
                string title = null;
                string description = null;
                NetManager.GetNetPopupStrings(m_disconnectReason, out title, out description);
                screen.Setup(title, description, string.Empty, GUIScreen.Get<GUIScreen_GameRestart>());

                GUIScreenManager.SetScreens(
                        screen,
                        GUIScreen.Get<GUIScreen_Game>());
            }
        }
        else
        {
            GUIScreenManager.SetScreens(
                    GUIScreen.Get<GUIScreen_GameRestart>(),
                    GUIScreen.Get<GUIScreen_Game>());
        }

        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
        GUIPiece.Get<GUIPiece_GamePowerup>().Reset();
        GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().Hide();
        GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().Reset();
    }

    protected override void OnGameLoaded()
    {
        // Requests a screen sync now that local loading is done; the spawn in OnUpdateMission also
        // waits for this flag.
        m_synchroniseScreen = true;
        m_isLocalLoadComplete = true;

        Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Loaded);

        GUIPiece.Get<GUIPiece_GameNetPoints>().Show(string.Empty);
    }

    protected override void OnReadyToRestart()
    {
		// While still connected and the blackboard is in game, the match is reloaded and restarted
		// with the blackboard's mission name, and the method returns early. When connected but not
		// in game, the player is marked NotReady and falls through to leave the match.
		if (Singleton<NetClient>.Instance.IsConnected)
		{
			ClientBlackboard blackboard = Singleton<NetClient>.Instance.ClientBlackboard;
            
			if (blackboard.IsInGame)
			{
				PrepareToRestartMission();
				Location.Instance.Reload();
                Singleton<MissionManager>.Instance.StartMultiplayerMission(Singleton<NetClient>.Instance.ClientBlackboard.MissionName);
                return;
			}
			else
			{
				Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.NotReady);
			}
		}

		Singleton<MissionManager>.Instance.Load();

        // After loading, a player who is still connected goes to the versus hub; a disconnected
        // player goes to the title load screen.
        if (Singleton<NetClient>.Instance.IsConnected)
        {
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus", true, false);
        }
        else
        {
			GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
        }

		Singleton<ScreenTransitionManager>.Instance.FadeIn();
    }

    /// <summary>
    /// Runs only on the hosting instance and advances the shared screen state. Loading moves to
    /// Game when every player has loaded or when MAX_LOADING_WAIT_TIME has passed, so one player
    /// who never loads holds the others for at most 10 seconds. Game and Pause follow the
    /// blackboard's pause flag. Any other state, such as Podium, is left unchanged here.
    /// </summary>
    protected virtual void OnUpdateServer()
    {
        ServerBlackboard blackboard = Singleton<NetServer>.Instance.ServerBlackboard;

        switch (blackboard.ScreenState)
        {
            case BlackboardScreenState.Loading:
            {
                if (blackboard.IsLoadingComplete() ||
                    blackboard.GetElapsedMissionTime() >= Mission_Multiplayer.MAX_LOADING_WAIT_TIME)
                {
                    blackboard.SetScreenState(BlackboardScreenState.Game);
                }
                break;
            }
            case BlackboardScreenState.Game:
            {
                if (blackboard.IsPaused)
                {
                    blackboard.SetScreenState(BlackboardScreenState.Pause);
                }
                break;
            }
            case BlackboardScreenState.Pause:
            {
                if (!blackboard.IsPaused)
                {
                    blackboard.SetScreenState(BlackboardScreenState.Game);
                }
                break;
            }
        }
    }

    protected override void OnUpdateMission()
    {
        if (Singleton<NetServer>.Instance.IsHosting)
        {
            OnUpdateServer();
        }

        // Spawning and syncing wait until the shared state has left Loading, the local load has
        // finished and no GUI screen is blocking.
        if (IsLoadingComplete && !GUIScreenManager.IsBlocked && IsLocalLoadComplete)
        {
            if (!m_hasInvokedSpawnPlayer)
            {
                InvokeSpawnPlayer();
                m_hasInvokedSpawnPlayer = true;
            }

            if (m_synchroniseScreen)
            {
                bool success = SynchroniseScreen(Singleton<NetClient>.Instance.ClientBlackboard);
                // Stays set when the sync fails, so the next update tries again.
                m_synchroniseScreen = !success;
            }
        }

        // Aborts on a later update when a screen is blocking at the moment the disconnect arrives.
        if (m_isDisconnected && !GUIScreenManager.IsBlocked)
        {
            Abort();
        }
    }

    protected override void OnPauseMission()
    {
        speechOnPause.Speak(0);

        // Sets the pause flag on the blackboard; the host then switches the shared state to Pause,
        // and every client opens its pause screen through SynchroniseScreen.
        Singleton<NetClient>.Instance.ClientBlackboard.SetIsPaused(true, NetPauseReason.UserInput);

        ShowPauseScreen();
    }

    protected override void OnResumeMission()
    {
        // Only clears the flag; the return to the game screen comes through the host's state
        // change and the screen sync.
        Singleton<NetClient>.Instance.ClientBlackboard.SetIsPaused(false, NetPauseReason.UserInput);
    }

    protected override void OnPlayerSpawned()
    {
    }

    protected override void OnPlayerKilled()
    {
        // Marks the local player dead on the blackboard so the match state reflects it.
        Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerDead();

        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
    }

    protected override void OnGameScreenOpening(GUIScreen screen)
    {
        base.OnGameScreenOpening(screen);

        GUIPiece.Get<GUIPiece_GamePowerup>().Show(string.Empty);
    }

    protected override void OnPauseScreenOpening(GUIScreen screen)
    {
        base.OnPauseScreenOpening(screen);

        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
    }

    protected override void OnPauseScreenClosing(GUIScreen screen)
    {
        GUIPiece.Get<GUIPiece_GamePowerup>().Show(string.Empty);
    }

    protected override void OnTrickShotScreenOpening(GUIScreen screen)
    {
        // In this mission the trick shot screen only toggles the pause button; the base handlers
        // are not called.
        GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();
    }

    protected override void OnTrickShotScreenClosing(GUIScreen screen)
    {
        GUIPiece.Get<GUIPiece_GamePauseToggle>().Show(string.Empty);
    }

    protected virtual void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
    {
        // Any blackboard change requests a new screen sync on the next update.
        m_synchroniseScreen = true;
    }


    private void OnClientDisconnected(NetDisconnectReason reason)
    {
        AnalyticsManager.SendEvent("multiplayer_disconnect",
                "reason", reason,
                "is_host", Singleton<NetServer>.Instance.IsHosting,
                "comm_type", Singleton<NetClient>.Instance.CommType);

        // Only records the reason here; teardown happens through Abort in OnUpdateMission.
        m_disconnectReason = reason;
        m_isDisconnected = true;
    }

    private void ShowPauseScreen()
    {
        // Opens the pause screen over the game screen, and does nothing if the game screen is not
        // open.
        if (GUIScreen.Get<GUIScreen_Game>().IsOpen)
        {
            GUIScreenManager.SetScreens(
                    GUIScreen.Get<GUIScreen_GamePause>(),
                    GUIScreen.Get<GUIScreen_Game>());
        }
    }

    protected virtual bool SynchroniseScreen(ClientBlackboard clientBlackboard)
    {
        // Maps the client blackboard's screen state to the local GUI and returns false only for
        // Podium while the versus hub is open, which keeps the sync pending. Every other case
        // returns true.
        switch (clientBlackboard.ScreenState)
        {
            case BlackboardScreenState.Loading:
            {
                // Do nothing!
                break;
            }
            case BlackboardScreenState.Game:
            {
                if (!GUIScreen.Get<GUIScreen_Game>().IsOpen)
                {
                    GUIScreenManager.SetScreen<GUIScreen_Game>();
                }
                break;
            }
            case BlackboardScreenState.Pause:
            {
                if (!GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
                {
                    // While the load screen is still open, the game screen is opened instead of
                    // the pause screen, and the method still returns true.
                    if (GUIScreen.Get<GUIScreen_GameLoad>().IsOpen)
                    {
                        GUIScreenManager.SetScreen<GUIScreen_Game>();
                    }
                    else
                    {
                        ShowPauseScreen();
                    }
                }
                break;
            }
            case BlackboardScreenState.Podium:
            {
                if (GUIScreen.Get<GUIScreen_HubVersus>().IsOpen)
                {
                    return false;
                }

                if (!GUIScreen.Get<GUIScreen_GameNetPodium>().IsOpen)
                {
                    GUIScreenManager.SetScreens(
                        GUIScreen.Get<GUIScreen_GameNetPodium>(),
                        GUIScreen.Get<GUIScreen_Game>());

                    // Once the podium opens, the points, names, challenge and powerup pieces are
                    // hidden so they do not show over it.
                    GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
                    GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
                    GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();
                    GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
                }
                break;
            }
        }

        return true;
    }

    private void OnFinishedShowingPodium()
    {
        // The podium screen raises this event when it finishes showing, and that is the only place
        // in this class where the match is finished.
        Finish();
    }

    protected virtual void OnClientPowerupUsed(int targetPlayerUID, Powerup powerup)
    {
        GUIPiece_GameNetPoints pointsPiece = GUIPiece.Get<GUIPiece_GameNetPoints>();
        GUIPiece_GamePowerup powerupPiece = GUIPiece.Get<GUIPiece_GamePowerup>();

        GUIElement_GameNetPlayerPoints player = pointsPiece.FindPlayer(targetPlayerUID);

        // Powerups aimed at a player who has no entry in the points piece are ignored.
        if (player)
        {
            player.ReceivePowerup(powerup, powerupPiece.powerupIcon);
        }
    }
}

/*
 * Runs the versus multiplayer hub screen as a state machine that goes from finding or hosting a
 * game, through connecting and a short lobby load, into the lobby and then play, with help and
 * error states along the way. Awake wires the button handlers and the state machine's entered,
 * exited and updated callbacks. OnOpening subscribes to the network client's events and picks the
 * first state, and OnClosing unsubscribes them. Client events for connecting, ready, disconnect
 * and blackboard changes either switch state or refresh the lobby's players, mission selection and
 * countdown. When this device hosts, each lobby frame also runs the countdown on the server
 * blackboard, and each client starts the mission once its own blackboard reports the game is in
 * progress.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GUIScreen_HubVersus : GUIScreen
{
	[System.Serializable]
	public class PopupText
	{
		public string title;
		public string message;
	}

	[System.Serializable]
	public class Tab
	{
		public GUIButton button;
		public GUITransition transition;

		public System.Action Selected;
	}

	[System.Serializable]
	public class InfoTab : Tab
	{
		public UILabel descriptionLabel;
	}

	[System.Serializable]
	public class SettingsTab : Tab
	{
		public GUIButton powerupsButton;
	}

	/// <summary>
	/// Screen phases run by m_stateMachine; OnStateEntered, OnStateExited and OnStateUpdated switch
	/// on these values, and OnBack picks its behaviour from the current one.
	/// </summary>
	private enum State
	{
		Discovering,
		EnteringGameCode,
		Connecting,
		LoadingLobby,
		Lobby,
		Playing,
		ShowingHelp,
		Error
	}

	/// <summary>
	/// How the screen starts and how it leaves: Host starts a server in OnOpening, AutoJoin
	/// connects to the first discovered server, Choose shows the server chooser. Leaving a session
	/// in Host or AutoJoin mode pops the screen instead of going back to discovery.
	/// </summary>
	public enum DiscoverMode
	{
		Host,
		AutoJoin,
		Choose
	}

	public string titleText = "Versus Games";
	public GUITransition backButtonTransition;
	public GUIButton backButton;

	[Header("Discovery")]
	public GUITransition chooseGameTransition;
	public GUITransition serverListTransition;
	public GUIElementList serverList;
	public GUIButton helpButton;
	public GUIButton enterGameCodeButton;
	public GUITransition searchingTransition;
	public GUITransition searchingServerListOffsetTransition;

	[Header("General")]
	public string wifiSpriteName = "gui_icon_bw_wifi";
	public string multiPeerSpriteName = "gui_icon_bw_multipeer";
	/// <summary>
	/// Format string for the help website; {0} is filled with the current localization language
	/// code when the help website button is clicked.
	/// </summary>
	public string wifiSupportWebsiteURL = "http://support.example/support/wifi?lang={0}";

	/// <summary>
	/// Localization term shown in the SSID label when no Wi-Fi SSID can be read.
	/// </summary>
	public string disconnectedWifiText = "MP_COULD_NOT_DETECT_WIFI_SSID";
	public float countdownDuration = 3f;

	/// <summary>
	/// Widest the go button message label may grow before ShowGoButtonMessage switches it to
	/// shrinking its content.
	/// </summary>
	public int maxGoButtonMessageLabelWidth = 1000;
	/// <summary>
	/// Localization terms for the go button message; the locked mission term is translated with the
	/// mission's unlock item name as its parameter.
	/// </summary>
	public string goButtonMessageMissionLockedText = "MP_MISSION_IS_LOCKED";
	public string goButtonMessageNeedPlayersText = "MP_NOT_ENOUGH_PLAYERS";
	public string goButtonMessagePlayersNotReadyText = "MP_NOT_ALL_READY";

	/// <summary>
	/// Holds the key under which a running count of started multiplayer games is kept in
	/// PlayerPrefs.
	/// </summary>
	private const float NetworkStatusUpdateInterval = 1f;
	private const string MultiplayerGamesPlayedPrefsKey = "mp_games_played";

	[Header("Game Code")]
	public GUITransition gameCodeTransition;
	public GUIButton gameCodeEditButton;
	public UIInput gameCodeInput;
	public GUIButton gameCodeJoinButton;

	[Header("Connecting")]
	public GUITransition connectingTransition;

	[Header("Help")]
	public GUITransition[] helpTransitions;
	public UILabel helpLabel;
	public GUIButton helpShowWebsiteButton;

	[Header("Error")]
	public GUITransition errorTransition;
	public UILabel errorTitleLabel;
	public UILabel errorMessageLabel;
	public Sound[] errorSounds;

	[Header("Net addresses")]
	public GUIElementList netAddressList;
	public UILabel wifiSsidLabel;

	[Header("Lobby")]
	public GUITransition[] lobbyTransitions;
	public GUIElementList playerList;
	public GUIElementList missionList;
	public Sound countdownBeepSound;
	public Sound countdownCancelSound;
	public GUIButton musicButton;

	[Header("Lobby game code & comm type")]
	public UISprite commTypeSprite;
	public UILabel gameCodeLabel;

	[Header("Lobby Mission")]
	public GUITransition missionTransition;
	public UIWidget missionContainer;

	[Header("Lobby Go Button")]
	public GUIButton goButton;
	public GUITransition goButtonMessageTransition;
	public UILabel goButtonMessageLabel;
	public GUITransition countdownTransition;
	public UILabel countdownLabel;

	[Header("Commentary and speech")]
	public CommentMessageBag connectingDelayMessageBag;
	public CommentMessageBag spamMessageBag;
	public SpeechBag speechOnJoin;
	public SpeechBag speechOnBored;
	public SpeechBag speechOnStartCountdown;
	public SpeechBag speechOnCancelCountdown;
	public SpeechBag speechOnCountdownStopped;
	public SpeechBag speechOnPokeSelf;
	public SpeechBag speechOnPokePlayer;

	/// <summary>
	/// Seconds spent in Connecting before the delay comment is spoken, at most once per connection
	/// attempt.
	/// </summary>
	public float connectingDelayCommentTime = 5f;
	/// <summary>
	/// Poke counter level at which pokes are muted; each poke adds one and the counter drains by
	/// elapsed seconds each lobby frame.
	/// </summary>
	public float pokeSpamLimit = 12f;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.QuintOut;
	public float cameraEaseDuration = 0.5f;
	
	[Header("String Tables")]
	public PopupText popupTextFailedToHost;
	public PopupText popupTextFailedToJoin;

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private DiscoverMode m_discoverMode = DiscoverMode.Choose;
	/// <summary>
	/// Last countdown value shown in the lobby; -1 means no countdown is running, which
	/// UpdateCountdown uses to detect a countdown starting or being cancelled.
	/// </summary>
	private int m_lastCountdown = -1;

	/// <summary>
	/// Game code of the server most recently chosen for joining, set by each of the three join
	/// paths before connecting.
	/// </summary>
	private NetDiscoveryServer m_discoveryServerInfo = null;
	private string m_lastGameCode = null;
	private bool m_hasCommentedOnConnectionDelay = false;
	/// <summary>
	/// Whether this device is hosting, captured on entering Lobby and used to decide whether the
	/// server lobby is updated and how disconnects are handled.
	/// </summary>
	private bool m_isHost = false;
	private bool m_isPokeMuted = false;
	/// <summary>
	/// Pokes add one to this value and UpdateClientLobby drains it toward zero; once it reaches
	/// pokeSpamLimit pokes stay muted until it drains back to zero.
	/// </summary>
	private float m_pokeSpamTimer = 0f;

	/// <summary>
	/// Update frames counted while in LoadingLobby before switching to Lobby.
	/// </summary>
	private int m_lobbyMissionFrameWait = 0;
	private Mission_Multiplayer m_currentMission = null;
	/// <summary>
	/// Remembers the last mission selected across lobby visits, because entering Lobby clears
	/// m_currentMission but not this; the host uses it to pick a default mission.
	/// </summary>
	private Mission_Multiplayer m_lastMission = null;

	private GUIButton m_lastSelectedMissionButton = null;

	/// <summary>
	/// Server-side countdown flags: m_countdownActive marks that the start time has been taken, and
	/// m_startingGame stops further lobby updates once the game has been handed to loading.
	/// </summary>
	private bool m_countdownActive = false;
	private bool m_startingGame = false;
	private float m_countdownStartTime = 0f;

	public void SetInitialMode(DiscoverMode mode)
	{
		m_discoverMode = mode;
	}

	/// <summary>
	/// Only takes over the camera while the hub screen is in the stack. It copies the initial
	/// target, moves it to the mission start position and eases toward cameraTargetSettings; a
	/// configured duration of 0 is raised to 0.1 seconds.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if (!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Hub>()))
		{
			return false;
		}

		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;

		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}

	/// <summary>
	/// A game can be entered only when no local server is running and the client reports it is
	/// ready to connect; both discovery and joining check this first.
	/// </summary>
	private bool CanEnterMultiplayerGame()
	{
		return Singleton<NetServer>.Instance.State == NetState.None && Singleton<NetClient>.Instance.IsReadyToConnect;
	}

	/// <summary>
	/// Keeps the address list in step with the current local addresses by updating or adding an
	/// element per address and then removing elements whose IP is no longer listed, so repeated
	/// calls do not duplicate entries. The SSID label falls back to the translated disconnected
	/// text when the SSID is null or empty.
	/// </summary>
	private void UpdateWifiHelpStatus()
	{
		List<NetUtilsTNet.AddressInfo> localAddresses = NetUtilsTNet.LocalAddresses;
		foreach (NetUtilsTNet.AddressInfo addr in localAddresses)
		{
			GUIElement_NetAddress element = netAddressList.FindElement<GUIElement_NetAddress>((e) => { return e.IP.Equals(addr.address); });
			if (element == null)
			{
				element = netAddressList.AddElement<GUIElement_NetAddress>();
			}
			element.IP = addr.address;
		}

		netAddressList.RemoveAllElements<GUIElement_NetAddress>((e) =>
		{
			return localAddresses.Find((a) => { return e.IP.Equals(a.address); }) == null;
		});
		netAddressList.UpdateElementPositions();

		string ssid = NetManager.GetWiFiSSID();
		wifiSsidLabel.text = string.IsNullOrEmpty(ssid) ? GUIUtils.GetTermTranslation(disconnectedWifiText) : ssid;
	}

	/// <summary>
	/// Hides the discovery views before showing the error, since an error can be raised while they
	/// are visible, then switches to Error so OnBack returns to the initial state.
	/// </summary>
	private void ShowError(string title, string message)
	{
		chooseGameTransition.Hide();
		searchingTransition.Hide();
		serverListTransition.Hide();
		errorTransition.Show();
		GUIUtils.SetTerm(errorTitleLabel, title);
		GUIUtils.SetTerm(errorMessageLabel, message);
		SoundManager.Instance.PlayRandomSound(errorSounds, SoundGroup.UI);
		m_stateMachine.SetState(State.Error);
	}

	private void OnHelpButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.Discovering)
		{
			m_stateMachine.SetState(State.ShowingHelp);
		}
	}

	private void OnShowWebsiteButtonClicked(GUIButton button)
	{
		Application.OpenURL(string.Format(wifiSupportWebsiteURL, I2.Loc.LocalizationManager.CurrentLanguageCode));
	}

	private void OnEnterGameCodeButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.Discovering)
		{
			m_stateMachine.SetState(State.EnteringGameCode);
		}
	}

	/// <summary>
	/// The edit button only focuses the code input; the join button attempts the connection. Both
	/// are ignored outside EnteringGameCode.
	/// </summary>
	private void OnGameCodeButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.EnteringGameCode)
		{
			if (button == gameCodeEditButton)
			{
				gameCodeInput.isSelected = true;
			}
			else if (button == gameCodeJoinButton)
			{
				JoinRoomWithCode();
			}
		}
	}

	/// <summary>
	/// Does nothing for an empty code, when a game can't be entered, when the text is not an
	/// integer, or when the lookup returns no address. The parsed number is turned back into text
	/// so leading zeros are dropped, e.g. "007" becomes "7" before lookup. A found address is
	/// joined over Wi-Fi; the Connecting state is entered through the client's Connecting event
	/// rather than here.
	/// </summary>
	public void JoinRoomWithCode()
	{
		if (string.IsNullOrEmpty(gameCodeInput.value)
		 || !CanEnterMultiplayerGame())
		{
			return;
		}

		int code;
		if (int.TryParse(gameCodeInput.value, out code))
		{
			m_lastGameCode = code.ToString();

			System.Net.IPAddress address = NetUtilsTNet.LookupGameCode(m_lastGameCode);
			if (address != null)
			{
				Singleton<NetClient>.Instance.Connect(address.ToString(), NetCommType.WiFi);
			}
		}
	}

	private void CancelConnect()
	{
		if (m_stateMachine.State == State.Connecting)
		{
			ReturnToInitialState();
		}
	}

	/// <summary>
	/// Called every frame while Discovering. In AutoJoin it connects to the first discovered server
	/// as soon as one appears; otherwise it mirrors the discovery server list into serverList.
	/// </summary>
	private void UpdateServerList()
	{
		// Safeguard.
		if (!CanEnterMultiplayerGame())
		{
			return;
		}

		if (m_discoverMode == DiscoverMode.AutoJoin)
		{
			if (Singleton<NetDiscovery>.Instance.ServerList.Count > 0)
			{
				// Automatically connect to the first server we find.
				NetDiscoveryServer info = Singleton<NetDiscovery>.Instance.ServerList[0];
				m_lastGameCode = info.GameCode;
				Singleton<NetClient>.Instance.Connect(info.Address, info.CommType);
			}
		}
		else
		{
			// Taken before entries are added so controller focus is moved only when the list goes
			// from empty to non-empty, not on every refresh.
			bool hasForemostElement = (serverList.ElementCount == 0);
			bool canEnter = CanEnterMultiplayerGame();

			foreach (NetDiscoveryServer server in Singleton<NetDiscovery>.Instance.ServerList)
			{
				GUIElement_HubNetLobbyServer lobbyServer = serverList.FindElement<GUIElement_HubNetLobbyServer>((s) => { return s.Address == server.Address; });
				if (lobbyServer == null)
				{
					lobbyServer = serverList.AddElement<GUIElement_HubNetLobbyServer>();
					lobbyServer.button.Clicked += new System.Action<GUIButton>(OnServerClicked);
					// Each new entry's click handler is attached here and detached when the entry
					// is removed below, so handlers do not pile up on reused elements.
					lobbyServer.Setup(server); // Setup when new to avoid flicker for existing entries.
				}
				lobbyServer.button.IsDisabled = !canEnter;
			}

			// The index only advances when no element is removed, because removal shifts the next
			// element into the current slot.
			for (int i = 0; i < serverList.ElementCount;)
			{
				GUIElement_HubNetLobbyServer element = serverList.GetElementAt<GUIElement_HubNetLobbyServer>(i);
				NetDiscoveryServer server = Singleton<NetDiscovery>.Instance.ServerList.Find((s) => { return s.Address == element.Address; });
				if (server == null)
				{
					element.button.Clicked -= new System.Action<GUIButton>(OnServerClicked);
					serverList.RemoveElementAt(i);
				}
				else
				{
					++i;
				}
			}

			if (serverList.ElementCount > 0)
			{
				serverList.UpdateElementPositions();
				serverListTransition.Show();
				searchingServerListOffsetTransition.Show();
				
				if (hasForemostElement)
				{
					// Set controller focus to first server rooms listed.
					UICamera.selectedObject = serverList.GetElementAt<GUIElement_HubNetLobbyServer>(0).button.gameObject;
				}
			}
			else
			{
				// Snap-hides the list with no entries so an empty list does not animate out.
				serverListTransition.SnapHide();
				searchingServerListOffsetTransition.Hide();
			}
		}
	}

	/// <summary>
	/// Unknown comm types fall through the default label to the Wi-Fi sprite.
	/// </summary>
	private string GetCommTypeSpriteName(NetCommType commType)
	{
		switch (commType)
		{
			default:
			case NetCommType.WiFi:
				return wifiSpriteName;
			case NetCommType.Multipeer:
				return multiPeerSpriteName;
		}
	}

	/// <summary>
	/// The client's Connecting event moves the screen into Connecting for every join path,
	/// including hosting.
	/// </summary>
	private void OnClientConnecting(string address, NetCommType commType)
	{
		m_stateMachine.SetState(State.Connecting);
	}

	private void OnClientReady()
	{
		m_stateMachine.SetState(State.LoadingLobby);
	}

	/// <summary>
	/// Only Connecting and Lobby react; a disconnect in any other state is ignored. A redirect
	/// while connecting is left alone. Other reasons while connecting disconnect the client and
	/// show the join failure title, using the generic join message when no reason-specific one
	/// exists. In the lobby, a redirect, or the server shutting down while this device hosts,
	/// returns quietly to Discovering; any other reason shows an error built from the reason.
	/// </summary>
	private void OnClientDisconnected(NetDisconnectReason reason)
	{
		switch (m_stateMachine.State)
		{
			case State.Connecting:
			{
				if (reason != NetDisconnectReason.Redirect)
				{
					Singleton<NetClient>.Instance.Disconnect();
					string popupTitle;
					string popupMessage;
					NetManager.GetNetPopupStrings(reason, out popupTitle, out popupMessage);

					if (string.IsNullOrEmpty(popupMessage))
					{
						popupMessage = popupTextFailedToJoin.message;
					}

					ShowError(popupTextFailedToJoin.title, popupMessage);
				}
				break;
			}
			case State.Lobby:
			{
				if (reason == NetDisconnectReason.Redirect || (m_isHost && reason == NetDisconnectReason.ServerShutdown))
				{
					m_stateMachine.SetState(State.Discovering);
				}
				else
				{
					Singleton<NetClient>.Instance.Disconnect();
					string popupTitle;
					string popupMessage;
					NetManager.GetNetPopupStrings(reason, out popupTitle, out popupMessage);
					ShowError(popupTitle, popupMessage);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Ignored outside Lobby. In game the countdown is forced to 0 so the last beep plays; during
	/// Countdown the blackboard value is shown; otherwise -1 signals no countdown, which triggers
	/// the cancel handling if one was running.
	/// </summary>
	private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		if (m_stateMachine.State != State.Lobby)
		{
			return;
		}

		UpdateMission();
		if (clientBlackboard.IsInGame)
		{
			UpdateCountdown(clientBlackboard, 0);
		}
		else
		{
			UpdatePlayers(clientBlackboard);

			if (clientBlackboard.ScreenState == BlackboardScreenState.Countdown)
			{
				UpdateCountdown(clientBlackboard, clientBlackboard.Countdown);
			}
			else
			{
				UpdateCountdown(clientBlackboard, -1);
			}
		}
	}

	private void OnClientBlackboardMessageReceived(BlackboardMessage message)
	{
		if (m_stateMachine.State != State.Lobby)
		{
			return;
		}

		if (message.type == BlackboardMessageType.Speech)
		{
			ShowSpeechBubble(message.dataInt, message.dataString, message.extraDataString);
		}
	}

	/// <summary>
	/// Keeps exactly four player slots. Only players whose negotiation is complete get an element;
	/// elements for vanished players are removed, but empty slots with PlayerUID 0 are kept.
	/// </summary>
	private void UpdatePlayers(ClientBlackboard clientBlackboard)
	{
		List<BlackboardPlayer> players = clientBlackboard.Players;
		foreach (BlackboardPlayer player in players)
		{
			if (player.IsNegotiationComplete)
			{
				GUIElement_HubNetLobbyPlayer element = playerList.FindElement<GUIElement_HubNetLobbyPlayer>((p) => { return p.PlayerUID == player.uid; });
				if (element == null)
				{
					element = playerList.AddElement<GUIElement_HubNetLobbyPlayer>();
					element.PlayerUID = player.uid;
					element.button.Clicked = OnPlayerClicked;
				}
				element.avatarSprite.spriteName = player.GetAvatarIconName();
				element.PlayerName = player.displayName;
				element.UpdateColours(player);

				// A player shows as waiting only while connected and not ready.
				element.IsWaiting = player.connectionState == BlackboardPlayer.ConnectionState.Connected && player.state == BlackboardPlayer.State.NotReady; // Red eye state.
				element.UpdatePingState(player);

				SaveGameManager.AddFriend(player.onlinePlayerId, player.displayName);
			}
		}
		// Elements whose player is still listed are kept even if their negotiation is not
		// complete, and PlayerUID 0 marks an empty slot that is never removed here.
		playerList.RemoveAllElements<GUIElement_HubNetLobbyPlayer>((p) => 
		{
			return players.Find((player) => { return player.uid == p.PlayerUID; }) == null && p.PlayerUID != 0;
		});

		// Order: real players before empty slots, the local player first, then by name, then by
		// uid. For example the local player "Zed" sorts ahead of "Amy", and two players named
		// "Amy" sort by uid.
		playerList.SortElements<GUIElement_HubNetLobbyPlayer>((a, b) =>
		{
			if (a.PlayerUID != 0 && b.PlayerUID == 0)
				return -1;
			else if (a.PlayerUID == 0 && b.PlayerUID != 0)
				return 1;
			else if (a.PlayerUID == 0 && b.PlayerUID == 0)
				return 0;
			
			int result = b.IsLocalPlayer.CompareTo(a.IsLocalPlayer);
			if (result == 0)
			{
				result = a.PlayerName.CompareTo(b.PlayerName);
				if (result == 0)
				{
					result = a.PlayerUID.CompareTo(b.PlayerUID);
				}
			}
			return result;
		});

		// Extra elements beyond four are dropped from the end, which after the sort are empty
		// slots first, then the last-sorted players.
		while (playerList.ElementCount > 4)
		{
			playerList.RemoveElementAt(playerList.ElementCount - 1);
		}

		// Pads with empty slots up to four, e.g. two players yield two added slots with PlayerUID
		// 0 and null colour and ping state.
		for (int i = playerList.ElementCount; i < 4; ++i)
		{
			GUIElement_HubNetLobbyPlayer element = playerList.AddElement<GUIElement_HubNetLobbyPlayer>();
			element.PlayerUID = 0;
			element.IsWaiting = false;
			element.UpdateColours(null);
			element.UpdatePingState(null);
		}

		playerList.UpdateElementPositions();
	}

	/// <summary>
	/// Acts only when the value changes. A move from -1 to any value of 0 or more starts the
	/// countdown speech and cancels the bored and stopped lines; each changed value beeps, so 3, 2,
	/// 1 and then 0 on game start give four beeps. A move back to -1 speaks the cancel line if the
	/// local player cancelled, or the stopped line otherwise.
	/// </summary>
	private void UpdateCountdown(ClientBlackboard clientBlackboard, int countdown)
	{
		if (countdown != m_lastCountdown)
		{
			if (countdown >= 0)
			{
				if (m_lastCountdown == -1)
				{
					speechOnStartCountdown.Speak(0);
					speechOnBored.CancelSpeak();
					speechOnCountdownStopped.CancelSpeak();
				}

				SoundManager.Instance.PlaySound(countdownBeepSound, SoundGroup.UI);

				countdownLabel.text = countdown.ToString();
				countdownTransition.Show();
				goButtonMessageTransition.Hide();

				goButton.IsSelected = true;
				GUIPiece.Get<GUIPiece_Commentator>().Hide();
			}
			else
			{
				if (clientBlackboard.CountdownCancelPlayerUID == clientBlackboard.GetLocalPlayer().uid)
				{
					speechOnCancelCountdown.Speak(0);
				}
				else
				{
					speechOnCountdownStopped.Speak(0);
				}
				speechOnBored.Speak(0);

				SoundManager.Instance.PlaySound(countdownCancelSound, SoundGroup.UI);

				countdownTransition.Hide();

				goButton.IsSelected = false;
			}

			m_lastCountdown = countdown;
		}
	}

	/// <summary>
	/// Syncs the mission buttons to the blackboard mission. When the blackboard names no known
	/// mission and this device hosts, it picks one and writes it to the blackboard, and the
	/// resulting blackboard update brings it back here to select the button.
	/// </summary>
	private void UpdateMission()
	{
		// Select the first unlocked if not already.
		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		Mission_Multiplayer blackboardMission = Singleton<MissionManager>.Instance.multiplayerMissions.Find((m) => { return m.MissionId == clientBlackboard.MissionName; });
		if (blackboardMission != null)
		{
			if (blackboardMission != m_currentMission)
			{
				// The old selection is cleared and made non-toggling so only the current mission
				// button stays selected.
				if (m_currentMission)
				{
					GUIElement_HubNetLobbyMission element = missionList.FindElement<GUIElement_HubNetLobbyMission>((m) => { return m.Mission == m_currentMission; });
					element.button.IsSelected = false;
					element.button.toggleMode = GUIButton.ToggleMode.None;
				}

				Mission_Multiplayer lastMission = m_currentMission;
				m_currentMission = blackboardMission;
				m_lastMission = blackboardMission;

				if (m_currentMission)
				{
					GUIElement_HubNetLobbyMission element = missionList.FindElement<GUIElement_HubNetLobbyMission>((m) => { return m.Mission == m_currentMission; });
					element.button.IsSelected = true;
					element.button.toggleMode = GUIButton.ToggleMode.StickyToggle;

					// Focus moves to the new mission only when a mission was already selected, so
					// the first selection on entering the lobby does not steal controller focus.
					if (lastMission)
					{
						UICamera.selectedObject = element.button.gameObject;
					}

					ShowGoButtonMessage(m_currentMission.Description);
				}
				else
				{
					goButtonMessageTransition.SnapHide();
				}
			}
		}
		else if (m_isHost)
		{
			// Prefers the last mission if it is still unlocked locally or on the client's unlocked
			// list, then the first multiplayer mission on the unlocked list, then the first
			// multiplayer mission.
			Mission lastMission = m_lastMission;
			if (lastMission && !lastMission.Unlocked && !Singleton<NetClient>.Instance.UnlockedMissions.Contains(lastMission.name))
			{
				lastMission = null;
			}

			if (!lastMission)
			{
				lastMission = Singleton<MissionManager>.Instance.multiplayerMissions.Find((m) => { return Singleton<NetClient>.Instance.UnlockedMissions.Contains(m.MissionId); });
				if (!lastMission)
				{
					lastMission = Singleton<MissionManager>.Instance.multiplayerMissions[0];
				}
			}
			clientBlackboard.SetMission(lastMission.name);
		}
	}

	private void ShowSpeechBubble(int playerUID, string speechText, string speechParameter)
	{
		GUIElement_HubNetLobbyPlayer element = playerList.FindElement<GUIElement_HubNetLobbyPlayer>((p) => { return p.PlayerUID == playerUID; });
		if (element)
		{
			element.GetComponent<GUISpeechBubble>().ShowSpeech(speechText, speechParameter);
		}
	}

	/// <summary>
	/// Puts the server blackboard in the lobby screen state and drops players who disconnected,
	/// before the first host lobby update.
	/// </summary>
	private void InitialiseServerLobby()
	{
		ServerBlackboard serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;
		serverBlackboard.SetScreenState(BlackboardScreenState.Lobby);
		serverBlackboard.RemoveDisconnectedPlayers();

		bool powerups = true;
		serverBlackboard.SetEnablePowerups(powerups);
	}

	/// <summary>
	/// Host-only countdown driver. The countdown starts when the blackboard enters Countdown: the
	/// first frame records the start time. If the blackboard leaves Countdown early the countdown
	/// is reset to 0 and the lobby state restored.
	/// </summary>
	private void UpdateServerLobby()
	{
		ServerBlackboard serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;

		if (!m_startingGame)
		{
			// Check how many players are in the room.
			int count = 0;
			foreach (BlackboardPlayer player in serverBlackboard.Players)
			{
				if (player.connectionState == BlackboardPlayer.ConnectionState.Connected)
				{
					++count;
				}
			}

			if (serverBlackboard.ScreenState == BlackboardScreenState.Countdown)
			{
				if (!m_countdownActive)
				{
					m_countdownActive = true;
					m_countdownStartTime = Time.time;
				}
			}
			else if (m_countdownActive)
			{
				m_countdownActive = false;
				serverBlackboard.SetCountdown(0);
				serverBlackboard.SetScreenState(BlackboardScreenState.Lobby);
			}

			if (m_countdownActive)
			{
				// Seconds left, rounded up and never negative: with countdownDuration 3, 0.2 s in
				// gives 3, 2.1 s in gives 1 and 3.0 s in gives 0.
				int countdown = Mathf.Max(0, Mathf.CeilToInt(countdownDuration - (Time.time - m_countdownStartTime)));
				serverBlackboard.SetCountdown(countdown);

				// At zero the server prepares the mission named on the blackboard, moves everyone
				// to loading and sets m_startingGame so this runs only once.
				if (countdown == 0)
				{
					Mission_Multiplayer mission = Singleton<MissionManager>.Instance.multiplayerMissions.Find((m) => { return m.name == serverBlackboard.MissionName; });
					serverBlackboard.PrepareForNewGame(mission);
					serverBlackboard.SetScreenState(BlackboardScreenState.Loading);
					serverBlackboard.SetAllPlayerStates(BlackboardPlayer.State.Loading);
					serverBlackboard.RemoveDisconnectedPlayers();

					m_startingGame = true;
				}
			}
		}
	}

	/// <summary>
	/// Each client starts the mission when its blackboard reports in game, the screen is not
	/// transitioning and no mission is loading; the games played counter is raised before the start
	/// call and the state moves to Playing only if it succeeds. Otherwise the go button is enabled
	/// only when the mission is unlocked, there are at least two players and all are ready, and the
	/// poke counter drains, unmuting pokes once it reaches zero.
	/// </summary>
	private void UpdateClientLobby()
	{
		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

		if (!IsTransitioning && clientBlackboard.IsInGame && !Singleton<MissionManager>.Instance.IsLoadingMission)
		{
			int mpGamesPlayed = PlayerPrefs.GetInt(MultiplayerGamesPlayedPrefsKey, 0);
			PlayerPrefs.SetInt(MultiplayerGamesPlayedPrefsKey, mpGamesPlayed + 1);

			if (Singleton<MissionManager>.Instance.StartMultiplayerMission(clientBlackboard.MissionName))
			{
				m_stateMachine.SetState(State.Playing);
			}
		}
		else
		{
			if (IsMissionUnlocked() && HasEnoughMultiplayerPlayers() && (AreAllMultiplayerPlayersReady()))
			{
				goButton.IsDisabled = false;
			}
			else
			{
				goButton.IsDisabled = true;
			}

			m_pokeSpamTimer = Mathf.Max(0f, m_pokeSpamTimer - Time.deltaTime);
			if (m_isPokeMuted == true && m_pokeSpamTimer <= 0f)
			{
				m_isPokeMuted = false;
			}
		}
	}

	/// <summary>
	/// Looks up the clicked entry's address in the current discovery list so a server that vanished
	/// since the list was drawn is not joined.
	/// </summary>
	private void OnServerClicked(GUIButton button)
	{
		// Safeguard.
		if (!CanEnterMultiplayerGame())
		{
			return;
		}

		GUIElement_HubNetLobbyServer element = serverList.FindElement<GUIElement_HubNetLobbyServer>((s) => { return s.button == button; });
		NetDiscoveryServer info = Singleton<NetDiscovery>.Instance.ServerList.Find((s) => { return s.Address == element.Address; });
		if (info != null)
		{
			m_lastGameCode = info.GameCode;
			Singleton<NetClient>.Instance.Connect(info.Address, info.CommType);
		}
	}

	/// <summary>
	/// Only requests the mission change on the blackboard; the button selection is updated by
	/// UpdateMission when the blackboard update arrives.
	/// </summary>
	private void OnMissionClicked(GUIButton button)
	{
		GUIElement_HubNetLobbyMission element = missionList.FindElement<GUIElement_HubNetLobbyMission>((m) => { return m.button == button; });
		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
		clientBlackboard.SetMission(element.Mission.MissionId);
	}

	/// <summary>
	/// Remembers the last focused mission button so Up from the go or music button can return to
	/// it.
	/// </summary>
	private void OnMissionFocused(GUIButton button, bool isFocused)
	{
		if (isFocused)
		{
			m_lastSelectedMissionButton = button;
		}
	}

	/// <summary>
	/// Pokes are sent as speech through the blackboard, so every client shows the bubble through
	/// OnClientBlackboardMessageReceived.
	/// </summary>
	private void OnPlayerClicked(GUIButton button)
	{
		// Only allow state change before a game countdown has started.
		if (m_stateMachine.State != State.Lobby)
		{
			return;
		}

		// Pokes are blocked during a countdown, while muted, or when disconnected.
		if (!m_countdownActive && !m_isPokeMuted && Singleton<NetClient>.Instance.IsConnected)
		{
			GUIElement_HubNetLobbyPlayer element = playerList.FindElement<GUIElement_HubNetLobbyPlayer>((p) => { return p.button == button; });
			if (element)
			{
				// Pick some new text to send.
				string selfPokeText = (element.IsLocalPlayer) ? speechOnPokeSelf.ServerGetSpeechLine() : speechOnPokePlayer.ServerGetSpeechLine();
				Singleton<NetClient>.Instance.ClientBlackboard.SendSpeech(0, selfPokeText, element.nameLabel.text);

				// A running bored line is restarted so it is not heard over the poke.
				if (speechOnBored.IsSpeaking)
				{
					speechOnBored.CancelSpeak();
					speechOnBored.Speak(0);
				}

				// Example: with a limit of 12, pokes that outpace the drain push the counter to
				// 12, the spam message plays and pokes mute until about 12 seconds of draining
				// bring it to zero.
				++m_pokeSpamTimer;
				if (m_pokeSpamTimer >= pokeSpamLimit)
				{
					spamMessageBag.Speak(false);
					m_isPokeMuted = true;
				}
			}
		}
	}

	private bool IsMissionUnlocked()
	{
		return Singleton<NetClient>.Instance.UnlockedMissions.Contains(Singleton<NetClient>.Instance.ClientBlackboard.MissionName);
	}

	private bool HasEnoughMultiplayerPlayers()
	{
		if (!Singleton<NetClient>.Instance)
		{
			return false;
		}

		// At least two players are needed, counting every blackboard entry whatever its connection
		// state.
		return Singleton<NetClient>.Instance.ClientBlackboard.Players.Count > 1;
	}

	private bool AreAllMultiplayerPlayersReady()
	{
		if (!Singleton<NetClient>.Instance)
		{
			return false;
		}

		// Players whose connection is lost count as ready so they do not block the game.
		return Singleton<NetClient>.Instance.ClientBlackboard.Players.TrueForAll((p) => { return p.connectionState == BlackboardPlayer.ConnectionState.Lost || p.state == BlackboardPlayer.State.Ready; });
	}

	/// <summary>
	/// During a countdown the button cancels it. In the lobby it shows a message for the first
	/// failing check, locked mission, too few players or not all ready, in that order, and
	/// otherwise requests the start.
	/// </summary>
	private void OnGoButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State != State.Lobby)
		{
			return;
		}

		ClientBlackboard clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

		if (clientBlackboard.ScreenState == BlackboardScreenState.Countdown)
		{
			Singleton<NetClient>.Instance.ClientBlackboard.CancelStartGame();
		}
		else if (clientBlackboard.ScreenState == BlackboardScreenState.Lobby)
		{
			if (!IsMissionUnlocked())
			{
				string message = GUIUtils.GetTermTranslation(goButtonMessageMissionLockedText, GUIUtils.GetTermTranslation(m_currentMission.requirements.item.DisplayName));
				ShowGoButtonMessage(message);
			}
			else if (!HasEnoughMultiplayerPlayers())
			{
				ShowGoButtonMessage(GUIUtils.GetTermTranslation(goButtonMessageNeedPlayersText));
			}
			else if (!AreAllMultiplayerPlayersReady())
			{
				ShowGoButtonMessage(GUIUtils.GetTermTranslation(goButtonMessagePlayersNotReadyText));
			}
			else
			{
				button.IsSelected = true;
				Singleton<NetClient>.Instance.ClientBlackboard.RequestStartGame();
			}
		}
	}

	/// <summary>
	/// Outside Lobby every direction returns true. In the lobby, Up moves focus to the last focused
	/// mission button and returns true; other directions, or Up with no remembered mission, return
	/// false.
	/// </summary>
	private bool OnGoButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (m_stateMachine.State != State.Lobby)
		{
			return true;
		}

		if (navigationDir == GUINavigationDir.Up && m_lastSelectedMissionButton)
		{
			UICamera.selectedObject = m_lastSelectedMissionButton.gameObject;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// The label is resized freely to measure the text, then capped at maxGoButtonMessageLabelWidth
	/// with shrinking if wider; e.g. text measuring 1200 with a cap of 1000 is set to width 1000
	/// and shrunk. An unchanged message skips the relayout and is only shown again.
	/// </summary>
	private void ShowGoButtonMessage(string message)
	{
		if (message != goButtonMessageLabel.text)
		{
			goButtonMessageTransition.SnapHide();
			goButtonMessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			goButtonMessageLabel.text = message;
			if (goButtonMessageLabel.width > maxGoButtonMessageLabelWidth)
			{
				goButtonMessageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
				goButtonMessageLabel.width = maxGoButtonMessageLabelWidth;
			}
		}

		goButtonMessageTransition.Show();
	}

	private void OnMusicButtonClicked(GUIButton button)
	{
		SoundManager.Instance.MusicEnabled = button.IsSelected;
	}

	/// <summary>
	/// Up always returns true; focus moves to the remembered mission button only in the lobby.
	/// </summary>
	private bool OnMusicButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (navigationDir == GUINavigationDir.Up)
		{
			if (m_stateMachine.State == State.Lobby && m_lastSelectedMissionButton)
			{
				UICamera.selectedObject = m_lastSelectedMissionButton.gameObject;
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Up moves focus to the first server while discovering, or to the help website button while
	/// showing help, and always returns true; other directions return false.
	/// </summary>
	private bool OnBackButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (navigationDir == GUINavigationDir.Up)
		{
			// Jump setting the controller to either the first server listed, or the help button.
			if (m_stateMachine.State == State.Discovering)
			{
				if (serverList.ElementCount > 0)
				{
					UICamera.selectedObject = serverList.GetElementAt<GUIElement_HubNetLobbyServer>(0).button.gameObject;
				}
			}
			else if (m_stateMachine.State == State.ShowingHelp)
			{
				UICamera.selectedObject = helpShowWebsiteButton.gameObject;
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Ends any connection and server. The hosting flag is read before the shutdown so the check
	/// reflects the session being torn down.
	/// </summary>
	private void ReturnToInitialState()
	{
		// If we were the host or this screen was opened in a mode that bypasses discovery then close up shop.
		bool isHosting = Singleton<NetServer>.Instance.IsHosting;
		Singleton<NetClient>.Instance.Disconnect();
		Singleton<NetServer>.Instance.Shutdown();
		// Hosts and screens opened in Host or AutoJoin mode close, since they have no discovery
		// list to return to; Choose mode goes back to discovery.
		if (isHosting || m_discoverMode == DiscoverMode.AutoJoin || m_discoverMode == DiscoverMode.Host)
		{
			GUIScreenManager.PopScreen();
		}
		else
		{
			m_stateMachine.SetState(State.Discovering);
		}
	}

	private void OnStateEntered(State state)
	{
		// The back button is hidden only in the lobby; leaving the lobby goes through OnBack.
		backButtonTransition.SetVisible(state != State.Lobby);

		switch (state)
		{
			case State.Discovering:
			{
				if (m_discoverMode == DiscoverMode.Choose)
				{
					chooseGameTransition.Show();
				}
				searchingTransition.Show();
				searchingServerListOffsetTransition.SnapHide();

				// Discovery starts each time this state is entered and is shut down on leaving it,
				// except when moving on to Connecting.
				Singleton<NetDiscovery>.Instance.Init();
				break;
			}
			case State.EnteringGameCode:
			{
				gameCodeTransition.Show();

				// Select the entry box if the text is empty.
				if (string.IsNullOrEmpty(gameCodeInput.value))
				{
					UICamera.selectedObject = gameCodeInput.gameObject;
				}
				break;
			}
			case State.ShowingHelp:
			{
				GUITransitionUtils.ShowAll(helpTransitions);
				UpdateWifiHelpStatus();
				break;
			}
			case State.Connecting:
			{
				m_hasCommentedOnConnectionDelay = false;
				chooseGameTransition.Hide();
				searchingTransition.Hide();
				connectingTransition.Show();
				break;
			}
			// Mission buttons are created only once, as missionList keeps its elements across
			// visits; each visit then resets lock, name and selection so UpdateMission starts from
			// a clean state.
			case State.LoadingLobby:
			{
				// Load all the missions and create a button per mission in order to have menu item colours initialised correctly.
				m_lobbyMissionFrameWait = 0;
				m_lastSelectedMissionButton = null;
				if (missionList.ElementCount == 0)
				{
					foreach (Mission_Multiplayer mission in Singleton<MissionManager>.Instance.multiplayerMissions)
					{
						GUIElement_HubNetLobbyMission missionButton = missionList.AddElement<GUIElement_HubNetLobbyMission>();
						missionButton.Mission = mission;
						missionButton.button.Clicked = OnMissionClicked;
						missionButton.button.Focused = OnMissionFocused;
						// Down from any mission button leads to the go button, matching the Up
						// handling in OnGoButtonNavigate.
						missionButton.button.navigation.down = goButton.gameObject;
					}
					missionList.UpdateElementPositions();
				}
				for (int i = 0; i < missionList.ElementCount; ++i)
				{
					GUIElement_HubNetLobbyMission missionButton = missionList.GetElementAt<GUIElement_HubNetLobbyMission>(i);
					missionButton.IsLocked = false;
					missionButton.UpdateName();
					missionButton.button.IsSelected = false;
					missionButton.button.toggleMode = GUIButton.ToggleMode.None;
				}

				GUITransitionUtils.SetActiveAll(lobbyTransitions, true);
				break;
			}
			case State.Lobby:
			{
				musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
				GUITransitionUtils.ShowAll(lobbyTransitions);
				GUIPiece.Get<GUIPiece_HubScreenTitle>().Show(string.Empty);
				GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);

				// Clears players and resets poke, countdown and start flags so a new lobby visit
				// does not inherit the previous session's state.
				playerList.ClearElements();
				m_pokeSpamTimer = 0f;
				m_isPokeMuted = false;
				m_countdownActive = false;
				m_lastCountdown = -1;
				m_startingGame = false;
				goButton.IsSelected = false;
				goButtonMessageTransition.Hide();

				m_isHost = Singleton<NetServer>.Instance.IsHosting;
				if (m_isHost)
				{
					InitialiseServerLobby();
					commTypeSprite.spriteName = GetCommTypeSpriteName(Singleton<NetServer>.Instance.FirstCommType);
				}
				else
				{
					commTypeSprite.spriteName = GetCommTypeSpriteName(Singleton<NetClient>.Instance.CommType);
				}
				gameCodeLabel.text = Singleton<NetClient>.Instance.GameCode;

				// Clearing the current mission forces UpdateMission to reselect the blackboard
				// mission in the immediate blackboard refresh below.
				m_currentMission = null;
				OnClientBlackboardUpdated(Singleton<NetClient>.Instance.ClientBlackboard);

				// The local player is marked ready as soon as the lobby opens.
				Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Ready);
				if (Singleton<NetClient>.Instance.ClientBlackboard.Players.Count > 1)
				{
					speechOnJoin.Speak(0);
				}
				speechOnBored.Speak(0);

				// Discovery is no longer needed once in a lobby; it is kept running through
				// Connecting and stopped here.
				Singleton<NetDiscovery>.Instance.Shutdown();

				break;
			}
			case State.Error:
			{
				errorTransition.Show();
				break;
			}
		}
	}

	private void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
			case State.Discovering:
			{
				chooseGameTransition.Hide();
				searchingTransition.Hide();
				serverListTransition.Hide();

				// Discovery keeps running while connecting so a failed join that returns to
				// discovery finds an active search.
				if (nextState != State.Connecting)
				{
					Singleton<NetDiscovery>.Instance.Shutdown();
				}
				break;
			}
			case State.EnteringGameCode:
			{
				gameCodeTransition.Hide();
				break;
			}
			case State.ShowingHelp:
			{
				GUITransitionUtils.HideAll(helpTransitions);
				break;
			}
			case State.Connecting:
			{
				GUIPiece.Get<GUIPiece_Commentator>().Hide();
				connectingTransition.Hide();
				break;
			}
			case State.Lobby:
			{
				GUITransitionUtils.HideAll(lobbyTransitions);
				missionTransition.Hide();

				GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
				break;
			}
			case State.Error:
			{
				errorTransition.Hide();
				break;
			}
		}
	}

	/// <summary>
	/// Per-frame work for the current state; states not listed do nothing while active.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.Discovering:
			{
				bool canEnter = CanEnterMultiplayerGame();
				enterGameCodeButton.IsDisabled = !canEnter;
				UpdateServerList();
				break;
			}
			case State.Connecting:
			{
				if (!m_hasCommentedOnConnectionDelay && stateRealTime > connectingDelayCommentTime)
				{
					connectingDelayMessageBag.Speak(false);
					m_hasCommentedOnConnectionDelay = true;
				}
				break;
			}
			// The counter is raised before the check, so the lobby opens on the fourth update
			// after entering this state.
			case State.LoadingLobby:
			{
				// Wait a few frames for the missions to load so mission buttons render correctly on first display.
				if (++m_lobbyMissionFrameWait > 3)
				{
					m_stateMachine.SetState(State.Lobby);
				}
				break;
			}
			case State.Lobby:
			{
				// The host runs the server countdown before its own client update so both see the
				// same frame's blackboard changes.
				if (m_isHost)
				{
					UpdateServerLobby();
				}
				UpdateClientLobby();
				break;
			}
		}
	}

	/// <summary>
	/// Returns true when the back press was handled. In the lobby it stops pending speech, ends the
	/// connection and server and closes the screen; help and error go back to the initial state,
	/// which may also close the screen.
	/// </summary>
	public override bool OnBack()
	{
		switch (m_stateMachine.State)
		{
			case State.Discovering: // Return to previous menu.
			{
				return GUIScreenManager.PopScreen();
			}
			case State.EnteringGameCode:
			{
				m_stateMachine.SetState(State.Discovering);
				return true;
			}
			case State.Connecting:
			{
				CancelConnect();
				return true;
			}
			case State.Lobby:
			{
				speechOnJoin.CancelSpeak();
				speechOnBored.CancelSpeak();
				speechOnStartCountdown.CancelSpeak();
				speechOnCancelCountdown.CancelSpeak();
				speechOnCountdownStopped.CancelSpeak();

				Singleton<NetClient>.Instance.Disconnect();
				Singleton<NetServer>.Instance.Shutdown();
				GUIScreenManager.PopScreen();
				return true;
			}
			case State.ShowingHelp:
			{
				ReturnToInitialState();
				return true;
			}
			case State.Error:
			{
				ReturnToInitialState();
				return true;
			}
			case State.Playing:
			{
				return GUIScreenManager.PopScreen();
			}
		}

		return false;
	}

	/// <summary>
	/// Event subscriptions here are removed in OnClosing, so each opening is paired with exactly
	/// one set of handlers.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();

		AnalyticsManager.SendEvent("open_versus");

		netAddressList.ClearElements();
		Singleton<NetClient>.Instance.Connecting += OnClientConnecting;
		Singleton<NetClient>.Instance.Ready += OnClientReady;
		Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
		Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessageReceived;

		wifiSsidLabel.text = string.Empty;

		// Already connected when opening means a redirect into a lobby, so discovery and
		// connecting are skipped.
		if (Singleton<NetClient>.Instance.IsConnected) // Came here by redirect.
		{
			m_stateMachine.SetState(State.LoadingLobby, true);
		}
		else if (m_discoverMode == DiscoverMode.Host)
		{
			// In Host mode the server is started here; success enters Connecting directly, and
			// failure shows the server's error message, or the generic host failure message when
			// it has none.
			if (Singleton<NetServer>.Instance.Init())
			{
				m_stateMachine.SetState(State.Connecting);
			}
			else
			{
				ShowError(popupTextFailedToHost.title, string.IsNullOrEmpty(Singleton<NetServer>.Instance.ErrorMessage) ? popupTextFailedToHost.message : Singleton<NetServer>.Instance.ErrorMessage);
			}
		}
		else
		{
			m_stateMachine.SetState(State.Discovering, true);
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();
		GUIPiece_HubScreenTitle title = GUIPiece.Get<GUIPiece_HubScreenTitle>();
		title.GetComponent<UIPanel>().Invalidate(true);
	}

	public override void OnClosing()
	{
		base.OnClosing();

		GUIPiece_HubScreenTitle hubScreenTitle = GUIPiece.Get<GUIPiece_HubScreenTitle>();
		hubScreenTitle.Hide();

		// Discovery is stopped on close as well, since the screen may close from a state whose
		// exit does not stop it.
		Singleton<NetDiscovery>.Instance.Shutdown();
		Singleton<NetClient>.Instance.Connecting -= OnClientConnecting;
		Singleton<NetClient>.Instance.Ready -= OnClientReady;
		Singleton<NetClient>.Instance.Disconnected -= OnClientDisconnected;
		Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
		Singleton<NetClient>.Instance.BlackboardMessageReceived -= OnClientBlackboardMessageReceived;
	}

	public override void OnUpdate()
	{
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Wires the state machine callbacks and the fixed button handlers once; handlers for list
	/// elements are attached as those elements are created.
	/// </summary>
	protected override void Awake()
	{
		// Callbacks
		base.Awake();
		m_stateMachine.StateEntered += new SimpleStateMachine<State>.StateEnteredDelegate(OnStateEntered);
		m_stateMachine.StateExited += new SimpleStateMachine<State>.StateExitedDelegate(OnStateExited);
		m_stateMachine.StateUpdated += new SimpleStateMachine<State>.StateUpdatedDelegate(OnStateUpdated);
		helpButton.Clicked += new System.Action<GUIButton>(OnHelpButtonClicked);
		enterGameCodeButton.Clicked += new System.Action<GUIButton>(OnEnterGameCodeButtonClicked);
		gameCodeEditButton.Clicked += new System.Action<GUIButton>(OnGameCodeButtonClicked);
		gameCodeJoinButton.Clicked += new System.Action<GUIButton>(OnGameCodeButtonClicked);
		helpShowWebsiteButton.Clicked += new System.Action<GUIButton>(OnShowWebsiteButtonClicked);

		goButton.Clicked += new System.Action<GUIButton>(OnGoButtonClicked);
		goButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnGoButtonNavigate);
		musicButton.Clicked += new System.Action<GUIButton>(OnMusicButtonClicked);
		musicButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnMusicButtonNavigate);
		backButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnBackButtonNavigate);

		// Starts empty so the first ShowGoButtonMessage call always sees a changed message and
		// lays the label out.
		goButtonMessageLabel.text = string.Empty;
	}
}

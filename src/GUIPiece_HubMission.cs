/*
 * Drives the hub screen that lets the player pick a main, event or multiplayer mission on a 3D
 * map, then start, buy, rate or inspect it. A Show method fills the thumbnail list for one mode
 * and calls Show; OnShowing starts the map bundle load, and OnUpdate runs a small state machine
 * that moves from LoadingMap to Idle and, whenever SetMission moves the camera, through
 * ChangingMission back to Idle, calling SetupMission to lay out the title, info panel and tabs for
 * that mode. SetMission only acts in Idle or ChangingMission and otherwise queues the mission,
 * which the LoadingMap step applies later. Event mode waits for MissionManager's EventsLoaded
 * callback and can be covered by a no-tokens overlay, while multiplayer mode mirrors the mission
 * chosen on the shared client blackboard. OnHiding stores the current mission and event as the
 * last ones so the next Show can reselect them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIPiece_HubMission : GUIPiece
{
	/// <summary>
	/// Which mission set the screen is showing; chosen by the Show method used and read by
	/// SetupMission, the click handlers and OnHiding.
	/// </summary>
	private enum Mode
	{
		None,
		Main,
		Events,
		Multiplayer,
	}

        [System.Serializable]
	public class Tab
	{
		public GUIButton button;
		public GUITransition transition;
		public System.Action Selected;
	}

        [System.Serializable]
	public class Rating
	{
		public int value;
		public GUIButton button;
		public GUITransition speechTransition;
		public Sound selectSound;
	}

	// I don't like this but I can't think of a better way to handle the delay when changing missions so the camera can snap to the new mission
	private enum State
	{
		None,
		LoadingMap,
		Idle,
		ChangingMission,
		LoadingMission,
	}

    [Header("Map")]
    public ModelRenderer mapModel;
    public List<Bundle> mapBundles;
	public Color fogColour = Color.white;
	public float fogStartDistance = 300.0f;
	public float fogEndDistance = 500.0f;
	public Color ambientColour = Color.black;
	public float ambientAmount = 0.5f;

    [Header("Touch interaction")]
    public GUITouchInteraction touchInteraction;

    [Header("Thumbnails")]
	public GUITransition thumbnailsTransition;
	public GUIElementList thumbnailList;

    [Header("General")]
	public float screenOverlayHideDuration = 0.5f;
	public float screenOverlayShowDuration = 0.5f;
	public float cameraInitialTransitionDuration = 2.0f;
	public GoEaseType cameraInitialTransitionEaseType = GoEaseType.ElasticEaseOut;
	public float cameraTransitionDuration = 1.0f;
	public float cameraExitTransitionDuration = 1.0f;
	public GoEaseType cameraTransitionEaseType = GoEaseType.ElasticEaseOut;
        public GUITransition[] mainTransitions;
        public GUITransition[] tabTransitions;
	/// <summary>
	/// Added to the camera tween duration to decide when SetupMission runs; a negative value lays
	/// out the panel before the camera settles, e.g. 1.0 + -0.5 runs it 0.5 seconds into the move.
	/// </summary>
	public float mainTransitionDelay = -0.5f;
	public GUIButton goButton;

    [Header("Mission Title")]
	public UILabel missionNameLabel;
	public UISprite missionIconSprite;
	public UIWidget missionTitleBackground;
	/// <summary>
	/// Title background widths; multiplayer uses the narrower one.
	/// </summary>
	public int normalMissionTitleBackgroundWidth = 1400;
	public int multiplayerMissionTitleBackgroundWidth = 1158;

    [Header("Info tab")]
	public Tab infoTab;
	public UIWidget infoTabBackground;
	public UILabel missionDescriptionLabel;
	/// <summary>
	/// Info elements are stacked downward from this Y; each one moves the cursor down by its height
	/// plus infoElementSpacing, and the padding is added below the last one when sizing
	/// infoTabBackground.
	/// </summary>
	public float infoElementStartPos = -44.0f;
	public float infoElementSpacing = 20.0f;
	public float infoElementEndPadding = 40.0f;

    [Header("Multiplayer Type")]
	public GameObject multiplayerTypeObject;
	public UILabel multiplayerTypeLabel;
	public float multiplayerTypeHeight = 300.0f;

    [Header("Star count")]
	public GameObject starCountObject;
	public PrefabReference starRef;
	public float starCountHeight = 200.0f;

    [Header("Medal and score")]
	public GameObject medalObject;
	public UISprite medalSprite;
	public UILabel highScoreLabel;
	public UILabel highScoreUnitsLabel;
	public float medalHeight = 200.0f;

    [Header("Time remaining")]
	public GameObject timeRemainingObject;
	public UILabel timeRemainingLabel;
	public float timeRemainingHeight = 200.0f;
	/// <summary>
	/// Localisation terms picked by SetupTimeUntilClose according to how many weeks, days or hours
	/// remain.
	/// </summary>
	public string timeRemainingWeeksText = "TIME_REMAINING_WEEKS";
	public string timeRemainingWeekText = "TIME_REMAINING_WEEK";
	public string timeRemainingDaysText = "TIME_REMAINING_DAYS";
	public string timeRemainingDayText = "TIME_REMAINING_DAY";
	public string timeRemainingHoursText = "TIME_REMAINING_HOURS";
	public string timeRemainingClosingText = "TIME_REMAINING_CLOSING";
	public Color timeRemainingNormalColor = Color.white;
	public Color timeRemainingUrgentColor = Color.white;
	public Color timeUntilOpenUrgentColor = Color.white;

    [Header("Buy")]
	public GameObject buyObject;
	public UILabel buyCoinCountLabel;
	public GUIButton buyButton;
	public float buyObjectHeight = 300.0f;

    [Header("Event Closed")]
	public GameObject eventClosedObject;
	public float eventClosedHeight = 300.0f;

    [Header("Multiplayer Mission")]
	public GUITransition multiplayerInfoTransition;
	public UILabel multiplayerInfoLabel;
	public GUITransition multiplayerCountdownTransition;
	public UILabel multiplayerCountdownLabel;
	public string multiplayerNeedPlayersText = "Not enough players!";
	public string multiplayerPlayersNotReadyText = "Not all players are ready to play";

    [Header("Button message")]
	public GUITransition buttonMessageTransition;
	public UILabel buttonMessageLabel;

    [Header("Starting mounts tab")]
	public Tab startingMountsTab;
	public UIGrid startingMountsGrid;
	public GUIElement_HubMissionStartingMount startingMountPrefab;

    [Header("Rating tab")]
	public Tab ratingTab;
	public List<Rating> ratings;

    [Header("Leaderboards tab")]
	public Tab leaderboardsTab;
	public PrefabReference leaderboardRef;

    [Header("Events Extras")]
	public GUITransition noEventsTransition;
	public GUITransition eventsLoadingTransition;
	public GUITransition eventsErrorTransition;
	public UILabel eventsErrorReasonLabel;
	public string eventsErrorReasonText = "ERROR_CODE";
	public GUITransition noTokensTransition;
	public GUIButton noTokensAdvertButton;
	public GUITransition noTokensNoAdvertButtonTransition;
	public GUIButton noTokensShopButton;
	public Item defaultTokenPack;
	public GUIButton noTokensCloseButton;
	/// <summary>
	/// Tokens credited when the advert callback reports success.
	/// </summary>
	public int tokensPerAdvert = 3;

    public System.Action UserInteracted;
	public System.Action<Mission> MissionSelectionChanged;
    public System.Action PlayMultiplayerButtonClicked;
	
	/// <summary>
	/// Its state order matters: IsMapLoaded tests State &gt; LoadingMap, so None and LoadingMap
	/// count as not loaded and Idle, ChangingMission and LoadingMission count as loaded.
	/// </summary>
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	public bool IsMapLoaded { get { return m_stateMachine.State > State.LoadingMap; } }
	
	private Mode m_mode;
	/// <summary>
	/// Mission and event remembered from the previous showing (set in OnHiding, and for events also
	/// in OnOutOfTokens) so the next Show can reselect them.
	/// </summary>
	private Mission m_lastMission;
	private OnlineEvent m_lastOnlineEvent;
	private OnlineEvent m_currentOnlineEvent;

	private Mission m_currentMission;
	/// <summary>
	/// Mission queued by SetMission while the state machine was not ready; applied once LoadingMap
	/// finishes or ChangingMission ends.
	/// </summary>
	private OnlineEvent m_nextOnlineEvent;
	private Mission m_nextMission;

	private List<Tab> m_tabs;
	private Tab m_currentTab;
	private float m_currentTransitionDuration;
	/// <summary>
	/// Starting mount elements built lazily when that tab is selected; SetupMission destroys them
	/// and sets this to null so they are rebuilt for the new mission.
	/// </summary>
	private List<GUIElement_HubMissionStartingMount> m_startingMounts;
	private bool m_isLeaderboardSetUp;
	/// <summary>
	/// Tracks whether OnShowing added a bundle reference, so OnHidden releases it exactly once.
	/// </summary>
	private bool m_areMapBundledReferenced;
	/// <summary>
	/// Records an event load error while the no-tokens overlay is up, so closing the overlay can
	/// show the error.
	/// </summary>
	private bool m_hasError;
	/// <summary>
	/// -1 means no countdown; any other value is shown by SetMultiplayerCountdown or by
	/// SetupMission in multiplayer mode.
	/// </summary>
	private int m_multiplayerCountdown;
	/// <summary>
	/// Counts updates spent in LoadingMap after the bundles report loaded; reset in OnShowing.
	/// </summary>
	private int m_hackWaitSomeFrames;
	
	public void ShowMainMissions()
	{
		// Ignored while already showing, so the mode and thumbnail list cannot change under a
		// visible screen.
		if (IsShowing) return;
		
		m_mode = Mode.Main;
		
		thumbnailList.ClearElements();
		
		for (int i = 0; i < MissionManager.Instance.mainMissions.Count; i++)
		{
			Mission mission = MissionManager.Instance.mainMissions[i];
			
			GUIElement_HubMissionThumbnail element = thumbnailList.AddElement<GUIElement_HubMissionThumbnail>();
			// SortIndex keeps main missions in list order; CompareMainAndEventMissions uses it.
			element.SortIndex = i;
			element.SetupLocation(mission);
			element.IsSelected = false;
			element.IsUnlocked = mission.Unlocked;
			element.button.Clicked = OnMissionThumbnailClicked;
		}
		
		thumbnailList.UpdateElementPositions();
		
		// If the state is not Idle or ChangingMission at this point, SetMission only queues the
		// mission and the LoadingMap step applies it once the map has loaded.
		SetMission(MissionManager.Instance.CurrentMainMission, null);
		
		Show(string.Empty);
	}
	
	public void ShowEventMissions()
	{
		if (IsShowing) return;
		
		m_mode = Mode.Events;
		
		thumbnailList.ClearElements();
		
		// No thumbnails exist until OnEventsLoaded reports, so only the loading indicator is
		// shown.
		eventsLoadingTransition.Show();
		thumbnailsTransition.Hide();
		
		// Subscribed before LoadEvents so a result raised from inside that call is not missed;
		// OnHiding removes this handler.
		MissionManager.Instance.EventsLoaded += OnEventsLoaded;
		MissionManager.Instance.LoadEvents();
		
		Show(string.Empty);
	}

	public void ShowMultiplayerMissions()
	{
		if (IsShowing) return;

		m_mode = Mode.Multiplayer;
		
		thumbnailList.ClearElements();
		
		foreach (Mission_Multiplayer mission in MissionManager.Instance.multiplayerMissions)
		{
			GUIElement_HubMissionThumbnail element = thumbnailList.AddElement<GUIElement_HubMissionThumbnail>();
			element.SetupMultiplayer(mission);
			element.IsUnlocked = mission.Unlocked;
			element.button.Clicked = OnMissionThumbnailClicked;
		}
		
		thumbnailList.UpdateElementPositions();
		
		// Only the host picks the starting mission: the last one is kept if it is unlocked locally
		// or on the server, otherwise the first thumbnail is used, and the choice is written to
		// the client blackboard.
		if (NetServer.Instance.IsHosting)
		{
			ServerBlackboard serverBlackboard = NetServer.Instance.ServerBlackboard;

			if ((m_lastMission) && (!m_lastMission.Unlocked) && (!serverBlackboard.UnlockedMissions.Contains(m_lastMission.name)))
			{
				m_lastMission = null;
			}

			if (!m_lastMission)
			{
				// Needs at least one multiplayer mission in the list.
				m_lastMission = thumbnailList.GetElementAt<GUIElement_HubMissionThumbnail>(0).Mission;
			}

			NetClient.Instance.ClientBlackboard.SetMission(m_lastMission.name);
		}
		
		// Applies the blackboard as it is now, then listens for changes; OnHiding unsubscribes.
		OnClientBlackboardUpdated(NetClient.Instance.ClientBlackboard);
		NetClient.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
		
		Show(string.Empty);
	}

	public void SetMission(Mission mission, OnlineEvent onlineEvent)
	{
		// While loading or not showing, the request is only queued and the previous queued request
		// is overwritten.
		if ((m_stateMachine.State != State.Idle) && (m_stateMachine.State != State.ChangingMission))
		{
			m_nextMission = mission;
			m_nextOnlineEvent = onlineEvent;
			return;
		}
		
		m_nextMission = null;
		m_nextOnlineEvent = null;
		
		// Reselecting the current mission does nothing, so the camera tween and panel are not
		// restarted.
		if (mission == m_currentMission)
		{
			return;
		}
		
		// True after Show, OnHiding or OnOutOfTokens cleared the current mission; the first
		// selection then uses the initial duration and ease, e.g. 2 seconds of ElasticEaseOut
		// instead of 1.
		bool isFirstMission = m_currentMission == null;
		
		if (m_currentMission)
		{
			GUIElement_HubMissionThumbnail previousThumbnail = thumbnailList.FindElement<GUIElement_HubMissionThumbnail>(m => m.Mission == m_currentMission);
			
			if (previousThumbnail)
			{
				previousThumbnail.IsSelected = false;
			}
		}
		
		m_currentMission = mission;
		m_currentOnlineEvent = onlineEvent;
		
		GUIElement_HubMissionThumbnail currentThumbnail = thumbnailList.FindElement<GUIElement_HubMissionThumbnail>(m => m.Mission == mission);
		// The mission must have a thumbnail in the list, as the result is used without a check.
		currentThumbnail.IsSelected = true;
		currentThumbnail.MarkViewed();
		
		// Forces the leaderboard tab to set itself up again for the new mission.
		m_isLeaderboardSetUp = false;
		
		// Everything is hidden while the camera moves; SetupMission shows the panels again from
		// OnStateUpdated.
		GUITransitionUtils.HideAll(mainTransitions);
		GUITransitionUtils.HideAll(tabTransitions);
		multiplayerInfoTransition.Hide();
		
		// The open tab stays visible and refreshes its content right away for the new mission.
		if (m_currentTab != null)
		{
			m_currentTab.transition.Show();

			if (m_currentTab.Selected != null)
			{
				m_currentTab.Selected();
			}
		}
		
		Transform 	cameraNode = mapModel.FindNode("camera");
		// Each mission names its own camera node in the map model; the camera is tweened to that
		// node's world position and rotation.
		Transform 	cameraOffsetNode = mapModel.FindNode(mission.mapCameraNode);
		
		m_currentTransitionDuration = isFirstMission ? cameraInitialTransitionDuration : cameraTransitionDuration;
		GoEaseType 	easeType = isFirstMission ? cameraInitialTransitionEaseType : cameraTransitionEaseType;
		
		// Stops any earlier camera tween so it cannot fight the new one when missions are changed
		// quickly.
		Go.killAllTweensWithTarget(cameraNode);
		
		Go.to(cameraNode, m_currentTransitionDuration, new GoTweenConfig()
													.position(cameraOffsetNode.position, false)
													.rotation(cameraOffsetNode.rotation, false)
													.setEaseType(easeType));
		
		// From here OnStateUpdated times the camera move and calls SetupMission once the duration
		// plus mainTransitionDelay has passed.
		m_stateMachine.SetState(State.ChangingMission, true);

		if (MissionSelectionChanged != null)
		{
			MissionSelectionChanged(m_currentMission);
		}
	}

	/// <summary>
	/// Called only when MissionManager has at least one event, since it falls back to events[0].
	/// </summary>
	private void UpdateEventMissions()
	{
		List<OnlineEvent> events = MissionManager.Instance.Events;

		for (int i = 0; i < events.Count; i++)
		{
			OnlineEvent onlineEvent = events[i];

			// Adds or updates thumbnails for open events and for closed ones whose close time has
			// passed but whose mission has not been used; these closed ones are shown locked.
			if (onlineEvent.IsOpen || (onlineEvent.HoursUntilClose <= 0 && !onlineEvent.Mission.HasBeenUsed))
			{
				GUIElement_HubMissionThumbnail thumbnail = thumbnailList.FindElement<GUIElement_HubMissionThumbnail>(e => e.Mission.MissionId == onlineEvent.Id);
				
				if (thumbnail == null)
				{
					thumbnail = thumbnailList.AddElement<GUIElement_HubMissionThumbnail>();
					thumbnail.button.Clicked = OnMissionThumbnailClicked;
				}
				
				thumbnail.SetupEvent(onlineEvent);
				thumbnail.IsUnlocked = onlineEvent.IsOpen;
			}
		}
		
		// Drops thumbnails whose event is no longer in the loaded list; thumbnails without an
		// event are kept.
		thumbnailList.RemoveAllElements<GUIElement_HubMissionThumbnail>(e => e.OnlineEvent != null && events.Find(o => o.Id == e.OnlineEvent.Id) == null);
		thumbnailList.SortElements<GUIElement_HubMissionThumbnail>(CompareMainAndEventMissions);
		thumbnailList.UpdateElementPositions();
		
		// Prefers the event remembered from last time, then the first open event whose mission is
		// new, then the first event of the list.
		if (m_lastOnlineEvent == null)
		{
			m_lastOnlineEvent = events.Find(e => e.IsOpen && e.Mission.IsNew);
			
			if (m_lastOnlineEvent == null)
			{
				m_lastOnlineEvent = events[0];
			}
		}
		
		thumbnailsTransition.Show();
		
		SetMission(m_lastOnlineEvent.Mission, m_lastOnlineEvent);
	}

	/// <summary>
	/// Order: main missions first by SortIndex, then open events by display name, then closed
	/// events with most hours until close first; e.g. closed events at 5 and -2 hours sort 5 before
	/// -2.
	/// </summary>
	private int CompareMainAndEventMissions(GUIElement_HubMissionThumbnail a, GUIElement_HubMissionThumbnail b)
	{
		if (a.OnlineEvent == null)
		{
			if (b.OnlineEvent == null)
			{
				return a.SortIndex.CompareTo(b.SortIndex);
			}

			return -1;
		}
		else
		{
			if (b.OnlineEvent == null)
			{
				return 1;
			}

			// Both are events from here
			if (a.OnlineEvent.IsOpen)
			{
				if (b.OnlineEvent.IsOpen)
				{
					// Both open, so sort by name
					return a.Mission.DisplayName.CompareTo(b.Mission.DisplayName);
				}
				// a is open but b is not, so a first
				return -1;
			}
			else
			{
				if (b.OnlineEvent.IsOpen)
				{
					// b is open so it goes first
					return 1;
				}

				// both events closed so sort by hours until close, highest first
				return b.OnlineEvent.HoursUntilClose.CompareTo(a.OnlineEvent.HoursUntilClose);
			}
		}
	}

	public void ClearMultiplayerCountdown()
	{
		// -1 marks no countdown, so SetupMission will not show the countdown again.
		m_multiplayerCountdown = -1;
		multiplayerCountdownTransition.Hide();

		goButton.IsSelected = false;
	}

	public void SetMultiplayerCountdown(int countdown)
	{
		m_multiplayerCountdown = countdown;

		// Outside Idle only the value is stored; SetupMission in multiplayer mode shows it after
		// the camera move.
		if (m_stateMachine.State == State.Idle)
		{
			multiplayerCountdownLabel.text = countdown.ToString();

			multiplayerCountdownTransition.Show();
			buttonMessageTransition.Hide();

			goButton.IsSelected = true;
		}
	}
	
	/// <summary>
	/// Activates the element, puts it at the current Y and moves the cursor down; e.g. start -44,
	/// height 200 and spacing 20 leave the cursor at -264.
	/// </summary>
	private void AddInfoElement(GameObject obj, float height, ref float infoElementPosY)
	{
		obj.SetActive(true);
		
		Vector3 position = obj.transform.localPosition;
		position.y = infoElementPosY;
		obj.transform.localPosition = position;
		
		infoElementPosY -= (height + infoElementSpacing);
	}
	
	private void AddMedalInfoElement(ref float infoElementPosY)
	{
		SaveGameLeaderboard leaderboard = SaveGameManager.GetLeaderboard(m_currentMission.MissionId);
		
		// The medal and top score only appear once the local leaderboard has at least one entry;
		// entry 0 is used as the best score.
		if ((leaderboard != null) && (0 < leaderboard.EntryCount))
		{
			MissionMedal medal = m_currentMission.GetBestAchievedMedal();
			
			if (medal != null)
			{
				medalSprite.spriteName = medal.iconName;
				medalSprite.color = Color.white;
				medalSprite.enabled = true;
			}
			else
			{
				medalSprite.enabled = false;
			}
			
			ILeaderboardEntry topEntry = leaderboard.GetEntry(0);
			highScoreLabel.text = leaderboard.Units.FormatScore(topEntry.Score);
			
			// The units label is hidden when the leaderboard has no units.
			if (leaderboard.Units != LeaderboardUnits.None)
			{
				highScoreUnitsLabel.text = LeaderboardManager.Instance.GetUnitsString(leaderboard.Units, topEntry.Score);
				highScoreUnitsLabel.enabled = true;
			}
			else
			{
				highScoreUnitsLabel.enabled = false;
			}
			
			AddInfoElement(medalObject, medalHeight, ref infoElementPosY);
		}
	}

	private void AddDescriptionInfoElement(ref float infoElementPosY)
	{
		missionDescriptionLabel.text = m_currentMission.Description;
		// Uses the label's own height, so long descriptions push later elements further down.
		AddInfoElement(missionDescriptionLabel.gameObject, missionDescriptionLabel.height, ref infoElementPosY);
	}

	/// <summary>
	/// Runs from OnStateUpdated after the camera move. It turns off all optional info elements,
	/// then adds the ones the mode needs in order, which sets their Y positions and finally the
	/// height of the info background.
	/// </summary>
	private void SetupMission()
	{
		foreach (GUITransition transition in mainTransitions)
		{
			transition.Show();
		}
		
		GUIUtils.SetTerm(missionNameLabel, m_currentMission.DisplayName);
		missionIconSprite.spriteName = m_currentMission.IconName;
		
		multiplayerTypeObject.SetActive(false);
		medalObject.SetActive(false);
		starCountObject.SetActive(false);
		timeRemainingObject.SetActive(false);
		buyObject.SetActive(false);
		eventClosedObject.SetActive(false);
		
		float infoElementPosY = infoElementStartPos;
		
		switch (m_mode)
		{
		case Mode.Main:
		{
			missionTitleBackground.width = normalMissionTitleBackgroundWidth;
			
			EnableTab(infoTab);
			EnableTab(startingMountsTab);
			DisableTab(ratingTab);
			EnableTab(leaderboardsTab);
			
			GUIPiece.Get<GUIPiece_HubCoinCount>().Show(string.Empty);
			GUIPiece.Get<GUIPiece_HubTokenCount>().Hide();
		
			// The uncapped current star count is passed along with the maximum.
			int maxStars = m_currentMission.MaxStars;
			int uncappedCurrentStars = m_currentMission.CurrentStars;
			starRef.GetInstance<GUIElement_CommonStar>().Setup(uncappedCurrentStars, maxStars);
			AddInfoElement(starCountObject, starCountHeight, ref infoElementPosY);
			
			AddMedalInfoElement(ref infoElementPosY);
			AddDescriptionInfoElement(ref infoElementPosY);
			
			// A locked main mission disables go and shows the buy element, whose button is
			// disabled when coins are below the cost; the cost is shown with digit grouping.
			if (m_currentMission.Unlocked)
			{
				goButton.IsDisabled = false;
			}
			else
			{
				goButton.IsDisabled = true;
				buyButton.IsDisabled = SaveGameManager.Coins < m_currentMission.CoinCost;
				buyCoinCountLabel.text = m_currentMission.CoinCost.ToString("N0");
				AddInfoElement(buyObject, buyObjectHeight, ref infoElementPosY);
			}
			
			if (m_startingMounts != null)
			{
				foreach (GUIElement_HubMissionStartingMount element in m_startingMounts)
				{
					// Deactivated first because Destroy only takes effect at the end of the frame.
					element.gameObject.SetActive(false);
					GameObject.Destroy(element.gameObject);
				}

				m_startingMounts = null;
			}
			
			GUITransitionUtils.ShowAll(tabTransitions);
			
			// Main and events default to the info tab; SelectTab is forced so an already open tab
			// runs its callback again.
			if (m_currentTab == null)
			{
				m_currentTab = infoTab;
			}
			
			SelectTab(m_currentTab, true);
		} break;
		case Mode.Events:
		{
			missionTitleBackground.width = normalMissionTitleBackgroundWidth;
			
			EnableTab(infoTab);
			DisableTab(startingMountsTab);
			EnableTab(ratingTab);
			EnableTab(leaderboardsTab);
			
			GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
			GUIPiece.Get<GUIPiece_HubTokenCount>().Show(string.Empty);
			
			AddDescriptionInfoElement(ref infoElementPosY);
			
			// Go needs an open event and at least one token; a closed event shows the closed
			// notice instead.
			if (m_currentOnlineEvent.IsOpen)
			{
				SetupTimeUntilClose();
				AddInfoElement(timeRemainingObject, timeRemainingHeight, ref infoElementPosY);
				
				goButton.IsDisabled = SaveGameManager.Tokens <= 0;
			}
			else
			{
				AddInfoElement(eventClosedObject, eventClosedHeight, ref infoElementPosY);
				goButton.IsDisabled = true;
			}
			
			GUITransitionUtils.ShowAll(tabTransitions);
			
			if (m_currentTab == null)
			{
				m_currentTab = infoTab;
			}
			
			SelectTab(m_currentTab, true);
		} break;
		case Mode.Multiplayer:
		{
			missionTitleBackground.width = multiplayerMissionTitleBackgroundWidth;
			
			// All tabs are disabled, which also closes the current one through DisableTab.
			DisableTab(infoTab);
			DisableTab(startingMountsTab);
			DisableTab(ratingTab);
			DisableTab(leaderboardsTab);
			
			GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
			GUIPiece.Get<GUIPiece_HubTokenCount>().Hide();
			
			// Go starts disabled; the Idle state enables it once enough players are present and
			// all are ready.
			goButton.IsDisabled = true;
			
			multiplayerInfoTransition.Show();
			multiplayerInfoLabel.text = m_currentMission.Description;
			AddDescriptionInfoElement(ref infoElementPosY);
			
			if (m_multiplayerCountdown != -1)
			{
				multiplayerCountdownLabel.text = m_multiplayerCountdown.ToString();
				multiplayerCountdownTransition.Show();
			}
		} break;
		}
		
		// Height runs from the background's Y down to the last cursor plus padding; e.g.
		// background at 0 and a final cursor of -604 with padding 40 give 644.
		infoTabBackground.height = Mathf.RoundToInt(infoTabBackground.transform.localPosition.y - (infoElementPosY - infoElementEndPadding));
		buttonMessageTransition.SnapHide();
	}

	private bool HasEnoughMultiplayerPlayers()
	{
		if (NetClient.Instance == null)
		{
			return false;
		}

		// At least two players are needed.
		return NetClient.Instance.ClientBlackboard.Players.Count > 1;
	}

	private bool AreAllMultiplayerPlayersReady()
	{
		if (NetClient.Instance == null)
		{
			return false;
		}

		// Returns true for an empty list, so callers check the player count first.
		return NetClient.Instance.ClientBlackboard.Players.TrueForAll(p => p.state == BlackboardPlayer.State.Ready);
	}
	
	private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		if (m_mode != Mode.Multiplayer)
		{
			return;
		}
		
		for (int i = 0; i < thumbnailList.ElementCount; i++)
		{
			GUIElement_HubMissionThumbnail thumbnail = thumbnailList.GetElementAt<GUIElement_HubMissionThumbnail>(i);
			Mission mission = thumbnail.Mission;
			// A mission counts as unlocked when it is unlocked locally or listed in the
			// NetClient's unlocked missions.
			thumbnail.IsUnlocked = (mission.Unlocked || NetClient.Instance.UnlockedMissions.Contains(mission.name));
		}
		
		// Follows the mission named on the blackboard; SetMission ignores it when it is already
		// current.
		GUIElement_HubMissionThumbnail missionThumbnail = thumbnailList.FindElement<GUIElement_HubMissionThumbnail>(m => m.Mission.name == clientBlackboard.MissionName);
		
		if (missionThumbnail != null)
		{
			SetMission(missionThumbnail.Mission, null);
		}
	}

	#region Events
			
	private void OnMissionThumbnailClicked(GUIButton button)
	{
		SendUserInteractedEvent();

		GUIElement_HubMissionThumbnail thumbnail = thumbnailList.FindElement<GUIElement_HubMissionThumbnail>(t => t.button == button);
		
		switch (m_mode)
		{
		case Mode.Main:
		case Mode.Events:
			// Main and event thumbnails change the mission directly; in multiplayer a click only
			// asks the blackboard, and the change arrives through OnClientBlackboardUpdated.
			SetMission(thumbnail.Mission, thumbnail.OnlineEvent);
			break;
		case Mode.Multiplayer:
			if (thumbnail.IsUnlocked)
			{
				NetClient.Instance.ClientBlackboard.SetMission(thumbnail.Mission.name);
			}
			break;
		}
	}
	
	private void OnTabButtonClicked(GUIButton button)
	{
		SendUserInteractedEvent();

		Tab tab = m_tabs.Find(t => t.button == button);
		
		// Branches on the button's selected flag as it stands when the handler runs: selected
		// opens this tab, otherwise SelectTab(null) closes the current one.
		if (button.IsSelected)
		{
			SelectTab(tab);
		}
		else
		{
			SelectTab(null);
		}
	}
	
	private void OnButtonClicked(GUIButton button)
	{
		SendUserInteractedEvent();

		if (button == buyButton)
		{
			// Spends the coins and makes this the selected main mission.
			SaveGameManager.CoinBuyItem(m_currentMission.CoinCost, m_currentMission.name, 1);
			MissionManager.Instance.SelectMainMission(m_currentMission);
		}
		else if (button == goButton)
		{
			switch (m_mode)
			{
			case Mode.Main:
			{
				if (m_currentMission.Unlocked)
				{
					MissionManager.Instance.SelectMainMission(m_currentMission);
				}
				else
				{
					// A locked mission opens the info tab, where the buy element is.
					SelectTab(infoTab);
				}
			} break;
			case Mode.Events:
			{
				if (m_currentOnlineEvent.IsOpen)
				{
					// One token is spent and saved before the mission starts; with no tokens the
					// no-tokens overlay is shown.
					if (SaveGameManager.Tokens > 0)
					{
						SaveGameManager.RemoveTokens(1);
						SaveGameManager.Save();
						
						MissionManager.Instance.StartTemporaryMission(m_currentMission);
					}
					else
					{
						OnOutOfTokens();
					}
				}
			} break;
			case Mode.Multiplayer:
			{
				ClientBlackboard clientBlackboard = NetClient.Instance.ClientBlackboard;
				// During the countdown the button cancels the start; in the lobby it checks
				// players, shows a message if the start cannot go ahead, or else marks itself
				// selected and asks to start.
				if (clientBlackboard.ScreenState == BlackboardScreenState.Countdown)
				{
					NetClient.Instance.ClientBlackboard.CancelStartGame();
				}
				else if (clientBlackboard.ScreenState == BlackboardScreenState.Lobby)
				{
					if (!HasEnoughMultiplayerPlayers())
					{
						buttonMessageTransition.Show();
						GUIUtils.SetTerm(buttonMessageLabel, multiplayerNeedPlayersText);
					}
					else if (!AreAllMultiplayerPlayersReady())
					{
						buttonMessageTransition.Show();
						GUIUtils.SetTerm(buttonMessageLabel, multiplayerPlayersNotReadyText);
					}
					else
					{
						button.IsSelected = true;
						NetClient.Instance.ClientBlackboard.RequestStartGame();
					}
				}
			} break;
			}
		}
	}
	
	private void OnStartingMountButtonClicked(GUIButton button)
	{
		// Relies on the elements having been built by OnStartingMountsTabSelected, in the same
		// order as the mission's starting mounts.
		int elementIndex = m_startingMounts.FindIndex(s => s.button == button);
		int missionStartingMountIndex = m_currentMission.GetSelectedStartingMountIndex();
		
		if (elementIndex == missionStartingMountIndex)
		{
			return;
		}
		
		GUIElement_HubMissionStartingMount startingMountElement = m_startingMounts[elementIndex];
		
		// Mounts that are not finalised cannot be selected.
		if (!startingMountElement.MissionStartingMount.IsFinalised)
		{
			return;
		}
		
		m_startingMounts[missionStartingMountIndex].IsSelected = false;
		
		m_currentMission.SelectStartingMount(elementIndex);
		
		startingMountElement.IsSelected = true;
		startingMountElement.MissionStartingMount.SendVOEvent2D(VOEvent.Select);
	}
	
	private void SendUserInteractedEvent()
	{
		if (UserInteracted != null)
		{
			UserInteracted();
		}
	}
	
	private void SetupTimeUntilClose()
	{
		Color textColor = timeRemainingNormalColor;
		
		// Weeks and days use integer division; e.g. 400 hours gives 2 weeks, 200 gives the
		// single-week text, 47 gives one day, and 5 hours gives the hours text in the urgent
		// colour.
		int 	hours = m_currentOnlineEvent.HoursUntilClose;
		int 	days = hours / 24;
		int 	weeks = hours / 168;
		
		// int.MaxValue is handled separately before the week checks.
		if (hours == int.MaxValue)
		{
			timeRemainingLabel.text = "DEV unlocked!";
		}
		else if (weeks > 1)
		{
			timeRemainingLabel.text = GUIUtils.GetTermTranslation(timeRemainingWeeksText, weeks.ToString("N0"));
		}
		else if (weeks == 1)
		{
			GUIUtils.SetTerm(timeRemainingLabel, timeRemainingWeekText);
		}
		else if (days > 1)
		{
			timeRemainingLabel.text = GUIUtils.GetTermTranslation(timeRemainingDaysText, days.ToString("N0"));
		}
		else if (days == 1)
		{
			GUIUtils.SetTerm(timeRemainingLabel, timeRemainingDayText);
		}
		else if (hours > 1)
		{
			timeRemainingLabel.text = GUIUtils.GetTermTranslation(timeRemainingHoursText, hours.ToString("N0"));
			textColor = timeRemainingUrgentColor;
		}
		else
		{
			GUIUtils.SetTerm(timeRemainingLabel, timeRemainingClosingText);
			textColor = timeRemainingUrgentColor;
		}
		
		timeRemainingLabel.color = textColor;
	}

	private void OnRatingButtonClicked(GUIButton button)
	{
		Rating selectedRating = null;
		
		// Deselects every other rating button and plays the chosen one's sound.
		foreach (Rating rating in ratings)
		{
			if (rating.button == button)
			{
				selectedRating = rating;
				SoundManager.Instance.PlaySound(rating.selectSound, SoundGroup.UI);
			}
			else
			{
				rating.button.IsSelected = false;
			}
		}
		
		// Saves the rating, then OnRatingTabSelected redraws the buttons and speech bubble from
		// the saved value.
		SaveGameManager.SetMissionRating(m_currentMission.MissionId, selectedRating.value);
		OnRatingTabSelected();
	}

	#endregion
	
	#region Tabs
	
	private void OnStartingMountsTabSelected()
	{
		// Built once per mission; SetupMission clears the list so a new mission builds its own
		// elements.
		if (m_startingMounts == null)
		{
			int missionStartingMountIndex = m_currentMission.GetSelectedStartingMountIndex();
			m_startingMounts = new List<GUIElement_HubMissionStartingMount>(m_currentMission.startingMounts.Count);
			
			for (int i = 0; i < m_currentMission.startingMounts.Count; i++)
			{
				GameObject startingMountObject = NGUITools.AddChild(startingMountsGrid.gameObject, startingMountPrefab.gameObject);
				GUIElement_HubMissionStartingMount startingMount = startingMountObject.GetComponent<GUIElement_HubMissionStartingMount>();
				
				m_startingMounts.Add(startingMount);
				
				startingMount.MissionStartingMount = m_currentMission.startingMounts[i];
				// The element matching the mission's stored choice starts selected.
				startingMount.IsSelected = i == missionStartingMountIndex;
				
				startingMount.button.Clicked += OnStartingMountButtonClicked;
			}
			
			startingMountsGrid.Reposition();
			
		}
	}
	
	private void OnRatingTabSelected()
	{
		int currentRating = SaveGameManager.GetMissionRating(m_currentMission.MissionId);
		
		foreach (Rating rating in ratings)
		{
			rating.button.IsSelected = rating.value == currentRating;
			rating.speechTransition.SetVisible(rating.value == currentRating, false);
		}
	}
	
	private void OnLeaderboardsTabSelected()
	{
		// Set up once per mission; SetMission resets the flag.
		if (!m_isLeaderboardSetUp)
		{
			GUILeaderboard leaderboard = leaderboardRef.GetInstance<GUILeaderboard>();
			// Keeps the leaderboard's current scope and only changes the group to this mission's.
			leaderboard.Setup(LeaderboardManager.Instance.GetLeaderboardGroup(m_currentMission.MissionId), leaderboard.LeaderboardScope);
			m_isLeaderboardSetUp = true;
		}
	}

	private void EnableTab(Tab tab)
	{
		tab.button.gameObject.SetActive(true);
	}
	
	private void DisableTab(Tab tab)
	{
		tab.button.gameObject.SetActive(false);
		
		// Closing the current tab hides it at once and clears it, so SetupMission falls back to
		// the info tab.
		if (m_currentTab == tab)
		{
			m_currentTab.button.IsSelected = false;
			m_currentTab.transition.SnapHide();
			m_currentTab = null;
		}
	}
	
	/// <summary>
	/// Without force, selecting the current tab again does nothing; with force it is shown again
	/// and its callback runs, which SetupMission uses to refresh content.
	/// </summary>
	private void SelectTab(Tab tab, bool force = false)
	{
		if ((tab != m_currentTab) || force)
		{
			// The previous tab is only hidden when a different one, or none, is chosen.
			if ((m_currentTab != null) && (m_currentTab != tab))
			{
				m_currentTab.transition.Hide();
				m_currentTab.button.IsSelected = false;
			}
			
			m_currentTab = tab;
			
			if (m_currentTab != null)
			{
				m_currentTab.transition.Show();
				m_currentTab.button.IsSelected = true;
				
				if (m_currentTab.Selected != null)
				{
					m_currentTab.Selected();
				}
			}
		}
	}
	
	private void AddTab(Tab tab, System.Action onSelected = null)
	{
		m_tabs.Add(tab);
		
		// Info tab has no callback; its content comes from SetupMission.
		tab.Selected = onSelected;
		tab.button.Clicked += OnTabButtonClicked;
	}
	
	#endregion
	
	#region Events
	
	private void OnEventsLoaded(List<OnlineEvent> events, OnlineClient.Result result)
	{
		// Results that arrive after leaving event mode are ignored.
		if (m_mode != Mode.Events)
		{
			return;
		}
		
		// Only an empty result with an error counts as a failure; events returned alongside an
		// error are still shown.
		if (events.Count == 0 && result != OnlineClient.Result.OK)
		{
			string errorMessage = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(result));

			GUIUtils.SetTerm(eventsErrorReasonLabel, eventsErrorReasonText, errorMessage);
			
			m_hasError = true;
			
			// While the no-tokens overlay is up, the error is only recorded and shown when the
			// overlay closes.
			if (!noTokensTransition.IsShowing)
			{
				noEventsTransition.Hide();
				eventsLoadingTransition.Hide();
				eventsErrorTransition.Show();
				thumbnailsTransition.SnapHide();
			}
		}
		else
		{
			m_hasError = false;
			
			eventsErrorTransition.Hide();
			eventsLoadingTransition.Hide();
			
			if (events.Count > 0)
			{
				noEventsTransition.SnapHide();
				
				// With events present the thumbnails are built only when the player has a token;
				// otherwise the no-tokens overlay appears.
				if (!noTokensTransition.IsShowing)
				{
					if (SaveGameManager.Tokens > 0)
					{
						UpdateEventMissions();
					}
					else
					{
						OnOutOfTokens();
					}
				}
			}
			else if (!noTokensTransition.IsShowing)
			{
				thumbnailsTransition.SnapHide();
				noEventsTransition.Show();
			}
		}
	}
	
	private void OnOutOfTokens()
	{
		if (!noTokensTransition.IsShowing)
		{
			noTokensTransition.Show();
			
			// The advert button only shows when a video advert is ready; the other button group is
			// shown instead.
			bool adIsReady = AdManager.CanShowAd("event_tokens", AdType.Video);
			noTokensAdvertButton.gameObject.SetActive(adIsReady);
			noTokensNoAdvertButtonTransition.SetVisible(!adIsReady, true);
			
			GUITransitionUtils.HideAll(mainTransitions);
			GUITransitionUtils.HideAll(tabTransitions);
			thumbnailsTransition.Hide();
			noEventsTransition.Hide();
			eventsLoadingTransition.Hide();
			eventsErrorTransition.Hide();
			
			// The current event is remembered so UpdateEventMissions reselects it, and current is
			// cleared so the next SetMission is not skipped as the same mission.
			m_lastOnlineEvent = m_currentOnlineEvent;
			
			m_currentMission = null;
			m_currentOnlineEvent = null;
		}
	}
	
	private void OnNoTokensCloseButtonClicked(GUIButton button)
	{
		HideNoTokensTransition();
	}
	
	private void HideNoTokensTransition()
	{
		if (noTokensTransition.IsShowing)
		{
			// After closing, the screen shows the recorded error, the event thumbnails, or the
			// loading indicator if no events have loaded.
			noTokensTransition.Hide();
			
			if (m_hasError)
			{
				eventsErrorTransition.Show();
			}
			else if (MissionManager.Instance.Events.Count > 0)
			{
				UpdateEventMissions();
			}
			else
			{
				eventsLoadingTransition.Show();
			}
		}
	}
	
	private void OnNoTokensAdvertButtonClicked(GUIButton button)
	{
		if (noTokensTransition.IsShowing)
		{
			// Tokens are added later in the callback, and only when it reports true; the overlay
			// is hidden right after the advert is requested.
			AdManager.ShowAd("event_tokens", AdType.Video,
			                 delegate(bool result)
			                 {
								if (result)
								{
									SaveGameManager.AddTokensToCurrentDevice(tokensPerAdvert);
								}
							});
			
			HideNoTokensTransition();
		}
	}
	
	private void OnNoTokensShopButtonClicked(GUIButton button)
	{
		if (noTokensTransition.IsShowing)
		{
			// Preselects the default token pack and opens the shop through the hub screen
			// transition.
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			shopScreen.SelectItem(defaultTokenPack);
			shopScreen.SetPruductTabs(true);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
		}
	}
	
	#endregion
	
	private void UpdateMapCameraOffset()
	{
		// Two-finger drag pans X and Y and zoom moves along Z of the camera_offset node; single
		// drag rotates it, DragY around X and DragX around Y.
		Vector3 offset = new Vector3(touchInteraction.multiDragX, touchInteraction.multiDragY, touchInteraction.zoom);
		Vector3 rotation = new Vector3(touchInteraction.DragY, touchInteraction.DragX);
		Transform cameraOffset = mapModel.FindNode("camera_offset");
		cameraOffset.localPosition = offset;
		cameraOffset.localEulerAngles = rotation;
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.LoadingMap:
		{
			if (BundleManager.Instance.IsLoaded(mapBundles))
			{
				// After the bundles report loaded, the screen waits until the counter passes 3,
				// i.e. the fourth such update, before going Idle.
				if (++m_hackWaitSomeFrames > 3)
				{
					m_stateMachine.SetState(State.Idle);
					
					GUIPiece.Get<GUIPiece_HubScreenTitle>().Show(string.Empty);
					GUIPiece.Get<GUIPiece_HubScreenBackground>().HideCurrentScreenOverlay(screenOverlayHideDuration);
					
					Transform cameraNode = mapModel.FindNode("camera");
					Transform noneCameraNode = mapModel.FindNode("none");

					Go.killAllTweensWithTarget(cameraNode);
					
					// The camera snaps to the neutral node, and any queued mission then tweens it
					// to that mission's view.
					cameraNode.position = noneCameraNode.position;
					cameraNode.rotation = noneCameraNode.rotation;
					
					if (m_nextMission)
					{
						SetMission(m_nextMission, m_nextOnlineEvent);
					}
				}
			}
		} break;
		case State.Idle:
		{
			// Go is re-enabled each update only while there are enough players and all are ready.
			if ((m_mode == Mode.Multiplayer) && m_currentMission)
			{
				if (HasEnoughMultiplayerPlayers() && AreAllMultiplayerPlayersReady())
				{
					goButton.IsDisabled = false;
					buttonMessageTransition.Hide();
				}
				else
				{
					goButton.IsDisabled = true;
				}
			}
		} break;	
		case State.ChangingMission:
		{
			// A queued mission waits for the full tween, then goes Idle and is applied; otherwise
			// SetupMission runs once the duration plus mainTransitionDelay has passed.
			if (m_nextMission)
			{
				if (stateRealTime >= m_currentTransitionDuration)
				{
					m_stateMachine.SetState(State.Idle);
					SetMission(m_nextMission, m_nextOnlineEvent);
				}
			}
			else if (stateRealTime > (m_currentTransitionDuration + mainTransitionDelay))
			{
				SetupMission();
				m_stateMachine.SetState(State.Idle);
			}
		} break;
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		
		// OnUpdate drives the state machine, so LoadingMap begins polling bundles on the next
		// update.
		m_stateMachine.SetState(State.LoadingMap);
		
		BundleManager.Instance.AddReference(mapBundles, this);
		m_areMapBundledReferenced = true;

		touchInteraction.Reset();
		
		goButton.IsSelected = false;
		
		m_hasError = false;
		m_multiplayerCountdown = -1;
		
		m_hackWaitSomeFrames = 0;
		
		// Fog and ambient settings are applied here and again every update, so this screen's
		// values win while it is showing.
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = fogColour;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		RenderSettings.ambientLight = ambientColour;
		RenderSettings.ambientIntensity = ambientAmount;
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
		
		// Kept so the next Show can select the same mission or event again.
		m_lastMission = m_currentMission;
		m_lastOnlineEvent = m_currentOnlineEvent;
		
		m_currentMission = null;
		m_currentOnlineEvent = null;
		
		if (m_currentTab != null)
		{
			DisableTab(m_currentTab);
			m_currentTab = null;
		}
		
		GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
		GUIPiece.Get<GUIPiece_HubTokenCount>().Hide();
		GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowCurrentScreenOverlay(screenOverlayShowDuration);
		
		Transform cameraNode = mapModel.FindNode("camera");
		Transform noneCameraNode = mapModel.FindNode("none");
		
		// The camera tweens back to the neutral node over the exit duration.
		Go.to(cameraNode, cameraExitTransitionDuration, new GoTweenConfig()
								.position(noneCameraNode.position, false)
									.rotation(noneCameraNode.rotation, false)
								.setEaseType(cameraTransitionEaseType));
		
		m_stateMachine.SetState(State.None);
		
		// Removes the handler added by the Show method for this mode.
		switch (m_mode)
		{
		case Mode.Main:
			break;
		case Mode.Events:
			MissionManager.Instance.EventsLoaded -= OnEventsLoaded;
			break;
		case Mode.Multiplayer:
			NetClient.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
			break;
		}
	}
	
	protected override void OnHidden()
	{
		base.OnHidden();
		
		if (m_areMapBundledReferenced)
		{
			// The bundle reference is released only after the hide has finished.
			BundleManager.Instance.RemoveReference(mapBundles, this);
			m_areMapBundledReferenced = false;
		}
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		UpdateMapCameraOffset();
		// The camera offset is updated before the state machine runs each frame.
		m_stateMachine.UpdateState();
		
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = fogColour;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		RenderSettings.ambientLight = ambientColour;
		RenderSettings.ambientIntensity = ambientAmount;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Every tab is registered once here; OnTabButtonClicked finds the clicked tab by its
		// button in this list.
		m_tabs = new List<Tab>(3);
		AddTab(infoTab);
		AddTab(startingMountsTab, OnStartingMountsTabSelected);
		AddTab(ratingTab, OnRatingTabSelected);
		AddTab(leaderboardsTab, OnLeaderboardsTabSelected);
		
		buyButton.Clicked += OnButtonClicked;
		goButton.Clicked += OnButtonClicked;
		noTokensCloseButton.Clicked += OnNoTokensCloseButtonClicked;
		noTokensAdvertButton.Clicked += OnNoTokensAdvertButtonClicked;
		noTokensShopButton.Clicked += OnNoTokensShopButtonClicked;
		
		foreach (Rating rating in ratings)
		{
			rating.button.Clicked += OnRatingButtonClicked;
		}
		
		m_stateMachine.StateUpdated += OnStateUpdated;
	}
}

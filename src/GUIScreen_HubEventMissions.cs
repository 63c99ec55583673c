/*
 * Shows the open online events as missions on an arcade machine, lets the player browse them, read
 * the info, rating and leaderboard tabs, and spend tokens to start one. A SimpleStateMachine
 * drives the flow: OnOpening subscribes to MissionManager.EventsLoaded and requests the events,
 * then LoadingEvents waits for OnEventsLoaded before ShowNextEvent picks an event. ShowEvent fills
 * the header and info tab, and LoadingEventResources waits a few frames before FinishShowingEvent
 * slides the header in. Switching events queues the target, slides the old header out through
 * HideEvent and HidingEvent, and then comes back through ShowNextEvent. OnUpdate turns drags on
 * the joystick into navigation and ticks the state machine, whose callbacks Awake wires once.
 */
using System;
using System.Collections.Generic; 
using UnityEngine;

public class GUIScreen_HubEventMissions : GUIScreen
{
	/// <summary>
	/// Fields shared by every tab: the button toggles it, the transition shows or hides its
	/// content, and Selected, assigned in AddTab, runs each time the tab becomes current.
	/// </summary>
	[Serializable]
	public class Tab
	{
		public GUIButton button;

		public GUITransition transition;

		public Action Selected;
	}

	[Serializable]
	public class InfoTab : Tab
	{
		public UILabel descriptionLabel;

		[Header("Time remaining")]
		public UILabel timeRemainingLabel;

		/// <summary>
		/// Localization term keys. The plural forms receive the count as an argument through
		/// GetTermTranslation, and the singular ones are set as plain terms by SetupTimeUntilClose.
		/// </summary>
		public string timeRemainingWeeksText = "TIME_REMAINING_WEEKS";

		public string timeRemainingWeekText = "TIME_REMAINING_WEEK";

		public string timeRemainingDaysText = "TIME_REMAINING_DAYS";

		public string timeRemainingDayText = "TIME_REMAINING_DAY";

		public string timeRemainingHoursText = "TIME_REMAINING_HOURS";

		public string timeRemainingClosingText = "TIME_REMAINING_CLOSING";

		public Color timeRemainingNormalColor = Color.white;

		/// <summary>
		/// Used when less than a day remains, for both the hours text and the closing text.
		/// </summary>
		public Color timeRemainingUrgentColor = Color.white;

		public Color timeUntilOpenUrgentColor = Color.white;

		[Header("Objectives")]
		public GUIElementList objectiveList;
	}

	[Serializable]
	public class Rating
	{
		/// <summary>
		/// Saved through SaveGameManager.SetMissionRating and compared with GetMissionRating to
		/// decide which rating buttons appear selected.
		/// </summary>
		public int value;

		public GUIButton button;

		public GUITransition speechTransition;

		public Sound selectSound;
	}

	[Serializable]
	public class RatingTab : Tab
	{
		public List<Rating> ratings;
	}

	[Serializable]
	public class LeaderboardsTab : Tab
	{
		public PrefabReference leaderboardRef;
	}

	/// <summary>
	/// OnStateEntered, OnStateUpdated and OnStateExited react to these states. Closing has no
	/// handler of its own; entering it makes the previously active state run its exit cleanup.
	/// </summary>
	private enum State
	{
		LoadingEvents,
		LoadingEventResources,
		ShowingEvent,
		StartingEvent,
		HidingEvent,
		OutOfTokens,
		NoEvents,
		Error,
		Closing
	}

	[Header("General")]
	public string titleText;

	public GUITransition[] mainTransitions;

	public GUITransition[] tabTransitions;

	public GUIButton goButton;

	public GUITransition goButtonTransition;

	public Sound goButtonClickedSound;

	/// <summary>
	/// Seconds spent in StartingEvent, while the arcade zoom plays, before the mission is started.
	/// </summary>
	public float startMissionDelay = 0.5f;

	[Header("Aracade machine")]
	public Transform arcadePivot;

	public Transform arcadeShowNode;

	public Transform arcadeZoomNode;

	public GoEaseType arcadeZoomEaseType = GoEaseType.SineInOut;

	public float arcadeZoomDuration = 0.5f;

	public UITexture screenImageTexture;

	public GUITouchInteraction touchInteraction;

	public Transform joystickTransform;

	/// <summary>
	/// Number of updates LoadingEventResources waits. FinishShowingEvent runs on the update where
	/// the counter exceeds this value, so with 3 it runs on the fourth update.
	/// </summary>
	public int loadResourceFrameDelay = 3;

	public Vector3 joystickRotationAxis = Vector3.up;

	public float joystickSpringDuration = 0.35f;

	public GoEaseType joystickSpringEaseType = GoEaseType.BounceOut;

	/// <summary>
	/// Navigation band in degrees. Dragging past max navigates once, and the angle has to be
	/// sampled between min and max on the same side before another navigation can fire. With 10 and
	/// 25, a drag to -30 navigates, holding there does nothing more, and going back to -15 re-arms
	/// it.
	/// </summary>
	public FloatRange joystickAngleNavigateThreshold = new FloatRange(10f, 25f);

	[Header("Tokens to play")]
	public GUITransition tokensToPlayTransition;

	public UILabel tokensToPlayLabel;

	[Header("Header")]
	public UIWidget header;

	public UILabel missionNameLabel;

	public UISprite missionIconSprite;

	public UISprite missionMedalSprite;

	public GUIButton leftButton;

	public GUITransition leftButtonTransition;

	public GUIButton rightButton;

	public GUITransition rightButtonTransition;

	/// <summary>
	/// Horizontal slide distance of the header, multiplied by a direction of -1, 0 or 1.
	/// </summary>
	public float headerTransitionOffset = 400f;

	public float headerTransitionDuration = 0.5f;

	public GoEaseType headerTransitionEaseType = GoEaseType.QuintOut;

	public string noMedalSpriteName = "gui_icon_medal_none";

	[Header("Tabs")]
	public InfoTab infoTab;

	public RatingTab ratingTab;

	public LeaderboardsTab leaderboardsTab;

	[Header("Loading indicator")]
	public GUITransition loadingIndicatorTransition;

	public float loadingIndicatorDelay = 0.75f;

	[Header("Errors")]
	public GUITransition noEventsTransition;

	public GUITransition errorTransition;

	public UILabel eventsErrorReasonLabel;

	public string eventsErrorReasonText = "ERROR_CODE";

	[Header("Out of tokens")]
	public GUITransition noTokensTransition;

	public GUIButton noTokensAdvertButton;

	public GUITransition noTokensNoAdvertButtonTransition;

	public GUIButton noTokensShopButton;

	public Item defaultTokenPack;

	public GUIButton noTokensCloseButton;

	/// <summary>
	/// Tokens added when the rewarded ad callback reports success.
	/// </summary>
	public int tokensPerAdvert = 3;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;

	public GoEaseType cameraEaseType = GoEaseType.QuintOut;

	public float cameraEaseDuration = 0.5f;

	[Header("Screen zoom camera")]
	public CameraTargetSettings screenZoomCameraTargetSettings;

	public GoEaseType screenZoomCameraEaseType = GoEaseType.QuintOut;

	public float screenZoomCameraEaseDuration = 0.5f;

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

	/// <summary>
	/// Id of the event to reopen. It is set by SelectEvent or when ShowingEvent is exited, and
	/// ShowNextEvent consults it after any queued m_nextEventId.
	/// </summary>
	private string m_lastEventId;

	private OnlineEvent m_currentEvent;

	/// <summary>
	/// Holds only the events whose IsOpen was true when OnEventsLoaded ran. Its order sets what the
	/// left and right buttons step through.
	/// </summary>
	private List<OnlineEvent> m_openOnlineEvents = new List<OnlineEvent>();

	/// <summary>
	/// Event queued by ShowEvent while another one is on screen. ShowNextEvent consumes and clears
	/// it, together with m_nextTransitionDirection, once HidingEvent ends.
	/// </summary>
	private string m_nextEventId;

	/// <summary>
	/// -1 for a move to the left, 1 for a move to the right, 0 for no slide. FinishShowingEvent
	/// starts the header at headerTransitionOffset times this value.
	/// </summary>
	private float m_nextTransitionDirection;

	private List<Tab> m_tabs;

	private Tab m_currentTab;

	/// <summary>
	/// Reset for each shown event, so the leaderboard is set up once per event, the first time its
	/// tab is selected.
	/// </summary>
	private bool m_isLeaderboardSetUp;

	private bool m_hasError;

	private bool m_hasLoadedEvents;

	private Texture2D m_loadedScreenImage;

	private int m_hackWaitSomeFrames;

	private bool m_wasTouchInteractionPressed;

	/// <summary>
	/// Keeps a held drag from navigating more than once until the angle passes back through the
	/// threshold band.
	/// </summary>
	private bool m_wasTouchNavigationTriggered;

	/// <summary>
	/// Captured when the tokens are spent, because exiting ShowingEvent sets m_currentEvent to null
	/// before the delayed start reads the event.
	/// </summary>
	private OnlineEvent m_eventToStart;

	private float m_screenZoomCameraTimer;

	private bool m_hasReferencedBundles;

	/// <summary>
	/// Searches every event known to MissionManager, not only m_openOnlineEvents, for one that is
	/// open and still flagged new. ShowEvent clears that flag.
	/// </summary>
	public bool HasNewEvents => MissionManager.Instance.Events.Find((OnlineEvent e) => e.Mission.IsNew && e.IsOpen) != null;

	/// <summary>
	/// Each frame it starts again from the initial target, moves it to the mission start position
	/// and eases toward cameraTargetSettings. The duration is floored at 0.1 seconds, so a zero
	/// setting still eases.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}

	/// <summary>
	/// Only records the id. It takes effect the next time ShowNextEvent runs without a queued next
	/// event, for example after the events load.
	/// </summary>
	public void SelectEvent(string eventId)
	{
		m_lastEventId = eventId;
	}

	/// <summary>
	/// Chooses the event in this order: the queued m_nextEventId with its direction, then
	/// m_lastEventId with no slide, then the first event still flagged new, then the first open
	/// event. With an empty list it goes to Error if loading failed, to NoEvents if loading
	/// finished, and otherwise back to LoadingEvents.
	/// </summary>
	private void ShowNextEvent()
	{
		if (m_openOnlineEvents.Count == 0)
		{
			if (m_hasError)
			{
				m_stateMachine.SetState(State.Error);
			}
			else if (m_hasLoadedEvents)
			{
				m_stateMachine.SetState(State.NoEvents);
			}
			else
			{
				m_stateMachine.SetState(State.LoadingEvents);
			}
			return;
		}
		if (!string.IsNullOrEmpty(m_nextEventId))
		{
			OnlineEvent nextEvent = m_openOnlineEvents.Find((OnlineEvent e) => e.Id == m_nextEventId);
			// Cleared before the result is checked, so an event that is no longer in the list does
			// not stay queued. The search then falls through to the other choices.
			m_nextEventId = string.Empty;
			if (nextEvent != null)
			{
				ShowEvent(nextEvent, m_nextTransitionDirection);
				return;
			}
		}
		if (!string.IsNullOrEmpty(m_lastEventId))
		{
			OnlineEvent lastEvent = m_openOnlineEvents.Find((OnlineEvent e) => e.Id == m_lastEventId);
			if (lastEvent != null)
			{
				ShowEvent(lastEvent, 0f);
				return;
			}
		}
		OnlineEvent eventToShow = m_openOnlineEvents.Find((OnlineEvent e) => e.Mission.IsNew);
		if (eventToShow == null)
		{
			eventToShow = m_openOnlineEvents[0];
		}
		ShowEvent(eventToShow, 0f);
	}

	private void ShowEvent(OnlineEvent onlineEvent, float transitionDirection)
	{
		// While an event is shown or loading, a switch is deferred. The target is queued and the
		// current header slides out, then HidingEvent later calls ShowNextEvent, which returns
		// here in a state that does not block. A request for the event already shown does nothing.
		if (m_stateMachine.State == State.ShowingEvent || m_stateMachine.State == State.LoadingEventResources)
		{
			if (m_currentEvent != null && m_currentEvent != onlineEvent)
			{
				m_nextEventId = onlineEvent.Id;
				m_nextTransitionDirection = transitionDirection;
				// The old header leaves opposite to the travel direction. Moving right (1) slides
				// it to -offset, and the new header then enters from +offset.
				HideEvent(0f - transitionDirection);
			}
			return;
		}
		m_currentEvent = onlineEvent;
		// Viewing the event clears its new flag, which affects HasNewEvents and the new-first
		// choice in ShowNextEvent.
		m_currentEvent.Mission.IsNew = false;
		m_isLeaderboardSetUp = false;
		m_nextTransitionDirection = transitionDirection;
		// Reshows the remembered tab and reruns its callback, so the rating and leaderboard
		// content follow the new event; m_isLeaderboardSetUp was reset just above for that reason.
		if (m_currentTab != null)
		{
			m_currentTab.transition.Show();
			if (m_currentTab.Selected != null)
			{
				m_currentTab.Selected();
			}
		}
		GUIUtils.SetTerm(missionNameLabel, m_currentEvent.Mission.DisplayName);
		missionIconSprite.spriteName = m_currentEvent.Mission.IconName;
		infoTab.descriptionLabel.text = m_currentEvent.Mission.Description;
		SetupTimeUntilClose();
		SetupObjectives();
		tokensToPlayLabel.text = m_currentEvent.Mission.tokensToPlay.ToString();
		tokensToPlayTransition.Show();
		// The button is only greyed when the balance is short. OnGoButtonClicked checks the tokens
		// again and opens the out-of-tokens panel if the balance is still short.
		goButton.IsDisabled = SaveGameManager.Tokens < m_currentEvent.Mission.tokensToPlay;
		EnableTab(infoTab);
		EnableTab(ratingTab);
		EnableTab(leaderboardsTab);
		// The info tab is the default on first display, or after OnClosing has cleared the choice.
		if (m_currentTab == null)
		{
			m_currentTab = infoTab;
		}
		LoadScreenImage();
		// The event only becomes interactive later, in FinishShowingEvent, after the frame wait.
		m_stateMachine.SetState(State.LoadingEventResources);
	}

	/// <summary>
	/// Picks the largest whole unit by integer division. 200 hours gives 200/168 = 1 week and the
	/// singular week term, while 400 hours gives 2 weeks and the weeks term with "2". Under a day
	/// it shows the hours in the urgent color, and 1 hour or less shows the closing term.
	/// int.MaxValue shows a fixed text instead of a count.
	/// </summary>
	private void SetupTimeUntilClose()
	{
		Color color = infoTab.timeRemainingNormalColor;
		int hoursUntilClose = m_currentEvent.HoursUntilClose;
		int days = hoursUntilClose / 24;
		int weeks = hoursUntilClose / 168;
		if (hoursUntilClose == int.MaxValue)
		{
			infoTab.timeRemainingLabel.text = "DEV unlocked!";
		}
		else if (weeks > 1)
		{
			infoTab.timeRemainingLabel.text = GUIUtils.GetTermTranslation(infoTab.timeRemainingWeeksText, weeks.ToString("N0"));
		}
		else if (weeks == 1)
		{
			GUIUtils.SetTerm(infoTab.timeRemainingLabel, infoTab.timeRemainingWeekText);
		}
		else if (days > 1)
		{
			infoTab.timeRemainingLabel.text = GUIUtils.GetTermTranslation(infoTab.timeRemainingDaysText, days.ToString("N0"));
		}
		else if (days == 1)
		{
			GUIUtils.SetTerm(infoTab.timeRemainingLabel, infoTab.timeRemainingDayText);
		}
		else if (hoursUntilClose > 1)
		{
			infoTab.timeRemainingLabel.text = GUIUtils.GetTermTranslation(infoTab.timeRemainingHoursText, hoursUntilClose.ToString("N0"));
			color = infoTab.timeRemainingUrgentColor;
		}
		else
		{
			GUIUtils.SetTerm(infoTab.timeRemainingLabel, infoTab.timeRemainingClosingText);
			color = infoTab.timeRemainingUrgentColor;
		}
		infoTab.timeRemainingLabel.color = color;
	}

	private void SetupObjectives()
	{
		infoTab.objectiveList.ClearElements();
		// Adds the medals from last to first, so the list shows them in the reverse of the
		// mission's medal order.
		for (int i = m_currentEvent.Mission.medals.Count - 1; i >= 0; i--)
		{
			GUIElement_HubMissionObjective objective = infoTab.objectiveList.AddElement<GUIElement_HubMissionObjective>();
			objective.Setup(m_currentEvent.Mission.medals[i]);
		}
		infoTab.objectiveList.UpdateElementPositions();
	}

	/// <summary>
	/// Enters ShowingEvent, which shows the main, tab and go transitions. It then forces the
	/// current tab to be selected again, slides the header in from the side given by
	/// m_nextTransitionDirection, and hides the arrow at each end of the list; with a single event
	/// both arrows are hidden.
	/// </summary>
	private void FinishShowingEvent()
	{
		m_stateMachine.SetState(State.ShowingEvent);
		SelectTab(m_currentTab, force: true);
		// Earlier tweens are killed first, so a half-finished slide-out cannot fight the slide-in.
		Go.killAllTweensWithTarget(header);
		Go.killAllTweensWithTarget(header.transform);
		header.alpha = 0f;
		header.transform.localPosition = new Vector3(headerTransitionOffset * m_nextTransitionDirection, 0f);
		Go.to(header, headerTransitionDuration, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(headerTransitionEaseType));
		Go.to(header.transform, headerTransitionDuration, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(headerTransitionEaseType));
		int currentIndex = m_openOnlineEvents.FindIndex((OnlineEvent e) => e.Id == m_currentEvent.Id);
		leftButtonTransition.SetVisible(currentIndex > 0);
		rightButtonTransition.SetVisible(currentIndex < m_openOnlineEvents.Count - 1);
	}

	/// <summary>
	/// Does nothing while already hiding or when no event is set. Leaving ShowingEvent here stores
	/// the event's id in m_lastEventId and clears m_currentEvent.
	/// </summary>
	private void HideEvent(float transitionDirection)
	{
		if (m_stateMachine.State != State.HidingEvent && m_currentEvent != null)
		{
			Go.killAllTweensWithTarget(header);
			Go.killAllTweensWithTarget(header.transform);
			header.alpha = 1f;
			header.transform.localPosition = Vector3.zero;
			Go.to(header, headerTransitionDuration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(headerTransitionEaseType));
			Go.to(header.transform, headerTransitionDuration, new GoTweenConfig().localPosition(new Vector3(headerTransitionOffset * transitionDirection, 0f)).setEaseType(headerTransitionEaseType));
			UnloadScreenImage();
			m_stateMachine.SetState(State.HidingEvent);
		}
	}

	/// <summary>
	/// The ad button appears only when AdManager can show a video for this placement. Otherwise the
	/// alternative transition is made visible.
	/// </summary>
	private void ShowOutOfTokens()
	{
		if (m_stateMachine.State != State.OutOfTokens)
		{
			noTokensTransition.Show();
			bool canShowAd = AdManager.CanShowAd("event_tokens", AdType.Video);
			noTokensAdvertButton.gameObject.SetActive(canShowAd);
			noTokensNoAdvertButtonTransition.SetVisible(!canShowAd, false);
			m_stateMachine.SetState(State.OutOfTokens);
		}
	}

	/// <summary>
	/// Leaving the panel goes back through ShowNextEvent, which normally reopens m_lastEventId.
	/// Exiting OutOfTokens hides the panel.
	/// </summary>
	private void HideOutOfTokens()
	{
		if (m_stateMachine.State == State.OutOfTokens)
		{
			ShowNextEvent();
		}
	}

	/// <summary>
	/// The button's IsSelected value, as read here, decides the result: a selected button shows its
	/// tab, and a deselected one closes every tab through SelectTab(null).
	/// </summary>
	private void OnTabButtonClicked(GUIButton button)
	{
		SendUserInteractedEvent();
		Tab tab = m_tabs.Find((Tab t) => t.button == button);
		if (button.IsSelected)
		{
			SelectTab(tab);
		}
		else
		{
			SelectTab(null);
		}
	}

	/// <summary>
	/// The tokens are removed and saved right away, before the mission actually starts after
	/// startMissionDelay. Clicks in any other state, or on an event that is no longer open, are
	/// ignored.
	/// </summary>
	private void OnGoButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.ShowingEvent)
		{
			SendUserInteractedEvent();
			if (m_currentEvent.IsOpen)
			{
				if (SaveGameManager.Tokens >= m_currentEvent.Mission.tokensToPlay)
				{
					SoundManager.Instance.PlaySound(goButtonClickedSound, SoundGroup.UI);
					SaveGameManager.RemoveTokens(m_currentEvent.Mission.tokensToPlay);
					SaveGameManager.Save();
					m_eventToStart = m_currentEvent;
					m_stateMachine.SetState(State.StartingEvent);
				}
				else
				{
					ShowOutOfTokens();
				}
			}
		}
	}

	/// <summary>
	/// The index clamping means that left on the first event, or right on the last, asks for the
	/// current event again, which ShowEvent ignores.
	/// </summary>
	private void OnNavigationButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State != State.ShowingEvent)
		{
			return;
		}
		int currentIndex = m_openOnlineEvents.FindIndex((OnlineEvent e) => e.Id == m_currentEvent.Id);
		if (button == leftButton)
		{
			int previousIndex = Mathf.Max(0, currentIndex - 1);
			ShowEvent(m_openOnlineEvents[previousIndex], -1f);
		}
		else if (button == rightButton)
		{
			int nextIndex = Mathf.Clamp(currentIndex + 1, 0, m_openOnlineEvents.Count - 1);
			ShowEvent(m_openOnlineEvents[nextIndex], 1f);
		}
	}

	private void SendUserInteractedEvent()
	{
	}

	/// <summary>
	/// Deselects every other rating button, plays the chosen rating's sound and stores its value.
	/// It then reruns OnRatingTabSelected so the selection and speech bubble match the stored
	/// rating.
	/// </summary>
	private void OnRatingButtonClicked(GUIButton button)
	{
		Rating selectedRating = null;
		foreach (Rating rating in ratingTab.ratings)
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
		SaveGameManager.SetMissionRating(m_currentEvent.Mission.MissionId, selectedRating.value);
		OnRatingTabSelected();
	}

	/// <summary>
	/// Every rating whose value equals the stored one is selected and shows its speech bubble, and
	/// every other rating is cleared.
	/// </summary>
	private void OnRatingTabSelected()
	{
		int missionRating = SaveGameManager.GetMissionRating(m_currentEvent.Mission.MissionId);
		foreach (Rating rating in ratingTab.ratings)
		{
			rating.button.IsSelected = (rating.value == missionRating);
			rating.speechTransition.SetVisible(rating.value == missionRating);
		}
	}

	/// <summary>
	/// Sets up the leaderboard group for the current mission once per shown event and keeps the
	/// leaderboard's existing scope.
	/// </summary>
	private void OnLeaderboardsTabSelected()
	{
		if (!m_isLeaderboardSetUp)
		{
			GUILeaderboard leaderboard = leaderboardsTab.leaderboardRef.GetInstance<GUILeaderboard>();
			leaderboard.Setup(LeaderboardManager.Instance.GetLeaderboardGroup(m_currentEvent.Mission.MissionId), leaderboard.LeaderboardScope);
			m_isLeaderboardSetUp = true;
		}
	}

	private void EnableTab(Tab tab)
	{
		tab.button.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Hides the tab button. If this is the current tab, it also snaps its content away and leaves
	/// no tab current.
	/// </summary>
	private void DisableTab(Tab tab)
	{
		tab.button.gameObject.SetActive(value: false);
		if (m_currentTab == tab)
		{
			m_currentTab.button.IsSelected = false;
			m_currentTab.transition.SnapHide();
			m_currentTab = null;
		}
	}

	/// <summary>
	/// Without force, reselecting the current tab does nothing. With force, as FinishShowingEvent
	/// uses it, Show and Selected run again. A different previous tab is hidden and deselected
	/// first, and null leaves no tab open.
	/// </summary>
	private void SelectTab(Tab tab, bool force = false)
	{
		if (tab == m_currentTab && !force)
		{
			return;
		}
		if (m_currentTab != null && m_currentTab != tab)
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

	private void AddTab(Tab tab, Action onSelected = null)
	{
		m_tabs.Add(tab);
		tab.Selected = onSelected;
		tab.button.Clicked += OnTabButtonClicked;
	}

	/// <summary>
	/// Setting m_hasLoadedEvents is what LoadingEvents polls for. On failure the error text is set
	/// and m_hasError is raised, but the list is still rebuilt, so the Error state is reached only
	/// when no open events remain. Closed events are dropped.
	/// </summary>
	private void OnEventsLoaded(List<OnlineEvent> events, OnlineClient.Result result)
	{
		m_hasLoadedEvents = true;
		if (result != OnlineClient.Result.OK)
		{
			string termTranslation = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(result));
			GUIUtils.SetTerm(eventsErrorReasonLabel, eventsErrorReasonText, termTranslation);
			m_hasError = true;
		}
		m_openOnlineEvents.Clear();
		for (int i = 0; i < events.Count; i++)
		{
			OnlineEvent onlineEvent = events[i];
			if (onlineEvent.IsOpen)
			{
				m_openOnlineEvents.Add(onlineEvent);
			}
		}
	}

	private void OnNoTokensCloseButtonClicked(GUIButton button)
	{
		HideOutOfTokens();
	}

	/// <summary>
	/// The callback adds tokens when the ad reports success. HideOutOfTokens is called right after
	/// the ad is requested, not from the callback.
	/// </summary>
	private void OnNoTokensAdvertButtonClicked(GUIButton button)
	{
		if (noTokensTransition.IsShowing)
		{
			AdManager.ShowAd("event_tokens", AdType.Video, delegate (bool result)
			{
				if (result)
				{
					SaveGameManager.AddTokensToCurrentDevice(tokensPerAdvert);
				}
			});
			HideOutOfTokens();
		}
	}

	/// <summary>
	/// Opens the shop with the default token pack selected, using the hub transition screen.
	/// </summary>
	private void OnNoTokensShopButtonClicked(GUIButton button)
	{
		if (noTokensTransition.IsShowing)
		{
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			shopScreen.SelectItem(defaultTokenPack);
			shopScreen.SetPruductTabs(true);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
		}
	}

	/// <summary>
	/// Releases any previous image first, so only one texture is held at a time. If the load fails,
	/// the texture is disabled rather than left showing an old image.
	/// </summary>
	private void LoadScreenImage()
	{
		UnloadScreenImage();
		m_loadedScreenImage = AssetManager.LoadAsset<Texture2D>("Textures/" + m_currentEvent.Mission.imageName, true);
		if ((bool)m_loadedScreenImage)
		{
			screenImageTexture.mainTexture = m_loadedScreenImage;
			screenImageTexture.enabled = true;
		}
		else
		{
			screenImageTexture.enabled = false;
		}
	}

	private void UnloadScreenImage()
	{
		if ((bool)m_loadedScreenImage)
		{
			AssetManager.UnloadAsset(m_loadedScreenImage);
			m_loadedScreenImage = null;
			screenImageTexture.mainTexture = null;
			screenImageTexture.enabled = false;
		}
	}

	/// <summary>
	/// Shows the UI for the state being entered.
	/// </summary>
	private void OnStateEntered(State state)
	{
		switch (state)
		{
			case State.LoadingEventResources:
				m_hackWaitSomeFrames = 0;
				if (!m_hasReferencedBundles)
				{
					m_hasReferencedBundles = true;
				}
				break;
			// Hides the hub UI and tweens the arcade pivot to the zoom node's pose. OnStateUpdated
			// starts the mission after startMissionDelay.
			case State.StartingEvent:
				GUITransitionUtils.HideAll(mainTransitions);
				GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
				GUIPiece.Get<GUIPiece_HubTokenCount>().Hide();
				Go.killAllTweensWithTarget(arcadePivot);
				Go.to(arcadePivot, arcadeZoomDuration, new GoTweenConfig().position(arcadeZoomNode.position).rotation(arcadeZoomNode.rotation).scale(arcadeZoomNode.localScale).setEaseType(arcadeZoomEaseType));
				break;
			case State.ShowingEvent:
				GUITransitionUtils.ShowAll(mainTransitions);
				GUITransitionUtils.ShowAll(tabTransitions);
				goButtonTransition.Show();
				tokensToPlayTransition.Show();
				break;
			case State.OutOfTokens:
				noTokensTransition.Show();
				GUITransitionUtils.HideAll(mainTransitions);
				break;
			case State.Error:
				errorTransition.Show();
				GUITransitionUtils.HideAll(mainTransitions);
				break;
			case State.NoEvents:
				noEventsTransition.Show();
				GUITransitionUtils.HideAll(mainTransitions);
				break;
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.LoadingEvents:
				if (m_hasLoadedEvents)
				{
					// Once loading is done, a zero balance goes straight to the out-of-tokens
					// panel, and any other balance picks an event.
					if (SaveGameManager.Tokens > 0)
					{
						ShowNextEvent();
					}
					else
					{
						ShowOutOfTokens();
					}
				}
				else if (stateRealTime >= loadingIndicatorDelay)
				{
					loadingIndicatorTransition.Show();
				}
				break;
			case State.LoadingEventResources:
				// The counter is incremented before the comparison, which gives
				// loadResourceFrameDelay + 1 updates of waiting.
				if (++m_hackWaitSomeFrames > loadResourceFrameDelay)
				{
					FinishShowingEvent();
				}
				break;
			case State.ShowingEvent:
				break;
			case State.StartingEvent:
				// Waits for the zoom delay, then starts the mission of the event captured when the
				// tokens were spent.
				if (stateRealTime >= startMissionDelay)
				{
					MissionManager.Instance.StartTemporaryMission(m_eventToStart.Mission);
				}
				break;
			case State.HidingEvent:
				// Waits until the header slide-out has finished before showing the queued event.
				if (stateRealTime > headerTransitionDuration)
				{
					ShowNextEvent();
				}
				break;
		}
	}

	private void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
			case State.ShowingEvent:
				// Remembering the id lets ShowNextEvent return to this event after the
				// out-of-tokens panel, an error or a reopen.
				m_lastEventId = m_currentEvent.Id;
				m_currentEvent = null;
				GUITransitionUtils.HideAll(tabTransitions);
				leftButtonTransition.Hide();
				rightButtonTransition.Hide();
				goButtonTransition.Hide();
				tokensToPlayTransition.Hide();
				break;
			case State.LoadingEvents:
				loadingIndicatorTransition.Hide();
				break;
			case State.OutOfTokens:
				noTokensTransition.Hide();
				break;
			case State.Error:
				errorTransition.Hide();
				break;
			case State.NoEvents:
				noEventsTransition.Hide();
				break;
		}
	}

	/// <summary>
	/// Resets the load flags and snaps the arcade to its show pose. It subscribes to EventsLoaded
	/// before calling LoadEvents, so a result raised during that call still reaches OnEventsLoaded,
	/// and then enters LoadingEvents.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);
		GUIPiece.Get<GUIPiece_HubTokenCount>().Show(string.Empty);
		goButton.IsSelected = false;
		m_hasError = false;
		m_hasLoadedEvents = false;
		header.alpha = 0f;
		Go.killAllTweensWithTarget(arcadePivot);
		arcadePivot.position = arcadeShowNode.position;
		arcadePivot.rotation = arcadeShowNode.rotation;
		arcadePivot.localScale = arcadeShowNode.localScale;
		MissionManager.Instance.EventsLoaded += OnEventsLoaded;
		MissionManager.Instance.LoadEvents();
		m_stateMachine.SetState(State.LoadingEvents);
	}

	/// <summary>
	/// Entering Closing runs the exit handler of the previous state, which hides its UI. The
	/// current tab is cleared so the next opening starts on the info tab, and unsubscribing means
	/// loads that finish after closing are ignored.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();
		m_stateMachine.SetState(State.Closing);
		if (m_currentTab != null)
		{
			DisableTab(m_currentTab);
			m_currentTab = null;
		}
		GUIPiece.Get<GUIPiece_HubTokenCount>().Hide();
		MissionManager.Instance.EventsLoaded -= OnEventsLoaded;
		SaveGameManager.Save();
	}

	public override void OnClosed()
	{
		base.OnClosed();
		if (m_hasReferencedBundles)
		{
			m_hasReferencedBundles = false;
		}
		// Releases the screen image that was loaded for the last shown event.
		UnloadScreenImage();
	}

	/// <summary>
	/// Maps the horizontal drag directly to the joystick's rotation. A new press stops the
	/// spring-back tween, and a release springs the joystick back to rest. A negative drag past the
	/// max threshold navigates right and a positive one navigates left. The state machine is
	/// updated last in each frame.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (touchInteraction.IsPressed)
		{
			if (!m_wasTouchInteractionPressed)
			{
				Go.killAllTweensWithTarget(joystickTransform);
				m_wasTouchInteractionPressed = true;
				m_wasTouchNavigationTriggered = false;
			}
			float dragAngle = touchInteraction.DragX;
			joystickTransform.localRotation = Quaternion.AngleAxis(dragAngle, joystickRotationAxis);
			if (dragAngle < 0f - joystickAngleNavigateThreshold.max)
			{
				if (!m_wasTouchNavigationTriggered)
				{
					m_wasTouchNavigationTriggered = true;
					OnNavigationButtonClicked(rightButton);
				}
			}
			else if (dragAngle < 0f - joystickAngleNavigateThreshold.min)
			{
				m_wasTouchNavigationTriggered = false;
			}
			else if (dragAngle > joystickAngleNavigateThreshold.max)
			{
				if (!m_wasTouchNavigationTriggered)
				{
					m_wasTouchNavigationTriggered = true;
					OnNavigationButtonClicked(leftButton);
				}
			}
			else if (dragAngle > joystickAngleNavigateThreshold.min)
			{
				m_wasTouchNavigationTriggered = false;
			}
		}
		else if (m_wasTouchInteractionPressed)
		{
			Go.to(joystickTransform, joystickSpringDuration, new GoTweenConfig().localRotation(Quaternion.identity).setEaseType(joystickSpringEaseType));
			m_wasTouchInteractionPressed = false;
		}
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// On the out-of-tokens panel or an error, back returns to the events instead of leaving the
	/// screen. During StartingEvent it is refused, and in any other state the screen is popped.
	/// </summary>
	public override bool OnBack()
	{
		switch (m_stateMachine.State)
		{
			case State.OutOfTokens:
			case State.Error:
				ShowNextEvent();
				return true;
			case State.StartingEvent:
				return false;
			default:
				return GUIScreenManager.PopScreen();
		}
	}

	/// <summary>
	/// Registers the three tabs and wires every button and state machine callback once for the
	/// component's lifetime. The info tab gets no Selected callback.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_tabs = new List<Tab>(3);
		AddTab(infoTab);
		AddTab(ratingTab, OnRatingTabSelected);
		AddTab(leaderboardsTab, OnLeaderboardsTabSelected);
		goButton.Clicked += OnGoButtonClicked;
		leftButton.Clicked += OnNavigationButtonClicked;
		rightButton.Clicked += OnNavigationButtonClicked;
		noTokensCloseButton.Clicked += OnNoTokensCloseButtonClicked;
		noTokensAdvertButton.Clicked += OnNoTokensAdvertButtonClicked;
		noTokensShopButton.Clicked += OnNoTokensShopButtonClicked;
		foreach (Rating rating in ratingTab.ratings)
		{
			rating.button.Clicked += OnRatingButtonClicked;
		}
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateUpdated += OnStateUpdated;
		m_stateMachine.StateExited += OnStateExited;
	}
}

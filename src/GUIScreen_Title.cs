/*
 * Runs the title hub screen. Awake wires every button once. OnOpening subscribes to mission, news
 * and novice-award events, and OnClosing removes those handlers. Each click or controller move is
 * routed to a sub-panel that is shown and hidden through GUITransitions. SetExpandedButton,
 * HideMainTransitions and ShowMainTransitions switch the main view and the settings, profile and
 * challenge button groups together. m_autoSelectButton remembers which button opened a panel, so
 * CheckAutoSelectButton can re-expand its group and refocus it on return. UpdateCameraTarget eases
 * the camera to the mission start and then drifts it while idle; two coroutines cycle icons drawn
 * from weighted random bags; OnUpdate speaks idle comments and pushes conflict screens or deep
 * links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen_Title : GUIScreen
{
	/// <summary>
	/// Pairs a language name, in the form LocManager.IsCurrentLanguage and SetLanguage take, with
	/// the button that selects it. The button is matched by reference in OnLanguageButtonClicked.
	/// </summary>
	[Serializable]
	public class LanguageButtonData
	{
		public string languageName;
		public GUIButton languageButton;
	}

	/// <summary>
	/// Base for panels opened from a hub button. OnBack and OnUpdate test transition.IsShowing to
	/// find the open panel. CheckAutoSelectButton compares button against m_autoSelectButton to
	/// decide which group to re-expand.
	/// </summary>
	[Serializable]
	public class SubScreen
	{
		public GUIButton button;
		public GUITransition transition;
	}

	/// <summary>
	/// Info panel. All five buttons go to OnInfoSubButtonClicked. OnOpening may hide redeemeButton,
	/// move restoreButton into its place and set background height to 900.
	/// </summary>
	[Serializable]
	public class Info : SubScreen
	{
		public UITexture background;
		public GUIButton creditsButton;
		public GUIButton tutorialsButton;
		public GUIButton supportButton;
		public GUIButton redeemeButton;
		public GUIButton restoreButton;
	}

	/// <summary>
	/// Code-entry panel. exchange sends cdkeyLabel's text for verification. ExchangeResult then
	/// shows either cdkeySureTransiton or cdKeyErrorTransition, with the message in errorLabel.
	/// </summary>
	[Serializable]
	public class CdKey : SubScreen
	{
		public GUIButton cdKeyCloseButton;
		public GUIButton cdKeySureButton;
		public GUITransition cdKeyErrorTransition;
		public UILabel errorLabel;
		public GUITransition cdkeySureTransiton;
		public UILabel cdkeyLabel;
	}

	/// <summary>
	/// Not a SubScreen: its button only forwards to the accounts view. Its indicator gets
	/// GUIScreen_HubNews.NewNewsCount in SetExpandedButton.
	/// </summary>
	[Serializable]
	public class News
	{
		public GUIButton button;
		public GUINotificationIndicator notificationIndicator;
	}

	/// <summary>
	/// Entry under the challenge group that opens the novice award piece. Its indicator shows 1
	/// while SaveGameManager.CanAppendingReward is set, else 0.
	/// </summary>
	[Serializable]
	public class Novice
	{
		public GUIButton noviceButton;
		public GUINotificationIndicator notificationIndicator;
	}

	[Serializable]
	public class Languages : SubScreen
	{
		public LanguageButtonData[] languageButtons;
	}

	/// <summary>
	/// Toggle buttons. SetupGeneralSettings copies manager values into their IsSelected, and
	/// OnGeneralSettingsSubButtonClicked copies each toggle back into its manager.
	/// </summary>
	[Serializable]
	public class GeneralSettings : SubScreen
	{
		public GUIButton showChallengesButton;
		public GUIButton automaticPhotosButton;
		public GUIButton highQualityPhotosButton;
		public GUIButton musicButton;
		public GUIButton sfxButton;
		public GUIButton difficultyButton;
		public GUIDifficultyWidget difficultyWidget;
		public GUIButton showAccountButton;
	}

	/// <summary>
	/// leftButton and rightButton step through MissionManager.mainMissions with wrap-around. The
	/// GUILeaderboard instance behind leaderboardRef is re-set up for each mission.
	/// </summary>
	[Serializable]
	public class Leaderboard : SubScreen
	{
		public UISprite missionIconSprite;
		public UILabel missionNameLabel;
		public GUIButton missionButton;
		public GUIButton leftButton;
		public GUIButton rightButton;
		public PrefabReference leaderboardRef;
	}

	[Serializable]
	public class Challenges : SubScreen
	{
		public GUIElementList challengeList;
		public GameObject noChallengesObject;
		public GameObject toggleMirrorModeObject;
		public UISprite mirrorModeSprite;
		public GUIButton worldMapButton;
		public UISprite worldMapMissionIconSprite;
		public GameObject allChallengesCompleteObject;
		public GUIElementList itemList;
		public UIWidget itemListBackground;
		/// <summary>
		/// SetupChallenges sets itemListBackground.height to this value minus the list's
		/// AccumulatedSizeOffset.y, so an offset of -300 gives 540.
		/// </summary>
		public int itemListBackgroundBaseHeight = 240;
		public PrefabReference itemListStarRef;
	}

	[Serializable]
	public class Friends : SubScreen
	{
		public GUITransition loadingFriendsTransition;
		public GUITransition friendListTransition;
		public UIScrollView friendListScrollView;
		public GUIElementList friendList;
		public Transform friendListHeader;
		public UIWidget friendListBackground;
		/// <summary>
		/// SetupFriends places the header at the background position plus the list's y offset plus
		/// this value. It sets background height to that offset plus friendListBackgroundPadding;
		/// an offset of 400 gives a header at +620 and a height of 630.
		/// </summary>
		public int friendListHeaderOffset = 220;
		public int friendListBackgroundPadding = 230;
		public GUITransition noFriendsTransition;
		public GUITransition loadFriendsErrorTransition;
		public UILabel loadFriendsErrorReasonLabel;
		/// <summary>
		/// Localisation term formatted with one argument, the translated display error for the
		/// failing result.
		/// </summary>
		public string loadFriendsErrorReasonText = "ERROR_CODE";
	}

	[Serializable]
	public class Progress : SubScreen
	{
		public int minCombo = 2;
		public UILabel coinCountLabel;
		public UILabel rankLabel;
		public UILabel rankNameLabel;
		public GUIElement_CommonStar starCount;
		public UILabel goldMedalsLabel;
		public UILabel silverMedalsLabel;
		public UILabel bronzeMedalsLabel;
		public UILabel comboMaxLabel;
		/// <summary>
		/// UpdateMaxCombo enables exactly one of these renderers, picked from the max combo fill
		/// ratio, so the array must not be empty.
		/// </summary>
		public Renderer[] comboFillRenderers;
		public Texture easyComboFillTexture;
		public Texture hardComboFillTexture;
		public GameObject hardComboAddonObject;
		public Transform comboPunchPivot;
		public float comboPunchDuration = 0.35f;
		public float comboPunchScale = 1.2f;
		public GUIButton difficultyButton;
		public GUIDifficultyWidget difficultyWidget;
	}

	[Serializable]
	public class Versus : SubScreen
	{
		public GUIButton chooseGameButton;
		public GUIButton joinGameButton;
		public GUIButton hostGameButton;
		public GUIPlayerName playerName;
		public UISprite contentSprite;
	}

	/// <summary>
	/// Receives the item shown now (null on the first call) and returns the next one.
	/// AnimateItemCycler treats a returned item equal to the current one as "no change yet".
	/// </summary>
	public delegate Item ItemCyclerGetItemDelegate(Item previousItem);

	/// <summary>
	/// Settings for one icon slot animated by AnimateItemCycler. showPos is where the icon rests.
	/// The old icon slides to showPos minus transitionOffset on x, and the new one starts at
	/// showPos plus it. With the defaults the icon leaves toward (-40, 26) and arrives from (40,
	/// 26).
	/// </summary>
	[Serializable]
	public class ItemCycler
	{
		public UISprite iconSprite;

		public GUITransition saleTransition;
		public GUITransition newTransition;

		public Vector3 showPos = new Vector3(0.0f, 26.0f);
		/// <summary>
		/// The first icon stays for initialDelay + cycleDuration, which is 4.5 seconds with the
		/// defaults. Later icons stay for cycleDuration after their slide-in finishes.
		/// </summary>
		public float initialDelay = 1.5f;
		public float cycleDuration = 3.0f;
		public float transitionOffset = 40.0f;
		public float transitionDuration = 0.3f;

		/// <summary>
		/// transitionEaseInType drives both fades and the slide-in. transitionEaseOutType drives
		/// only the slide-out of the old icon.
		/// </summary>
		public GoEaseType transitionEaseInType = GoEaseType.QuartOut;
		public GoEaseType transitionEaseOutType = GoEaseType.QuintIn;
	}

	[Header("Title general")]
	public GUITransition[] mainTransitions;
	public GUITransition backButtonTransition;
	public GUIButton backButton;
	public GUITouchInteraction touchInteraction;

	[Header("Quit confirm")]
	public CommentMessageBag quitConfirmComments;
	public GUITransition quitConfirmTransition;
	public GUIButton quitConfirmOkayButton;
	public GUIButton quitConfirmCancelButton;

	[Header("Comments")]
	public float noInteractionCommentDelay = 30.0f;
	public CommentMessageBag commentMessageBag;

	[Header("Hub")]
	public GUIButton settingsButton;
	public GUIButton accountsButton;
	public GUIButton profileButton;
	public GUIButton locationButton;
	public GUIButton shopButton;
	public GUIButton challengeButton;
	public GUIButton itemShopButton;
	public UILabel shopLabel;
	public UILabel itemLabel;

	[Header("Settings")]
	public GUITransition[] settingsExpandedTransitions;
	public GUINotificationIndicator settingsNotificationIndicator;
	public GUIScreen_Title.Info info;
	public GUIScreen_Title.News news;
	public GUIScreen_Title.Languages languages;
	public GUIScreen_Title.GeneralSettings generalSettings;
	public GUIScreen_Title.CdKey cdKey;
	/// <summary>
	/// Awake moves each of these down by 210 units after hiding the account button in the general
	/// settings panel.
	/// </summary>
	public Transform[] gamecenter_movePos;
	public UISprite gamecenter_BackGround;

	[Header("Versus")]
	public GUITransition[] profileExpandedTransitions;
	public GUIButton photosButton;
	public GUIScreen_Title.Leaderboard leaderboard;
	public GUIScreen_Title.Friends friends;
	public GUIScreen_Title.Progress progress;
	public GUIScreen_Title.Versus versus;

	/// <summary>
	/// Awake moves each of these down by 210 units after hiding the friends button.
	/// </summary>
	public Transform[] friend_movePos;
	public UISprite friend_BackGround;

	[Header("Challenge")]
	public GUITransition[] challengeExpandedTransitions;
	public GUINotificationIndicator challengeNotificationIndicator;
	public GUIScreen_Title.Novice novice;
	public GUIScreen_Title.Challenges challenges;

	[Header("Accounts")]
	public GUINotificationIndicator accountsNotificationIndicator;
	public UISprite accountsIconSprite;
	public GUITransition accountsTransition;
	public Transform playerNameContainer;
	public GUIPlayerName playerName;
	public Transform accountListContainer;
	public UIWidget accountListBackground;
	/// <summary>
	/// SetupAccounts adds the account list's absolute y offset to this height, and to
	/// accountListBasePositionY for the container position.
	/// </summary>
	public int accountListBackgroundBaseHeight;
	public int accountListBasePositionY = 238;
	public GUIElementList accountList;
	public GUITransition accountsIntroTransition;
	public GUIButton accountsIntroOkayButton;

	public GUITransition accountErrorTransition;
	public UISprite accountErrorIconSprite;
	public UILabel accountErrorLabel;
	/// <summary>
	/// Term shown when the account has a LastAuthFailReason. Otherwise the display error for its
	/// LastResult is shown.
	/// </summary>
	public string accountErrorAuthFailedString = "ACCOUNT_AUTH_FAILED_REASON";

	[Header("Location")]
	public ItemCycler locationItemCycler;

	[Header("Shop")]
	public ItemCycler shopItemCycler;
	public float shopItemBoosterChance = 0.10f;

	[Header("Ad Gift")]
	public GUITransition adGiftTransition;
	public GUIButton adGiftButton;
	public Transform adGiftBottomNode;
	public Transform adGiftRightNode;
	public float adGiftButtomAspectThreshold = 4.0f/3.0f;
	public int minRankToShowAd = 2;
	/// <summary>
	/// Passed to GUIScreen_HubGift.SetZoneId before the gift screen transition starts.
	/// </summary>
	public string adZoneId = "cabin";

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.SineInOut;
	public float cameraEaseDuration = 0.5f;
	/// <summary>
	/// Scaled by the zoom's normalised position inside its limit and added to the camera offset. At
	/// half zoom this adds (0, -1.5, 0).
	/// </summary>
	public Vector3 cameraOffsetFromMaxZoom = new Vector3(0.0f, -3.0f, 0.0f);
	/// <summary>
	/// Each idle drift leg lasts a random duration from this range, 2 to 4 seconds by default.
	/// </summary>
	public FloatRange cameraIdlePeriod = new FloatRange(2.0f, 4.0f);
	/// <summary>
	/// A random end offset is drawn from this range for each idle leg; z is fixed at -20 in both
	/// bounds.
	/// </summary>
	public Vector3Range cameraIdleOffset = new Vector3Range(-0.25f, -0.15f, -20.0f, 0.25f, 0.15f, -20.0f);
	public Vector3Range cameraIdleRotation = new Vector3Range();
	/// <summary>
	/// Seconds of real time after the last touch before idle drifting resumes.
	/// </summary>
	public float cameraIdleTouchDelay = 3.0f;

	[Header("Hub hint (deprecated)")]
	public bool enableWorldHub = true;
	public float hubHintShowDelay = 4.0f;

	[Header("Yodo1 Buttons")]
	public GUIButton KTPlayButton;
	public GUIButton GMGButton;
	public GUIButton AboutButton;
	public GUIButton ExitButton;

	/// <summary>
	/// These four flags are set in OnOpening from the publish channel and the online parameter
	/// list. ShowOtherButton applies them to the button objects.
	/// </summary>
	[NonSerialized]
	private bool showGMGButton = false;
	[NonSerialized]
	private bool showKTButton = false;
	[NonSerialized]
	private bool showAboutButton = false;
	[NonSerialized]
	private bool showExitButton = false;

	/// <summary>
	/// State of the idle camera drift. Start and end are the ends of the current leg, current is
	/// the eased blend between them, and the timer counts up to m_cameraIdlePeriod.
	/// </summary>
	private Vector3 m_cameraIdleStartOffset;
	private Vector3 m_cameraIdleCurrentOffset;
	private Vector3 m_cameraIdleEndOffset;
	private Vector3 m_cameraIdleStartRotation;
	private Vector3 m_cameraIdleCurrentRotation;
	private Vector3 m_cameraIdleEndRotation;
	private float m_cameraIdlePeriod;
	private float m_cameraIdleTimer;
	/// <summary>
	/// Real-time stamp of the most recent frame with a touch pressed, refreshed in
	/// UpdateCameraTarget.
	/// </summary>
	private float m_lastTouchTime;
	private float m_nextIdleCommentTime;
	public int m_beginGameCount;
	private Vector3 m_shopItemInitialPos;
	/// <summary>
	/// The button that opened the current panel or screen. CheckAutoSelectButton uses it once to
	/// restore focus and the expanded group, then clears it.
	/// </summary>
	private GUIButton m_autoSelectButton;
	/// <summary>
	/// Set by OnChallengesButtonFocused only while the challenges panel is showing. Used to return
	/// focus there when the panel reopens or when Right is pressed from the back button.
	/// </summary>
	private GUIButton m_lastFocusedChallengesButton;
	/// <summary>
	/// The one friend row currently selected, or null. It is cleared when main transitions hide,
	/// the friends panel closes or a friend is removed.
	/// </summary>
	private GUIElement_HubFriendsPlayer m_selectedFriend;
	/// <summary>
	/// MissionId the leaderboard last showed. Left and right buttons find their position from it,
	/// and reopening the leaderboard starts there.
	/// </summary>
	private string m_lastLeaderboardMissionId;
	/// <summary>
	/// Set when the difficulty picker was opened from general settings rather than progress. OnBack
	/// uses it to decide which panel to reopen.
	/// </summary>
	private bool m_pressedDifficultyButtonFromSettings;

	private List<GUITitleNotification> m_activeNotifications = new List<GUITitleNotification>();
	/// <summary>
	/// Random bags for the item cyclers. An item may appear several times in a bag, which raises
	/// its chance of being drawn.
	/// </summary>
	private List<Item> m_randomMissions = new List<Item>();
	private List<Item> m_randomBoosters = new List<Item>();
	private List<Item> m_randomLockedItems = new List<Item>();
	private List<Item> m_randomItems = new List<Item>();

	/// <summary>
	/// True only when enableWorldHub is set, the screen is open, and it has been open at least
	/// hubHintShowDelay seconds (4 by default).
	/// </summary>
	public bool ShouldShowHubHint
	{
		get
		{
			return
				enableWorldHub &&
					IsOpen &&
					TimeSinceOpen >= hubHintShowDelay;
		}
	}

	/// <summary>
	/// Stored in PlayerPrefs as 0 or 1. A missing key reads as 0, so a fresh install counts as not
	/// seen.
	/// </summary>
	private bool HasSeenAccountsIntro
	{
		get { return PlayerPrefs.GetInt("has_seen_accounts_intro") != 0; }
		set { PlayerPrefs.SetInt("has_seen_accounts_intro", value ? 1 : 0); }
	}
	/// <summary>
	/// True while the intro is unseen and no online account is linked, processing or authenticated.
	/// List.Find returns null when no account matches.
	/// </summary>
	private bool ShouldShowAccountsIntro
	{
		get
		{
			return
				!HasSeenAccountsIntro &&
					OnlineAccount.Instances.Find(delegate (OnlineAccount a)
						{
							return a.IsLinked || a.IsProcessing || a.IsAuthenticated;
						}) == null;
		}
	}

	/// <summary>
	/// For the first cameraEaseDuration seconds, eases from initialTarget toward the target
	/// settings and the mission start position, and clears the idle state. After that it snaps
	/// position and settings every frame and layers idle drift, zoom and drag on top. It always
	/// returns true.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if (elapsedTime < cameraEaseDuration)
		{
			currentTarget.Copy(initialTarget);
			currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
			currentTarget.pos = MathUtils.Ease(initialTarget.pos, Mission.Instance.StartPos, cameraEaseType, elapsedTime, cameraEaseDuration);
			// A zero period makes the timer check below true on the first idle frame, so drifting
			// begins with a new leg starting from zero offset.
			m_cameraIdleTimer = 0.0f;
			m_cameraIdlePeriod = 0.0f;
			m_cameraIdleEndOffset = Vector3.zero;
			m_cameraIdleEndRotation = Vector3.zero;
		}
		else
		{
			currentTarget.pos = Mission.Instance.StartPos;
			currentTarget.ApplySettings(cameraTargetSettings);
			// While a touch is held, the current blend becomes the leg's end and the timer is set
			// to the period. When idling resumes, a new leg starts from where the camera is, with
			// no jump.
			if (touchInteraction.IsPressed)
			{
				m_lastTouchTime = Time.realtimeSinceStartup;
				m_cameraIdleEndOffset = m_cameraIdleCurrentOffset;
				m_cameraIdleEndRotation = m_cameraIdleCurrentRotation;
				m_cameraIdleTimer = m_cameraIdlePeriod;
			}
			// Drifting advances only after cameraIdleTouchDelay seconds (3 by default) of real
			// time without a touch.
			if (Time.realtimeSinceStartup - m_lastTouchTime > cameraIdleTouchDelay)
			{
				m_cameraIdleTimer += deltaTime;
				if (m_cameraIdleTimer >= m_cameraIdlePeriod)
				{
					// Each new leg begins at the previous leg's end, so the motion stays
					// continuous.
					m_cameraIdleStartOffset = m_cameraIdleEndOffset;
					m_cameraIdleStartRotation = m_cameraIdleEndRotation;
					cameraIdleOffset.GetRandomValue(ref m_cameraIdleEndOffset);
					cameraIdleRotation.GetRandomValue(ref m_cameraIdleEndRotation);
					m_cameraIdlePeriod = cameraIdlePeriod.GetRandomValue();
					m_cameraIdleTimer = 0.0f;
				}
				GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.SineInOut);
				// Maps the timer to an eased 0..1 fraction. With a timer of 1.5 in a 3-second
				// period, SineInOut gives 0.5, so the camera sits halfway between the start and
				// end of the leg.
				float value = easeFunc(m_cameraIdleTimer, 0.0f, 1.0f, m_cameraIdlePeriod);
				m_cameraIdleCurrentOffset = Vector3.Lerp(m_cameraIdleStartOffset, m_cameraIdleEndOffset, value);
				m_cameraIdleCurrentRotation = Vector3.Lerp(m_cameraIdleStartRotation, m_cameraIdleEndRotation, value);
			}

			Vector3 offset = m_cameraIdleCurrentOffset;
			offset.z += touchInteraction.zoom;
			// Zoom pushes the offset along z. Its normalised position also pulls the camera by
			// cameraOffsetFromMaxZoom: at full zoom by (0, -3, 0), at no zoom not at all.
			offset += cameraOffsetFromMaxZoom * touchInteraction.zoom.limit.GetNormalisedValue(touchInteraction.zoom);

			Vector3 rotation = m_cameraIdleCurrentRotation;
			rotation.x += touchInteraction.DragY;
			rotation.y += touchInteraction.DragX;
			// When the main camera renders mirrored, the x offset and the yaw are negated so that
			// drift and drag match the flipped picture.
			if (MainCamera.Instance.FlipHorizontal)
			{
				offset.x = -offset.x;
				rotation.y = -rotation.y;
			}
			currentTarget.offset += offset;
			// The combined offset is rotated by the drift plus drag rotation before that rotation
			// is added to the target. The camera therefore orbits rather than only turning in
			// place.
			currentTarget.offset = Quaternion.Euler(rotation) * currentTarget.offset;
			currentTarget.rotation += rotation;
		}

		return true;
	}

	/// <summary>
	/// Compares today's day of the month with the day stored in SaveGameManager.CurrentLogin. A
	/// negative gap means the month rolled over, so the previous month's length is added: stored
	/// 30, today 2, previous month of 31 days gives -28 + 31 = 3. A gap of 1 flags a reward and
	/// increments ThirtyDay. A larger gap does the same and also resets LoginSuccess to 0. A gap of
	/// 0 changes nothing.
	/// </summary>
	private void checkLoginCount()
	{		
		int days = DateTime.Now.Day - SaveGameManager.CurrentLogin;
		if (days < 0)
		{
			DateTime previousMonth = DateTime.Now.AddMonths(-1);
			days += DateTime.DaysInMonth(previousMonth.Year, previousMonth.Month);
		}
		if (days == 1)
		{
			SaveGameManager.GetReward = true;
			SaveGameManager.ThirtyDay += 1;
		}
		else if (days > 1)
		{
			
			SaveGameManager.GetReward = true;
			SaveGameManager.ThirtyDay += 1;
			SaveGameManager.LoginSuccess = 0;
		}
	}

	#region GUIScreen implementation

	/// <summary>
	/// Any press while the hub front view is showing collapses the expanded settings, profile or
	/// challenge group.
	/// </summary>
	public override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (isPressed)
		{
			if (mainTransitions[0].IsShowing)
			{
				SetExpandedButton(null);
			}
		}
	}

	/// <summary>
	/// Syncs the save game. It then pushes a gift pack item only when the novice award piece is not
	/// shown, no screen transition is running, and the PUSH_TITLE online switch is on.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
		SaveGameManager.Synchronise(false);

		if (!GUIPiece.Get<GUIPiece_NoviceAward>().IsShown && !ScreenTransitionManager.Instance.IsRunning)
		{
			if (UmengOnlineConfig.GetSwitchByKey("PUSH_TITLE"))
			{
				GUIPiece.Get<GUIPiece_GiftPack>().PushItem();
			}
		}
	}
	public override void OnOpening()
	{
		base.OnOpening();
		// Must run before CurrentLogin is overwritten further down, because it reads the stored
		// day.
		checkLoginCount();

		GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();
		GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

		ResetIdleTime();
		m_activeNotifications.Clear();
		// Each handler added here is removed in OnClosing. Delegates built from the same method
		// and target compare equal, so the -= there removes these.
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += new Action<GUIButton>(OnGoButtonClicked);
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show("");

		MissionManager.Instance.EventsLoaded += new Action<List<OnlineEvent>, OnlineClient.Result>(OnEventsLoaded);
		OnlineManager.Instance.NewsItemsLoaded += new Action<OnlineClient.Result>(OnNewsItemsChanged);
		NoviceAwardManager.instance.NoviceItemsLoaded += new Action(OnNoviceItemsChanged);

		// Brings the music and sound-effect toggles in line with SoundManager before the settings
		// panel can be opened.
		generalSettings.sfxButton.IsSelected = SoundManager.Instance.SFXEnabled;
		generalSettings.musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
        if (Yodo1SDKManager.isSupportKT()) {
            KTManager.ShowKTAd();
        }
        Show360Btn();


		// A new day is any change in the day of the month from the stored value.
		// CanAppendingReward is raised on a new day and lowered whenever the novice award cannot
		// be received. The award piece itself appears only on a new day when it can be received.
		bool isNewDay = DateTime.Now.Day != SaveGameManager.CurrentLogin;
        SaveGameManager.CurrentLogin = DateTime.Now.Day;
		if (isNewDay)
		{
			SaveGameManager.CanAppendingReward = true;
		}

		if (NoviceAwardManager.instance.CanReceive())
		{
			if (isNewDay)
			    GUIPiece.Get<GUIPiece_NoviceAward>().Show("");
		}
		else
		{
			SaveGameManager.CanAppendingReward = false;
		}
		// Shows the KT ad at most once per screen instance. The online switch must be on, it must
		// not be a new day, and the player must have played more than 3 games.
		if (!hasShownKT && UmengOnlineConfig.GetSwitchByKey("KT_Notification_day_once") && !isNewDay && SaveGameManager.PlayGameCount > 3)
		{
			
		    hasShownKT = true;
		    KTManager.ShowKTAd();
		}

		SetupAccounts();
		// The bags must be filled before the coroutines start. StartCoroutine runs each body up to
		// its first yield at once, and that first step already asks for an item.
		PopulateRandomWorldMapMissions();
		PopulateRandomShopItems();
		StartCoroutine(AnimateItemCycler(locationItemCycler, new ItemCyclerGetItemDelegate(GetNextWorldMapMission)));
		StartCoroutine(AnimateItemCycler(shopItemCycler, new ItemCyclerGetItemDelegate(GetNextShopItem)));
		// Uses the first online account's icon, so at least one OnlineAccount instance must exist
		// here.
		accountsIconSprite.spriteName = OnlineAccount.Instances[0].iconName;

		UpdateNotifications();

		OnlineManager.Instance.LoadNews();

		// OPENKTLIST is a comma-separated list. The KT button shows only if one entry equals the
		// publish channel code exactly. With "A,B" and channel "B" it shows; entries are not
		// trimmed, so "A, B" does not match "B".
		string list = Yodo1SDKManager.GetUMOnlineParams("OPENKTLIST");
		string channelName = Yodo1U3dUtils.GetPublishChannelCode();
		string[] channels = list.Split(',');
		bool findKt = false;
		foreach(string one in channels)
		{
			if (one.Equals(channelName))
			{
				findKt = true;
			}
		}
		showKTButton = findKt;
		// The more-games, about and exit buttons are enabled only for the channel code "CT".
		showGMGButton = Yodo1U3dUtils.GetPublishChannelCode().Equals("CT");
		showAboutButton = Yodo1U3dUtils.GetPublishChannelCode().Equals("CT");
		showExitButton = Yodo1U3dUtils.GetPublishChannelCode().Equals("CT");

		// Restores the group and focus remembered from before the screen closed, then forgets
		// them. It also decides whether the extra side buttons show.
		CheckAutoSelectButton();
		touchInteraction.Reset();


		// Unless the KT_REDEMPTION online parameter is exactly "on", the redeem button is hidden,
		// the restore button takes its position and the info background shrinks to 900.
		if (!Yodo1SDKManager.GetUMOnlineParams("KT_REDEMPTION").Equals("on"))
		{
			info.redeemeButton.gameObject.SetActive(false);
			info.restoreButton.transform.localPosition = info.redeemeButton.transform.localPosition;
			info.background.height = 900;
		}
		// Persists CurrentLogin and the reward flags changed above.
		SaveGameManager.Save();
	}
	/// <summary>
	/// StopAllCoroutines ends both item cyclers and any tween waits they started. The handlers
	/// added in OnOpening and Show360Btn are then removed, so none fire while the screen is closed.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();
		StopAllCoroutines();

		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= new Action<GUIButton>(OnGoButtonClicked);

		MissionManager.Instance.EventsLoaded -= new Action<List<OnlineEvent>, OnlineClient.Result>(OnEventsLoaded);
		OnlineManager.Instance.NewsItemsLoaded -= new Action<OnlineClient.Result>(OnNewsItemsChanged);
		NoviceAwardManager.instance.NoviceItemsLoaded -= new Action(OnNoviceItemsChanged);
		m_360LoginBtn.Clicked -= On360Login;

		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		GUIPiece.Get<GUIPiece_GiftBagButton>().Hide();
		// Resets the gift bag button's show duration to 0.5 seconds.
		GUIPiece.Get<GUIPiece_GiftBagButton>().transition.showDuration = 0.5f;
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		OnlineManager.Instance.LoggedIn -= new Action(OnLoggedIn);
		OnlineManager.Instance.FriendPlayersChanged -= new Action(OnFriendPlayersChanged);
		OnlineAccount.Linked -= new Action<OnlineAccount>(OnAccountLinked);
		AdManager.AdLoaded -= new Action(OnAdLoaded);
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
	}

	/// <summary>
	/// Checks the panels in a fixed order and closes the first one showing, usually restoring the
	/// hub view. It always returns true. With nothing open it asks the SDK manager for its exit
	/// dialog. The difficulty picker returns to the panel that opened it, and a player name being
	/// edited only stops editing on the first press.
	/// </summary>
	public override bool OnBack()
	{
		if (info.transition.IsShowing)
		{
			info.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (languages.transition.IsShowing)
		{
			languages.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (generalSettings.transition.IsShowing)
		{
			generalSettings.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (GUIPiece.Get<GUIPiece_HubChooseDifficulty>().IsShowing)
		{
			GUIPiece.Get<GUIPiece_HubChooseDifficulty>().Hide();
			if (m_pressedDifficultyButtonFromSettings)
			{
				generalSettings.transition.Show();
				SetupGeneralSettings();
			}
			else
			{
				progress.transition.Show();
				SetupProgress();
			}
			return true;
		}
		else if (progress.transition.IsShowing)
		{
			progress.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (friends.transition.IsShowing)
		{
			m_selectedFriend = null;
			friends.transition.Hide();
			friends.friendListTransition.Hide();
			friends.loadingFriendsTransition.Hide();
			friends.noFriendsTransition.Hide();
			friends.loadFriendsErrorTransition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (challenges.transition.IsShowing)
		{
			challenges.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (accountsTransition.IsShowing)
		{
			if (playerName.IsEditing)
			{
				playerName.StopEditing();
			}
			else
			{
				accountsTransition.Hide();
				ShowMainTransitions();
			}
			return true;
		}
		else if (accountsIntroTransition.IsShowing)
		{
			accountsIntroTransition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (accountErrorTransition.IsShowing)
		{
			// If another account still has an error, that error is shown next. ShowAccountError
			// clears each error it displays, so repeated back presses step through every failing
			// account before the accounts list returns.
			GUIElement_HubSettingsAccount errorAccountElem = accountList.FindElement<GUIElement_HubSettingsAccount>(delegate (GUIElement_HubSettingsAccount a)
				{
					return a.Account.HasError;
				});
			if (errorAccountElem)
			{
				ShowAccountError(errorAccountElem);
			}
			else
			{
				accountErrorTransition.Hide();
				accountsTransition.Show();
			}
			return true;
		}
		else if (versus.transition.IsShowing)
		{
			if (versus.playerName.IsEditing)
			{
				versus.playerName.StopEditing();
			}
			else
			{
				versus.transition.Hide();
				ShowMainTransitions();
			}
			return true;
		}
		else if (leaderboard.transition.IsShowing)
		{
			leaderboard.transition.Hide();
			ShowMainTransitions();
			return true;
		}
		else if (quitConfirmTransition.IsShowing)
		{
			quitConfirmTransition.Hide();
			ShowMainTransitions();
			return true;
		}
		else
		{
			Yodo1SDKManager.instance.ShowExitGame();
			return true;
		}
	}
	#endregion
	private bool hasShownGMG = false;
	private bool hasShownKT = false;
	public GUIButton m_360LoginBtn;
	/// <summary>
	/// Speaks an idle comment only while the hub front view is showing, then rearms the delay.
	/// </summary>
	public override void OnUpdate()
	{
		if (Time.realtimeSinceStartup >= m_nextIdleCommentTime)
		{
			if (mainTransitions[0].IsShowing)
			{
				commentMessageBag.Speak();
				ResetIdleTime();
			}
		}
		// While the versus panel is open, join needs a client ready to connect. Host also needs
		// the server state to be None.
		if (versus.transition.IsShowing)
		{
			bool ableToConnect = NetClient.Instance.IsReadyToConnect;
			versus.joinGameButton.IsDisabled = !ableToConnect;
			versus.hostGameButton.IsDisabled = NetServer.Instance.State != NetState.None || !ableToConnect;
		}
		else if (accountsTransition.IsShowing)
		{
			// While the accounts list is open, any account that gains an error switches the view
			// to the error panel on the next frame.
			GUIElement_HubSettingsAccount errorAccountElem = accountList.FindElement<GUIElement_HubSettingsAccount>(delegate (GUIElement_HubSettingsAccount a)
				{
					return a.Account.HasError;
				});
			if (errorAccountElem)
			{
				ShowAccountError(errorAccountElem);
			}
		}

		// At most one of these actions runs per frame, in priority order: account link conflict,
		// save game conflict, then the next deep link.
		if (!GUIScreenManager.IsBlocked)
		{
			if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
			}
			else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
			}
			else if (NotificationManager.CanOpenDeepLink())
			{
				NotificationManager.OpenNextDeepLink();
			}
		}
	}

	#region MonoBehaviour functions
	/// <summary>
	/// Wires every button handler once for the life of the object; OnClosing does not remove these.
	/// It then adjusts the layout. The cd key and item shop entries are shown. The friends button
	/// is hidden and its rows moved 210 down. The restore and show-account buttons are hidden and
	/// the settings rows moved 210 down.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		backButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnBackButtonNavigate);
		quitConfirmOkayButton.Clicked += new Action<GUIButton>(OnQuitConfirmButtonClicked);
		quitConfirmCancelButton.Clicked += new Action<GUIButton>(OnQuitConfirmButtonClicked);
		settingsButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		accountsButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		profileButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		locationButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		shopButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		itemShopButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		adGiftButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		challengeButton.Clicked += new Action<GUIButton>(OnHubButtonClicked);
		settingsButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		accountsButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		profileButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		locationButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		shopButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		itemShopButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		adGiftButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);
		challengeButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnHubButtonNavigate);

		info.button.Clicked += new Action<GUIButton>(OnSettingsSubButtonClicked);
		news.button.Clicked += new Action<GUIButton>(OnSettingsSubButtonClicked);
		languages.button.Clicked += new Action<GUIButton>(OnSettingsSubButtonClicked);
		generalSettings.button.Clicked += new Action<GUIButton>(OnSettingsSubButtonClicked);
		info.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnSettingsSubButtonNavigate);
		news.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnSettingsSubButtonNavigate);
		languages.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnSettingsSubButtonNavigate);
		generalSettings.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnSettingsSubButtonNavigate);
		generalSettings.showAccountButton.Clicked += OnShowAccount;
		info.creditsButton.Clicked += new Action<GUIButton>(OnInfoSubButtonClicked);
		info.supportButton.Clicked += new Action<GUIButton>(OnInfoSubButtonClicked);
		info.tutorialsButton.Clicked += new Action<GUIButton>(OnInfoSubButtonClicked);
		info.redeemeButton.Clicked += new Action<GUIButton>(OnInfoSubButtonClicked);
		info.restoreButton.Clicked += new Action<GUIButton>(OnInfoSubButtonClicked);
		for (int i = 0; i < languages.languageButtons.Length; i++)
		{
			languages.languageButtons[i].languageButton.Clicked += new Action<GUIButton>(OnLanguageButtonClicked);
		}
		generalSettings.showChallengesButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);
		generalSettings.automaticPhotosButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);
		generalSettings.highQualityPhotosButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);
		generalSettings.musicButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);
		generalSettings.sfxButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);
		generalSettings.difficultyButton.Clicked += new Action<GUIButton>(OnGeneralSettingsSubButtonClicked);

		progress.button.Clicked += new Action<GUIButton>(OnProfileSubButtonClicked);
		friends.button.Clicked += new Action<GUIButton>(OnProfileSubButtonClicked);
		photosButton.Clicked += new Action<GUIButton>(OnProfileSubButtonClicked);
		leaderboard.button.Clicked += new Action<GUIButton>(OnProfileSubButtonClicked);
		versus.button.Clicked += new Action<GUIButton>(OnProfileSubButtonClicked);
		progress.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnProfileSubButtonNavigate);
		friends.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnProfileSubButtonNavigate);
		photosButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnProfileSubButtonNavigate);
		leaderboard.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnProfileSubButtonNavigate);
		versus.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnProfileSubButtonNavigate);

		challenges.button.Clicked += new Action<GUIButton>(OnChallengeSubButtonClicked);
		novice.noviceButton.Clicked += new Action<GUIButton>(OnChallengeSubButtonClicked);
		challenges.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnChallengeSubButtonNavigate);
		novice.noviceButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnChallengeSubButtonNavigate);
		progress.difficultyButton.Clicked += new Action<GUIButton>(OnProgressDifficultyButtonClicked);
		challenges.worldMapButton.Clicked += new Action<GUIButton>(OnChallengesWorldMapButtonClicked);

		accountsIntroOkayButton.Clicked += new Action<GUIButton>(OnAccountsIntroOkayButtonClicked);

		versus.chooseGameButton.Clicked += new Action<GUIButton>(OnVersusSubButtonClicked);
		versus.joinGameButton.Clicked += new Action<GUIButton>(OnVersusSubButtonClicked);
		versus.hostGameButton.Clicked += new Action<GUIButton>(OnVersusSubButtonClicked);

		// Chooses the versus icon sprite name from the SDK manager's check.
		if (Yodo1SDKManager.isUseOPPO())
		{
            versus.contentSprite.spriteName = "gui_icon_versus_oppo";
        }
        else
		{
            versus.contentSprite.spriteName = "gui_icon_versus";
        }

		cdKey.button.gameObject.SetActive(true);
		// Later in Awake this showPos is replaced with (0, 640, 0), so 850 does not remain in
		// effect.
		settingsExpandedTransitions[0].showPos = new Vector3(0.0f, 850.0f, 0.0f);
		cdKey.button.Clicked += new Action<GUIButton>(OnSettingsSubButtonClicked);
		cdKey.cdKeyCloseButton.Clicked += new Action<GUIButton>(OnCdKeySubButtonClicked);
		cdKey.cdKeySureButton.Clicked += new Action<GUIButton>(OnCdKeySubButtonClicked);
		cdKey.button.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnSettingsSubButtonNavigate);
		itemShopButton.gameObject.SetActive(true);
		itemLabel.gameObject.SetActive(true);
		shopLabel.gameObject.SetActive(false);
		leaderboard.missionButton.Clicked += new Action<GUIButton>(OnLeaderboardSubButtonClicked);
		leaderboard.leftButton.Clicked += new Action<GUIButton>(OnLeaderboardSubButtonClicked);
		leaderboard.rightButton.Clicked += new Action<GUIButton>(OnLeaderboardSubButtonClicked);
		leaderboard.missionButton.CustomNavigate += new GUIButton.CustomNavigateDelegate(OnLeaderboardMissionButtonNavigate);
		leaderboard.missionButton.Focused += new GUIButton.FocusedDelegate(OnLeaderboardMissionButtonFocused);

		GMGButton.Clicked += this.ShowGMG;
		KTPlayButton.Clicked += this.ShowKT;
		AboutButton.Clicked += this.ShowAbout;
		ExitButton.Clicked += this.OnExit;

		Mission.MusicTrackLoaded += new Action(OnMusicTrackLoaded);

		friends.button.gameObject.SetActive(false);

		// Moves each listed row down 210 units. The profile group's show position and background
		// are set to 840 to match.
		for (int index = 0; index < friend_movePos.Length; index++) {
			friend_movePos [index].localPosition = friend_movePos[index].localPosition - new Vector3(0.0f, 210.0f);
		}
		profileExpandedTransitions[0].showPos = new Vector3(0.0f, 840);
		friend_BackGround.height = 840;

		info.restoreButton.gameObject.SetActive (false);
		info.transition.showPos = new Vector3 (74.0f, -200f);

		generalSettings.showAccountButton.gameObject.SetActive (false);
		for (int index = 0; index < gamecenter_movePos.Length; index++) {
			gamecenter_movePos [index].localPosition = gamecenter_movePos [index].localPosition - new Vector3(0.0f,210f);
		}
			// Final settings group show position, replacing the value set earlier in Awake. The
			// background height set next is 680.
			settingsExpandedTransitions [0].showPos = new Vector3 (0.0f, 640);
		gamecenter_BackGround.height = 680;
	}

	/// <summary>
	/// Goes through OnHubButtonClicked as if the accounts hub button were clicked, so its
	/// front-view check and error/intro/list choice apply.
	/// </summary>
	public void OnShowAccount(GUIButton button)
	{
		OnHubButtonClicked (accountsButton);
	}

	/// <summary>
	/// After this, the next CheckAutoSelectButton restores no focus and shows the extra side
	/// buttons.
	/// </summary>
	public void ClearAutoSelectButton()
	{
		m_autoSelectButton = null;
	}
	private void OnBetaButtonClicked(GUIButton button)
	{
		KTManager.ShowKT();
	}

	#endregion

	/// <summary>
	/// With touch or mouse, it shows the back button and selects the given object, or the back
	/// button when none is given. With a controller the back button stays hidden and the given
	/// object, even null, becomes the selection.
	/// </summary>
	private void ShowBackButtonAndSelect(GameObject newSelectedObject)
	{
		if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
		{
			backButtonTransition.Show();
			UICamera.selectedObject = newSelectedObject ? newSelectedObject : backButton.gameObject;
		}
		else
		{
			UICamera.selectedObject = newSelectedObject;
		}

	}

	private void ResetIdleTime()
	{
		m_nextIdleCommentTime = Time.realtimeSinceStartup + noInteractionCommentDelay;
	}

	/// <summary>
	/// Builds the account rows only once: it does nothing if the list already has elements or there
	/// are no accounts. Accounts beyond maxElementCount are skipped. The absolute list offset then
	/// grows the background and raises the container: an offset of -180 gives height base + 180 and
	/// container y 238 + 180 = 418.
	/// </summary>
	private void SetupAccounts()
	{
		if (OnlineAccount.Instances.Count > 0 && accountList.ElementCount == 0)
		{
			for (int i = 0; i < OnlineAccount.Instances.Count; i++)
			{
				OnlineAccount account = OnlineAccount.Instances[i];
				if (accountList.ElementCount >= accountList.maxElementCount)
				{
					continue;
				}
				GUIElement_HubSettingsAccount accountElem = accountList.AddElement<GUIElement_HubSettingsAccount>();
				accountElem.ShowLinkErrorClicked = new Action<GUIElement_HubSettingsAccount>(OnShowAccountLinkErrorClicked);
				accountElem.Account = account;
			}
			accountList.UpdateElementPositions();

			int heightOffset = (int)Mathf.Abs(accountList.AccumulatedSizeOffset.y);
			accountListBackground.height = accountListBackgroundBaseHeight + heightOffset;

			Vector3 containerPos = accountListContainer.transform.localPosition;
			containerPos.y = accountListBasePositionY + heightOffset;
			accountListContainer.transform.localPosition = containerPos;
		}
	}
	private void On360Login(GUIButton button)
	{
		Yodo1SDKManager.ShowLogin (); 
	}
	/// <summary>
	/// Shows the login button only when the SDK manager reports it should. The click handler is
	/// added on every opening and removed once in OnClosing.
	/// </summary>
	private void Show360Btn(){
		m_360LoginBtn.gameObject.SetActive (Yodo1SDKManager.ifShowLogin ());
		m_360LoginBtn.Clicked += On360Login;
	
	}
	/// <summary>
	/// Shows the auth-failed term when LastAuthFailReason is set, else the display error for
	/// LastResult. It then clears the error so it is reported only once. The error transition is
	/// snapped hidden before Show so it plays again even if already up, and the accounts list is
	/// snapped away with no animation.
	/// </summary>
	private void ShowAccountError(GUIElement_HubSettingsAccount errorAccountElem)
	{
		accountErrorIconSprite.spriteName = errorAccountElem.Account.iconName;
		if (!string.IsNullOrEmpty(errorAccountElem.Account.LastAuthFailReason))
		{
			GUIUtils.SetTerm(accountErrorLabel, accountErrorAuthFailedString);
		}
		else
		{
			GUIUtils.SetTerm(accountErrorLabel, OnlineClient.GetDisplayErrorMessage(errorAccountElem.Account.LastResult));
		}
		errorAccountElem.Account.ClearError();

		if (accountErrorTransition.IsShowing)
		{
			accountErrorTransition.SnapHide();
		}
		accountErrorTransition.Show();
		accountsTransition.SnapHide();
	}

	/// <summary>
	/// Returning true consumes the navigation. Right from the back button moves into the open
	/// panel: to the current language, the difficulty button, the leaderboard mission (Up too), or
	/// the last focused or first challenge item. Languages, leaderboard and challenges swallow
	/// every direction. General settings consumes only Right. With no such panel open, default
	/// navigation is used.
	/// </summary>
	private bool OnBackButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		ResetIdleTime();
		if (languages.transition.IsShowing)
		{
			if (navigationDir == GUINavigationDir.Right)
			{
				foreach (LanguageButtonData languageButton in languages.languageButtons)
				{
					if (LocManager.Instance.IsCurrentLanguage(languageButton.languageName))
					{
						UICamera.selectedObject = languageButton.languageButton.gameObject;
						break;
					}
				}
			}
			return true;
		}
		else if (generalSettings.transition.IsShowing)
		{
			if (navigationDir == GUINavigationDir.Right)
			{
				UICamera.selectedObject = generalSettings.difficultyButton.gameObject;
				return true;
			}
		}
		else if (leaderboard.transition.IsShowing)
		{
			if (navigationDir == GUINavigationDir.Right || navigationDir == GUINavigationDir.Up)
			{
				UICamera.selectedObject = leaderboard.missionButton.gameObject;
			}
			return true;
		}
		else if (challenges.transition.IsShowing)
		{
			if (navigationDir == GUINavigationDir.Right)
			{
				if (m_lastFocusedChallengesButton && m_lastFocusedChallengesButton.gameObject.activeInHierarchy)
				{
					UICamera.selectedObject = m_lastFocusedChallengesButton.gameObject;
				}
				else
				{
					// Falls back to the first item progress row, which requires the item list to
					// have at least one element.
					UICamera.selectedObject = challenges.itemList.GetElementAt<GUIElement_HubItemProgress>(0).button.gameObject;
				}
			}
			return true;
		}

		return false;
	}

	private void OnQuitConfirmButtonClicked(GUIButton button)
	{
		// Ignores clicks unless the quit confirmation is showing, so a click that lands while it
		// is hiding has no effect.
		if (!quitConfirmTransition.IsShowing)
		{
			return;
		}
		if (button == quitConfirmOkayButton)
		{
			Application.Quit();

		}
		else
		{
			quitConfirmTransition.Hide();
			ShowMainTransitions();
		}
	}

	

	private void ShowYodo1Video()
	{
		GUIPiece.Get<GUIPiece_Yodo1Video>().Show();
	}

	#region Hub
	/// <summary>
	/// Collapses the expanded group and forgets the remembered button before play starts. When
	/// SWITCH_OPEN_LUCKYVIEW is on, the video piece shows instead of starting the mission: first a
	/// gift pack push that calls back into ShowYodo1Video if PUSH_STARTGAME is on, otherwise
	/// directly. With the switch off the mission begins at once.
	/// </summary>
	private void OnGoButtonClicked(GUIButton button)
	{
		SetExpandedButton(null);
		m_autoSelectButton = null;

		if (UmengOnlineConfig.GetSwitchByKey("SWITCH_OPEN_LUCKYVIEW"))
		{
            if (UmengOnlineConfig.GetSwitchByKey("PUSH_STARTGAME"))
            {
                GUIPiece.Get<GUIPiece_GiftPack>().PushItem(new Action(ShowYodo1Video));
            }
            else
            {
                ShowYodo1Video();
            }

		}
		else
		{	
           Mission.Instance.Begin();
		}
	}

	private void OnEventsLoaded(List<OnlineEvent> events, OnlineClient.Result result)
	{
		UpdateNotifications();
	}

	private void OnNewsItemsChanged(OnlineClient.Result result)
	{
		UpdateNotifications();
	}

	private void OnAdLoaded()
	{
		UpdateNotifications();
	}

	private void OnAccountLinked(OnlineAccount account)
	{
		UpdateNotifications();
	}

	private void OnNoviceItemsChanged()
	{
		UpdateNotifications();
        // Sets the novice badge here as well, since UpdateNotifications sets only the challenge
        // badge from the same flag.
        novice.notificationIndicator.Count = SaveGameManager.CanAppendingReward ? 1 : 0;
	}

	/// <summary>
	/// Recomputes the hub badges. Settings shows the new news count. Accounts shows the number of
	/// accounts with errors, raised to at least 1 while the accounts intro is due: no errors with
	/// the intro unseen gives 1. Challenge shows 1 while CanAppendingReward is set. The ad gift
	/// transition is always hidden.
	/// </summary>
	private void UpdateNotifications()
	{
		settingsNotificationIndicator.Count = GUIScreen_HubNews.NewNewsCount;
		accountsNotificationIndicator.Count = ListUtils.Count<OnlineAccount>(OnlineAccount.Instances, delegate (OnlineAccount a)
		{
			return a.HasError;
		});
        challengeNotificationIndicator.Count = SaveGameManager.CanAppendingReward ? 1 : 0;
        if (ShouldShowAccountsIntro)
		{
			accountsNotificationIndicator.Count = Mathf.Max(1, accountsNotificationIndicator.Count);
		}
        adGiftTransition.SetVisible(false);
	}

	/// <summary>
	/// Ignored unless the hub front view is showing. Settings, profile and challenge toggle their
	/// group: when the button reports IsSelected after the click, its group expands and the side
	/// buttons hide; otherwise everything collapses and the side buttons return. The other buttons
	/// record themselves in m_autoSelectButton before leaving.
	/// </summary>
	private void OnHubButtonClicked(GUIButton button)
	{
		if (!mainTransitions[0].IsShowing)
		{
			return;
		}

		ResetIdleTime();
		if (button == settingsButton || button == profileButton || button == challengeButton)
		{
			if (button.IsSelected)
			{
				SetExpandedButton(button);
				m_autoSelectButton = button;
				HideOtherButton();
				// Settings sends its own event name; profile and challenge both send the profile
				// event name.
				Yodo1SDKManager.EventWithJson(button == settingsButton ? "CLICK_TITLE_SETTING" : "CLICK_TITLE_PROFILE", "");
				if (button == settingsButton)
				{
					Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_SETTING");
				}
				else if(button == challengeButton)
				{
					Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_CHALLENGE");

				}
			}
			else
			{
				SetExpandedButton(null);
				m_autoSelectButton = null;
				ShowOtherButton();
			}
		}
		else if (button == accountsButton)
		{
			m_autoSelectButton = accountsButton;

			// Priority for the accounts entry: show a pending account error first, then the
			// one-time intro, and only then the account list. Main transitions hide in every case.
			GUIElement_HubSettingsAccount errorAccountElem = accountList.FindElement<GUIElement_HubSettingsAccount>(delegate (GUIElement_HubSettingsAccount a)
			{
				return a.Account.HasError;
			});
			if (errorAccountElem)
			{
				ShowAccountError(errorAccountElem);
				ShowBackButtonAndSelect(null);
			}
			else if (ShouldShowAccountsIntro)
			{
				accountsIntroTransition.Show();
			}
			else
			{
				accountsTransition.Show();
				// Selects the first account row's toggle, which requires SetupAccounts to have
				// added at least one row.
				ShowBackButtonAndSelect(accountList.GetElementAt<GUIElement_HubSettingsAccount>(0).toggleButton.gameObject);
			}
			HideMainTransitions();
		}
		else if (button == locationButton)
		{
			m_autoSelectButton = locationButton;
			SetExpandedButton(null);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubMainMissions>(), "map", false, false);
			Yodo1SDKManager.EventWithJson("CLICK_TITLE_MAP", "");
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_MAP");
		}
		else if (button == shopButton)
		{
			m_autoSelectButton = shopButton;
			SetExpandedButton(null);
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			// Shop and item shop open the same shop screen. Only the flag passed to SetPruductTabs
			// differs: false for the shop button, true for the item shop button.
			shopScreen.SetPruductTabs(false);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
			Yodo1SDKManager.EventWithJson("CLICK_TITLE_SHOP", "");
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_SHOP");
		}
		else if (button == itemShopButton)
		{
			m_autoSelectButton = itemShopButton;
			SetExpandedButton(null);
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			shopScreen.SetPruductTabs(true);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
			Yodo1SDKManager.EventWithJson("CLICK_TITLE_SHOP_ITEM", "");
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_HOME_ITEMSHOP");
		}
		else if (button == adGiftButton)
		{
			m_autoSelectButton = adGiftButton;
			SetExpandedButton(null);
			// The zone id must be set before the transition starts so the gift screen opens with
			// it.
			GUIScreen.Get<GUIScreen_HubGift>().SetZoneId(adZoneId);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubGift>(), "gift", false, true);
		}
	}

	/// <summary>
	/// While the front view is hidden, every direction is swallowed. Otherwise it moves along fixed
	/// paths: accounts Left to profile, settings Right to profile, profile Right to location and
	/// Left to challenge, location Right to shop and Left to profile. Each move collapses the
	/// expanded group. Other pairs return false so the default navigation applies.
	/// </summary>
	private bool OnHubButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!mainTransitions[0].IsShowing)
		{
			return true;
		}
		ResetIdleTime();
		if (button == accountsButton && navigationDir == GUINavigationDir.Left)
		{
			UICamera.selectedObject = profileButton.gameObject;
			return true;
		}
		else if (button == profileButton)
		{
			if (navigationDir == GUINavigationDir.Right)
			{
				UICamera.selectedObject = locationButton.gameObject;
				SetExpandedButton(null);
				return true;
			}
			else if (navigationDir == GUINavigationDir.Left)
			{
				UICamera.selectedObject = challengeButton.gameObject;
				SetExpandedButton(null);
				return true;
			}
		}
		else if (button == settingsButton && navigationDir == GUINavigationDir.Right)
		{
			UICamera.selectedObject = profileButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		else if (button == locationButton)
		{
			if (navigationDir == GUINavigationDir.Right)
			{
				UICamera.selectedObject = shopButton.gameObject;
				SetExpandedButton(null);
				return true;
			}
			else if (navigationDir == GUINavigationDir.Left)
			{
				UICamera.selectedObject = profileButton.gameObject;
				SetExpandedButton(null);
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Settings 
	/// <summary>
	/// Acts only while the settings group is expanded. Languages, info, general settings and cd key
	/// each hide the main view through the flag at the end. The news button instead forwards to the
	/// accounts entry, which hides the main view itself.
	/// </summary>
	private void OnSettingsSubButtonClicked(GUIButton button)
	{
		if (!settingsButton.IsSelected)
		{
			return;
		}

		ResetIdleTime();
		bool hideMainTransitions = false;
		if (button == languages.button)
		{
			languages.transition.Show();
			GameObject selectedLanguageButtonObject = null;
			// Marks the current language's button selected and clears every other. If no name
			// matches, null is passed on and the back button is selected instead with touch input.
			foreach (LanguageButtonData languageButton in languages.languageButtons)
			{
				if (LocManager.Instance.IsCurrentLanguage(languageButton.languageName))
				{
					languageButton.languageButton.IsSelected = true;
					selectedLanguageButtonObject = languageButton.languageButton.gameObject;
				}
				else
				{
					languageButton.languageButton.IsSelected = false;
				}
			}
			ShowBackButtonAndSelect(selectedLanguageButtonObject);
			hideMainTransitions = true;
			m_autoSelectButton = languages.button;
		}
		else if (button == info.button)
		{
			info.transition.Show();
			ShowBackButtonAndSelect(info.creditsButton.gameObject);
			hideMainTransitions = true;
			m_autoSelectButton = info.button;
		}
		else if (button == news.button)
		{
			m_autoSelectButton = news.button;
			SetExpandedButton(null);
			OnHubButtonClicked(accountsButton);
		}
		else if (button == generalSettings.button)
		{
			SetupGeneralSettings();
			generalSettings.transition.Show();
			ShowBackButtonAndSelect(generalSettings.difficultyButton.gameObject);
			m_autoSelectButton = generalSettings.button;
			hideMainTransitions = true;
		}
		else if (button == cdKey.button)
		{
			cdKey.transition.Show();
			hideMainTransitions = true;
			m_autoSelectButton = cdKey.button;
		}
		if (hideMainTransitions)
		{
			HideMainTransitions();
		}
	}

	/// <summary>
	/// While settings is expanded, Right jumps to the profile button and collapses the group, Left
	/// is swallowed, and Up and Down use default navigation. When not expanded, all directions are
	/// swallowed.
	/// </summary>
	private bool OnSettingsSubButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!settingsButton.IsSelected)
		{
			return true;
		}

		ResetIdleTime();
		if (navigationDir == GUINavigationDir.Right)
		{
			UICamera.selectedObject = profileButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		else if (navigationDir == GUINavigationDir.Left)
		{
			return true;
		}
		return false;
	}

	private void OnCdKeySubButtonClicked(GUIButton button)
	{
		// Uses IsShown, so buttons do nothing until the panel has fully appeared.
		if (!cdKey.transition.IsShown)
		{
			return;
		}
		ResetIdleTime();
		if (button == cdKey.cdKeyCloseButton)
		{
			// The result sub-panels are snapped away so they do not show again when the cd key
			// panel next opens.
			cdKey.cdkeySureTransiton.SnapHide();
			cdKey.cdKeyErrorTransition.SnapHide();

			cdKey.transition.Hide();
			ShowMainTransitions();
		}
		if (button == cdKey.cdKeySureButton)
		{
			exchange();
		}
    
	}

    

	/// <summary>
	/// Sends the typed code, this object and OnExchangeCallback to the verification call. The
	/// result arrives in OnExchangeCallback as a JSON string.
	/// </summary>
	public void exchange()
	{
		if (cdKey != null)
		{
			Yodo1U3dUtils.verifyActivationcode(cdKey.cdkeyLabel.text.ToString(), this, OnExchangeCallback);


		}
	}

	/// <summary>
	/// Parses the JSON reply and ignores replies that are null or have no "code". Code 1 means
	/// success: each key of "reward" is passed to ShopValueManager.AddItem with its value as the
	/// count, so {"code":1,"reward":{"x":5}} adds 5 of "x". Any other code shows the reply's
	/// "errorMsg" text.
	/// </summary>
	public void OnExchangeCallback(string msg)
	{
		Dictionary<string,object> dict = (Dictionary<string,object>)Yodo1JSON.JSONObject.Deserialize(msg);
		if (dict != null && dict.ContainsKey ("code")) {
			int code = int.Parse (dict ["code"].ToString ());
			if (code == 1)
			{
				//获取奖励-进行奖励发放
				Dictionary<string, object> rewardsDict = (Dictionary<string, object>)dict["reward"];
				if (rewardsDict != null)
				{

					foreach (string tmp in rewardsDict.Keys)
					{
						int count=0;
						// TryParse leaves count at 0 when the value is not an integer, so such a
						// reward entry adds zero.
						int.TryParse(rewardsDict[tmp].ToString(),out count);
						ShopValueManager.instance.AddItem(tmp, count);
					}
				}
				// Only the failure branch of ExchangeResult writes msg to a label, so this text is
				// not displayed there.
				ExchangeResult(true, "兑换成功,请去游戏中查收 !");
			}
			else
			{
				string str = dict["errorMsg"].ToString();
				ExchangeResult(false, str);
			
			}


		}
	}

	/// <summary>
	/// Shows exactly one of the two result sub-panels and snaps the other away. The error label
	/// text is set only for failures.
	/// </summary>
	private void ExchangeResult(bool isTrue,string msg)
	{
		if (isTrue)
		{
			cdKey.cdKeyErrorTransition.SnapHide();
			cdKey.cdkeySureTransiton.Show();
		}
		else
		{
			cdKey.cdKeyErrorTransition.Show();
			cdKey.errorLabel.text = msg;
			cdKey.cdkeySureTransiton.SnapHide();
		}
	}
	private void OnInfoSubButtonClicked(GUIButton button)
	{
		// Needs the info panel fully shown. Every button except restore hides the back button,
		// because it leaves the panel; restore keeps it while the loading overlay runs.
		if (!info.transition.IsShown)
		{
			return;
		}

		ResetIdleTime();
		if (button != info.restoreButton) {
			backButtonTransition.Hide ();
		}
		if (button == info.creditsButton)
		{
			m_autoSelectButton = null;

			// Clears the remembered button, so returning from the credits mission restores no hub
			// focus.
			MissionManager.Instance.StartTemporaryMission(MissionManager.Instance.creditsMission);
		}
		else if(button == info.tutorialsButton)
		{
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_Tutorials>());
		}
		else if(button == info.supportButton)
		{
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_HubSupport>());
		}
		else if(button == info.redeemeButton)
		{
			KTManager.ShowRedemptionView();
		}
		else if(button == info.restoreButton)
		{
			RestoreAction ();
		}
	}

	/// <summary>
	/// Finds the language name by button reference. The language changes, and an analytics event is
	/// sent, only when it differs from the current one. It always ends with OnBack, which closes
	/// the languages panel and restores the hub.
	/// </summary>
	private void OnLanguageButtonClicked(GUIButton button)
	{
		if (!languages.transition.IsShown)
		{
			return;
		}

		ResetIdleTime();
		string languageName = string.Empty;
		foreach (LanguageButtonData languageButton in languages.languageButtons)
		{
			if (languageButton.languageButton == button)
			{
				languageName = languageButton.languageName;
				break;
			}
		}
		if (!string.IsNullOrEmpty(languageName))
		{
			if (!LocManager.Instance.IsCurrentLanguage(languageName))
			{
				AnalyticsManager.SendEvent("language_change", new object[]
					{
						"language", languageName
					});
				LocManager.Instance.SetLanguage(languageName);
			}
		}
		OnBack();
	}

	private void OnGeneralSettingsSubButtonClicked(GUIButton button)
	{
		if (!generalSettings.transition.IsShowing)
		{
			return;
		}

		ResetIdleTime();
		if (button == generalSettings.showChallengesButton)
		{
			ChallengeManager.Instance.AutoShowChallenges = generalSettings.showChallengesButton.IsSelected;
		}
		else if (button == generalSettings.automaticPhotosButton)
		{
			// The manager stores a disable flag, so the toggle's value is inverted both here and
			// in SetupGeneralSettings.
			TrickShotManager.Instance.DisableAutomaticPhotos = !generalSettings.automaticPhotosButton.IsSelected;
		}
		else if (button == generalSettings.highQualityPhotosButton)
		{
			ScreenshotManager.Instance.HighQualityPhotosEnabled = generalSettings.highQualityPhotosButton.IsSelected;
		}
		else if (button == generalSettings.musicButton)
		{
			SoundManager.Instance.MusicEnabled = generalSettings.musicButton.IsSelected;
		}
		else if (button == generalSettings.sfxButton)
		{
			SoundManager.Instance.SFXEnabled = generalSettings.sfxButton.IsSelected;
		}
		else if (button == generalSettings.difficultyButton)
		{
			// Hides settings and opens the difficulty picker, recording the origin so OnBack
			// returns to general settings.
			generalSettings.transition.Hide();
			GUIPiece.Get<GUIPiece_HubChooseDifficulty>().Show();
			m_pressedDifficultyButtonFromSettings = true;
		}
	}

	private void OnMusicTrackLoaded()
	{
		// When a mission music track loads, plays this screen's inherited music field through
		// SoundManager.
		SoundManager.Instance.PlayMusic(music, true);
	}

	/// <summary>
	/// Copies the manager values into the toggles, the reverse of
	/// OnGeneralSettingsSubButtonClicked. Music and sound effects are synced in OnOpening instead.
	/// </summary>
	private void SetupGeneralSettings()
	{
		generalSettings.showChallengesButton.IsSelected = ChallengeManager.Instance.AutoShowChallenges;
		generalSettings.automaticPhotosButton.IsSelected = !TrickShotManager.Instance.DisableAutomaticPhotos;
		generalSettings.highQualityPhotosButton.IsSelected = ScreenshotManager.Instance.HighQualityPhotosEnabled;
		generalSettings.difficultyWidget.Refresh();
	}
	#endregion

	#region Profile
	/// <summary>
	/// Acts only while the profile group's first expanded transition is showing. Progress and
	/// friends hide the main view through the flag; leaderboard and versus hide it directly.
	/// </summary>
	private void OnProfileSubButtonClicked(GUIButton button)
	{
		if (!profileExpandedTransitions[0].IsShowing)
		{
			return;
		}

		ResetIdleTime();
		bool hideMainTransitions = false;
		if (button == progress.button)
		{
			progress.difficultyWidget.Refresh();
			progress.transition.Show();
			ShowBackButtonAndSelect(progress.difficultyButton.gameObject);
			m_autoSelectButton = progress.button;
			hideMainTransitions = true;
			SetupProgress();
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_USER_INFO");
		}
		else if (button == friends.button)
		{
			// The lookup starts before SetupFriends, so SetupFriends(true, false) sees the running
			// task and shows the loading state rather than "no friends".
			OnlineManager.Instance.LookupFriends();

			friends.transition.Show();
			ShowBackButtonAndSelect(null);
			m_autoSelectButton = friends.button;
			hideMainTransitions = true;
			SetupFriends(true, false);
			Yodo1DataAnalytics.TrackDplusEvent("CLICK_USER_FRIENDS");
		}
		else if (button == photosButton)
		{
			m_autoSelectButton = photosButton;
			SetExpandedButton(null);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubPhotos>(), "photos", false, false);
		}
		else if (button == leaderboard.button)
		{
			// Reopens the leaderboard on the last mission viewed if it is still among the main
			// missions, otherwise on the current mission.
			Mission mission = null;
			if (!string.IsNullOrEmpty(m_lastLeaderboardMissionId))
			{
				mission = MissionManager.Instance.mainMissions.Find(delegate(Mission m)
				{
					return m.MissionId == m_lastLeaderboardMissionId;
				});
			}
			SetupLeaderboard(mission ? mission : Mission.Instance);
			leaderboard.transition.Show();
			ShowBackButtonAndSelect(leaderboard.missionButton.gameObject);
			m_autoSelectButton = leaderboard.button;
			HideMainTransitions();
		}
		else if (button == versus.button)
		{
			m_autoSelectButton = versus.button;

			HideMainTransitions();
			versus.transition.Show();
			ShowBackButtonAndSelect(versus.hostGameButton.gameObject);
			Yodo1SDKManager.EventWithJson("CLICK_TITLE_PVP", "");
		}
		if (hideMainTransitions) 
		{
			HideMainTransitions();
		}
	}

	/// <summary>
	/// While profile is expanded, Right goes to accounts and Left to challenge, and both collapse
	/// the group. When not expanded, every direction is swallowed.
	/// </summary>
	private bool OnProfileSubButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!profileButton.IsSelected)
		{
			return true;
		}

		ResetIdleTime();
		if (navigationDir == GUINavigationDir.Right)
		{
			UICamera.selectedObject = accountsButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		else if (navigationDir == GUINavigationDir.Left)
		{
			UICamera.selectedObject = challengeButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		return false;
	}
	#endregion

	#region Challenges/Progress
	/// <summary>
	/// Acts only while the challenge group's first expanded transition is showing. Novice opens the
	/// award piece and then, since the flag stays false, ShowMainTransitions runs. Its
	/// CheckAutoSelectButton sees the novice button and shows the side buttons.
	/// </summary>
	private void OnChallengeSubButtonClicked(GUIButton button)
	{
		if (!challengeExpandedTransitions[0].IsShowing)
		{
			return;
		}

		ResetIdleTime();

		bool hideMainTransitions = false;
		if (button == novice.noviceButton)
		{
			m_autoSelectButton = novice.noviceButton;
			SetExpandedButton(null);
			GUIPiece.Get<GUIPiece_NoviceAward>().Show();
		}
		else if (button == challenges.button)
		{
			SetupChallenges();
			challenges.transition.Show();
			if (m_lastFocusedChallengesButton && m_lastFocusedChallengesButton.gameObject.activeInHierarchy)
			{
				ShowBackButtonAndSelect(m_lastFocusedChallengesButton.gameObject);
			}
			else
			{
				ShowBackButtonAndSelect(null);
			}
			m_autoSelectButton = challenges.button;
			hideMainTransitions = true;
		}

		if (hideMainTransitions)
		{
			HideMainTransitions();
		}
		else 
		{
			ShowMainTransitions ();
		}
	}

	/// <summary>
	/// While challenge is expanded, Right goes to profile and Left to settings, and both collapse
	/// the group.
	/// </summary>
	private bool OnChallengeSubButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!challengeButton.IsSelected)
		{
			return true;
		}

		ResetIdleTime();
		if (navigationDir == GUINavigationDir.Right)
		{
			UICamera.selectedObject = profileButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		else if (navigationDir == GUINavigationDir.Left)
		{
			UICamera.selectedObject = settingsButton.gameObject;
			SetExpandedButton(null);
			return true;
		}
		return false;
	}
	#endregion

	#region Leaderboard
	/// <summary>
	/// Points the leaderboard at the mission's group while keeping the scope the UI already has. It
	/// records the MissionId so left and right can step from it.
	/// </summary>
	private void SetupLeaderboard(Mission mission)
	{
		leaderboard.missionIconSprite.spriteName = mission.iconName;
		GUIUtils.SetTerm(leaderboard.missionNameLabel, mission.DisplayName);
		GUILeaderboard leaderboardUI = leaderboard.leaderboardRef.GetInstance<GUILeaderboard>();
		leaderboardUI.Setup(LeaderboardManager.Instance.GetLeaderboardGroup(mission.MissionId), leaderboardUI.LeaderboardScope);
		m_lastLeaderboardMissionId = mission.MissionId;
	}

	/// <summary>
	/// FindIndex returns -1 when the stored id is missing, so left gives -2 and wraps to the last
	/// mission, and right gives 0, the first. With 5 missions, left from index 0 gives 4 and right
	/// from index 4 gives 0.
	/// </summary>
	private void OnLeaderboardSubButtonClicked(GUIButton button)
	{
		if (button == leaderboard.leftButton)
		{
			int index = MissionManager.Instance.mainMissions.FindIndex(delegate(Mission m)
				{
					return m.MissionId == m_lastLeaderboardMissionId;
				}) - 1;
			if (index < 0)
			{
				index = MissionManager.Instance.mainMissions.Count - 1;
			}
			SetupLeaderboard(MissionManager.Instance.mainMissions[index]);
		}
		else if (button == leaderboard.rightButton)
		{
			int index = MissionManager.Instance.mainMissions.FindIndex(delegate(Mission m)
				{
					return m.MissionId == m_lastLeaderboardMissionId;
				}) + 1;
			if (index >= MissionManager.Instance.mainMissions.Count)
			{
				index = 0;
			}
			SetupLeaderboard(MissionManager.Instance.mainMissions[index]);
		}
	}

	private bool OnLeaderboardMissionButtonNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		// Held-down repeats are handed back to default handling, so holding a direction does not
		// spin through missions.
		if (isRepeat)
		{
			return false;
		}

		if (navigationDir == GUINavigationDir.Left)
		{
			OnLeaderboardSubButtonClicked(leaderboard.leftButton);
			return true;
		}
		else if (navigationDir == GUINavigationDir.Right)
		{
			OnLeaderboardSubButtonClicked(leaderboard.rightButton);
			return true;
		}
		return false;
	}

	private void OnLeaderboardMissionButtonFocused(GUIButton button, bool isFocused)
	{
		// With a controller, the arrow buttons take the mission button's focus state so they show
		// as the active controls.
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			leaderboard.leftButton.IsFocused = isFocused;
			leaderboard.rightButton.IsFocused = isFocused;
		}
	}
	#endregion

	#region Challenges
	/// <summary>
	/// Rebuilds the challenge list every time, but reuses item progress rows by matching on Item.
	/// Challenge stars go, in order, to challenges whose skip button is visible, and become null
	/// once the star set runs out. A forward pass links each visible skip button up to the previous
	/// one. A backward pass links it down to the next.
	/// </summary>
	private void SetupChallenges()
	{
		bool hasAllChallengeStars = ChallengeManager.Instance.HasAllStars;
		challenges.challengeList.ClearElements();
		List<Challenge> challengeChallengesList = Mission.Instance.GenerateChallengeList();
		GUIButton lastVisibleSkipButton = null;
		GameObject lastSelectedButtonObject = null;

		// populate special missions that revolve around challenge stars
		List<Item> missionBoosters = ItemManager.Instance.GetItemSet("challenge_star").itemsList;
		int currentChallengeBooster = 0;
		for (int i = 0; i < challengeChallengesList.Count; i++)
		{
			GUIElement_HubChallenge challengeElem = challenges.challengeList.AddElement<GUIElement_HubChallenge>();
			challengeElem.Objective = challengeChallengesList[i];
			if (challengeElem.skipButton.gameObject.activeSelf)
			{
				challengeElem.skipButton.Clicked = new Action<GUIButton>(OnChallengeSkipButtonClicked);
				challengeElem.skipButton.Focused = new GUIButton.FocusedDelegate(OnChallengesButtonFocused);
				challengeElem.skipButton.navigation.up = lastSelectedButtonObject;
				lastVisibleSkipButton = challengeElem.skipButton;
				lastSelectedButtonObject = challengeElem.skipButton.gameObject;

				challengeElem.ChallengeStar = currentChallengeBooster < missionBoosters.Count ? (Item_ChallengeStar)missionBoosters[currentChallengeBooster] : null;
				currentChallengeBooster++;
			}
		}
		GameObject lastReceivingButtonObject = null;
		for (int i = challengeChallengesList.Count - 1; i >= 0; i--)
		{
			GUIElement_HubChallenge challengeElem = challenges.challengeList.GetElementAt<GUIElement_HubChallenge>(i);
			if (challengeElem.skipButton.gameObject.activeSelf)
			{
				challengeElem.skipButton.navigation.down = lastReceivingButtonObject;
				lastReceivingButtonObject = challengeElem.skipButton.gameObject;
			}
		}
		// The next target medal is added after the links are set, so it is not part of the up/down
		// chain of skip buttons.
		MissionMedal medalObjective = Mission.Instance.GetNextTargetMedal();
		if (medalObjective != null)
		{
			GUIElement_HubChallenge challengeElem = challenges.challengeList.AddElement<GUIElement_HubChallenge>();
			challengeElem.Objective = medalObjective;
		}

		// With no challenge rows: if not every star is owned, the mirror toggle shows when some
		// challenge belongs to the other mirror mode, otherwise the "no challenges" object shows.
		// With every star owned, only the all-complete object shows.
		if (challenges.challengeList.ElementCount == 0)
		{
			if (!hasAllChallengeStars)
			{
				bool mirrorMode = Mission.Instance.MirrorMode;
				bool hasAltChallenges = Mission.Instance.challenges.Find(delegate(Challenge c)
					{
						return c.mirrorMode != mirrorMode;
					}) != null;
				challenges.noChallengesObject.SetActive(!hasAltChallenges);
				challenges.toggleMirrorModeObject.SetActive(hasAltChallenges);
				challenges.mirrorModeSprite.flip = mirrorMode ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
				challenges.worldMapMissionIconSprite.spriteName = Mission.Instance.iconName;
			}
			else
			{
				challenges.noChallengesObject.SetActive(false);
				challenges.toggleMirrorModeObject.SetActive(false);
			}
			challenges.allChallengesCompleteObject.SetActive(hasAllChallengeStars);
		}
		else
		{
			challenges.noChallengesObject.SetActive(false);
			challenges.toggleMirrorModeObject.SetActive(false);
			challenges.allChallengesCompleteObject.SetActive(false);
			challenges.challengeList.UpdateElementPositions();
		}

		// Each main mission with at least one star gets one progress row. New rows send Left to
		// the back button.
		foreach (Mission mission in MissionManager.Instance.mainMissions)
		{
			int maxStars = mission.MaxStars;
			if (maxStars > 0)
			{
				GUIElement_HubItemProgress missionElem = challenges.itemList.FindElement<GUIElement_HubItemProgress>(delegate(GUIElement_HubItemProgress i)
					{
						return i.Item == mission;
					});
				if (missionElem == null)
				{
					missionElem = challenges.itemList.AddElement<GUIElement_HubItemProgress>();
					missionElem.button.Clicked = new Action<GUIButton>(OnItemButtonClicked);
					missionElem.button.Focused = new GUIButton.FocusedDelegate(OnChallengesButtonFocused);
					missionElem.button.navigation.left = backButton.gameObject;
				}

				missionElem.Item = mission;
			}
		}

		GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
		foreach (GUIScreen_HubShop.Tab tab in shopScreen.tabs)
		{
			foreach (string itemSetName in tab.itemSetNames)
			{
				// Every item set on every shop tab except "collection" adds its progress rows.
				if (!itemSetName.Equals("collection"))
				{
					ItemSet set = ItemManager.Instance.GetItemSet(itemSetName);
					AddItemSetItems(set);
				}
			}
		}
		challenges.itemList.UpdateElementPositions();
		// The list's y offset grows more negative as rows are added, so subtracting it makes the
		// background taller.
		challenges.itemListBackground.height = challenges.itemListBackgroundBaseHeight - (int)challenges.itemList.AccumulatedSizeOffset.y;
		challenges.itemListStarRef.GetInstance<GUIElement_CommonStar>().Setup(ChallengeManager.Instance.TotalCurrentStars, ChallengeManager.Instance.TotalMaxStars);

		// Only done when some skip button is visible. It requires the item list to have at least
		// one row.
		if (lastVisibleSkipButton)
		{
			// need to fix this because of item progress wrapping first button
			GUIElement_HubItemProgress missionElem = challenges.itemList.GetElementAt<GUIElement_HubItemProgress>(0);
			lastVisibleSkipButton.navigation.down = missionElem.button.gameObject;
			missionElem.button.navigation.up = lastVisibleSkipButton.gameObject;
		}
	}

	/// <summary>
	/// Skips unavailable items and items with no stars. An item that already has a row is updated
	/// in place instead of added again.
	/// </summary>
	private void AddItemSetItems(ItemSet itemSet)
	{
		foreach (Item item in itemSet.itemsList)
		{
			if (!item.IsAvailable)
			{
				continue;
			}
			
			int maxStars = item.MaxStars;
			if (maxStars > 0)
			{
				GUIElement_HubItemProgress itemElem = challenges.itemList.FindElement<GUIElement_HubItemProgress>(delegate(GUIElement_HubItemProgress i)
					{
						return i.Item == item;
					});
				if (itemElem == null)
				{
					itemElem = challenges.itemList.AddElement<GUIElement_HubItemProgress>();
					itemElem.button.Clicked = new Action<GUIButton>(OnItemButtonClicked);
					itemElem.button.Focused = new GUIButton.FocusedDelegate(OnChallengesButtonFocused);
					itemElem.button.navigation.left = backButton.gameObject;
				}
				
				itemElem.Item = item;
			}
		}
	}
	/// <summary>
	/// Acts only when a challenge star was assigned to the row. It opens the shop with product tabs
	/// and that star selected.
	/// </summary>
	private void OnChallengeSkipButtonClicked(GUIButton button)
	{
		GUIElement_HubChallenge challengeElem = challenges.challengeList.FindElement<GUIElement_HubChallenge>(delegate (GUIElement_HubChallenge c)
			{
				return c.skipButton == button;
			});
		if (challengeElem.ChallengeStar)
		{
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			shopScreen.SetPruductTabs(true);
			shopScreen.SelectItem(challengeElem.ChallengeStar);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
			Yodo1SDKManager.EventWithJson("CLICK_TITLE_Challenges", "");
		}
	}

	/// <summary>
	/// Missions open the map screen with that mission selected. Any other item opens the shop with
	/// non-product tabs and the item selected. The remembered button is cleared in both cases.
	/// </summary>
	private void OnItemButtonClicked(GUIButton button)
	{
		GUIElement_HubItemProgress itemElem = challenges.itemList.FindElement<GUIElement_HubItemProgress>(delegate(GUIElement_HubItemProgress i)
			{
				return i.button == button;
			});
		challenges.transition.Hide();
		m_autoSelectButton = null;

		if (itemElem.Item is Mission)
		{
			GUIScreen_HubMainMissions missionScreen = GUIScreen.Get<GUIScreen_HubMainMissions>();
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(missionScreen, "map", false, false);
			missionScreen.SelectMission((Mission)itemElem.Item);
		}
		else
		{
			GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
			shopScreen.SetPruductTabs(false);
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false, false);
			shopScreen.SelectItem(itemElem.Item);
		}
	}

	private void OnChallengesButtonFocused(GUIButton button, bool focused)
	{
		// Records only while the panel is showing, so focus changes during its hide animation do
		// not overwrite the stored button.
		if (focused && challenges.transition.IsShowing)
		{
			m_lastFocusedChallengesButton = button;
		}
	}
	#endregion



	#region Progress
	private void SetupProgress()
	{
		// "N0" formats the coins with group separators and no decimals; the separator depends on
		// the current culture.
		progress.coinCountLabel.text =  SaveGameManager.Coins.ToString("N0");
		progress.rankLabel.text = Singleton<RankManager>.Instance.CurrentRank.ToString();
		GUIUtils.SetTerm(progress.rankNameLabel, Singleton<RankManager>.Instance.CurrentRankDescriptor.name);
		progress.starCount.Setup(Singleton<ChallengeManager>.Instance.TotalCurrentStars, Singleton<ChallengeManager>.Instance.TotalMaxStars);
		int missionsCount = Singleton<MissionManager>.Instance.mainMissions.Count;
		// Each medal label reads "count/total" against the number of main missions, for example
		// 3/12.
		progress.goldMedalsLabel.text = string.Format("{0}/{1}", Singleton<MissionManager>.Instance.GetMedalCount("Medal_Gold").ToString(), missionsCount);
		progress.silverMedalsLabel.text = string.Format("{0}/{1}", Singleton<MissionManager>.Instance.GetMedalCount("Medal_Silver").ToString(), missionsCount);
		progress.bronzeMedalsLabel.text = string.Format("{0}/{1}", Singleton<MissionManager>.Instance.GetMedalCount("Medal_Bronze").ToString(), missionsCount);
		UpdateMaxCombo();
		progress.difficultyWidget.Refresh();
	}

	/// <summary>
	/// Enables one renderer picked from the fill ratio: with 5 renderers and a ratio of 0.6,
	/// floor(0.6 × 4) = 2, so the third one shows. The ratio must lie in 0..1 for the index to be
	/// valid. Any difficulty other than Easy gets the hard texture, but the addon object shows only
	/// for Hard.
	/// </summary>
	private void UpdateMaxCombo()
	{
		int currentCombo = StuntManager.Instance.MaxCombo;
		progress.comboMaxLabel.text = currentCombo.ToString();

		float fillRatio = StuntManager.Instance.MaxComboFillRatio;
		int fillRendererIndex = Mathf.FloorToInt(fillRatio * (progress.comboFillRenderers.Length - 1));
		for (int i = 0; i < progress.comboFillRenderers.Length; i++)
		{
			progress.comboFillRenderers[i].enabled = i == fillRendererIndex;
		}
		Difficulty currentDifficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
		Renderer fillRenderer = progress.comboFillRenderers[fillRendererIndex];
		fillRenderer.material.mainTexture = currentDifficulty == Difficulty.Easy ? progress.easyComboFillTexture : progress.hardComboFillTexture;
		progress.hardComboAddonObject.SetActive(currentDifficulty == Difficulty.Hard);
	}

	private void OnProgressDifficultyButtonClicked(GUIButton button)
	{
		ResetIdleTime();
		progress.transition.Hide();
		GUIPiece.Get<GUIPiece_HubChooseDifficulty>().Show();
		// Records that the picker came from progress, so OnBack reopens the progress panel.
		m_pressedDifficultyButtonFromSettings = false;
	}

	private void OnChallengesWorldMapButtonClicked(GUIButton button)
	{
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubMainMissions>(), "map", false, false);
	}
	#endregion

	#region Accounts intro
	/// <summary>
	/// The intro counts as seen only after this okay press, not when it is first shown.
	/// </summary>
	private void OnAccountsIntroOkayButtonClicked(GUIButton button)
	{
		accountsIntroTransition.Hide();
		accountsTransition.Show();
		ShowBackButtonAndSelect(accountList.GetElementAt<GUIElement_HubSettingsAccount>(0).toggleButton.gameObject);
		HasSeenAccountsIntro = true;
	}
	#endregion

	#region Friends
	/// <summary>
	/// Merges the local player and the friends into the rows by id. Existing rows are updated,
	/// missing ones added, and rows whose id has gone are removed. The selection is dropped if rows
	/// were removed and the selected row is no longer in the list. Rows are then sorted, laid out
	/// and framed. The local player is always a row, so more than one row means at least one
	/// friend.
	/// </summary>
	private void SetupFriends(bool resetScroll, bool hasLoaded)
	{
		List<OnlinePlayer> onlineFriends = new List<OnlinePlayer>();
		onlineFriends.Add(OnlineManager.Instance.Player);
		onlineFriends.AddRange(OnlineManager.Instance.FriendPlayers);
		foreach (OnlinePlayer onlineFriend in onlineFriends)
		{
			GUIElement_HubFriendsPlayer friendElem = friends.friendList.FindElement<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer f)
				{
					return f.Player.id == onlineFriend.id;
				});
			if (!friendElem)
			{
				friendElem = friends.friendList.AddElement<GUIElement_HubFriendsPlayer>();
				friendElem.selectToggleButton.Clicked = new Action<GUIButton>(OnFriendSelectToggleButtonClicked);
				friendElem.selectToggleButton.navigation.left = backButton.gameObject;
				friendElem.removeButton.Clicked = new Action<GUIButton>(OnFriendRemoveButtonClicked);
			}
			friendElem.Setup(onlineFriend);
		}
		if (friends.friendList.RemoveAllElements<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer e)
				{
					return onlineFriends.Find(delegate (OnlinePlayer f)
							{
								return f.id == e.Player.id;
							}) == null;
				}) > 0 && m_selectedFriend != null && friends.friendList.FindElement<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer f)
						{
							return f == m_selectedFriend;
						}) == null)
		{
			m_selectedFriend = null;
		}
		if (m_selectedFriend)
		{
			m_selectedFriend.IsSelected = true;
		}
		friends.friendList.SortElements<GUIElement_HubFriendsPlayer>(delegate(GUIElement_HubFriendsPlayer a, GUIElement_HubFriendsPlayer b)
		{
			return a.CompareTo(b);
		});
		friends.friendList.UpdateElementPositions();
		friends.friendListHeader.transform.localPosition = friends.friendListBackground.transform.localPosition + new Vector3(0.0f, (float)((int)friends.friendList.AccumulatedSizeOffset.y + friends.friendListHeaderOffset));
		friends.friendListBackground.height = (int)friends.friendList.AccumulatedSizeOffset.y + friends.friendListBackgroundPadding;
		// Counts as loading only when the caller has not reported completion and a login or either
		// friend lookup task is still running.
		bool isLoading = !hasLoaded && (OnlineManager.Instance.IsLoggingIn || OnlineManager.Instance.FindTask<OnlineTask_LookupAccountFriends>() != null || OnlineManager.Instance.FindTask<OnlineTask_LookupFriendsById>() != null);
		if (friends.friendList.ElementCount > 1)
		{
			friends.friendListTransition.SetVisible(true, false);
			friends.loadingFriendsTransition.SetVisible(false, false);
			friends.loadFriendsErrorTransition.SetVisible(false, false);
			friends.noFriendsTransition.SetVisible(false, false);
		}
		else
		{
			// The error comes from the friend lookup when logged in, otherwise from the login. OK
			// and InProgress are not errors.
			OnlineClient.Result resultType = OnlineManager.Instance.IsLoggedIn ? OnlineManager.Instance.LastFriendLookupError : OnlineManager.Instance.LastLoginError;
			bool isError = resultType != OnlineClient.Result.OK && resultType != OnlineClient.Result.InProgress;
			friends.friendListTransition.SetVisible(false, false);
			friends.loadingFriendsTransition.SetVisible(isLoading, false);
			friends.loadFriendsErrorTransition.SetVisible(!isLoading && isError, false);
			friends.noFriendsTransition.SetVisible(!isLoading && !isError, false);
			if (isError)
			{
				string errorMessage = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(resultType));
				GUIUtils.SetTerm(friends.loadFriendsErrorReasonLabel, friends.loadFriendsErrorReasonText, new object[]
					{
						errorMessage
					});
			}
		}
		if (resetScroll)
		{
			// Drags the view back to the top before clamping it into bounds. Without resetScroll
			// the position is kept and only clamped.
			friends.friendListScrollView.SetDragAmount(0.0f, 0.0f, false);
			friends.friendListScrollView.SetDragAmount(0.0f, 0.0f, true);
			friends.friendListScrollView.RestrictWithinBounds(true);
		}
		else
		{
			friends.friendListScrollView.RestrictWithinBounds(true);
		}
	}

	private void OnLoggedIn()
	{
		// Refreshes only while the friends panel is showing. It passes hasLoaded as true so the
		// loading state does not reappear.
		if (friends.transition.IsShowing)
		{
			SetupFriends(false, true);
		}
	}

	private void OnFriendPlayersChanged()
	{
		if (friends.transition.IsShowing)
		{
			SetupFriends(false, true);
		}
	}

	/// <summary>
	/// The local player's row cannot be selected. Selecting a row deselects the previous one, and
	/// clicking the selected row clears it, so at most one friend is selected.
	/// </summary>
	private void OnFriendSelectToggleButtonClicked(GUIButton button)
	{
		ResetIdleTime();
		GUIElement_HubFriendsPlayer friendElem = friends.friendList.FindElement<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer f)
			{
				return f.selectToggleButton == button;
			});
		if (friendElem.IsLocalPlayer)
		{
			return;
		}
		if (friendElem != m_selectedFriend && m_selectedFriend != null)
		{
			m_selectedFriend.IsSelected = false;
		}
		friendElem.IsSelected = !friendElem.IsSelected;
		if (friendElem.IsSelected)
		{
			m_selectedFriend = friendElem;
		}
		else
		{
			m_selectedFriend = null;
		}
	}

	/// <summary>
	/// Removes the row, then the friend's id from the save game and the player from the live friend
	/// list, and lays the rows out again. The selection is cleared whichever row was removed.
	/// </summary>
	private void OnFriendRemoveButtonClicked(GUIButton button)
	{
		ResetIdleTime();
		GUIElement_HubFriendsPlayer friendElement = friends.friendList.FindElement<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer f)
			{
				return f.removeButton == button;
			});
		friends.friendList.RemoveElement<GUIElement_HubFriendsPlayer>(delegate (GUIElement_HubFriendsPlayer f)
			{
				return f == friendElement;
			});
		m_selectedFriend = null;
		SaveGameManager.RemoveFriend(friendElement.Player.id);
		OnlineManager.Instance.FriendPlayers.Remove(friendElement.Player);
		friends.friendList.UpdateElementPositions();
	}
	#endregion

	#region Accounts
	/// <summary>
	/// Chooses the message the same way ShowAccountError does. The accounts list hides with its
	/// animation, and the back button is selected. The error is cleared afterward so it is reported
	/// only once.
	/// </summary>
	private void OnShowAccountLinkErrorClicked(GUIElement_HubSettingsAccount accountElem)
	{
		ResetIdleTime();
		accountsTransition.Hide();

		if (!string.IsNullOrEmpty(accountElem.Account.LastAuthFailReason))
		{
			GUIUtils.SetTerm(accountErrorLabel, accountErrorAuthFailedString);
		}
		else
		{
			GUIUtils.SetTerm(accountErrorLabel, OnlineClient.GetDisplayErrorMessage(accountElem.Account.LastResult));
		}
		accountErrorTransition.Show();
		UICamera.selectedObject = backButton.gameObject;

		accountElem.Account.ClearError();
	}
	#endregion


	#region Versus
	/// <summary>
	/// Host and join pick their modes. Any other button, which means chooseGameButton, opens the
	/// versus screen in choose mode.
	/// </summary>
	private void OnVersusSubButtonClicked(GUIButton button)
	{
		GUIScreen_HubVersus versusScreen = GUIScreen.Get<GUIScreen_HubVersus>();
		if (button == versus.hostGameButton)
		{
			versusScreen.SetInitialMode(GUIScreen_HubVersus.DiscoverMode.Host);
		}
		else if (button == versus.joinGameButton)
		{
			versusScreen.SetInitialMode(GUIScreen_HubVersus.DiscoverMode.AutoJoin);
		}
		else
		{
			versusScreen.SetInitialMode(GUIScreen_HubVersus.DiscoverMode.Choose);
		}
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(versusScreen, "versus", false, false);
	}
	#endregion
	#region Helper commands
	/// <summary>
	/// Besides hiding the main view, collapses every group, hides the go button and drops the
	/// friend selection.
	/// </summary>
	private void HideMainTransitions()
	{
		GUITransitionUtils.HideAll(mainTransitions);
		SetExpandedButton(null);
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		m_selectedFriend = null;
	}

	/// <summary>
	/// Reverses HideMainTransitions. It also restores the remembered focus, rearms the idle comment
	/// timer and refreshes the badges.
	/// </summary>
	private void ShowMainTransitions()
	{
		GUITransitionUtils.ShowAll(mainTransitions);
		backButtonTransition.Hide();
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
		CheckAutoSelectButton();
		ResetIdleTime();
		UpdateNotifications();
	}

	/// <summary>
	/// Expands at most one group; null collapses all three. The settings badge reads 0 while
	/// settings is expanded, because the news indicator inside the group then shows the count.
	/// </summary>
	private void SetExpandedButton(GUIButton button)
	{
		settingsButton.IsSelected = button == settingsButton;
		GUITransitionUtils.SetVisibleAll(settingsExpandedTransitions, button == settingsButton);
		int newNewsCount = GUIScreen_HubNews.NewNewsCount;
		news.notificationIndicator.Count = newNewsCount;
		settingsNotificationIndicator.Count = button == settingsButton ? 0 : newNewsCount;

		profileButton.IsSelected = button == profileButton;
		GUITransitionUtils.SetVisibleAll(profileExpandedTransitions, button == profileButton);

		challengeButton.IsSelected = button == challengeButton;
		GUITransitionUtils.SetVisibleAll(challengeExpandedTransitions, button == challengeButton);
		challengeNotificationIndicator.Count = SaveGameManager.CanAppendingReward ? 1 : 0;
		novice.notificationIndicator.Count = SaveGameManager.CanAppendingReward ? 1 : 0;
	}
		
	/// <summary>
	/// Settings entries and the accounts button re-expand settings, profile entries re-expand
	/// profile, and the challenges entry re-expands challenge; others leave the groups unchanged.
	/// The button is then selected and focused. The side buttons show for location, shop, item
	/// shop, novice or no remembered button, and hide otherwise. The remembered button is cleared
	/// in every case, so this restore happens once.
	/// </summary>
	private void CheckAutoSelectButton()
	{
		if (m_autoSelectButton)
		{
			if ((m_autoSelectButton == info.button || 
				m_autoSelectButton == news.button ||  
				m_autoSelectButton == languages.button ||
				m_autoSelectButton == generalSettings.button || 
				m_autoSelectButton == cdKey.button || 
				m_autoSelectButton == accountsButton))
			{
				SetExpandedButton(settingsButton);
			}
			else if ((m_autoSelectButton == progress.button || 
				m_autoSelectButton == friends.button || 
				m_autoSelectButton == photosButton ||  
				m_autoSelectButton == leaderboard.button ||
				m_autoSelectButton == versus.button))
			{
				SetExpandedButton(profileButton);
			}
			else if (m_autoSelectButton == challenges.button)
			{
				SetExpandedButton(challengeButton);
			}
			UICamera.selectedObject = m_autoSelectButton.gameObject;
			m_autoSelectButton.IsFocused = true;

			if(m_autoSelectButton == locationButton || m_autoSelectButton == shopButton || m_autoSelectButton == itemShopButton || m_autoSelectButton == novice.noviceButton)
			{
				ShowOtherButton();
			}
			else
			{
				HideOtherButton();
			}
		}
		else
		{
			ShowOtherButton ();

		}
		m_autoSelectButton = null;
	}
	/// <summary>
	/// Skips unavailable items, and unlocked ones when lockedOnly is set. Discounted items are
	/// added five times, so a bag with one plain and one discounted item has 6 entries and draws
	/// the discounted one 5 times in 6.
	/// </summary>
	private void AddItemSetItemsToRandomBag(string itemSetName, bool lockedOnly, ref List<Item> items)
	{
		ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName);
		foreach (Item item in itemSet.itemsList)
		{
			if (!item.IsAvailable)
			{
				continue;
			}

			if(lockedOnly && item.Unlocked)
			{
				continue;
			}

			items.Add(item);
			if (item.IsDiscounted)
			{
				items.Add(item);
				items.Add(item);
				items.Add(item);
				items.Add(item);
			}
		}
	}

	private void AddItemsToRandomBag(bool lockedOnly, ref List<Item> items)
	{
		AddItemSetItemsToRandomBag("costume", lockedOnly, ref items);
		AddItemSetItemsToRandomBag("equipment", lockedOnly, ref items);
		AddItemSetItemsToRandomBag("vehicle", lockedOnly, ref items);
	}

	/// <summary>
	/// Boosters are gathered only on the first opening and then kept. Locked items and all items
	/// are rebuilt on every opening.
	/// </summary>
	private void PopulateRandomShopItems()
	{
		if (m_randomBoosters.Count == 0)
		{
			AddItemSetItemsToRandomBag("booster", false, ref m_randomBoosters);
		}

		m_randomLockedItems.Clear();
		AddItemsToRandomBag(true, ref m_randomLockedItems);

		m_randomItems.Clear();
		AddItemsToRandomBag(false, ref m_randomItems);
	}

	/// <summary>
	/// Draws up to 4 times, since Random.Range excludes its upper bound, and returns the first item
	/// different from currentItem. It returns null for an empty bag or when all four draws equal
	/// currentItem.
	/// </summary>
	private Item TryGetRandomItem(Item currentItem, List<Item> items)
	{
		if (items.Count == 0)
		{
			return null;
		}

		for (int i = 0; i < 4; i++)
		{
			Item randomItem = items[UnityEngine.Random.Range(0, items.Count)];
			if (randomItem != currentItem)
			{
				return randomItem;
			}
		}

		return null;
	}

	/// <summary>
	/// Prefers a locked item and falls back to any costume, equipment or vehicle item. It can
	/// return null when both bags give nothing.
	/// </summary>
	private Item GetNextShopItem(Item currentItem)
	{
		Item targetItem = null;

		targetItem = TryGetRandomItem(currentItem, m_randomLockedItems);

		if (targetItem == null)
		{
			targetItem = TryGetRandomItem(currentItem, m_randomItems);
		}

		return targetItem;
	}

	/// <summary>
	/// Collects available, still-locked main missions that are new or discounted. Discounted ones
	/// get five entries.
	/// </summary>
	private void PopulateRandomWorldMapMissions()
	{
		m_randomMissions.Clear();

		foreach (Mission mission in MissionManager.Instance.mainMissions)
		{
			if (!mission.IsAvailable || mission.Unlocked)
			{
				continue;
			}

			if (mission.IsNew || mission.IsDiscounted)
			{
				m_randomMissions.Add(mission);
				if (mission.IsDiscounted)
				{
					m_randomMissions.Add(mission);
					m_randomMissions.Add(mission);
					m_randomMissions.Add(mission);
					m_randomMissions.Add(mission);
				}
			}
		}
	}

	/// <summary>
	/// Alternates between the current main mission and a random featured one: main, A, main, B, and
	/// so on. With no other mission available it returns the main mission again. The cycler treats
	/// that as no change and retries after 1 second.
	/// </summary>
	private Item GetNextWorldMapMission(Item currentItem)
	{
		if (currentItem == null || currentItem != MissionManager.Instance.CurrentMainMission)
		{
			return MissionManager.Instance.CurrentMainMission;
		}

		if (m_randomMissions.Count > 0)
		{
			Item targetMission = TryGetRandomItem(currentItem, m_randomMissions);
			if (targetMission)
			{
				return targetMission;
			}
		}

		return MissionManager.Instance.CurrentMainMission;
	}

	/// <summary>
	/// Shows the first item at once with no animation, so getItem(null) must return an item. Each
	/// cycle then asks for the next item; the same item means wait 1 second and ask again.
	/// Otherwise the old icon fades and slides left, the new one fades and slides in from the
	/// right, and the badges update after the slide. The sale badge takes precedence over the new
	/// badge.
	/// </summary>
	private IEnumerator AnimateItemCycler(ItemCycler itemCycler, ItemCyclerGetItemDelegate getItem)
	{
		itemCycler.newTransition.SnapHide();
		itemCycler.saleTransition.SnapHide();
		Item item = getItem.Invoke(null);
		Item nextItem = null;
		// Stops leftover tweens on the icon and its transform before setting position and alpha
		// directly, so no older tween overrides them.
		Go.killAllTweensWithTarget(itemCycler.iconSprite.transform);
		Go.killAllTweensWithTarget(itemCycler.iconSprite);
		itemCycler.iconSprite.spriteName = item.iconName;
		itemCycler.iconSprite.alpha = 1.0f;
		itemCycler.iconSprite.transform.localPosition = itemCycler.showPos;
		bool isDiscounted = item.IsDiscounted;
		itemCycler.saleTransition.SetVisible(isDiscounted, true);
		itemCycler.newTransition.SetVisible(!isDiscounted && item.IsNew, true);
		yield return new WaitForSeconds(itemCycler.initialDelay + itemCycler.cycleDuration);

		while (true)
		{
			nextItem = getItem.Invoke(item);
			if (nextItem == item)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}

			if (item)
			{
				itemCycler.newTransition.Hide();
				itemCycler.saleTransition.Hide();
				Go.to(itemCycler.iconSprite, itemCycler.transitionDuration, new GoTweenConfig()
						.floatProp("alpha", 0.0f)
						.setEaseType(itemCycler.transitionEaseInType));
				GoTween hideTween = Go.to(itemCycler.iconSprite.transform, itemCycler.transitionDuration, new GoTweenConfig()
						.localPosition(itemCycler.showPos + new Vector3(-itemCycler.transitionOffset, 0.0f))
						.setEaseType(itemCycler.transitionEaseOutType));
				// Waits for the slide-out to finish before swapping the sprite, so the new icon
				// never appears at the old icon's position.
				yield return StartCoroutine(hideTween.waitForCompletion());
			}

			item = nextItem;
			itemCycler.iconSprite.spriteName = item.iconName;
			Go.killAllTweensWithTarget(itemCycler.iconSprite.transform);
			Go.killAllTweensWithTarget(itemCycler.iconSprite);
			itemCycler.iconSprite.alpha = 0.0f;
			itemCycler.iconSprite.transform.localPosition = itemCycler.showPos + new Vector3(itemCycler.transitionOffset, 0.0f);
			Go.to(itemCycler.iconSprite, itemCycler.transitionDuration, new GoTweenConfig()
					.floatProp("alpha", 1.0f)
					.setEaseType(itemCycler.transitionEaseInType));
			GoTween showTween = Go.to(itemCycler.iconSprite.transform, itemCycler.transitionDuration, new GoTweenConfig()
					.localPosition(itemCycler.showPos)
					.setEaseType(itemCycler.transitionEaseInType));
			yield return StartCoroutine(showTween.waitForCompletion());
			isDiscounted = item.IsDiscounted;
			itemCycler.saleTransition.SetVisible(isDiscounted, false);
			itemCycler.newTransition.SetVisible(!isDiscounted && item.IsNew, false);
			yield return new WaitForSeconds(itemCycler.cycleDuration);
		}
	}
	/// <summary>
	/// Shows the loading overlay and adds both result handlers before starting the restore. Each
	/// handler removes both, so whichever outcome fires, one restore leaves no handlers behind.
	/// </summary>
	public void RestoreAction()
	{
		Yodo1SDKManager.EventWithSwitchScreenAndType ("CLICK_RESTOREPURCHASE"
			, Yodo1SDKManager.EventKind.NONE
			, string.Empty);
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Show();
		StoreManager.Instance.OnRestoreTransactionsSucceeded += new Action(OnRestoreTransactionsSucceeded);
		StoreManager.Instance.OnRestoreTransactionsFailed += new Action<string>(OnRestoreTransactionsFailed);
		StoreManager.Instance.RestoreTransactions();
	}
	public void OnRestoreTransactionsSucceeded()
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		// Saves after a successful restore, then removes both handlers and shows the success
		// window.
		SaveGameManager.Save();
		Singleton<StoreManager>.Instance.OnRestoreTransactionsSucceeded -= new Action(this.OnRestoreTransactionsSucceeded);
		Singleton<StoreManager>.Instance.OnRestoreTransactionsFailed -= new Action<string>(this.OnRestoreTransactionsFailed);
		GameTools.PopWindows("RESTORE_SUCCESS", "RESTORE_SUCCESSFULLY", null);

	}

	public void OnRestoreTransactionsFailed(string reason)
	{
		GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
		GameTools.PopWindows("GIFT_FAIL","GIFT_FAIL_DES", null);
		Singleton<StoreManager>.Instance.OnRestoreTransactionsSucceeded -= new Action(this.OnRestoreTransactionsSucceeded);
		Singleton<StoreManager>.Instance.OnRestoreTransactionsFailed -= new Action<string>(this.OnRestoreTransactionsFailed);
	}
	#endregion
	public void ShowKT(GUIButton button)
	{
		KTManager.ShowKT ();
		Yodo1SDKManager.EventWithJson ("PRESS_KTPLAY");
		Yodo1SDKManager.EventWithSwitchScreenAndType("CLICK_KT"
			,Yodo1SDKManager.EventKind.NONE
			,"GUIScreen_Hub");
		Yodo1DataAnalytics.TrackDplusEvent ("CLICK_KTPLAY");
	}
	public void ShowGMG( GUIButton button)
	{
		Yodo1SDKManager.ShowMoreGame ();
		Yodo1SDKManager.EventWithJson ("TITLECENTER", "MOREGAME");
	}
	/// <summary>
	/// Hides the gift bag piece and all four side buttons. Called whenever a group expands or a
	/// panel that hides them is restored.
	/// </summary>
	public void HideOtherButton()
	{
		GUIPiece.Get<GUIPiece_GiftBagButton> ().Hide ();
		this.KTPlayButton.gameObject.SetActive(false);
		this.GMGButton.gameObject.SetActive(false);
		this.AboutButton.gameObject.SetActive(false);
		this.ExitButton.gameObject.SetActive(false);
		
	}	
	/// <summary>
	/// Shows the gift bag piece with this screen as its parent. Each side button is enabled by the
	/// flag OnOpening computed from the publish channel.
	/// </summary>
	public void ShowOtherButton()
	{
		GUIPiece.Get<GUIPiece_GiftBagButton>().Show();
		GUIPiece.Get<GUIPiece_GiftBagButton>().SetParenScreentUI <GUIScreen_Title> (this);
		this.KTPlayButton.gameObject.SetActive(this.showKTButton);
		this.GMGButton.gameObject.SetActive(this.showGMGButton);
		this.AboutButton.gameObject.SetActive(this.showAboutButton);
		this.ExitButton.gameObject.SetActive(this.showExitButton);
	}
	public void ShowAbout(GUIButton button)
	{
		GUIPiece.Get<GUIPiece_Yodo1Help>().Show();
	}
	/// <summary>
	/// Opens the same exit dialog that OnBack uses when no panel is open.
	/// </summary>
	public void OnExit(GUIButton button)
	{
		Yodo1SDKManager.instance.ShowExitGame();


	}
}

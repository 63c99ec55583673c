/*
 * Runs the end-of-run screen: it either shows a failure reason or this run's score, best score and
 * coin and token rewards, then saves the run's entry to the local leaderboard. The outside caller
 * first runs Setup or SetupFail, which fill the score or fail window. The submit button then
 * stores the entry and swaps the score window for the leaderboard and the restart, home or next
 * buttons. OnOpening binds the button handlers and OnClosing unbinds them, so each open gets one
 * subscription. A video ad can multiply the coin reward, and an interstitial ad is held back for
 * ShowAdTime seconds after each showing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIScreen_GameOver : GUIScreen
{
	public const string SHOWADTIME_JINLI = "SHOWADTIME_JINLI";
    const string SHOWADTIME_LENOVO = "SHOWADTIME_LENOVO";
     
	[Serializable]
	public class Photo
	{
		public UITexture texture;
		public Transform pivot;
		
		private int m_screenshotId;
		
		/// <summary>
		/// Skips the reload when the same id is already shown, so reopening the photo never unloads
		/// and reloads the thumbnail it already holds.
		/// </summary>
		public void Load(int screenshotId)
		{
			if (screenshotId != m_screenshotId)
			{
				Unload();
				
				m_screenshotId = screenshotId;
				Singleton<ScreenshotManager>.Instance.LoadThumbnailImage(texture, screenshotId);
				pivot.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// An id of 0 marks that no thumbnail is held, so Unload does nothing until Load has stored
		/// a nonzero id.
		/// </summary>
		public void Unload()
		{
			if (m_screenshotId != 0)
			{
				Singleton<ScreenshotManager>.Instance.UnloadThumbnailImage(texture, m_screenshotId);
				
				m_screenshotId = 0;
				pivot.gameObject.SetActive(false);
			}
		}
	}
	
	[Header("Mission title window")]
	public GUITransition missionTitleTransition;
	public UISprite missionIconSprite;
	public UILabel missionNameLabel;
	
	[Header("High score window")]
	public GUITransition highScoreWindowTransition;
	public GUIButton submitButton;
	public GUITransition submitButtonTransition;
	public UILabel scoreLabel;
	public UILabel scoreUnitsLabel;
	public UISprite difficultySprite;
	public GUIPlayerName playerName;

    [Header("New High Score Window")]  
    public GUITransition new_HighScoreWindowTransition; 
    public UILabel new_HighScoreLabel;
    public UILabel new_BestHighScoreLabel;
    public UILabel new_RewardCoin;
    public UILabel new_RewardToken;
    public GameObject new_Model;
    public GameObject new_ScoreGroup;
    public UISprite new_NewScore;

	public GUITransition playerModelTransition;
	public ModelRenderer playerModel;
	
	[Header("Fail window")]
	public GUITransition failWindowTransition;
	public UILabel failDescriptionLabel;
	
	[Header("Leaderboard")]
	public GUITransition leaderboardTransition;
	public PrefabReference leaderboardRef;
	
	[Header("Last score")]
	public GUITransition lastScoreTransition;
	public UILabel lastScoreLabel;
	public UILabel lastUnitLabel;

    [Header("Advert")]
    public GUITransition adTransition;
    public GUIButton adButton;
	
	[Header("Buttons")]
	public GUITransition buttonShowTransition;
    public GUITransition nextButtonTransition;
    public GUIButton nextButton;
	public GUITransition homeButtonTransition;
	public GUIButton homeButton;
    public GUITransition restartButtonTransition;
	public GUIButton restartButton;
    public GUITransition tokenRestartButtonTransition;
	public GUIButton tokenRestartButton;
	public Sound tokenRestartClickedSound;
    public GUIButtonTheme tokenRestartButtonEnabledTheme;
	public GUIButtonTheme tokenRestartButtonDisabledTheme;

    public GameObject tokenRestartNormalObject;
    public GameObject tokenRestartFreeObject;
	
	[Header("Photos")]
	public GUIButton photosButton;
    public GUITransition photosButtonTransition;
    //free gift first share
    public GUITransition fristShareTransition;
	
	[Header("Comments")]
	public CommentMessageBag goodScoreComments;
	public CommentMessageBag badScoreComments;
	
	[Header("Camera")]
	public float cameraEaseDuration = 2.0f;
	public GoEaseType cameraEaseType = GoEaseType.QuintOut;
	public CameraTargetSettings cameraTargetSettings;
	public float threatCameraVerticalOffset = 5.0f;

    [Header("Reward")]
    public GUITransition RewardTransition;
    public GUIButton rewardButton;
    public UILabel rewardCountLabel;

	[Header("gift")]
	public GameObject m_giftButtonObject;
	public GUITransition m_giftButotnTransstion;
	public ParticleSystem m_particle;
	Title_Button m_newGiftButton;

	public float cullPlayerOffScreenThreshold = 10.0f;

	string EventID;

	GUILeaderboard m_leaderboard;
	String m_leaderboardId;
	SaveGameLeaderboardEntry m_leaderboardEntry;
	Vector3 m_filteredThreatTargetPos;
	bool m_isFail;
	bool m_isBadScore;
	bool m_isBestScore;
    bool m_isHighScore;
	bool m_isShowingPhotos;
	bool m_isWatchingAd;
	bool m_isMusicLowpassApplied;

    [Header ("Yodo1")]
    bool isShowAD = false;

    [Header ("GameCenter")]
    OnlineAccount m_onlineAccount;
    public GUIButton onlineAccountButton;
    public UISprite onlineAccountSprite;

    public float ShowAdTime = 10.0f;

    
    /// <summary>
    /// Targets the threat, seen from above the ground, and falls back to the player. The filtered
    /// point chases the raw target at a rate of 5 * deltaTime; at 60 fps that is about 0.083, so it
    /// closes roughly 8% of the gap each frame. The result is then eased from the initial camera
    /// position over cameraEaseDuration. Returns true so the caller uses the target.
    /// </summary>
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		Vector3 pos = currentTarget.pos;

		if (Threat.Instance)
		{
			// Center camera on the threat.
			float filteringSpeed = 5.0f;
			Vector3 threatTargetPos = GetThreatTargetPos();
			m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos, threatTargetPos, filteringSpeed * deltaTime);
			pos = m_filteredThreatTargetPos;
		}
		else if (Player.Instance)
		{
			// Threat not found, so center camera on the player instead.
			pos = Player.Instance.transform.position;
		}
        
		// Camera is at z = 0.
		pos.z = 0.0f;

		// Set the camera target.
		currentTarget.Copy(initialTarget);
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, pos, cameraEaseType, elapsedTime, cameraEaseDuration);
		
		return true;
	}
	
	public override bool UseCameraShake()
	{
		return false;
	}
	
	/// <summary>
	/// Probes for ground from one unit above the threat's camera target. The height is clamped and
	/// offset only when ground is found. For example, a threat at y 2 over ground at 3 with the
	/// default offset of 5 gives y 8. With no ground hit, the raw target is returned unchanged.
	/// </summary>
	Vector3 GetThreatTargetPos()
	{
		// Get initial position.
		Vector3 pos = Threat.Instance.GetCameraTarget();
		
		// Find ground below threat and move camera above it.
		float groundHeight = 0.0f;
		
		if (Singleton<PhysicsManager>.Instance.GetGroundHeight(pos + Vector3.up, ref groundHeight))
		{
			pos.y = Mathf.Max(groundHeight, pos.y);
			pos.y += threatCameraVerticalOffset;
		}
		
		return pos;
	}
	
	/// <summary>
	/// The interstitial gate: isShowAD stays true until LockTime waits ShowAdTime seconds, or until
	/// the screen closes, so reopening inside that window skips the ad.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
        
		// Make player leave when dead.
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
        
		Mission.Instance.ShowAd();

        if (!isShowAD && Yodo1SDKManager.instance.m_isShowAd_end)
        {
            Yodo1SDKManager.showInterstitialAd(Yodo1SDKManager.VideoStatus.RELIVE);
            isShowAD = true;
            StartCoroutine(LockTime());
        }

        // Records the star total at this point, before the rank screen can change it.
        GUIScreen_Rank.BeforeTotalCurrentStars = ChallengeManager.Instance.TotalCurrentStars;
		GUIPiece.Get<GUIPiece_GameProp>().Hide();
	}

	public override void OnOpening()
	{
		base.OnOpening();
		Yodo1SDKManager.EventWithJson ("SHOW_AD_DOOR", "GAME_OVER");
        
		// Seeds the filtered position with the current target so the camera doesn't sweep from a
		// stale point left by an earlier open.
		if(Threat.Instance) 
		{
			// Reset filtered threat target.
			m_filteredThreatTargetPos = GetThreatTargetPos();
			if(Threat.Instance.cameraShake)
				Threat.Instance.cameraShake.enabled = false;
        }
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();

		// Bind buttons.
        restartButton.Clicked += OnContinueButtonClicked;
        tokenRestartButton.Clicked += OnContinueButtonClicked;
        nextButton.Clicked += OnContinueButtonClicked;
		homeButton.Clicked += OnContinueButtonClicked;
        photosButton.Clicked += OnPhotosButtonClicked;
        adButton.Clicked += OnAdbuttonClicked;
        rewardButton.Clicked += OnAdverButtonClicked;//new_reward
		m_newGiftButton.Clicked +=OnNobilityGiftButtonClicked;
        // Starts the gift icon's shake loop. AddRotation cancels any earlier loop first, so
        // repeated openings don't stack timers.
        AddRotation(m_newGiftButton.icon.gameObject);
        GameTools.SetRenderQueue(m_particle, 2999);
        
		// Show mission title window.
		GUIUtils.SetTerm(missionNameLabel, Mission.Instance.DisplayName);
		missionIconSprite.spriteName = Mission.Instance.iconName;
        
		// Display ending window.
		if(m_isShowingPhotos || m_isWatchingAd) 
		{
			if (!GUIPiece.Get<GUIPiece_GameEvent>().IsShowing) 
			{
				missionTitleTransition.Show();
			}
			
			if(m_isFail) 
			{
				failWindowTransition.Show();
			}
			else 
			{
				ShowLeaderboard(false);
			}
			
			ShowNormalButtons();
		}
		
		// Reset flags.
		m_isShowingPhotos = false;
		m_isWatchingAd = false;
		// Clearing this lets OnUpdate apply the music lowpass again once the current sting ends.
		m_isMusicLowpassApplied = false;
    }
        
    public override void OnClosing()
	{
		base.OnClosing();
        // Reset here so the next opening may show the interstitial even if LockTime has not
        // finished.
        isShowAD = false;
		SoundManager.Instance.SetMusicLowpass(gameObject.name, false, false);
		
		// Saves on every close, so token spending and leaderboard changes persist whichever button
		// left the screen.
		SaveGameManager.Save();
        
		restartButton.Clicked -= OnContinueButtonClicked;
        tokenRestartButton.Clicked -= OnContinueButtonClicked;
        nextButton.Clicked -= OnContinueButtonClicked;
		homeButton.Clicked -= OnContinueButtonClicked;
		photosButton.Clicked -= OnPhotosButtonClicked;
        adButton.Clicked -= OnAdbuttonClicked;
        rewardButton.Clicked -= OnAdverButtonClicked;//new_reward
		m_newGiftButton.Clicked -= OnNobilityGiftButtonClicked;
	}
	
	/// <summary>
	/// Returns true to consume the back press only while the player name is being edited; otherwise
	/// the press passes on.
	/// </summary>
	public override bool OnBack()
	{
		// Stop editing the player name.
		if (highScoreWindowTransition.IsShowing && playerName.IsEditing)
		{
			playerName.StopEditing();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Picks the button set. When the rank screen can be skipped and the default mission isn't
	/// locked, it offers restart, or a paid restart if the mission costs tokens, plus home.
	/// Otherwise it offers only next. The token button is drawn disabled when the saved tokens fall
	/// short, but its click handler checks the balance again.
	/// </summary>
	void ShowNormalButtons()
	{
		m_giftButotnTransstion.Show();
		if (GUIScreen_Rank.CanSkipScreen() && !Singleton<MissionManager>.Instance.GetDefaultLockMission())
		{
			// Button combination: restart and home.
			Mission mission = Mission.Instance;
			if (mission.AllowRestart)
			{
				if (mission.tokensToPlay > 0)
				{
					tokenRestartButtonTransition.Show();
					
					int tokensToRestart = Mission.Instance.TokensToRestart;
					tokenRestartButton.IsDisabled = (SaveGameManager.Tokens < tokensToRestart);
				}
				else
				{
					restartButtonTransition.Show();
				}
			}
			
			homeButtonTransition.Show();
		}
		else
		{
			// Button combination: next.
			nextButtonTransition.Show();
		}
		
		photosButtonTransition.Show();

        // Aspect-ratio gate: 1024x768 gives 1.33 and shows the extra transition, while 1920x1080
        // gives 1.78 and doesn't.
        if ((float)Screen.width / (float)Screen.height <= 1.35f)
            buttonShowTransition.Show();
    }
	
	/// <summary>
	/// Fills the score window for a finished run and decides the best-score and bad-score flags
	/// that ShowLeaderboard later uses for comments. The entry is kept but not saved here; that
	/// waits for the submit button.
	/// </summary>
	public void Setup(int score, int distance, int coinsGained, String leaderboardId, SaveGameLeaderboardEntry leaderboardEntry, int badScoreThreshold)
	{
		m_isFail = false;
		m_leaderboardId = leaderboardId;
		m_leaderboardEntry = leaderboardEntry;
		
		// Prepare player variables.
		LeaderboardGroup group = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);
		
		string scoreString = group.Units.FormatScore(score);
		string scoreUnitsString = Singleton<LeaderboardManager>.Instance.GetUnitsString(group.Units, score);
		
		// Update score labels.
		scoreLabel.text = scoreString;
		scoreUnitsLabel.text = scoreUnitsString;

        SaveGameMission playerMission = SaveGameManager.GetMisson(leaderboardId);
        string currentScore = score.ToString();
        // The shown best is the saved top entry, replaced by this run's score when IsScoreBetter
        // returns false for the saved score against it; the new-score marker follows that choice.
        // With no saved entry, the run's own score is shown and the marker is left as it was.
        if (playerMission != null && playerMission.Leaderboard.EntryCount > 0)
        {
            int foudtedScore = playerMission.Leaderboard.GetEntry(0).Score;
            if (!LeaderboardUtils.IsScoreBetter(group.Sorting,foudtedScore,score))
            {
                foudtedScore = score;
                new_NewScore.gameObject.SetActive(true);
            }
            else
            {
                new_NewScore.gameObject.SetActive(false);
            }

           currentScore = foudtedScore.ToString();
        }
        new_HighScoreLabel.text = scoreString;
        // The best label joins a fixed prefix, the colored best score and a translated line with
        // the percentage from GetPercentage for this run's score.
        new_BestHighScoreLabel.text = "历史最高： " + GameTools.SetEncodeColor(group.Units.FormatScore(int.Parse(currentScore)), "ff5353")
            + " " + string.Format(GUIUtils.GetTermTranslation("Beyond_Player"), GameTools.SetEncodeColor(LeadBoardDataManager.instance.GetPercentage(score).ToString() + "%", "ff5353"));

        // Shows the reward labels at the base ratio without granting anything, and keeps the
        // double-coin button hidden.
        AddVideoBuffer(false,false);
        ShowRewardTransition(false);
        
		if (!m_leaderboard)
        {
            m_leaderboard = leaderboardRef.GetInstance<GUILeaderboard>();
		}
        
        difficultySprite.gameObject.SetActive(Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard);
        
		// Update high score flags.
		int bestScoreIndex = 0;
		ILeaderboard leaderboard = group.GetLocalLeaderboard();
		
		for (int i = 0, n = leaderboard.EntryCount; i < n; ++i)
		{
			ILeaderboardEntry leaderboardEntry2 = leaderboard.GetEntry(i);
			
			if (LeaderboardUtils.IsScoreBetter(group.Sorting, m_leaderboardEntry.Score, leaderboardEntry2.Score))
				break;
			
			++bestScoreIndex;
		}
        
		m_isBestScore = (bestScoreIndex == 0);
		// Bad only when a nonzero threshold is set, the threshold outranks the run and the run
		// would land below every local entry. For example, with 3 entries and a run beating none,
		// the index is 3, which equals EntryCount.
		m_isBadScore = (badScoreThreshold != 0) && LeaderboardUtils.IsScoreBetter(group.Sorting, badScoreThreshold, leaderboardEntry.Score) && bestScoreIndex >= leaderboard.EntryCount;
	
        new_HighScoreWindowTransition.Show();

        // Places the model at x 130 on the score label's row and the score group 80 units to its
        // right.
        new_Model.transform.localPosition= new Vector3(130, new_HighScoreLabel.transform.localPosition.y, new_Model.transform.localPosition.z);
        new_ScoreGroup.transform.localPosition = new Vector3(new_Model.transform.localPosition.x+80, new_ScoreGroup.transform.localPosition.y, new_ScoreGroup.transform.localPosition.z);
        playerModelTransition.Show();
        
        Item_Equipment equippedSet = ItemManager.Instance.GetItemSet("equipment").EquippedItem as Item_Equipment;
        playerModel.SetBool(equippedSet.modelBooleanName, true);

		submitButtonTransition.Show();
	}
	
	/// <summary>
	/// Marks the run as failed so OnOpening later shows the fail window instead of the leaderboard,
	/// then shows buttons at once; no entry or score window is involved.
	/// </summary>
	public void SetupFail(String reason)
	{
		m_isFail = true;
		
		// Update fail description.
		GUIUtils.SetTerm(failDescriptionLabel, reason);
		failWindowTransition.Show();

		badScoreComments.Speak(false);
		ShowNormalButtons();
	}
	
	void OnPlayerAvatarChanged(Item avatar)
	{
		// Update player data.
		if(m_leaderboardEntry != null)
		{
			m_leaderboardEntry.IconName = avatar.iconName;
		}
	}
	
	void OnPlayerNameChanged(String newPlayerName)
	{
		// Update player data.
		if(m_leaderboardEntry != null)
		{
			m_leaderboardEntry.PlayerName = newPlayerName;
		}
	}

	/// <summary>
	/// Saves the entry before ShowLeaderboard builds the list, so the list includes this run.
	/// </summary>
	void OnSubmitButtonClicked(GUIButton button)
	{       
		if (!GUIPiece.Get<GUIPiece_GameEvent>().IsShowing)
		{
			missionTitleTransition.Show();
		}
		
		SaveGameManager.AddLeaderboardEntry(m_leaderboardId, m_leaderboardEntry);
		
		SaveGameManager.Save();

        new_HighScoreWindowTransition.Hide();

        submitButtonTransition.Hide();
        ShowRewardTransition(false);

		ShowLeaderboard();
	}
	
	/// <summary>
	/// The cached group data is cleared first so the list is rebuilt from the saved entries,
	/// including the one just added. The online button appears only when some account can show this
	/// mission's leaderboard, and its click handler relies on that account. showComments is not
	/// read; comments follow only the best and bad flags.
	/// </summary>
	void ShowLeaderboard(bool showComments = true)
	{
		LeaderboardGroup leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId);
        leaderboardGroup.ClearCachedData();

		// Setup leaderboard.
		leaderboardTransition.Show();
		m_leaderboard.Setup(leaderboardGroup, LeaderboardScope.Local, m_leaderboardEntry);
		
		ShowNormalButtons();
		ShowRewardTransition(false);

		// Setup online account button.
		m_onlineAccount = OnlineAccount.Instances.Find((OnlineAccount a) => { return a.CanShowLeaderboard(leaderboardGroup.MissionId); });
		onlineAccountButton.gameObject.SetActive(m_onlineAccount != null);
		
		if (m_onlineAccount != null)
		{
			onlineAccountSprite.spriteName = m_onlineAccount.iconName;
		}

		if (UmengOnlineConfig.GetSwitchByKey("PUSH_DEAD"))
            GUIPiece.Get<GUIPiece_GiftPack>().PushItem(null);

        // Comment on the score result.
		if (m_isBestScore)
		{
			goodScoreComments.Speak(false);
		}
		else if (m_isBadScore)
		{
			badScoreComments.Speak(false);
		}
	}
	
	/// <summary>
	/// One handler serves all four continue buttons and branches on which sent the click.
	/// </summary>
	void OnContinueButtonClicked(GUIButton button)
	{
		if (button == nextButton)
		{
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_Rank>());
		}
		else if (button == homeButton)
		{
			GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameRestart>());
		}
		else if (button == restartButton)
		{
            GUIPiece.Get<GUIPiece_Yodo1Video>().ResetVideoValue();
            
            // With this remote switch on, restart hides the ending UI and shows the video piece
            // instead of starting the mission here.
            if(UmengOnlineConfig.GetSwitchByKey("SWITCH_OPEN_LUCKYVIEW"))
            {
				HideUI();
                GUIPiece.Get<GUIPiece_Yodo1Video>().Show("");
                return;
            }
            Mission.Instance.Begin();
		}
		else if (button == tokenRestartButton)
		{
			Mission mission = Mission.Instance;
			
			// Checks the balance again, since a click can still arrive while the button is drawn
			// disabled. Tokens are removed and saved before the mission begins.
			if (SaveGameManager.Tokens >= mission.TokensToRestart)
			{
				SoundManager.Instance.PlaySound(tokenRestartClickedSound, SoundGroup.UI);
				SaveGameManager.RemoveTokens(mission.TokensToRestart);
				SaveGameManager.Save();
				
				Mission.Instance.Begin();
			}
		}
	}

	void HideUI(){
		missionTitleTransition.Hide();
		leaderboardTransition.Hide();

		photosButtonTransition.Hide();
		restartButtonTransition.Hide();
		homeButtonTransition.Hide();
		m_giftButotnTransstion.Hide();	
	}
	
	/// <summary>
	/// The flag tells OnOpening to rebuild the ending windows when this screen opens again after
	/// the photos screen.
	/// </summary>
	void OnPhotosButtonClicked(GUIButton button)
	{
		// Show photos screen.
		m_isShowingPhotos = true;
		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("photos", false);
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_HubPhotos>());
	}
	
	void OnAdbuttonClicked(GUIButton button)
	{
		// Show ad screen.
		m_isWatchingAd = true;
		GUIScreen_HubGift gift = GUIScreen.Get<GUIScreen_HubGift>();
		gift.SetZoneId("game_over");
		GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground("gift", false);
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_HubGift>());
	}

	/// <summary>
	/// Shifts the filtered camera point with the world origin so the smoothing doesn't pull toward
	/// the old coordinates.
	/// </summary>
	public override void OnLocationOriginChanged(Vector3 offset)
	{
		base.OnLocationOriginChanged(offset);
		m_filteredThreatTargetPos += offset;
	}
	
	/// <summary>
	/// These bindings run once for the object's life, unlike the per-open bindings in OnOpening.
	/// The gift button component is fetched here, and OnOpening uses it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		submitButton.Clicked += OnSubmitButtonClicked;
		playerName.AvatarChanged += OnPlayerAvatarChanged;
		playerName.NameChanged += OnPlayerNameChanged;
		m_newGiftButton = m_giftButtonObject.GetComponent<Title_Button>();
		m_newGiftButton.Type = GUIPiece_GiftBag.GiftType.LuxuryGiftBag;
        leaderboardTransition.gameObject.SetActive(true);
        onlineAccountButton.Clicked += OnOnlineAccountButtonClicked;
    }
	
	void OnOnlineAccountButtonClicked(GUIButton button)
	{
		m_onlineAccount.ShowLeaderboard(Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(m_leaderboardId).MissionId);
	}

	/// <summary>
	/// Tween length in seconds; at 0 or less the tween is snapped to its end and stopped.
	/// </summary>
	float duration = 0.08f;
	/// <summary>
	/// Builds a ping-pong rotation between 15 and -10 degrees on the icon. Every 1.5 seconds
	/// ShakeGift switches it on or off, giving alternate 1.5-second spells of shaking and rest.
	/// </summary>
	void AddRotation(GameObject go)
	{
		TweenRotation tween = UITweener.Begin<TweenRotation>(go, duration);
		tween.from = new Vector3(0f, 0f, 15f);
		tween.to = new Vector3(0f, 0f, -10f);
		tween.style = UITweener.Style.PingPong;
		if (duration <= 0f)
		{
			tween.Sample(1, true);
			tween.enabled = false;
		}
		CancelInvoke("ShakeGift");
		InvokeRepeating("ShakeGift",1.5f,1.5f);
	}
	bool act = false;
	/// <summary>
	/// Each call flips the shake. When turning it off, the angles are reset so the icon doesn't
	/// stay tilted at wherever the tween stopped.
	/// </summary>
	void ShakeGift(){
		act = !act;
		m_newGiftButton.icon.GetComponent<TweenRotation>().enabled = act;
		if(!act)
		{
			m_newGiftButton.icon.transform.localEulerAngles = Vector3.zero;
		}
	}
	/// <summary>
	/// Runs each frame. The local player is removed once it drifts more than
	/// cullPlayerOffScreenThreshold units past either camera edge.
	/// </summary>
	public override void OnUpdate()
	{
		if (Player.Instance)
		{
			// Remove player when outside the camera region.
			int leftPosX = MainCamera.Instance.GetCameraLeftPosX(Player.Instance.transform.position.z);
			int rightPosX = MainCamera.Instance.GetCameraRightPosX(Player.Instance.transform.position.z);
			
			if ((Player.Instance.transform.position.x < (leftPosX - cullPlayerOffScreenThreshold))
			 || (Player.Instance.transform.position.x > (rightPosX + cullPlayerOffScreenThreshold)))
			{
				PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
			}
		}

		// Lowpass music if sting finished playing.
		if (!m_isMusicLowpassApplied && !SoundManager.Instance.IsPlayingSting())
		{
			SoundManager.Instance.SetMusicLowpass(gameObject.name, true, true);
			m_isMusicLowpassApplied = true;
		}
		
		// Hide the high score window while the mission title shows.
		if (missionTitleTransition.IsShowing)
		{
            new_HighScoreWindowTransition.SnapHide();
		}
	}

    /// parms :if buffer==true ,enable double coin function
    void AddVideoBuffer(bool buffer,bool addCoin)
    {
		int ratio = 1 + Mission.Instance.suit_ratio_Coin + GUIPiece.Get<GUIPiece_Yodo1Video>().GetCoinBuffer();
    	if(buffer)
			ratio *= 2;

        // At ratio 1 only the coin total is shown; otherwise a colored multiplier is appended,
        // with an extra tag when the suit bonus is exactly 1.
        new_RewardCoin.text = (ratio == 1) ?
        SaveGameManager.CurrentMissionTotalCoins.ToString() : 
        SaveGameManager.CurrentMissionTotalCoins + 
        GameTools.SetEncodeColor(" x" + ratio + (Mission.Instance.suit_ratio_Coin == 1?"(套装加成)":"") , "ffa346");
        new_RewardToken.text = SaveGameManager.CurrentMissionTotalTokens.ToString();
    	if(!addCoin)
			return;
		
		SaveGameManager.AddCoins(SaveGameManager.CurrentMissionTotalCoins * (ratio/2));
        SaveGameManager.AddTokens(SaveGameManager.CurrentMissionTotalTokens);
        
		GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_DOUBLECOIN_SUCCESS"));
		GUIPiece.Get<GUIPiece_Reward>().spriteIconShow();
    }
    /// <summary>
    /// Does something only for a finished video. It clears RewardVideo so the double-coin button
    /// can't be offered again, grants the boosted reward and shows the result.
    /// </summary>
    public void CallbackVedioReward(bool finished) //edit_coin_reward
    {
		if (finished)
		{
            Mission.Instance.RewardVideo = false;
            AddVideoBuffer(true,true);//edit_coin_new
            GUIPiece.Get<GUIPiece_Reward>().Show("");
            ShowRewardTransition(false);//edit_coin_new
            return;
        }
    }
    /// <summary>
    /// Hiding always happens. Showing requires both the remote switch and the mission's RewardVideo
    /// flag.
    /// </summary>
    void ShowRewardTransition(bool IsShow)//new_reward
    {
        if (IsShow)
        {
            if (UmengOnlineConfig.GetSwitchByKey("IsShowReward") && Mission.Instance.RewardVideo)
            {
                RewardTransition.Show();
				rewardCountLabel.text = "金币双倍!";

            }
        }
        else
        {
            RewardTransition.Hide();
        }
    }
    
    /// <summary>
    /// Two publish channel codes can override ShowAdTime from remote values. An empty value keeps
    /// the inspector default, and float.Parse throws on a value that isn't a number.
    /// </summary>
    public override void OnStart()
    {
		string time = string.Empty;
		if ("Gionee".Equals(Yodo1U3dUtils.GetPublishChannelCode()))
		{
			time = Yodo1SDKManager.GetWsitchByKeyValue (SHOWADTIME_JINLI);
		}
		else if ("lenovo".Equals(Yodo1U3dUtils.GetPublishChannelCode()))
		{
			time = Yodo1SDKManager.GetWsitchByKeyValue (SHOWADTIME_LENOVO);
		}
		if (!string.IsNullOrEmpty (time)) 
		{
			ShowAdTime = float.Parse(time);
		}
		isShowAD = false;
    }
    IEnumerator LockTime()
    {
        yield return new WaitForSeconds(ShowAdTime);
        isShowAD = false;
    }

    /// <summary>
    /// Logs the click, then plays the double-coin video with listener volume set to 0, or shows a
    /// no-video message. The reward arrives later through CallbackVedioReward.
    /// </summary>
    void OnAdverButtonClicked(GUIButton button)
    {
		Yodo1SDKManager.EventWithSwitchScreenAndType ("VIDEO_DOUBLECOIN", Yodo1SDKManager.EventKind.CLICK, string.Empty);
		Yodo1SDKManager.EventWithJson ("CLICK_AD", "GAME_OVER");
        if (Yodo1SDKManager.HasAdVideo())
        {
            AudioListener.volume = 0;
            Yodo1SDKManager.ShowAdVideo(Yodo1SDKManager.VideoStatus.DOUBLECOIN);
        }
        else
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("NONE_VIDEO"));
            GUIPiece.Get<GUIPiece_Reward>().Show("");
        }
    }

	void OnNobilityGiftButtonClicked(GUIButton button)
	{
		GUIPiece.Get<GUIPiece_GiftList>().Show("GameOver");
	}
}

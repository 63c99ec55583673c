/*
 * Shows an online account's link status in an expandable panel with buttons for the account's
 * features. A SimpleStateMachine is updated every frame: OnStateUpdated maps the account's flags
 * to a State, and entering a state sets the expand button's theme and the error text, then
 * refreshes the panel through UpdateExpanded(true). Whether the panel is expanded is read from the
 * expand button's selected state, and UpdateExpanded compares it with m_wasExpanded so that
 * OnExpanded or OnCollapsed runs once per change. Every button click goes through one handler that
 * forwards it to the account. SetAccount must be called first, because the state callbacks read
 * m_account without checking it.
 */
using UnityEngine;

/// <summary>
/// Used to represent an account, and provide feature links to the account service.
/// </summary>
public class GUIElement_TitleAccount : GUIElement_Base 
{
    [Header("Expand Button")]
    public GUIButton expandButton;
    /// <summary>
    /// OnStateEntered picks the connected theme only in the Linked state and the disconnected theme
    /// in every other state.
    /// </summary>
    public GUIButtonTheme connectedExpandButtonTheme;
    public GUIButtonTheme disconnectedExpandButtonTheme;
    /// <summary>
    /// SetAlertEnabled switches all of these on or off together and rewinds each one.
    /// </summary>
    public UITweener[] alertTweens;
    /// <summary>
    /// Rank at or above which an account that is not linked and has never been opened makes the
    /// expand button pulse.
    /// </summary>
    [Header("Alert Pulsing")]
	public int minRankToNag = 3;

    [Header("Expand Button Notifications")]
    public GUITransition expandNotificationCountTransition;
    public UILabel expandNotificationCountLabel;

    [Header("Error window")]
    public GUITransition errorTransition;
    public UILabel errorLabel;
	public GUIButton hideErrorButton;
	/// <summary>
	/// Term shown whenever the account reports an auth fail reason; the reason text itself is not
	/// displayed.
	/// </summary>
	public string authFailedString = "ACCOUNT_AUTH_FAILED_REASON";

    [Header("Expanded window")]
    public GUITransition expandTransition;
    public UISprite background;
    public UISprite iconSprite;
    public GUIButton toggleButton;
    public UILabel statusLabel;
    public GUIButtonTheme connectedButtonTheme;
    public GUIButtonTheme disconnectedButtonTheme;
    /// <summary>
    /// Added to the feature-button span when the expanded background width is computed in
    /// UpdateFeatureButtons.
    /// </summary>
    public int backgroundPadding = 120;
	public string connectedText = "ACCOUNT_STATUS_CONNECTED";
	public string disconnectedText = "ACCOUNT_STATUS_CONNECT";
    public UILabel playerNameLabel;
    public GameObject pendingObject;
    public Transform featureButtonContainer;
    public GUIButton leaderboardsButton;
    public GUIButton achievementsButton;
    public GUIButton questsButton;
    public UILabel questsNotificationLabel;
    public GUIButton homeButton;
    public GUIButton webPageButton;
    public Transform featureOffsetContainer;
    /// <summary>
    /// Step along x between visible feature buttons. The first button sits at 0 and each following
    /// one is one step further.
    /// </summary>
    public int featureButtonOffset = -180;
    /// <summary>
    /// Extra span added to the background width when the player name label is shown.
    /// </summary>
    public int playerNameBackgroundOffset = -780;

    private OnlineAccount m_account;

    private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

    /// <summary>
    /// None is set only by SetAccount and OnEnable. OnStateUpdated never returns it, so the next
    /// update always switches to one of the other four states.
    /// </summary>
    private enum State
    {
        None,
        Disconnected,
        Processing,
        Linked,
        Error
    }

    /// <summary>
    /// Expanded state seen on the last UpdateExpanded. OnCollapsed reads it before it is
    /// overwritten to tell a real collapse from a forced refresh.
    /// </summary>
    private bool m_wasExpanded = false;
    /// <summary>
    /// Remembers the current alert state so SetAlertEnabled does not restart the tweens when
    /// nothing changed.
    /// </summary>
    private bool m_isAlertEnabled = false;

    /// <summary>
    /// Stored in PlayerPrefs under a key built from the account name, so it persists per account.
    /// Any nonzero value counts as clicked.
    /// </summary>
    bool HasClickedAccount
    {
        get { return PlayerPrefs.GetInt("has_clicked_" + m_account.name) != 0; }
        set { PlayerPrefs.SetInt("has_clicked_" + m_account.name, value ? 1 : 0); }
    }

    public void SetAccount(OnlineAccount account)
    {
        m_account = account;
        iconSprite.spriteName = m_account.iconName;
        // Forces a return to None so the next update re-enters the real state and rebuilds the
        // panel for the new account.
        m_stateMachine.SetState(State.None, true);
    }

    void Awake()
    {
        // Every button shares one handler, which tells them apart by reference.
        expandButton.Clicked += OnButtonClicked;
        toggleButton.Clicked += OnButtonClicked;
        homeButton.Clicked += OnButtonClicked;
        achievementsButton.Clicked += OnButtonClicked;
        leaderboardsButton.Clicked += OnButtonClicked;
        questsButton.Clicked += OnButtonClicked;
        webPageButton.Clicked += OnButtonClicked;
        hideErrorButton.Clicked += OnButtonClicked;

        m_stateMachine.StateEntered += OnStateEntered;
        m_stateMachine.StateUpdated += OnStateUpdated;
    }

    void OnEnable()
    {
        // Starts collapsed. Because m_wasExpanded is also false, no collapse handler runs until a
        // state is entered.
        expandButton.IsSelected = false;
        m_wasExpanded = false;
        statusLabel.text = string.Empty;

        if (m_account)
        {
            m_stateMachine.SetState(State.None, true);
        }
    }

    void Update()
    {
        // Expansion changes are handled before the state update, so a click in this frame is shown
        // with last frame's state; a state change then re-runs the refresh with force.
        UpdateExpanded();
        m_stateMachine.UpdateState();
    }

    void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        // Order sets priority: Linked wins over Processing, which wins over Error. An account that
        // is processing and also has an error therefore shows as Processing.
        var newState = m_account.IsLinked? State.Linked :
                       m_account.IsProcessing? State.Processing :
                       m_account.HasError? State.Error :
                       State.Disconnected;

        m_stateMachine.SetState(newState, false);
    }

    void OnStateEntered(State state)
    {
        // Background theme.
        expandButton.Theme = (state == State.Linked)? connectedExpandButtonTheme : disconnectedExpandButtonTheme;

        // Error status label.
        if (m_account.HasError)
        {
            // A non-empty fail reason selects the generic auth-failed term; otherwise LastResult
            // is turned into a display message by OnlineClient.
            if (!string.IsNullOrEmpty(m_account.LastAuthFailReason))
            {
                GUIUtils.SetTerm(errorLabel, authFailedString);
            }
            else
            {
                GUIUtils.SetTerm(errorLabel, OnlineClient.GetDisplayErrorMessage(m_account.LastResult));
            }
        }

        // Forced, so the open panel or the alert state reflects the new state even when the expand
        // state did not change.
        UpdateExpanded(true);
    }

    void UpdateExpanded(bool force=false)
    {
        var isExpanded = expandButton.IsSelected;
		if (force || m_wasExpanded != isExpanded)
        {
            if (isExpanded)
            {
                OnExpanded();
            }
            else
            {
                OnCollapsed();
            }
            
            m_wasExpanded = isExpanded;
        }
    }

    void OnExpanded()
    {
        // Marks the account as opened, which takes it out of the rank-based nag checked in
        // OnCollapsed.
        HasClickedAccount = true;
        UpdateExpandedContents();

        // Show/hide specific windows.
        expandTransition.SetVisible(m_stateMachine.State != State.Error, false);
        // The Error state shows only the error window; every other state shows only the main
        // window.
        errorTransition.SetVisible(m_stateMachine.State == State.Error, false);

        // Hide alert state.
        SetAlertEnabled(false);

       //  show number of quests
        if (m_stateMachine.State == State.Linked && m_account.NumberOfOpenQuests > 0)
        {
            // The open-quest count badge on the expand button appears only while linked and with
            // at least one open quest.
            expandNotificationCountTransition.Show();
            expandNotificationCountLabel.text = m_account.NumberOfOpenQuests.ToString();
        }
        else
        {
            expandNotificationCountTransition.Hide();
        }
    }

    void OnCollapsed()
    {
        expandTransition.SetVisible(false, false);
        errorTransition.SetVisible(false, false);

        // True only when collapsing from an expanded panel, not on a forced refresh while already
        // collapsed, so closing the panel clears any account error.
        if (m_wasExpanded)
        {
            m_account.ClearError();
        }

        // && binds tighter than ||: it nags in the Error state, or when the rank reaches
        // minRankToNag while the account is unlinked and has never been opened.
        var isNagging = m_stateMachine.State == State.Error
                     || RankManager.Instance.CurrentRank >= minRankToNag && !m_account.IsLinked && !HasClickedAccount;

        SetAlertEnabled(isNagging);
    }

    void UpdateExpandedContents()
    {
        // If not processing update main toggle button.
        if (m_stateMachine.State != State.Processing)
        {
            // Outside Processing the toggle button is deselected and the status text shows. Linked
            // shows the account name; other states hide it.
            toggleButton.IsSelected = false;
            statusLabel.enabled = true;
            pendingObject.SetActive(false);

            if (m_stateMachine.State == State.Linked)
            {
                toggleButton.Theme = connectedButtonTheme;

                GUIUtils.SetTerm(statusLabel, connectedText);
                playerNameLabel.text = m_account.AccountName;
                playerNameLabel.enabled = true;
            }
            else
            {
                toggleButton.Theme = disconnectedButtonTheme;
                GUIUtils.SetTerm(statusLabel, disconnectedText);
                playerNameLabel.enabled = false;
            }
        }
        // Otherwise display processing state.
        else
        {
            // In Processing the toggle stays selected, both labels are hidden and the pending
            // indicator shows.
            toggleButton.IsSelected = true;
            statusLabel.enabled = false;
            playerNameLabel.enabled = false;
            pendingObject.SetActive(true);
        }

        // Must follow the label updates above, since the background width depends on whether
        // playerNameLabel is enabled.
        UpdateFeatureButtons();
    }

    void UpdateFeatureButtons()
    {
        // Example with the defaults, all five buttons visible and the container at x = 0: buttons
        // at 0, -180, -360, -540 and -720, ending at offset -900. With the name label shown,
        // offset becomes -1680 and the width is 120 + |-1680 + 180| = 1620; without it, 120 +
        // |-900 + 180| = 840.
        int offset = 0;

        // Feature buttons for supported features stay visible in every state but are disabled
        // unless the account is linked; the web page button is never disabled here.
        bool hasAccount = m_stateMachine.State == State.Linked;

        // Account web page.
        if (m_account.CanShowWebPage)
        {
            webPageButton.gameObject.SetActive(true);
            webPageButton.transform.localPosition = new Vector3(offset, 0);
            offset += featureButtonOffset;
        }
        else
        {
            webPageButton.gameObject.SetActive(false);
        }

        // Account home.
        if (m_account.CanShowAccountHome)
        {
            homeButton.gameObject.SetActive(true);
            homeButton.transform.localPosition = new Vector3(offset, 0);
            homeButton.IsDisabled = !hasAccount;
            offset += featureButtonOffset;
        }
        else
        {
            homeButton.gameObject.SetActive(false);
        }

        // Achievements.
        if (m_account.CanShowAchievements)
        {
            achievementsButton.gameObject.SetActive(true);
            achievementsButton.transform.localPosition = new Vector3(offset, 0);
            achievementsButton.IsDisabled = !hasAccount;
            offset += featureButtonOffset;
        }
        else
        {
            achievementsButton.gameObject.SetActive(false);
        }

        // Leaderboards.
        if (m_account.CanShowLeaderboards)
        {
            leaderboardsButton.gameObject.SetActive(true);
            leaderboardsButton.transform.localPosition = new Vector3(offset, 0);
            leaderboardsButton.IsDisabled = !hasAccount;
            offset += featureButtonOffset;
        }
        else
        {
            leaderboardsButton.gameObject.SetActive(false);
        }

        // Quests
        if (m_account.CanShowQuests)
        {
            questsButton.gameObject.SetActive(true);
            questsButton.transform.localPosition = new Vector3(offset, 0);
            questsButton.IsDisabled = !hasAccount;

            // Show number of open quests, if any.
            if (hasAccount && m_account.NumberOfOpenQuests > 0)
            {
                questsNotificationLabel.text = m_account.NumberOfOpenQuests.ToString();
                questsNotificationLabel.gameObject.SetActive(true);
            }
            else
            {
                questsNotificationLabel.gameObject.SetActive(false);
            }

            offset += featureButtonOffset;
        }
        else
        {
            questsButton.gameObject.SetActive(false);
        }

        // Update background positioning and size.
        featureOffsetContainer.transform.localPosition = featureButtonContainer.transform.localPosition + new Vector3(offset, 0);
        if (playerNameLabel.enabled)
        {
            offset += playerNameBackgroundOffset;
        }

        background.width = backgroundPadding + Mathf.Abs(((int)featureButtonContainer.transform.localPosition.x + offset - featureButtonOffset));
    }

    void SetAlertEnabled(bool state) {
        // Acts only on a change. Rewinding the tweens and restoring the expand button's rotation
        // and scale keeps a stopped pulse from leaving the button mid-animation.
        if (state != m_isAlertEnabled)
        {
            m_isAlertEnabled = state;

            // Toggle tweens and return to start so we handle button states correctly.
            alertTweens.ForEach((t)=>{
                t.enabled = m_isAlertEnabled;
                t.ResetToBeginning();
            });

            // Reset to normal rotation and scale.
            expandButton.transform.localRotation = Quaternion.identity;
            expandButton.transform.localScale = Vector3.one;

        }
    }

    void OnButtonClicked(GUIButton button) {
		// Clicks are ignored while either window is transitioning, and while the account is
		// processing unless it also has an error.
		if (expandTransition.IsTransitioning || errorTransition.IsTransitioning
		 || (m_account.IsProcessing && !m_account.HasError))
        {
		    return; 
		}

        if (button == expandButton)
        {
            // Expand toggle handled in update.
             
        }
        else if (button == toggleButton)
        {
            // Connect button.
            if (m_account.IsLinked)
            {
                // The toggle unlinks a linked account and starts linking otherwise. The result
                // arrives through the account flags on later state updates.
                m_account.ManualUnlink();
            }
            else
            {
                m_account.ManualLink();
            }
        }
        else if (button == achievementsButton)
        {
            // Achievements
            m_account.ShowAchievements();
        }
        else if (button == leaderboardsButton)
        {
            // Leaderboards
            m_account.ShowLeaderboards();
        }
        else if (button == questsButton)
        {
            // Quests
            m_account.ShowQuests();
        }
        else if (button == homeButton)
        {
            // Account home.
            m_account.ShowAccountHome();
        }
        else if (button == webPageButton)
        {
            // Account webpage.
            m_account.ShowWebPage();
        }
        else if (button == hideErrorButton)
        {
            // Clear error state.
            m_account.ClearError();
        }
    }
}

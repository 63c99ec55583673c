/*
 * Shows the link status of one OnlineAccount in settings and lets the player link, unlink or open
 * the account's features. A state machine, ticked from Update, is put into None by Start and by
 * each OnShowing. Each update reads the account's flags and moves to Linked, Processing, Error or
 * Disconnected. Entering a state restyles the status label, toggle button, pending indicator and
 * name label, then lays out the feature buttons. Account must be set before the machine first
 * enters or updates a state, since both paths read it.
 */
using System;
using UnityEngine;

public class GUIElement_HubSettingsAccount : GUIElement_Base
{
	
	enum State
	{
		None,
		Disconnected,
		Processing,
		Linked,
		Error
	}

	public UISprite iconSprite;
	public GUIButton toggleButton;
	public UILabel statusLabel;
	public string connectedText = "ACCOUNT_STATUS_CONNECTED";
	public string disconnectedText = "ACCOUNT_STATUS_CONNECT";
	public GUIButtonTheme connectedButtonTheme;
	public GUIButtonTheme disconnectedButtonTheme;
	public UILabel playerNameLabel;
	public int playerNameFeatureButtonOffset = 60;
	public GameObject pendingObject;
	public Transform featureButtonContainer;
	public GUIButton leaderboardsButton;
	public GUIButton achievementsButton;
	public GUIButton questsButton;
	public GUIButton homeButton;
	public GUIButton webPageButton;
	public int featureButtonOffset = -180;

	public System.Action<GUIElement_HubSettingsAccount> ShowLinkErrorClicked;

	private OnlineAccount m_account;
	public OnlineAccount Account {
		get { return m_account; }
		set {
			m_account = value;
			iconSprite.spriteName = m_account.iconName;
		}
	}

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	public void OnShowing()
	{
		// Falling back to None means the next update picks a state afresh from the account's
		// current flags.
		m_state.SetState(State.None, allowReEntry:false);
	}

	public void OnHiding()
	{
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		// The flags are checked in priority order. A linked account counts as Linked even if it is
		// also processing or has an error, and processing wins over error.
		State newState;
		if (m_account.IsLinked) {
			newState = State.Linked;
		} else if (m_account.IsProcessing) {
			newState = State.Processing;
		} else if (m_account.HasError) {
			newState = State.Error;
		} else {
			newState = State.Disconnected;
		}
		
		m_state.SetState(newState, allowReEntry:false);
	}

	private void OnStateEntered(State state)
	{
		switch (state) {
		case State.None:
			statusLabel.text = string.Empty;
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameLabel.enabled = false;
			break;
		case State.Disconnected:
			GUIUtils.SetTerm(statusLabel, disconnectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameLabel.enabled = false;
			break;
		// While processing, the toggle shows as selected and the status text is hidden in favour
		// of the pending indicator.
		case State.Processing:
			statusLabel.enabled = false;
			toggleButton.Theme = connectedButtonTheme;
			toggleButton.IsSelected = true;
			pendingObject.SetActive(true);
			playerNameLabel.enabled = false;
			break;
		case State.Linked:
			GUIUtils.SetTerm(statusLabel, connectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = connectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameLabel.text = m_account.AccountName;
			playerNameLabel.enabled = true;
			break;
		// Error uses the same look as Disconnected.
		case State.Error:
			GUIUtils.SetTerm(statusLabel, disconnectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameLabel.enabled = false;
			break;
		}

		UpdateFeatureButtons(state);
	}

	private void UpdateFeatureButtons(State state)
	{
		// Visible buttons are placed from x 0 in the order web page, home, achievements,
		// leaderboards, quests, each featureButtonOffset from the one before. With the default of
		// -180, three visible buttons sit at 0, -180 and -360, and offset ends at -540. Every
		// button except the web page button is disabled unless the account is linked.
		int offset = 0;
		bool isLinked = (state == State.Linked);

		if (m_account.CanShowWebPage) {
			webPageButton.gameObject.SetActive(true);
			webPageButton.transform.localPosition = new Vector3(offset, 0);
			offset += featureButtonOffset;
		} else {
			webPageButton.gameObject.SetActive(false);
		}

		if (m_account.CanShowAccountHome) {
			homeButton.gameObject.SetActive(true);
			homeButton.transform.localPosition = new Vector3(offset, 0);
			homeButton.IsDisabled = !isLinked;
			offset += featureButtonOffset;
		} else {
			homeButton.gameObject.SetActive(false);
		}

		if (m_account.CanShowAchievements) {
			achievementsButton.gameObject.SetActive(true);
			achievementsButton.transform.localPosition = new Vector3(offset, 0);
			achievementsButton.IsDisabled = !isLinked;
			offset += featureButtonOffset;
		} else {
			achievementsButton.gameObject.SetActive(false);
		}

		if (m_account.CanShowLeaderboards) {
			leaderboardsButton.gameObject.SetActive(true);
			leaderboardsButton.transform.localPosition = new Vector3(offset, 0);
			leaderboardsButton.IsDisabled = !isLinked;
			offset += featureButtonOffset;
		} else {
			leaderboardsButton.gameObject.SetActive(false);
		}

		if (m_account.CanShowQuests) {
			questsButton.gameObject.SetActive(true);
			questsButton.transform.localPosition = new Vector3(offset, 0);
			questsButton.IsDisabled = !isLinked;
			offset += featureButtonOffset;
		} else {
			questsButton.gameObject.SetActive(false);
		}
		
		// The name label's width stretches up to the last button. For example, label x 400,
		// container x 100, offset -540 and the default 60 give 400 - 100 + 540 + 60 = 900.
		playerNameLabel.width = (int)playerNameLabel.transform.localPosition.x - (int)featureButtonContainer.localPosition.x - offset + playerNameFeatureButtonOffset;
	}

	private void OnButtonClicked(GUIButton button)
	{
		// Every button's clicks are dropped while the account is processing.
		if (m_account.IsProcessing) {
			return;
		}

		if (button == toggleButton){
			if (m_account.IsLinked) {
				m_account.ManualUnlink();
			} else {
				m_account.ManualLink();
			}
		}
		else if (button == achievementsButton){
			m_account.ShowAchievements();
		}
		else if (button == leaderboardsButton){
			m_account.ShowLeaderboards();
		}
		else if (button == questsButton){
			m_account.ShowQuests();
		}
		else if (button == homeButton){
			m_account.ShowAccountHome();
		}
		else if (button == webPageButton){
			m_account.ShowWebPage();
		}
	}

	void Awake()
	{
		toggleButton.Clicked += OnButtonClicked;
		homeButton.Clicked += OnButtonClicked;
		achievementsButton.Clicked += OnButtonClicked;
		leaderboardsButton.Clicked += OnButtonClicked;
		questsButton.Clicked += OnButtonClicked;
		webPageButton.Clicked += OnButtonClicked;
		m_state.StateEntered += OnStateEntered;
		m_state.StateUpdated += OnStateUpdated;
	}

	void Start()
	{
		m_state.SetState(State.None, allowReEntry:true);
	}

	void Update()
	{
		// UpdateState drives OnStateUpdated every frame, which is how the view follows account
		// changes made elsewhere.
		m_state.UpdateState();
	}
}

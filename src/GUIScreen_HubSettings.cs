/*
 * Runs a hub settings screen with info, general, online and language tabs. Only the current tab's
 * transition is shown, and button clicks are routed to sound, photo, language, account, player
 * name and avatar settings. Awake builds the tab list and attaches the lasting button handlers and
 * the per-tab Selected and Deselected callbacks. OnOpening subscribes the tab buttons and language
 * changes, fills the name, avatar grid, toggles and account list from the managers, then
 * force-selects the current tab; OnClosing removes those subscriptions. Inside the online tab,
 * each sub-panel (intro, fine print, server error, name picker, avatar picker) hides the tab's
 * main transition while open, and its close button shows it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

public class GUIScreen_HubSettings : GUIScreen
{
	/// <summary>
	/// A tab panel: the button that selects it, the transition shown while it is current, and the
	/// title term sent to the hub title piece when it is selected.
	/// </summary>
	[System.Serializable]
	public class Tab
	{
		public string title;
		public GUIButton tabButton;
		public GUITransition transition;

		/// <summary>
		/// SelectTab invokes this on the newly shown tab without a null check, so every tab in
		/// m_tabs needs a handler; Awake assigns one to each of the four.
		/// </summary>
		public System.Action Selected;
		/// <summary>
		/// Optional, because SelectTab checks it for null; in Awake only the online tab sets it.
		/// </summary>
		public System.Action Deselected;
	}
	
	[System.Serializable]
	public class InfoTab : Tab
	{
		public GUIButton creditsButton;
		public GUIButton supportButton;
		public GUIButton newsButton;
		public GUIButton tutorialsButton;
	}
	
	[System.Serializable]
	public class GeneralSettingsTab : Tab
	{
		public GUIButton musicButton;
		/// <summary>
		/// Shown by UpdateMusicTrackHint only when music is on, the mission has more than one track
		/// and track 0 is selected.
		/// </summary>
		public GUITransition musicTrackHintTransition;
		public GUIButton musicTrackHintWorldMapButton;
		public GUIButton sfxButton;
		public GUIButton hqPhotosButton;
		public GUIButton automaticPhotosButton;
	}

	[System.Serializable]
	public class OnlineSettingsTab : Tab
	{
		public UILabel playerNameLabel;
		public GUIButton playerNameEditButton;
		public GUIElementList accountList;
		public GUIButton showAccountFinePrintButton;
		public GUITransition accountIntroTransition;
		public GUIButton hideAccountIntroButton;
		public UISprite accountIntroSprite;
		public GUITransition serverErrorTransition;
		public UILabel serverErrorReasonLabel;
		/// <summary>
		/// Term shown in the server error label when an account has a non-empty auth failure
		/// reason, in place of the message derived from its last result.
		/// </summary>
		public string authFailedString = "ACCOUNT_AUTH_FAILED_REASON";
		public GUIButton hideServerErrorButton;
		public GUITransition accountFinePrintTransition;
		public GUIButton hideAccountFinePrintButton;
		public GUITransition playerNameTransition;
		/// <summary>
		/// SetupPlayerNameContent stores an account's index in OnlineAccount.Instances, and
		/// SelectPlayerName then uses it as an element index here, so this list's order is expected
		/// to follow the accounts list.
		/// </summary>
		public GUIElementList accountPlayerNameList;
		public GUIButton customPlayerNameButton;
		public UIInput customPlayerNameInput;
		public GUITransition customPlayerNameHintTransition;
		public GUIButton playerNameBackButton;
		public GUIButton playerAvatarEditButton;
		public UISprite playerAvatarSprite;
		public GUITransition playerAvatarTransition;
		public UIGrid playerAvatarGrid;
		public GUIElement_HubPlayerAvatar playerAvatarPrefab;
		public GUIButton playerAvatarBackButton;
	}
	
	[System.Serializable]
	public class LanguageButtonData
	{
		public string languageName;
		public GUIButton languageButton;
	}

	[System.Serializable]
	public class LanguageSettingsTab : Tab
	{
		public LanguageButtonData[] languageButtons;
		/// <summary>
		/// Localize components whose current term is set again after a language change so that
		/// their text is looked up anew.
		/// </summary>
		public Localize[] refreshOnLanguageChanged;
	}
	
	[Header("General")]
	public InfoTab infoTab;
	public GeneralSettingsTab generalSettingsTab;
	public OnlineSettingsTab onlineSettingsTab;
	public LanguageSettingsTab languageSettingsTab;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;
	public float cameraEaseDuration = 0.5f;

	/// <summary>
	/// Filled in Awake in the order info, general, online, language; OnOpening and OnClosing walk
	/// it to add and remove tab button handlers.
	/// </summary>
	List<Tab> m_tabs;
	/// <summary>
	/// Null until the first opening, when OnOpening falls back to the info tab; it keeps its value
	/// across closes, so a reopened screen shows the last tab.
	/// </summary>
	Tab m_currentTab;
	/// <summary>
	/// Set when the account intro is shown, so the intro appears at most once for this screen
	/// instance.
	/// </summary>
	bool m_hasShownAccountIntro;
	
	/// <summary>
	/// Element index of the account whose name is the player name; -1 means the custom text input
	/// supplies the name.
	/// </summary>
	int m_selectedAccountPlayerNameIndex = -1;
	/// <summary>
	/// Avatar elements are created in OnOpening and kept here, so later openings reuse them instead
	/// of adding more.
	/// </summary>
	List<GUIElement_HubPlayerAvatar> m_playerAvatars = new List<GUIElement_HubPlayerAvatar>();
	
	/// <summary>
	/// Drives the camera only while the hub screen is in the stack; returning false leaves
	/// currentTarget untouched. When active, it copies the initial target, moves it to the mission
	/// start position and eases toward cameraTargetSettings, with the duration clamped to at least
	/// 0.1 seconds (a configured 0 becomes 0.1).
	/// </summary>
	public override bool UpdateCameraTarget (float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if(!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Hub>()))
		{
			return false;
		}
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}

	/// <summary>
	/// Only records the tab and shows nothing; the tab appears when OnOpening next runs SelectTab
	/// with force.
	/// </summary>
	public void SetCurrentTab(Tab tab)
	{
		m_currentTab = tab;
	}

	void UpdateMusicTrackHint()
	{
		// The second argument passed here is false, whereas SetupPlayerNameContent passes true to
		// SetVisible.
		generalSettingsTab.musicTrackHintTransition.SetVisible(
			SoundManager.Instance.MusicEnabled &&
			Mission.Instance.musicTracks.Count > 1 &&
			Mission.Instance.GetSelectedMusicTrackIndex() == 0,
			false);
	}

	public override bool OnBack ()
	{
		return GUIScreenManager.PopScreen();
	}

	/// <summary>
	/// Checks in priority order, the account link conflict, then the save game conflict, then new
	/// news, and acts on at most one of them per update.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();

		// Open the online account conflict screen when it is flagged to show
		if(GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
		{
			GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
		}
		// Open the save game conflict screen when it is flagged to show
		else if(GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
		{
			GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
		}
		//we have new news,show it
		else if( GUIScreen_HubNews.HasNewNews )
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubNews>(),"news");
		}
	}

	public override void OnOpening ()
	{
		base.OnOpening ();

		if(m_currentTab == null)
		{
			m_currentTab = infoTab;
		}

		// Subscribe to tab button events and set initial state
		foreach(Tab tab in m_tabs)
		{
			// Added here and removed in OnClosing, so tab clicks are handled only while the screen
			// is open; the highlight follows the remembered tab.
			tab.tabButton.Clicked += OnTabButtonClicked;
			tab.tabButton.IsSelected = m_currentTab == tab;
		}
		
		LocManager.LanguageChanged += OnLanguageChanged;

		onlineSettingsTab.playerNameLabel.text = OnlineManager.Instance.PlayerName;
		// Resolves the stored avatar name to an item in the "avatar" set. If no item matches, the
		// set's default item is used and written back to OnlineManager, so afterwards the stored
		// avatar names an existing item.
		string playerAvatar = OnlineManager.Instance.PlayerAvatar;
		Item avatarItem = null;
		ItemSet avatarItemSet = ItemManager.Instance.GetItemSet("avatar");

		foreach(Item item in avatarItemSet.itemsList)
		{
			if(item.name == playerAvatar)
			{
				avatarItem = item;
				break;
			}
		}
		
		if(!avatarItem)
		{
			avatarItem = avatarItemSet.itemsList[avatarItemSet.defaultIndex];
			playerAvatar = avatarItem.name;
			OnlineManager.Instance.PlayerAvatar = playerAvatar;
		}

		onlineSettingsTab.playerAvatarSprite.spriteName = avatarItem.iconName;

		// Only available or unlocked avatars get a grid element. Elements are matched by their
		// Avatar, so a second opening calls Setup on the existing element, and the click handler
		// is attached only when the element is created.
		foreach(Item avatarItemData in avatarItemSet.itemsList)
		{
			if(avatarItemData.IsAvailable || avatarItemData.Unlocked)
			{
				GUIElement_HubPlayerAvatar avatarElement = m_playerAvatars.Find(delegate(GUIElement_HubPlayerAvatar a){ return a.Avatar == avatarItemData;});

				if(!avatarElement)
				{
					GameObject playerAvatarGO = NGUITools.AddChild(onlineSettingsTab.playerAvatarGrid.gameObject, onlineSettingsTab.playerAvatarPrefab.gameObject);
					avatarElement = playerAvatarGO.GetComponent<GUIElement_HubPlayerAvatar>();

					m_playerAvatars.Add(avatarElement);
					
					avatarElement.button.Clicked += OnPlayerAvatarButtonClicked;
				}

				avatarElement.Setup(avatarItemData);
			}
		}
		
		// Re-lays the grid because elements may have just been added.
		onlineSettingsTab.playerAvatarGrid.Reposition();

		generalSettingsTab.musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
		generalSettingsTab.sfxButton.IsSelected = SoundManager.Instance.SFXEnabled;
		// Selected means automatic photos are on, the inverse of the stored DisableAutomaticPhotos
		// flag.
		generalSettingsTab.automaticPhotosButton.IsSelected = !TrickShotManager.Instance.DisableAutomaticPhotos;

		UpdateMusicTrackHint();
		
		// SetupAccounts fills the account list only while it is empty, so this call adds elements
		// on the first opening that finds accounts.
		SetupAccounts();
		
		// force makes SelectTab run even though m_currentTab already is this tab, so its
		// transition, button state, Selected callback and title are refreshed on every opening.
		SelectTab(m_currentTab, true);
	}

	public override void OnOpened()
	{
		base.OnOpened ();
	}

	public override void OnClosing ()
	{
		base.OnClosing ();
		
		// Removes only what OnOpening subscribed; avatar and account element handlers stay
		// attached to those reused elements.
		foreach(Tab tab in m_tabs)
		{
			tab.tabButton.Clicked -= OnTabButtonClicked;
		}
		
		LocManager.LanguageChanged -= OnLanguageChanged;
	}

	void OnTabButtonClicked(GUIButton button)
	{
		// Clicking the current tab's button does nothing; otherwise the tab owning the clicked
		// button is found and shown.
		if(button != m_currentTab.tabButton)
		{
			Tab tab = m_tabs.Find(delegate(Tab t ){ return t.tabButton == button;});
			SelectTab(tab);
		}
	}
	
	bool HasLoginError()
	{
		OnlineClient.Result error = OnlineManager.Instance.LastLoginError;
		// InProgress is not treated as an error, so a login that is still running does not bring
		// up the error panel.
		return error != OnlineClient.Result.OK && error != OnlineClient.Result.InProgress;
	}

	void ShowLoginError()
	{
		// Swaps the online tab's main panel for the server error panel;
		// OnHideServerErrorButtonClicked swaps them back.
		onlineSettingsTab.transition.Hide();
		onlineSettingsTab.serverErrorReasonLabel.text = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(OnlineManager.Instance.LastLoginError));
		onlineSettingsTab.serverErrorTransition.Show();
	}

	void ShowAccountIntro()
	{
		m_hasShownAccountIntro = true;
		// Uses the first account's icon; the only caller checks that Instances is not empty.
		onlineSettingsTab.accountIntroSprite.spriteName = OnlineAccount.Instances[0].iconName;
		onlineSettingsTab.transition.Hide();
		onlineSettingsTab.accountIntroTransition.Show();
	}
	
	void ShowLinkAccountError(OnlineAccount account)
	{
		onlineSettingsTab.transition.Hide();
		
		string serverErrorString;
		
		// A non-empty auth failure reason wins and shows the fixed auth failed term; otherwise the
		// message is derived from the account's last result.
		if(!string.IsNullOrEmpty(account.LastAuthFailReason))
		{
			serverErrorString = GUIUtils.GetTermTranslation(onlineSettingsTab.authFailedString);
		}
		else
		{
			serverErrorString = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(account.LastResult));
		}
		
		onlineSettingsTab.serverErrorReasonLabel.text = serverErrorString;
		onlineSettingsTab.serverErrorTransition.Show();

		// The account's error is cleared once it has been put on screen.
		account.ClearError();
	}

	void OnLanguageChanged()
	{
		//refresh dynamic text label
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);

		foreach(Localize language in languageSettingsTab.refreshOnLanguageChanged)
		{
			// Sets each component's current term again so that its text is fetched in the new
			// language.
			language.SetTerm(language.Term, null);
		}
	}

	void OnCreditsButtonClicked(GUIButton button)
	{
		Singleton<MissionManager>.Instance.StartTemporaryMission(Singleton<MissionManager>.Instance.creditsMission);
	}

	void OnSupportButtonClicked(GUIButton button)
	{
		// Support and news both go through the hub transition under the "news" name.
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubSupport>(),"news");
	}

	void OnNewsButtonClicked(GUIButton button)
	{
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubNews>(),"news");
	}

	void OnRedemptionButtonClicked(GUIButton button)
	{
		KTManager.ShowRedemptionView();
	}

	void OnQQWechatLogout(GUIButton button)
	{
		Yodo1SDKManager.QQAndWechatLogout ();
		GUIPiece.Get<GUIPiece_wechatLogin>().Show(string.Empty);
	}

	void OnContactYodo1ButtonClicked(GUIButton button)
	{	
		GameTools.PopWindows("YODO1_NAME", "CUSTOMER_SERVICE", null);

		GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
		UILabel label = tip.SetLabel();
		
		label.fontSize = 70;
		label.overflowMethod = UILabel.Overflow.ResizeFreely;

	}

	void OnRestoreYodo1ButtonClicked(GUIButton button)
	{
	}


	void OnTutorialsButtonClicked(GUIButton button)
	{
		// Hides the hub background, then replaces the whole screen stack with the tutorials and
		// title screens.
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
		GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_Tutorials>(), GUIScreen.Get<GUIScreen_Title>());
	}
	
	void OnMusicButtonClicked(GUIButton button)
	{
		// Copies the button's selected state to the sound manager, then refreshes the track hint,
		// which depends on MusicEnabled.
		SoundManager.Instance.MusicEnabled = generalSettingsTab.musicButton.IsSelected;
		UpdateMusicTrackHint();
	}

	void OnMusicTrackHintWorldMapButtonClicked(GUIButton button)
	{
		GUIScreen_HubMainMissions screen = GUIScreen.Get<GUIScreen_HubMainMissions>();

		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "map");
	}

	void OnSFXButtonClicked(GUIButton button)
	{
		SoundManager.Instance.SFXEnabled = generalSettingsTab.sfxButton.IsSelected;
	}

	void OnHQPhotosButtonClicked(GUIButton button)
	{
	}

	void OnAutomaticPhotosButtonClicked(GUIButton button)
	{
		// Inverted because the button means enabled while the manager stores a disable flag.
		TrickShotManager.Instance.DisableAutomaticPhotos = !generalSettingsTab.automaticPhotosButton.IsSelected;
	}

	void OnNoFriendsAccountsButtonClicked(GUIButton button)
	{
		SelectTab(onlineSettingsTab);
	}

	void OnHideAccountIntroButtonClicked(GUIButton button)
	{
		// Guarded by IsShowing so that a repeated click does not show the main panel again.
		if(onlineSettingsTab.accountIntroTransition.IsShowing)
		{
			onlineSettingsTab.accountIntroTransition.Hide();
			onlineSettingsTab.transition.Show();
		}
		
	}
	
	/// <summary>
	/// One handler serves both fine-print buttons, told apart by the sender. Opening requires the
	/// main panel to be showing and the fine print hidden, so the fine print cannot open over
	/// another sub-panel.
	/// </summary>
	void OnAccountFinePrintButtonClicked(GUIButton button)
	{
		if(button == onlineSettingsTab.showAccountFinePrintButton)
		{
			if(!onlineSettingsTab.accountFinePrintTransition.IsShowing && onlineSettingsTab.transition.IsShowing)
			{
				onlineSettingsTab.accountFinePrintTransition.Show();
				onlineSettingsTab.transition.Hide();
			}
		}
		else if(button == onlineSettingsTab.hideAccountFinePrintButton)
		{
			if(onlineSettingsTab.accountFinePrintTransition.IsShowing)
			{
				onlineSettingsTab.accountFinePrintTransition.Hide();
				onlineSettingsTab.transition.Show();
			}
		}
	}

	void OnHideServerErrorButtonClicked(GUIButton button)
	{
		onlineSettingsTab.serverErrorTransition.Hide();
		onlineSettingsTab.transition.Show();
	}

	void OnPlayerNameEditButtonClicked(GUIButton button)
	{
		// Opens only from the main panel; the picker content is rebuilt each time so it reflects
		// the current name and accounts.
		if(!onlineSettingsTab.playerNameTransition.IsShowing && onlineSettingsTab.transition.IsShowing)
		{
			onlineSettingsTab.playerNameTransition.Show();
			onlineSettingsTab.transition.Hide();
			SetupPlayerNameContent();
		}
	}

	void OnAccountPlayerNameButtonClicked(GUIButton button)
	{
		// Only elements with a valid account name can be chosen; any other click yields -1 and is
		// ignored.
		int index = onlineSettingsTab.accountPlayerNameList.FindElementIndex<GUIElement_HubAccountPlayerName>(delegate(GUIElement_HubAccountPlayerName a) { return a.button == button && a.IsAccountNameValid; });

		if(index != -1)
		{
			SelectPlayerName(index);
		}
	}
	
	void OnCustomPlayerNameButtonClicked(GUIButton button)
	{
	    SelectPlayerName(-1);
	}

	public void OnCustomPlayerNameInputSelected()
	{
	    // Selecting the text field also switches the name source to the custom input.
	    SelectPlayerName(-1);
	}

	public void OnCustomPlayerNameInputChanged()
	{
	    // While the custom input is selected, every edit is written straight to the player name.
	    // The hint stays visible unless the typed text equals a valid account's name, so typing
	    // exactly an account's name hides it. With an account selected the hint is hidden. In both
	    // cases the summary label is refreshed.
	    if(m_selectedAccountPlayerNameIndex == -1)
		{
			OnlineManager.Instance.PlayerName = onlineSettingsTab.customPlayerNameInput.value;

			string customPlayerName = onlineSettingsTab.customPlayerNameInput.value;

			GUIElement_HubAccountPlayerName accountPlayerName = onlineSettingsTab.accountPlayerNameList.FindElement<GUIElement_HubAccountPlayerName>(delegate(GUIElement_HubAccountPlayerName a){ return a.IsAccountNameValid && a.Account.AccountName == customPlayerName; });
			onlineSettingsTab.customPlayerNameHintTransition.SetVisible(accountPlayerName == null);
		}
		else
		{
			onlineSettingsTab.customPlayerNameHintTransition.Hide();
		}

		onlineSettingsTab.playerNameLabel.text = OnlineManager.Instance.PlayerName;
	}
	
	/// <summary>
	/// Sets the name source and the resulting player name. -1 selects the custom button and input
	/// and takes the input's text; any other index marks that element and takes its account's name.
	/// It finishes through OnCustomPlayerNameInputChanged to update the hint and the label.
	/// </summary>
	void SelectPlayerName(int index)
	{
		m_selectedAccountPlayerNameIndex = index;

		if(m_selectedAccountPlayerNameIndex == -1)
		{
			onlineSettingsTab.customPlayerNameButton.IsSelected = true;
			onlineSettingsTab.customPlayerNameInput.isSelected = true;

			OnlineManager.Instance.PlayerName = onlineSettingsTab.customPlayerNameInput.value;
		}
		else
		{
			onlineSettingsTab.customPlayerNameButton.IsSelected = false;
		}

		// Deselects every other element; with -1 no index matches, so all account elements end up
		// deselected.
		for(int i = 0; i < onlineSettingsTab.accountPlayerNameList.ElementCount; ++i)
		{
			GUIElement_HubAccountPlayerName playerName = onlineSettingsTab.accountPlayerNameList.GetElementAt<GUIElement_HubAccountPlayerName>(i);

			if(i == m_selectedAccountPlayerNameIndex)
			{
				playerName.IsSelected = true;
				OnlineManager.Instance.PlayerName = playerName.Account.AccountName;
			}
			else
			{
				playerName.IsSelected = false;
			}
		}

		OnCustomPlayerNameInputChanged();
	}

	void OnPlayerNameBackButtonClicked(GUIButton button)
	{
		if(onlineSettingsTab.playerNameTransition.IsShowing)
		{
			onlineSettingsTab.playerNameTransition.Hide();
			onlineSettingsTab.transition.Show();
			// Refreshes the name label and hint on leaving the picker.
			OnCustomPlayerNameInputChanged();
		}
	}

	void OnPlayerAvatarEditButtonClicked(GUIButton button)
	{
		// Same guard as the other sub-panels: it opens only from the main panel, then marks the
		// stored avatar.
		if(!onlineSettingsTab.playerAvatarTransition.IsShowing && onlineSettingsTab.transition.IsShowing)
		{
			onlineSettingsTab.playerAvatarTransition.Show();
			onlineSettingsTab.transition.Hide();

			SetupPlayerAvatarContent();
		}
	}

	void OnPlayerAvatarButtonClicked(GUIButton button)
	{
		if(onlineSettingsTab.playerAvatarTransition.IsShowing)
		{
			// The clicked button is expected to belong to one of the created avatar elements.
			GUIElement_HubPlayerAvatar playerAvatar = m_playerAvatars.Find(delegate(GUIElement_HubPlayerAvatar a){ return a.button == button;});
			
			// Avatars that are available but not unlocked appear in the grid but cannot be chosen.
			// A choice stores the avatar name, updates the summary sprite and leaves only the
			// chosen element selected.
			if(playerAvatar.Avatar.Unlocked)
			{
				OnlineManager.Instance.PlayerAvatar = playerAvatar.Avatar.name;
				onlineSettingsTab.playerAvatarSprite.spriteName = playerAvatar.Avatar.iconName;
				
				m_playerAvatars.ForEach(delegate(GUIElement_HubPlayerAvatar a){a.IsSelected = a == playerAvatar;});
			}
		}
	}

	void OnPlayerAvatarBackButtonClicked(GUIButton button)
	{
		if(onlineSettingsTab.playerAvatarTransition.IsShowing)
		{
	
			onlineSettingsTab.playerAvatarTransition.Hide();
			onlineSettingsTab.transition.Show();
		}
	}

	void OnShowLinkErrorClicked(GUIElement_HubSettingsAccount elem)
	{
		ShowLinkAccountError(elem.Account);
	}
	
	void OnLanguageButtonClicked(GUIButton button)
	{
		// Finds the language of the clicked button. An unknown button or an empty name changes
		// nothing, but the button states are still refreshed.
		string languageName = string.Empty;
		
		foreach(LanguageButtonData languageButtonData in languageSettingsTab.languageButtons)
		{
			if(languageButtonData.languageButton == button)
			{
				languageName = languageButtonData.languageName;
				break;
			}
		}
		
		if(!string.IsNullOrEmpty(languageName))
		{
			// The analytics event and the switch happen only when the language actually differs
			// from the current one.
			if(!Singleton<LocManager>.Instance.IsCurrentLanguage(languageName))
			{
				AnalyticsManager.SendEvent("language_change", "language", languageName);
				Singleton<LocManager>.Instance.SetLanguage(languageName);
			}
		}

		UpdateLanguageButtons();
	}

	void UpdateLanguageButtons()
	{
		foreach(LanguageButtonData languageButtonData in languageSettingsTab.languageButtons)
		{
			// Exactly the buttons whose language is current get the Selected state; all others
			// return to Normal.
			languageButtonData.languageButton.CurrentState = Singleton<LocManager>.Instance.IsCurrentLanguage(languageButtonData.languageName) ? GUIButton.State.Selected : GUIButton.State.Normal;
		}
	}

	void SetupAccounts()
	{
		// Only update if there is some account data to display and the data hasn't already been set
		if(OnlineAccount.Instances.Count > 0 && onlineSettingsTab.accountList.ElementCount == 0)
		{
			for(int i = 0; i < OnlineAccount.Instances.Count; ++i)
			{
				OnlineAccount account = OnlineAccount.Instances[i];
				
				if(onlineSettingsTab.accountList.ElementCount >= onlineSettingsTab.accountList.maxElementCount)
				{
					continue;
				}
				
				// Create account list item
				GUIElement_HubSettingsAccount element = onlineSettingsTab.accountList.AddElement<GUIElement_HubSettingsAccount>();

				// Link error clicked event
				element.ShowLinkErrorClicked += OnShowLinkErrorClicked;
				element.Account = account;
			}
			
			// Positions are updated once, after all elements have been added.
			onlineSettingsTab.accountList.UpdateElementPositions();
		}
	}

	/// <summary>
	/// Reuses the element found for each account, creating any that are missing. It selects the
	/// first account whose valid name equals the current player name; if none matches, the index
	/// stays -1, the custom button is selected and the hint is shown. For example, if accounts 0
	/// and 1 are both named "Sam" and the player name is "Sam", only index 0 is selected because of
	/// customDataSelected.
	/// </summary>
	void SetupPlayerNameContent()
	{
		string playerName = OnlineManager.Instance.PlayerName;

		m_selectedAccountPlayerNameIndex = -1;
		
		GUIElementList elemList = onlineSettingsTab.accountPlayerNameList;
		bool customDataSelected = false;
		for(int i = 0; i < OnlineAccount.Instances.Count; ++i)
		{
			OnlineAccount account = OnlineAccount.Instances[i];
			
			GUIElement_HubAccountPlayerName elem = elemList.FindElement<GUIElement_HubAccountPlayerName>(delegate(GUIElement_HubAccountPlayerName a){ return a.Account == account; });
			
			if(elem == null)
			{
				// Create account list item
				elem = elemList.AddElement<GUIElement_HubAccountPlayerName>();
				// Assigned rather than added, and only when the element is created.
				elem.button.Clicked = OnAccountPlayerNameButtonClicked;
			}
			
			elem.Setup(account);

			if(elem.IsAccountNameValid && elem.Account.AccountName == playerName && !customDataSelected)
			{
				m_selectedAccountPlayerNameIndex = i;
				elem.IsSelected = true;
				customDataSelected = true;
			}
			else
			{
				elem.IsSelected = false;
			}
		}
		
		elemList.UpdateElementPositions();

		// The input is prefilled with the current name whichever source is selected.
		onlineSettingsTab.customPlayerNameInput.value = OnlineManager.Instance.PlayerName;
		onlineSettingsTab.customPlayerNameButton.IsSelected = (m_selectedAccountPlayerNameIndex == -1);
		onlineSettingsTab.customPlayerNameHintTransition.SetVisible(m_selectedAccountPlayerNameIndex == -1, true);
	}

	/// <summary>
	/// Marks the element whose avatar matches the stored name and deselects the rest. Under
	/// controller input it also focuses that element so navigation starts there.
	/// </summary>
	void SetupPlayerAvatarContent()
	{
		string avatarName = OnlineManager.Instance.PlayerAvatar;

		foreach(GUIElement_HubPlayerAvatar element in m_playerAvatars)
		{
			if(element.Avatar.name == avatarName)
			{
				element.IsSelected = true;
				
				if(UICamera.currentScheme == UICamera.ControlScheme.Controller)
				{
					UICamera.selectedObject = element.gameObject;
				}
			}
			else
			{
				element.IsSelected = false;
			}
		}
	}

	/// <summary>
	/// Without force, a request for the current tab is ignored. Otherwise the old tab is hidden,
	/// unhighlighted and given its Deselected call before the new tab is shown and its Selected
	/// runs, so the online tab's sub-panels close before the next tab appears.
	/// </summary>
	void SelectTab(Tab tab, bool force = false)
	{
		if(tab == m_currentTab && force == false)
		{
			return;
		}
		
		if(m_currentTab != null)
		{
			m_currentTab.transition.Hide();
			m_currentTab.tabButton.IsSelected = false;
			
			if(m_currentTab.Deselected != null)
			{
				m_currentTab.Deselected();
			}
		}
		
		m_currentTab = tab;
		m_currentTab.transition.Show();
		m_currentTab.tabButton.IsSelected = true;
		
		m_currentTab.Selected();
		
		// Sets the title on every switch; OnLanguageChanged repeats this when the language
		// changes.
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);
	}

	void OnInfoTabSelected()
	{
	}
	
	void OnGeneralSettingsTabSelected()
	{
	}

	void OnOnlineSettingsTabSelected()
	{
		// A login error takes precedence over the intro. The intro is shown only once, and only
		// when there is at least one account and none is linked; TrueForAll alone would be true
		// for an empty list.
		if(HasLoginError())
		{
			ShowLoginError();
		}
		// No login error, should we show the account intro?
		else if(!m_hasShownAccountIntro)
		{
			bool showIntro = OnlineAccount.Instances.Count > 0 && OnlineAccount.Instances.TrueForAll(delegate(OnlineAccount a) { return !a.IsLinked; });
			
			if(showIntro)
			{
				ShowAccountIntro();
			}
		}
		
		// Every account element is told it is showing, matched by OnHiding when the tab is
		// deselected.
		for(int i = 0; i < onlineSettingsTab.accountList.ElementCount; ++i)
		{
			GUIElement_HubSettingsAccount element = onlineSettingsTab.accountList.GetElementAt<GUIElement_HubSettingsAccount>(i);
			element.OnShowing();
		}
	}

	/// <summary>
	/// Hides every online sub-panel so that reselecting the tab starts with none of them open;
	/// SelectTab hides the main transition itself.
	/// </summary>
	void OnOnlineSettingsTabDeselected()
	{
		onlineSettingsTab.accountIntroTransition.Hide();
		onlineSettingsTab.accountFinePrintTransition.Hide();
		onlineSettingsTab.playerNameTransition.Hide();
		onlineSettingsTab.playerAvatarTransition.Hide();
		onlineSettingsTab.customPlayerNameHintTransition.Hide();
		onlineSettingsTab.serverErrorTransition.Hide();
		
		for(int i = 0; i < onlineSettingsTab.accountList.ElementCount; ++i)
		{
			GUIElement_HubSettingsAccount element = onlineSettingsTab.accountList.GetElementAt<GUIElement_HubSettingsAccount>(i);
			element.OnHiding();
		}
	}
	
	void OnLanguageSettingsTabSelected()
	{
		UpdateLanguageButtons();
	}

	void OnHelpTabSelected()
	{
	}

	/// <summary>
	/// Runs before any opening, so m_tabs and the tab callbacks exist when OnOpening first uses
	/// them. The handlers attached here stay for the screen's lifetime, unlike the tab button and
	/// language change handlers, which follow opening and closing.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		
		m_tabs = new List<Tab>();
		m_tabs.Add(infoTab);
		m_tabs.Add(generalSettingsTab);
		m_tabs.Add(onlineSettingsTab);
		m_tabs.Add(languageSettingsTab);
		
		infoTab.Selected += OnInfoTabSelected;
		generalSettingsTab.Selected = OnGeneralSettingsTabSelected;
		onlineSettingsTab.Selected = OnOnlineSettingsTabSelected;
		onlineSettingsTab.Deselected = OnOnlineSettingsTabDeselected;
		languageSettingsTab.Selected = OnLanguageSettingsTabSelected;
				
		infoTab.creditsButton.Clicked += OnCreditsButtonClicked;
		infoTab.supportButton.Clicked += OnSupportButtonClicked;
		infoTab.newsButton.Clicked += OnNewsButtonClicked;
		infoTab.tutorialsButton.Clicked += OnTutorialsButtonClicked;
		generalSettingsTab.musicButton.Clicked += OnMusicButtonClicked;
		generalSettingsTab.musicTrackHintWorldMapButton.Clicked += OnMusicTrackHintWorldMapButtonClicked;
		generalSettingsTab.sfxButton.Clicked += OnSFXButtonClicked;
		generalSettingsTab.hqPhotosButton.Clicked += OnHQPhotosButtonClicked;
		generalSettingsTab.automaticPhotosButton.Clicked += OnAutomaticPhotosButtonClicked;
		onlineSettingsTab.hideAccountIntroButton.Clicked += OnHideAccountIntroButtonClicked;
		onlineSettingsTab.showAccountFinePrintButton.Clicked += OnAccountFinePrintButtonClicked;
		onlineSettingsTab.hideAccountFinePrintButton.Clicked += OnAccountFinePrintButtonClicked;
		onlineSettingsTab.playerNameEditButton.Clicked += OnPlayerNameEditButtonClicked;
		onlineSettingsTab.customPlayerNameButton.Clicked += OnCustomPlayerNameButtonClicked;
		onlineSettingsTab.playerNameBackButton.Clicked += OnPlayerNameBackButtonClicked;
		onlineSettingsTab.playerAvatarEditButton.Clicked += OnPlayerAvatarEditButtonClicked;
		onlineSettingsTab.playerAvatarBackButton.Clicked += OnPlayerAvatarBackButtonClicked;
		onlineSettingsTab.hideServerErrorButton.Clicked += OnHideServerErrorButtonClicked;
		
		//languages tab
		foreach(LanguageButtonData languageButtonData in languageSettingsTab.languageButtons)
		{
			// Every language button shares one handler, which tells the buttons apart by the
			// sender.
			languageButtonData.languageButton.Clicked += OnLanguageButtonClicked;
		}
	}
}

/*
 * Runs the hub profile screen, which switches between three tab panels: rank and difficulty, a
 * friends list fed by the online manager, and star progress across challenges, missions and shop
 * items. Awake puts the tabs in m_tabs and binds each tab's Selected and Deselected callbacks.
 * OnOpening subscribes to the tab buttons and online events and force-selects the current tab, and
 * OnClosing removes those subscriptions again. SelectTab does each tab switch, hiding the old
 * panel before the new tab's Selected callback rebuilds its content. OnUpdate shows the player
 * model and steers its look-at point from touch input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen_HubProfile : GUIScreen
{
    [Serializable]
    public class Tab
    {
        /// <summary>
        /// Passed to the hub screen title piece each time SelectTab makes this tab current.
        /// </summary>
        public string title;
        public GUIButton tabButton;
        public GUITransition transition;
        public Vector3 modelPosition;
        public Vector3 modelRotation;
        public float modelScale;
        /// <summary>
        /// Bound in Awake and run by SelectTab on every selection; SelectTab calls Selected
        /// directly, so each tab that can be selected needs it, while Deselected may stay null, as
        /// it does for the challenges tab.
        /// </summary>
        public Action Selected;
        public Action Deselected;
    }

    [Serializable]
    public class ProfileTab : Tab
    {
        public UIWidget window;
        public UILabel playerRankLabel;
        public UILabel playerRankNameLabel;
        public GameObject starsObject;
        public GUIElementList starsList;
        public GameObject allRanksCompleteObject;

        // difficulty
        public GUIButton easyDifficultyButton;
        public UILabel easyDifficultyLabel;
        public Sound easyDifficultySound;
        /// <summary>
        /// Shown only while the difficulty is Easy and the hint key in PlayerPrefs is still unset.
        /// </summary>
        public GUITransition[] difficultyHintTransitions;
        public GUIButton hardDifficultyButton;
        public UILabel hardDifficultyLabel;
        public Sound hardDifficultySound;
        /// <summary>
        /// Visible only while the current difficulty is Hard.
        /// </summary>
        public GUITransition[] hardDifficultyTransitions;
        public GUILabelTheme enabledDifficultyLabelTheme;
        public GUILabelTheme disabledDifficultyLabelTheme;

        // max combo
        public GUITransition comboTransition;
        public UILabel comboMaxLabel;
        public Renderer[] comboFillRenderers;
        public Texture easyComboFillTexture;
        public Texture hardComboFillTexture;
        public Transform comboPunchPivot;

        // settings
        public int windowNamePadding = 100;
        public int windowStarsPadding = 20;
        public int allRanksCompleteWindowMinWidth = 1148;
        public int enabledDifficultyLabelSize = 140;
        public int disabledDifficultyLabelSize = 120;
        public int minCombo = 2;
        public float comboPunchDuration = 0.35f;
        public float comboPunchScale = 1.2f;
    }
    
    [Serializable]
    public class FriendsTab : Tab
    {
        public GUITransition loadingTransition;
        public UIScrollView scrollView;
        public GUITransition friendListTransition;
        public GUIElementList friendList;
        public UIWidget friendListBackground;
        public GUITransition errorTransition;
        public UILabel errorReasonLabel;
        public GUITransition noFriendsTransition;
        public GUIButton noFriendsAccountsButton;

        /// <summary>
        /// Extra height added below the rows when UpdateFriendsTab sizes the list background.
        /// </summary>
        public int friendListBackgroundPadding = 40;
        /// <summary>
        /// Localization term whose argument is the translated error message.
        /// </summary>
        public string errorReasonText = "ERROR_CODE";
    }

    [Serializable]
    public class ChallengesTab : Tab
    {
        public GUIElementList challengesList;
        public GameObject noChallengesObject;
        public GameObject allChallengesCompleteObject;
        public GUIElementList itemList;
        public UIWidget itemListBackground;
        /// <summary>
        /// Background height before the item list's accumulated offset is subtracted.
        /// </summary>
        public int itemListBackgroundBaseHeight;
        public PrefabReference starRef;
    }

    [Header("General")]
    public bool modelLookAtEnabled;
    public GUITouchInteraction touchInteraction;
    public GUITransition playerModelTransition;
    public float playerModelOffsetTransitionDuration = 0.5f;
    public GoEaseType playerModelOffsetTransitionEaseType = GoEaseType.QuintOut;
    public ModelRenderer playerModel;
    public Transform playerModelPivot;
    public ProfileTab profileTab;
    public FriendsTab friendsTab;
    public ChallengesTab challengesTab;
    public GUIButton photosButton;

    [Header("Camera")]
    public CameraTargetSettings cameraTargetSettings;
    public GoEaseType cameraEaseType = GoEaseType.CubicOut;
    public float cameraEaseDuration = 0.5f;
    
    /// <summary>
    /// PlayerPrefs flag set to 1 the first time Hard is shown, which hides the Easy difficulty hint
    /// from then on.
    /// </summary>
    private const string ShownDifficultyHintKey = "shown_difficulty_hint";

    /// <summary>
    /// Filled in Awake in the order profile, friends, challenges; OnOpening, OnClosing and
    /// OnTabButtonClicked walk or search it.
    /// </summary>
    private List<Tab> m_tabs;
    /// <summary>
    /// Kept across closes so the screen reopens on the last tab; OnOpening falls back to the
    /// profile tab only when it is null.
    /// </summary>
    private Tab m_currentTab;
    /// <summary>
    /// At most one friend row is selected at a time; cleared on close, on deselecting the friends
    /// tab and when its row is removed.
    /// </summary>
    private GUIElement_HubFriendsPlayer m_selectedFriend;

    public override bool ShouldLookAtUICamera
    {
        get { return true; }
    }

    /// <summary>
    /// Takes over the camera only while the hub screen is in the stack: it starts from the initial
    /// target, moves the position to the mission start and eases towards cameraTargetSettings over
    /// elapsed time.
    /// </summary>
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget,
        ref CameraTarget currentTarget)
    {
        if (!GUIScreenManager.IsScreenInStack(Get<GUIScreen_Hub>()))
        {
            return false;
        }

        currentTarget.Copy(initialTarget);
        currentTarget.pos = Mission.Instance.StartPos;
        // The duration is clamped to at least 0.1 seconds, so a zero or negative inspector value
        // still gives a real ease.
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime,
            Mathf.Max(0.1f, cameraEaseDuration));
        return true;
    }

    /// <summary>
    /// Only records the tab; nothing is shown until the next OnOpening, which force-selects
    /// m_currentTab.
    /// </summary>
    public void SetCurrentTab(Tab tab)
    {
        m_currentTab = tab;
    }


    public override bool OnBack()
    {
        return GUIScreenManager.PopScreen();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Runs once per opening in practice: after Show the transition reports IsShowing, so the
        // model flag for the equipped equipment is set just then.
        if (!playerModelTransition.IsShowing)
        {
            playerModelTransition.Show();

            Item_Equipment equipment = ItemManager.Instance.GetItemSet("equipment").EquippedItem as Item_Equipment;
            playerModel.SetBool(equipment.modelBooleanName, true);
        }

        if (touchInteraction.IsHeld)
        {
            Vector3 touchPosition = touchInteraction.LastTouchCenter;
            // ScreenToWorldPoint reads z as the distance from the camera, so the negated camera z
            // puts the point on the world z = 0 plane for a camera sitting on the negative z axis
            // looking forward.
            touchPosition.z = -UICamera.mainCamera.transform.position.z;
            MainCamera.Instance.EnableModelLookAt = true;
            MainCamera.Instance.SetModelLookAtFixed(UICamera.mainCamera.ScreenToWorldPoint(touchPosition));
        }
        else
        {
            MainCamera.Instance.EnableModelLookAt = false;
            MainCamera.Instance.ClearModelLookAtFixed();
        }
    }

    public override void OnOpening()
    {
        base.OnOpening();

        MainCamera.Instance.EnableModelLookAt = modelLookAtEnabled;
        
        if (m_currentTab == null)
        {
            m_currentTab = profileTab;
        }
        
        // Subscribing here and unsubscribing in OnClosing keeps exactly one handler per button
        // across repeated openings.
        foreach (Tab tab in m_tabs)
        {
            tab.tabButton.Clicked += OnTabButtonClicked;
            tab.tabButton.IsSelected = m_currentTab == tab;
        }

        OnlineManager.Instance.LoggedIn += OnLoggedIn;
        OnlineManager.Instance.FriendPlayersChanged += OnFriendPlayersChanged;

        // Checks the stored avatar name against the avatar item set; an unknown name is replaced
        // by the set's default item and written back to the online manager.
        string avatar = OnlineManager.Instance.PlayerAvatar;
        Item avatarItem = null;
        ItemSet avatarItemSet = ItemManager.Instance.GetItemSet("avatar");
        foreach (Item avatarTestItem in avatarItemSet.itemsList)
        {
            if (avatarTestItem.name == avatar)
            {
                avatarItem = avatarTestItem;
                break;
            }
        }
        if (!avatarItem)
        {
            avatarItem = avatarItemSet.itemsList[avatarItemSet.defaultIndex];
            avatar = avatarItem.name;
            OnlineManager.Instance.PlayerAvatar = avatar;
        }

        // Forced so the tab's Selected callback rebuilds its panel even when it is already current
        // from an earlier opening.
        SelectTab(m_currentTab, true);
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    public override void OnClosing()
    {
        base.OnClosing();

        // Resets what OnUpdate may have left on the shared main camera so other screens do not
        // inherit a touch look-at point.
        MainCamera.Instance.EnableModelLookAt = false;
        MainCamera.Instance.ClearModelLookAtFixed();

        foreach (Tab tab in m_tabs)
        {
            tab.tabButton.Clicked -= OnTabButtonClicked;
        }

        m_selectedFriend = null;

        OnlineManager.Instance.LoggedIn -= OnLoggedIn;
        OnlineManager.Instance.FriendPlayersChanged -= OnFriendPlayersChanged;

        // Clears a combo punch that is still running so the pivot is not left scaled when the
        // screen closes.
        profileTab.comboPunchPivot.localScale = Vector3.one;
        Go.killAllTweensWithTarget(profileTab.comboPunchPivot);
    }

    private void OnTabButtonClicked(GUIButton button)
    {
        // Clicking the tab that is already current does nothing, so its panel is not rebuilt.
        if (button != m_currentTab.tabButton)
        {
            Tab tab = m_tabs.Find(t => t.tabButton == button);
            SelectTab(tab);
        }
    }

    private void OnDifficultyButtonClicked(GUIButton button)
    {
        if (button == profileTab.easyDifficultyButton)
        {
            // Clicking the already active difficulty only keeps its button shown as selected and
            // returns early: no sound, no refresh and no punch.
            if (Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Easy)
            {
                profileTab.easyDifficultyButton.IsSelected = true;
                return;
            }

            Singleton<RankManager>.Instance.CurrentDifficulty = Difficulty.Easy;
            SoundManager.Instance.PlaySound(profileTab.easyDifficultySound, SoundGroup.UI);
        }
        else if (button == profileTab.hardDifficultyButton)
        {
            if (Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard)
            {
                profileTab.hardDifficultyButton.IsSelected = true;
                return;
            }

            Singleton<RankManager>.Instance.CurrentDifficulty = Difficulty.Hard;
            SoundManager.Instance.PlaySound(profileTab.hardDifficultySound, SoundGroup.UI);
        }

        UpdateDifficulty();
        UpdateMaxCombo();

        // The scale is reset and old tweens are killed before the new punch, so quick repeated
        // clicks start from scale 1 instead of stacking.
        profileTab.comboPunchPivot.localScale = Vector3.one;
        Go.killAllTweensWithTarget(profileTab.comboPunchPivot);
        Go.to(profileTab.comboPunchPivot, profileTab.comboPunchDuration,
            new GoTweenConfig().scale(profileTab.comboPunchScale).setEaseType(GoEaseType.Punch));
    }

    private void UpdateDifficulty()
    {
        Difficulty difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;

        profileTab.easyDifficultyButton.IsSelected = difficulty == Difficulty.Easy;
        profileTab.easyDifficultyLabel.ApplyTheme(difficulty == Difficulty.Easy
            ? profileTab.enabledDifficultyLabelTheme
            : profileTab.disabledDifficultyLabelTheme);
        profileTab.easyDifficultyLabel.fontSize = difficulty == Difficulty.Easy
            ? profileTab.enabledDifficultyLabelSize
            : profileTab.disabledDifficultyLabelSize;
        // GetInt returns 0 for a missing key, so the hint shows on Easy until Hard has been shown
        // once and the key is set to 1.
        if (difficulty == Difficulty.Easy)
        {
            GUITransitionUtils.SetVisibleAll(profileTab.difficultyHintTransitions, PlayerPrefs.GetInt(ShownDifficultyHintKey) == 0);
        }
        else
        {
            GUITransitionUtils.SetVisibleAll(profileTab.difficultyHintTransitions, false);
            PlayerPrefs.SetInt(ShownDifficultyHintKey, 1);
        }

        profileTab.hardDifficultyButton.IsSelected = difficulty == Difficulty.Hard;
        profileTab.hardDifficultyLabel.ApplyTheme(difficulty == Difficulty.Hard
            ? profileTab.enabledDifficultyLabelTheme
            : profileTab.disabledDifficultyLabelTheme);
        profileTab.hardDifficultyLabel.fontSize = difficulty == Difficulty.Hard
            ? profileTab.enabledDifficultyLabelSize
            : profileTab.disabledDifficultyLabelSize;
        GUITransitionUtils.SetVisibleAll(profileTab.hardDifficultyTransitions, difficulty == Difficulty.Hard);
    }

    private void UpdateMaxCombo()
    {
        int maxCombo = Singleton<StuntManager>.Instance.MaxCombo;
        // Below the minimum combo nothing is updated and comboTransition is not shown, so it stays
        // hidden after a previous deselect.
        if (maxCombo >= Singleton<StuntManager>.Instance.MinCombo)
        {
            profileTab.comboMaxLabel.text = maxCombo.ToString();

            float fillRatio = Singleton<StuntManager>.Instance.MaxComboFillRatio;
            // Maps the ratio onto the renderer array, e.g. ratio 0.5 with 5 renderers gives
            // floor(0.5 × 4) = 2, the third renderer; ratio 1.0 gives index 4, the last.
            int comboFillIndex = Mathf.FloorToInt(fillRatio * (profileTab.comboFillRenderers.Length - 1));
            for (int i = 0; i < profileTab.comboFillRenderers.Length; ++i)
            {
                profileTab.comboFillRenderers[i].enabled = i == comboFillIndex;
            }
            Difficulty difficulty = Singleton<RankManager>.Instance.CurrentDifficulty;
            // Only the single enabled renderer gets the texture that matches the current
            // difficulty.
            profileTab.comboFillRenderers[comboFillIndex].material.mainTexture =
                difficulty == Difficulty.Easy
                    ? profileTab.easyComboFillTexture
                    : profileTab.hardComboFillTexture;

            profileTab.comboTransition.Show();
        }
    }

    private void OnLoggedIn()
    {
        RefreshFriendsTab();
    }

    private void OnFriendPlayersChanged()
    {
        RefreshFriendsTab();
    }

    private void OnNoFriendsAccountsButtonClicked(GUIButton button)
    {
        // Sends the player to the online tab of the settings screen; nothing happens when no
        // settings screen is found.
        GUIScreen_HubSettings settingsScreen = GUIScreen.Get<GUIScreen_HubSettings>();
        if (settingsScreen)
        {
            settingsScreen.SetCurrentTab(settingsScreen.onlineSettingsTab);
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(settingsScreen, "settings");
        }
    }

    private void OnFriendSelectToggleButtonClicked(GUIButton button)
    {
        GUIElement_HubFriendsPlayer friendElement =
            friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(
                f => f.selectToggleButton == button);
        // Keeps a single selection: a different previously selected row is cleared first, then the
        // clicked row is toggled.
        if (friendElement != m_selectedFriend && m_selectedFriend != null)
        {
            m_selectedFriend.IsSelected = false;
        }
        friendElement.IsSelected = !friendElement.IsSelected;

        if (friendElement.IsSelected)
        {
            m_selectedFriend = friendElement;
        }
        else
        {
            m_selectedFriend = null;
        }
    }

    private void OnFriendRemoveButtonClicked(GUIButton button)
    {
        GUIElement_HubFriendsPlayer friendElement =
            friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(
                f => f.removeButton == button);

        // The row is taken out of the list first, then the friend is dropped from the save data
        // and from the online friend list before the rows are laid out again.
        friendsTab.friendList.RemoveElement<GUIElement_HubFriendsPlayer>(f => f == friendElement);

        m_selectedFriend = null;

        SaveGameManager.RemoveFriend(friendElement.Player.id);
        OnlineManager.Instance.FriendPlayers.Remove(friendElement.Player);

        friendsTab.friendList.UpdateElementPositions();
    }

    private void OnHubItemProgressButtonClicked(GUIButton button)
    {
        GUIElement_HubItemProgress element =
            challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.button == button);
        // Missions open the map screen with that mission selected; any other item opens the shop
        // with product tabs turned off and the item selected.
        if (element.Item is Mission)
        {
            GUIScreen_HubMainMissions mainMissionsScreen = GUIScreen.Get<GUIScreen_HubMainMissions>();
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(mainMissionsScreen, "map");
            mainMissionsScreen.SelectMission((Mission) element.Item);
        }
        else
        {
            GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
            shopScreen.SetPruductTabs(false);
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop");
            shopScreen.SelectItem(element.Item);
        }
    }

    private void RefreshFriendsTab()
    {
        // Online events only update the friends panel while it is visible; hasLoaded true keeps
        // the loading indicator hidden and the scroll position is kept.
        if (m_currentTab == friendsTab)
        {
            UpdateFriendsTab(false, true);
        }
    }

    private void SelectTab(Tab tab, bool force = false)
    {
        // Order matters: the old tab is hidden, unselected and told through Deselected before the
        // new tab is marked, filled by Selected and shown.
        if (tab != m_currentTab || force)
        {
            if (m_currentTab != null)
            {
                m_currentTab.transition.Hide();
                m_currentTab.tabButton.IsSelected = false;
                if (m_currentTab.Deselected != null)
                {
                    m_currentTab.Deselected();
                }
            }
            m_currentTab = tab;
            m_currentTab.tabButton.IsSelected = true;
            m_currentTab.Selected();
            m_currentTab.transition.Show();

            GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);
        }
    }

    private void OnProfileTabSelected()
    {
        // rank / stars

        profileTab.playerRankLabel.text = Singleton<RankManager>.Instance.CurrentRank.ToString();
        GUIUtils.SetTerm(profileTab.playerRankNameLabel,
            Singleton<RankManager>.Instance.CurrentRankDescriptor.name);

        profileTab.starsList.ClearElements();
        // The window grows to the widest content, e.g. a name label at x 200 and 400 wide with
        // padding 100 gives 700, and stars at x 150 spanning 600 plus padding 20 give 770, so the
        // width is 770.
        float maxWidth = profileTab.playerRankNameLabel.transform.localPosition.x + profileTab.playerRankNameLabel.width +
                         profileTab.windowNamePadding;
        bool hasAllStars = ChallengeManager.Instance.HasAllStars;
        if (!hasAllStars)
        {
            int starsEarned = Singleton<RankManager>.Instance.StarsForCurrentRank;
            int totalStars = Singleton<RankManager>.Instance.CurrentRankDescriptor.starsToComplete;
            for (int i = 0; i < totalStars; ++i)
            {
                GUIElement_CommonStar element = profileTab.starsList.AddElement<GUIElement_CommonStar>();
                element.Setup(i < starsEarned, true);
            }
            profileTab.starsList.UpdateElementPositions();
            profileTab.starsObject.SetActive(true);
            profileTab.allRanksCompleteObject.SetActive(false);

            maxWidth = Mathf.Max(maxWidth,
                profileTab.starsList.transform.localPosition.x + profileTab.starsList.AccumulatedSizeOffset.x +
                profileTab.windowStarsPadding);
        }
        else
        {
            profileTab.allRanksCompleteObject.SetActive(true);
            profileTab.starsObject.SetActive(false);

            // With all ranks complete the stars are hidden and the window keeps at least
            // allRanksCompleteWindowMinWidth.
            maxWidth = Mathf.Max(maxWidth, profileTab.allRanksCompleteWindowMinWidth);
        }

        profileTab.window.width = (int)maxWidth;

        UpdateDifficulty();
        UpdateMaxCombo();
    }

    private void OnProfileTabDeselected()
    {
        profileTab.comboTransition.Hide();
    }

    private void OnFriendsTabSelected()
    {
        // Starts a friend lookup; the panel is drawn now with hasLoaded false, so the loading
        // state shows while the lookup task is pending, and results come back through
        // FriendPlayersChanged.
        OnlineManager.Instance.LookupFriends();

        UpdateFriendsTab(true, false);
    }

    private void OnFriendsTabDeselected()
    {
        m_selectedFriend = null;
    }

    private void UpdateFriendsTab(bool resetScroll, bool hasLoaded)
    {
        List<OnlinePlayer> friends = new List<OnlinePlayer>();
        // The local player always comes first, so the list holds at least one row even with no
        // friends.
        friends.Add(OnlineManager.Instance.Player);
        friends.AddRange(OnlineManager.Instance.FriendPlayers);

        // add/update
        foreach (OnlinePlayer friend in friends)
        {
            GUIElement_HubFriendsPlayer div =
                friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f.Player.id == friend.id);
            if (!div)
            {
                div = friendsTab.friendList.AddElement<GUIElement_HubFriendsPlayer>();
                div.selectToggleButton.Clicked = OnFriendSelectToggleButtonClicked;
                div.removeButton.Clicked = OnFriendRemoveButtonClicked;
            }
            div.Setup(friend);
            div.IsSelected = false;
        }

        // remove
        if (friendsTab.friendList.RemoveAllElements<GUIElement_HubFriendsPlayer>(e => friends.Find(f => f.id == e.Player.id) == null) > 0)
        {
            if (m_selectedFriend != null &&
                friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f == m_selectedFriend) == null)
            {
                m_selectedFriend = null;
            }
        }

        // Every row was unselected during the update above, so the kept selection is restored
        // here.
        if (m_selectedFriend)
        {
            m_selectedFriend.IsSelected = true;
        }

        // sort
        friendsTab.friendList.SortElements<GUIElement_HubFriendsPlayer>((a, b) => a.CompareTo(b));
        friendsTab.friendList.UpdateElementPositions();

        // One spacing per entry plus padding, e.g. spacing 120 with the player and two friends
        // gives 360 + 40 = 400.
        friendsTab.friendListBackground.height = (int)(friendsTab.friendList.spacing * friends.Count) +
                                                 friendsTab.friendListBackgroundPadding;
        bool isLoading = !hasLoaded &&
                         (OnlineManager.Instance.IsLoggingIn ||
                          OnlineManager.Instance.FindTask<OnlineTask_LookupAccountFriends>() != null ||
                          OnlineManager.Instance.FindTask<OnlineTask_LookupFriendsById>() != null);
        // More than one row means at least one friend besides the local player; otherwise exactly
        // one of the loading, error or no-friends panels is shown.
        if (friendsTab.friendList.ElementCount > 1)
        {
            friendsTab.friendListTransition.SetVisible(true, false);
            friendsTab.loadingTransition.SetVisible(false, false);
            friendsTab.errorTransition.SetVisible(false, false);
            friendsTab.noFriendsTransition.SetVisible(false, false);
        }
        else
        {
            // Before login the login error is shown; after login the last friend lookup error.
            // OK and InProgress do not count as errors.
            OnlineClient.Result error = OnlineManager.Instance.IsLoggedIn
                ? OnlineManager.Instance.LastFriendLookupError
                : OnlineManager.Instance.LastLoginError;
            bool hasError = error != OnlineClient.Result.OK && error != OnlineClient.Result.InProgress;
            friendsTab.friendListTransition.SetVisible(false, false);
            friendsTab.loadingTransition.SetVisible(isLoading, false);
            friendsTab.errorTransition.SetVisible(!isLoading && hasError, false);
            friendsTab.noFriendsTransition.SetVisible(!isLoading && !hasError, false);
            if (hasError)
            {
                string errorText =
                    GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(error));
                GUIUtils.SetTerm(friendsTab.errorReasonLabel, friendsTab.errorReasonText, new object[] { errorText });
            }
        }

        // Opening the tab returns the list to its start; online refreshes only clamp the current
        // scroll to the new bounds.
        if (resetScroll)
        {
            friendsTab.scrollView.SetDragAmount(0f, 0f, false);
            friendsTab.scrollView.SetDragAmount(0f, 0f, true);
            friendsTab.scrollView.RestrictWithinBounds(true);
        }
        else
        {
            friendsTab.scrollView.RestrictWithinBounds(true);
        }
    }

    private void OnChallengesTabSelected()
    {
        // total stars
        int totalStars = 0;
        int maxTotalStars = 0;
        // Only missions with stars to earn get a row; rows are found by item and reused, so
        // reselecting the tab does not add duplicates.
        foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            int maxMissionStars = mission.MaxStars;
            if (maxMissionStars > 0)
            {
                GUIElement_HubItemProgress element =
                    challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.Item == mission);
                if (element == null)
                {
                    element = challengesTab.itemList.AddElement<GUIElement_HubItemProgress>();
                    element.button.Clicked = OnHubItemProgressButtonClicked;
                }
                element.Item = mission;

                totalStars += mission.CurrentStars;
                maxTotalStars += mission.MaxStars;
            }
        }

        // challenges
        challengesTab.challengesList.ClearElements();
        bool allChallengesComplete = ChallengeManager.Instance.HasAllStars;
        List<Challenge> challengeList = Mission.Instance.GenerateChallengeList();
        for (int i = 0; i < challengeList.Count; ++i)
        {
            GUIElement_HubChallenge element = challengesTab.challengesList.AddElement<GUIElement_HubChallenge>();
            element.Objective = challengeList[i];
        }

        // An empty challenge list shows either the all-complete message or the no-challenges
        // message, chosen by whether all stars are earned.
        if (challengesTab.challengesList.ElementCount == 0)
        {
            challengesTab.noChallengesObject.SetActive(!allChallengesComplete);
            challengesTab.allChallengesCompleteObject.SetActive(allChallengesComplete);
        }
        else
        {
            challengesTab.noChallengesObject.SetActive(false);
            challengesTab.allChallengesCompleteObject.SetActive(false);
            challengesTab.challengesList.UpdateElementPositions();
        }


        // items / vehicles
        GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
        // Walks every item set named by the shop's tabs, so star totals include missions plus all
        // available shop items.
        foreach (GUIScreen_HubShop.Tab tabData in shopScreen.tabs)
        {
            foreach (string itemSetName in tabData.itemSetNames)
            {
                ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName);
                AddItemSetItems(itemSet, ref totalStars, ref maxTotalStars);
            }
        }
        challengesTab.itemList.UpdateElementPositions();

        // Grows the background with the list, e.g. base 200 and an accumulated y offset of -600
        // give 200 + 600 = 800.
        challengesTab.itemListBackground.height = challengesTab.itemListBackgroundBaseHeight -
                                                  (int)challengesTab.itemList.AccumulatedSizeOffset.y;

        // The summary star shows earned stars against the maximum summed across all rows.
        challengesTab.starRef.GetInstance<GUIElement_CommonStar>().Setup(totalStars, maxTotalStars);
    }

    /// <summary>
    /// Adds a progress row for each available item that has stars, and adds its current and maximum
    /// stars to the running totals passed by reference.
    /// </summary>
    private void AddItemSetItems(ItemSet itemSet, ref int currentTotalStars, ref int maxTotalStars)
    {
        foreach (Item item in itemSet.itemsList)
        {
            if (item.IsAvailable)
            {
                int maxItemStars = item.MaxStars;
                if (maxItemStars > 0)
                {
                    GUIElement_HubItemProgress element =
                        challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.Item == item);
                    if (element == null)
                    {
                        element = challengesTab.itemList.AddElement<GUIElement_HubItemProgress>();
                        element.button.Clicked = OnHubItemProgressButtonClicked;
                    }
                    element.Item = item;

                    currentTotalStars += item.CurrentStars;
                    maxTotalStars += item.MaxStars;
                }
            }
        }
    }

    private void OnPhotosButtonClicked(GUIButton button)
    {
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubPhotos>(), "photos");
    }

    protected override void Awake()
    {
        base.Awake();

        // Tab callbacks and the difficulty, no-friends and photos handlers are bound once for the
        // object's lifetime, while tab button and online event handlers are bound per opening.
        m_tabs = new List<Tab>(5);
        m_tabs.Add(profileTab);
        m_tabs.Add(friendsTab);
        m_tabs.Add(challengesTab);

        profileTab.Selected = OnProfileTabSelected;
        profileTab.Deselected = OnProfileTabDeselected;
        friendsTab.Selected = OnFriendsTabSelected;
        friendsTab.Deselected = OnFriendsTabDeselected;
        challengesTab.Selected = OnChallengesTabSelected;

        profileTab.easyDifficultyButton.Clicked += OnDifficultyButtonClicked;
        profileTab.hardDifficultyButton.Clicked += OnDifficultyButtonClicked;

        friendsTab.noFriendsAccountsButton.Clicked += OnNoFriendsAccountsButtonClicked;

        photosButton.Clicked += OnPhotosButtonClicked;
    }
}

/*
 * Title-screen notification badges. The abstract base shows each badge through a GUITransition and
 * routes its button clicks; subclasses decide whether to appear (ShouldShow), fill in their
 * visuals (OnShow) and react to clicks. A click runs the subclass handler first, then, if
 * subScreen is set, moves to that screen through the hub or through the hub screen transition,
 * depending on the title screen's enableWorldHub flag. The Collection and Mission subclasses cache
 * what ShouldShow finds, so ShouldShow must be read before Show for OnShow and clicks to see it.
 */
using UnityEngine;

public abstract class GUITitleNotification : MonoBehaviour
{
    public GUITransition transition;
    public GUIButton button;

    public GUIScreen subScreen;
    public string subScreenBackgroundName;

    /// <summary>
    /// This flag keeps repeated Show calls from replaying the transition; OnDisable clears it so
    /// the transition plays again after the object is re-enabled.
    /// </summary>
    bool m_isShowing = false;

    public abstract bool ShouldShow { get; }
    public bool IsShowing { get { return m_isShowing; } }
    protected abstract void OnButtonClicked();
    protected abstract void OnShow();

    /// <summary>
    /// The position is applied on every call so callers can lay the badge out again; the transition
    /// and OnShow run only on the first call since the last disable.
    /// </summary>
    public void Show(Vector3 localPosition)
    {
        transform.localPosition = localPosition;
        if (!m_isShowing) {
            m_isShowing = true;
            transition.Show();

            OnShow();
        }
    }

    /// <summary>
    /// This overload matches the button's Clicked event and passes the click on to the
    /// parameterless abstract handler before any navigation.
    /// </summary>
    void OnButtonClicked(GUIButton button)
    {
        OnButtonClicked();

        if (subScreen) {
            if (GUIScreen.Get<GUIScreen_Title>().enableWorldHub) {
                GUIScreen.Get<GUIScreen_Hub>().TransitionFromTitle(subScreen, subScreenBackgroundName);
            }
            else {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(subScreen, subScreenBackgroundName, false, true);
            }
        }
    }

    protected virtual void OnEnable() {}

    protected virtual void OnDisable()
    {
        m_isShowing = false;
    }
    
    void Awake()
    {
        // Subscribed once in Awake, so the handler stays attached across enable and disable
        // cycles.
        button.Clicked += OnButtonClicked;
    }
}


public class GUITitleNotification_Collection : GUITitleNotification
{
    public UISprite itemSprite;
    public GameObject newObject;
    public GameObject discountedObject;

    Item m_item;

    public override bool ShouldShow
    {
        get {
            // This getter has a side effect: it refreshes m_item, which OnShow and OnButtonClicked
            // then use.
            m_item = GetDiscountedOrNewItem();
            return m_item != null;
        }
    }

    protected override void OnShow()
    {
        // If ShouldShow found no item, the badge hides itself instead of showing an empty icon.
        if (m_item) {
            itemSprite.spriteName = m_item.iconName;
            // The discounted badge takes priority; exactly one of the two badge objects ends up
            // active.
            bool isDiscounted = m_item.IsDiscounted;
            discountedObject.SetActive(isDiscounted);
            newObject.SetActive(!isDiscounted);
        }
        else {
            transition.Hide();
        }
    }

    protected override void OnButtonClicked()
    {
        GUIScreen_HubShop screen_HubShop = GUIScreen.Get<GUIScreen_HubShop>();
        screen_HubShop.SetPruductTabs(false);
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen_HubShop, "shop", false, false);
        // Selects whichever item ShouldShow last cached, after the shop screen's tabs are set and
        // the transition has been requested.
        screen_HubShop.SelectItem(m_item);
    }

    private Item GetDiscountedOrNewItem()
    {
        ItemSet collectionItemSet = ItemManager.Instance.GetItemSet("collection");
        // Returns the first locked item in itemsList order that is new or discounted. Unlocked
        // items never trigger the badge. The foreach casts each element to Item_Collection, so an
        // element of another type throws InvalidCastException.
        foreach (Item_Collection collectionItem in collectionItemSet.itemsList) {
            if (!collectionItem.Unlocked) {
                if (collectionItem.IsNew || collectionItem.IsDiscounted) {
                    return collectionItem;
                }
            }
        }
        return null;
    }
}


public class GUITitleNotification_Gift : GUITitleNotification
{
    public int minRankToShow = 2;
    public string zoneId = "cabin";

    public override bool ShouldShow
    {
        get {
            // With the default minRankToShow of 2, the badge appears at rank 2 and above.
            return Singleton<RankManager>.Instance.CurrentRank >= minRankToShow;
        }
    }

    protected override void OnShow()
    {
        
    }

    protected override void OnButtonClicked()
    {
        // Only passes the zone to the gift screen; the navigation itself comes from the base
        // class's subScreen.
        GUIScreen.Get<GUIScreen_HubGift>().SetZoneId(zoneId);
    }
}


public class GUITitleNotification_Mission : GUITitleNotification
{
    public UISprite itemSprite;
    public GameObject newObject;
    public GameObject discountedObject;

    Mission         m_mission;

    public override bool ShouldShow
    {
        get {
            m_mission = GetDiscountedOrNewMission();
            return m_mission != null;
        }
    }

    protected override void OnShow()
    {
        // As in the collection badge, the badge hides itself when no mission was found and
        // otherwise shows either the discounted marker or the new marker.
        if (m_mission) {
            itemSprite.spriteName = m_mission.iconName;
            bool isDiscounted = m_mission.IsDiscounted;
            discountedObject.SetActive(isDiscounted);
            newObject.SetActive(!isDiscounted);
        }
        else {
            transition.Hide();
        }
    }

    protected override void OnButtonClicked()
    {
        GUIScreen_HubMainMissions screen_HubMainMissions = GUIScreen.Get<GUIScreen_HubMainMissions>();
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen_HubMainMissions, "map", false, false);
        screen_HubMainMissions.SelectMission(m_mission);
    }

    private Mission GetDiscountedOrNewMission()
    {
        // The choice of mission is left entirely to MissionManager.
        return Singleton<MissionManager>.Instance.NextDiscountedOrNewMission;
    }
}


public class GUITitleNotification_News : GUITitleNotification
{
    public UILabel newsCountLabel;
    
    public override bool ShouldShow {
        get { return GUIScreen_HubNews.HasNewNews; }
    }

    protected override void OnShow()
    {
        // The "N0" format adds group separators and drops decimals, e.g. 1234 shows as "1,234" in
        // an English culture.
        newsCountLabel.text = GUIScreen_HubNews.NewNewsCount.ToString("N0");
    }

    /// <summary>
    /// Nothing extra to do; navigation comes only from the base class's subScreen.
    /// </summary>
    protected override void OnButtonClicked() {}
}


public class GUITitleNotification_Online : GUITitleNotification
{
    /// <summary>
    /// Once this PlayerPrefs key holds a nonzero value, the badge stays hidden for good.
    /// </summary>
    const string    HasClickedOnlineNotificationKey = "clicked_online_notification";

    public int minRankToShow = 4;

    public override bool ShouldShow
    {
        get {
            int rank = Singleton<RankManager>.Instance.CurrentRank;
            bool hasClickedNotification = PlayerPrefs.GetInt(HasClickedOnlineNotificationKey, 0) != 0;
            // TrueForAll returns true for an empty list, so having no accounts counts as having
            // none linked.
            bool isNoAccountLinked = OnlineAccount.Instances.TrueForAll((OnlineAccount a) => {
                return !a.IsLinked;
            });

            // All three conditions must hold. With the default minimum of 4: rank 5, never clicked
            // and no linked account shows the badge; rank 3 hides it.
            return rank >= minRankToShow && !hasClickedNotification && isNoAccountLinked;
        }
    }

    protected override void OnShow()
    {
        
    }

    protected override void OnButtonClicked()
    {
        GUIScreen_HubSettings screen_HubSettings = GUIScreen.Get<GUIScreen_HubSettings>();
        screen_HubSettings.SetCurrentTab(screen_HubSettings.onlineSettingsTab);

        // Storing the click makes every later ShouldShow return false.
        PlayerPrefs.SetInt(HasClickedOnlineNotificationKey, 1);
    }
}

/// <summary>
/// Resolves the name after the prefix to a shop item and to a main mission with the same name, and
/// opens whichever was found.
/// </summary>
public class DeepLink_Shop : DeepLink
{
    public static string Protocol = "shop://";

    private Item m_item;
    private Mission m_mission;

    public DeepLink_Shop(string url) : base(url)
    {
        string itemName = url.Substring(DeepLink_Shop.Protocol.Length);
        this.m_item = ItemManager.Instance.GetItem(itemName);
        this.m_mission = Singleton<MissionManager>.Instance.mainMissions.Find(delegate(Mission m) { return m.name == itemName; });
    }

    public override string Text
    {
        get { return "TITLE_SHOP"; }
    }

    public override bool IsValid
    {
        get { return (this.m_item != null) || (this.m_mission != null); }
    }

    public override void Open()
    {
        // When a mission matched, it takes precedence over an item of the same name.
        if (this.m_mission)
        {
            GUIScreen_HubMainMissions hubMainMissions = GUIScreen.Get<GUIScreen_HubMainMissions>();
            // The mission is selected after the transition to the map has been requested.
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(hubMainMissions, "map", false, false);
            hubMainMissions.SelectMission(this.m_mission);
        }
        else
        {
            // The item and the tab state are set up on the shop screen before it is transitioned
            // to.
            GUIScreen_HubShop hubShop = GUIScreen.Get<GUIScreen_HubShop>();
            hubShop.SelectItem(this.m_item);
            hubShop.SetPruductTabs(false);
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(hubShop, "shop", false, false);
        }
    }

    public static string GenerateURL(Item item)
    {
        // The reverse of the constructor's parsing, so an item's link resolves back to the same
        // name.
        return Protocol + item.name;
    }
}

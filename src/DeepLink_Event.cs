public class DeepLink_Event : DeepLink
{
    public static string Protocol = "event://";

    private string m_eventId;

    public DeepLink_Event(string url) : base(url)
    {
        m_eventId = url.Substring(DeepLink_Event.Protocol.Length);
    }

    public override string Text { get { return "NEWS_BUTTON_OPEN_EVENT"; } }
    /// <summary>
    /// Searches the mission manager's current events each time it is read, so validity follows the
    /// event list as it changes.
    /// </summary>
    public override bool IsValid { get { return Singleton<MissionManager>.Instance.Events.Find(delegate(OnlineEvent e) { return e.Id == m_eventId; }) != null; } }

    public override void Open()
    {
        GUIScreen_HubEventMissions hubEventMissions = GUIScreen.Get<GUIScreen_HubEventMissions>();
        hubEventMissions.SelectEvent(m_eventId);
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(hubEventMissions, "map", false, false);
    }
}

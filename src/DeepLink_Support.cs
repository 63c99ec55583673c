/// <summary>
/// A support link whose button shows reply text; the rest of the url names a ticket or a category.
/// </summary>
public class DeepLink_Support : DeepLink
{
    public static string Protocol = "support://";

    private string m_data;

    public DeepLink_Support(string url) : base(url)
    {
        m_data = url.Substring(DeepLink_Support.Protocol.Length);
    }

    public override string Text { get { return "NEWS_BUTTON_REPLY"; } }

    public override void Open()
    {
        GUIScreen.Get<GUIScreen_HubSupport>().ShowForLink(m_data);
    }
}

/// <summary>
/// A support link whose button shows reply text; the rest of the url is not read.
/// </summary>
public class DeepLink_Support : DeepLink
{
    public static string Protocol = "support://";

    private string m_data;

    public DeepLink_Support(string url) : base(url)
    {
    }

    public override string Text { get { return "NEWS_BUTTON_REPLY"; } }

    public override void Open()
    {
    }
}

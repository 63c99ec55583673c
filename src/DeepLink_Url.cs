using UnityEngine;

/// <summary>
/// Handles plain web addresses and starts a request to the url when opened.
/// </summary>
public class DeepLink_URL : DeepLink
{
    private WWW m_www;

    public DeepLink_URL(string url) : base(url)
    {
    }

    public override string Text { get { return "SUPPORT_WEBSITE"; } }
    public override bool IsValid { get { return !string.IsNullOrEmpty(Url); } }
    /// <summary>
    /// Opening is blocked while an earlier request is still running, so repeated taps do not stack
    /// requests.
    /// </summary>
    public override bool CanOpen { get { return base.CanOpen && (m_www == null || m_www.isDone); } }

    public override void Open()
    {
        // Replaces any finished earlier request.
        m_www = new WWW(Url);
    }
}

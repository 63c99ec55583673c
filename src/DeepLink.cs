/*
 * Turns a news link string into a typed link object by matching its scheme prefix, so the news
 * screen can ask any link for its button text, whether it is valid, whether it can be opened now,
 * and then open it. Subclasses parse whatever follows their prefix in their own constructors.
 */
using System;
using System.Collections;

public abstract class DeepLink
{
    public static Hashtable GenerateData(string url, bool launchOnly)
    {
        // Only the url goes into the table.
        return new Hashtable()
        {
            { "url", url}
        };
    }

    protected DeepLink(string url)
    {
        Url = url;
    }

    /// <summary>
    /// Set only by CreateFromNewsLink, after construction, so subclass constructors cannot read it.
    /// </summary>
    protected OnlineNewsItem NewsItem { get; set; }

    public string Url { get; private set; }

    private string m_url;
    private bool m_isValid;

    public virtual string Text { get { return "NEWS_BUTTON_OPEN"; } }
    public virtual bool IsValid { get { return true; } }
    public virtual bool CanOpen { get { return true; } }
    public abstract void Open();

    private const string ResourceImageProtocol = "res://";

    /// <summary>
    /// Same as CreateFromUrl, but also records the news item on a link that was recognised; unknown
    /// schemes still give null.
    /// </summary>
    public static DeepLink CreateFromNewsLink(OnlineNewsItem newsItem, string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        DeepLink protocol = CreateFromUrl(url);
        if (protocol != null)
        {
            protocol.NewsItem = newsItem;
        }
        return protocol;
    }

    public static DeepLink CreateFromUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        if (url.StartsWith(DeepLink_Event.Protocol))
        {
            return new DeepLink_Event(url);
        }
        if (url.StartsWith(DeepLink_Gift.Protocol))
        {
            return new DeepLink_Gift(url);
        }
        if (url.StartsWith(DeepLink_News.Protocol))
        {
            return new DeepLink_News(url);
        }
        if (url.StartsWith(DeepLink_Shop.Protocol))
        {
            return new DeepLink_Shop(url);
        }
        if (url.StartsWith(DeepLink_Store.Protocol))
        {
            return new DeepLink_Store(url);
        }
        if (url.StartsWith(DeepLink_Support.Protocol))
        {
            return new DeepLink_Support(url);
        }

        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            return new DeepLink_URL(url);
        }

        return null;
    }
}

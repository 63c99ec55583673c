using System;
using System.Collections;
using UnityEngine;
using I2.Loc;

public class OnlineNewsItem
{
    // Private Properties

    private string m_id;
    private string m_postedDate;
    private bool m_isPersonal;
    private string m_iconName;
    private string m_title;
    private string m_message;
    private string m_imageURL;
    private string m_imageResourceName;
    private DeepLink m_link;
    private bool m_isValid;

    private const string ResourceImageProtocol = "res://";

    // Constructors / Destructors / Info

    public OnlineNewsItem(Hashtable data)
    {
        m_id = HashtableUtils.GetString(data, "news_id", string.Empty);

        // Set to false before any filter runs, so every early return leaves the item invalid; the
        // id is already read, so a rejected item still reports its Id.
        m_isValid = false;

        string appVersion = HashtableUtils.GetString(data, "ver", string.Empty);

        // "ver" is a prefix match and an empty value accepts every version: "1.2" accepts app
        // version "1.2.5", and also "1.20".
        if (!string.IsNullOrEmpty(appVersion) && !AppInfo.Version.StartsWith(appVersion))
        {
            return;
        }

        string storeList = HashtableUtils.GetString(data, "platform", string.Empty);

        // "platform" is a comma-separated store list, and each entry is trimmed before comparing:
        // "ios, android" matches StoreName "android". An empty list accepts every store.
        if (!string.IsNullOrEmpty(storeList))
        {
            string[] split = storeList.Split(',');

            string store = ListUtils.Find(split, delegate(string pl) { return pl.Trim() == AppInfo.StoreName; });

            // A null result from Find is treated as no entry naming this store, so the item stays
            // invalid.
            if (store == null)
            {
                return;
            }
        }

        m_isPersonal = HashtableUtils.GetBool(data, "is_personal", false);
        // The posted date is kept only as a year-month-day string, for example "2019-03-07" style
        // formatting.
        m_postedDate = HashtableUtils.GetDate(data, "posted_date").ToString("yyyy-MM-dd");
        m_iconName = HashtableUtils.GetString(data, "icon", string.Empty);
        m_title = HashtableUtils.GetString(data, "title", string.Empty);
        m_message = HashtableUtils.GetString(data, "message", string.Empty);
        m_imageURL = HashtableUtils.GetString(data, "image_url", string.Empty);

        if (m_imageURL.StartsWith(ResourceImageProtocol))
        {
            m_imageResourceName = m_imageURL.Substring(ResourceImageProtocol.Length);
            m_imageURL = null;
        }

        // The link is built with this item passed in, and it is kept only when it is non-null and
        // reports IsValid; otherwise Link is null.
        DeepLink link = DeepLink.CreateFromNewsLink(this, HashtableUtils.GetString(data, "link_url", string.Empty));

        if (link != null && link.IsValid)
        {
            m_link = link;
        }
        else
        {
            m_link = null;
        }

        // Reached only after the version and store filters pass.
        m_isValid = true;
    }

    public string Id
    {
        get
        {
            return m_id;
        }
    }

    // Public Properties

    public bool IsValid
    {
        get
        {
            return m_isValid;
        }
    }

    public bool IsPersonal
    {
        get
        {
            return m_isPersonal;
        }
    }

    public string PostedDate
    {
        get
        {
            return m_postedDate;
        }
    }

    public string IconName
    {
        get
        {
            return m_iconName;
        }
    }

    public string Title
    {
        get
        {
            return m_title;
        }
    }

    public string Message
    {
        get
        {
            return m_message;
        }
    }

    public string ImageURL
    {
        get
        {
            return m_imageURL;
        }
    }

    public string ImageResourceName
    {
        get
        {
            return m_imageResourceName;
        }
    }

    public DeepLink Link
    {
        get
        {
            return m_link;
        }
    }

    public bool Viewed
    {
        get
        {
            // Looked up in the save game on each read, so it reflects MarkViewed at once.
            return SaveGameManager.ViewedNewsItemIds.Contains(m_id);
        }
    }

    // Public Methods

    public void MarkViewed()
    {
        SaveGameManager.MarkNewsItemViewed(m_id);
    }
}

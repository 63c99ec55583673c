/*
 * Fetches news in the current localization language and keeps only the items that pass
 * OnlineNewsItem's version and store filters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class OnlineTask_LoadNews : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_LoadNews()
    {
    }

    public List<OnlineNewsItem> NewsItems
    {
        get { return m_newsItems; }
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LoadNews; }
    }

    public override string Url
    {
        // The language code is read on each access, so a language change affects the next request.
        get { return "/news/combined?lang=" + LocalizationManager.CurrentLanguageCode; }
    }

    // Protected Methods

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            // The body must be a list of hashtables; anything else throws and aborts with
            // UnexpectedResponse.
            ArrayList newsItems = (ArrayList)ResultObj;

            // Cleared so that a repeated run replaces the previous items.
            m_newsItems.Clear();

            foreach (Hashtable newsItemHashtable in newsItems)
            {
                OnlineNewsItem newsItem = new OnlineNewsItem(newsItemHashtable);

                if (newsItem.IsValid)
                {
                    // Inserting at the front reverses the server order: A, B, C are stored as C,
                    // B, A.
                    m_newsItems.Insert(0, newsItem);
                }
            }

            Finish();
        }
        catch (System.Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    // Private Members

    private List<OnlineNewsItem> m_newsItems = new List<OnlineNewsItem>();
}

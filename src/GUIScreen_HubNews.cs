/*
 * Shows the hub's news list and keeps it in step with the online manager's news items. On opening
 * it shows a loading state, subscribes to the news-loaded event and requests news; on closing it
 * unsubscribes. Each load result goes to UpdateNewsItems, which updates or adds elements for valid
 * items, removes stale ones, sorts them into the manager's order and picks the list, empty or
 * error view. It saves the first item's id so NewNewsCount can count the items ahead of it. Camera
 * movement is delegated to the settings screen.
 */
using System;
using UnityEngine;

public class GUIScreen_HubNews : GUIScreen
{
    public GUITransition newsTransition;
    public GUIElementList newsItemList;
    public UIScrollView scrollView;

    [Header("Loading/Error Information")]
    public GUITransition loadingTransition;
    public GUITransition errorTransition;
    public UILabel errorReasonLabel;
    public GUITransition noNewsTransition;

    [Header("News")]
    public string titleText = "News";
    public string errorLabelText = "ERROR_CODE";

    /// <summary>
    /// Save key for the id of the first news item present when the list was last shown.
    /// </summary>
    const string LastNewsItemIdKey = "last_news_item";

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        return GUIScreen.Get<GUIScreen_HubSettings>().UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
    }

    public static bool HasNewNews
    {
        get
        {
            return false;
        }
    }

    public static int NewNewsCount
    {
        get
        {
            if (OnlineManager.Instance.NewsItems.Count > 0)
            {
                var lastNewsItemId = SaveGameManager.GetString(LastNewsItemIdKey);
                var lastIndex = OnlineManager.Instance.NewsItems.FindIndex(n => n.Id == lastNewsItemId);
                // Items before the saved id count as new: an id at index 3 gives 3 and index 0
                // gives 0. An id that is not found, never saved or gone from the list, makes every
                // item count.
                if (lastIndex > 0)
                {
                    return lastIndex;
                }
                else if (lastIndex < 0)
                {
                    return OnlineManager.Instance.NewsItems.Count;
                }
            }

            return 0;
        }
    }

    public override bool OnBack()
    {
        return GUIScreenManager.PopScreen();
    }

    public override void OnOpening()
    {
        base.OnOpening();

        GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);
    }

    public override void OnOpened()
    {
        base.OnOpened();

        AnalyticsManager.SendEvent("open_news");

        // show loading before we have a response from the server
        loadingTransition.Show();

        // actually send request and receive response
        OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsLoaded;
        OnlineManager.Instance.LoadNews(false);
    }

    public override void OnClosing()
    {
        base.OnClosing();

        // Pairs with the subscription in OnOpened so that load results arriving after the screen
        // closes are not handled here.
        OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsLoaded;
    }

    void UpdateNewsItems(OnlineClient.Result result)
    {
        loadingTransition.SnapHide();

        if (result == OnlineClient.Result.OK)
        {
            errorTransition.Hide();

            var newsItems = OnlineManager.Instance.NewsItems;

            foreach (var newsItem in newsItems)
            {
                //News items are updated to reflect the start and end time
                //but we need the item to be part of the list when shown
                if (newsItem.IsValid)
                {
                    // Existing elements are matched by id and set up again, so a reload updates
                    // them in place instead of adding duplicates.
                    var guiNewsItem = newsItemList.FindElement<GUIElement_HubNewsItem>(n => n.NewsItem.Id == newsItem.Id);
                    if (guiNewsItem == null)
                    {
                        guiNewsItem = newsItemList.AddElement<GUIElement_HubNewsItem>();
                    }
                    guiNewsItem.Setup(newsItem);
                }
            }
            //Remove news items that are either removed or invalid
            newsItemList.RemoveAllElements<GUIElement_HubNewsItem>(CheckIfInvalid);

            // Orders elements by their item's index in the manager's list; an id not found there
            // gets -1 and would sort first.
            newsItemList.SortElements<GUIElement_HubNewsItem>((a, b) =>
            {
                return newsItems.FindIndex(n => n.Id == a.NewsItem.Id)
                    .CompareTo(newsItems.FindIndex(m => m.Id == b.NewsItem.Id));
            });

            newsItemList.UpdateElementPositions();

            if (newsItems.Count > 0)
            {
                // Read before Show so the scroll view is reset only when the list first appears,
                // not when it reloads while visible.
                var scrollNecessary = !newsTransition.IsShowing;

                // avoid news icon showing up again the next time
                SaveGameManager.SetString(LastNewsItemIdKey, newsItems[0].Id);
                newsTransition.Show();

                noNewsTransition.SnapHide();

                if (scrollNecessary)
                {
                    // reset scroll view not during transition callback because it won't work
                    scrollView.ResetPosition();
                }
            }
            else
            {
                noNewsTransition.Show();
                newsTransition.SnapHide();
            }
        }
        else
        {
            newsTransition.SnapHide();
            noNewsTransition.SnapHide();

            errorTransition.Show();

            // The result's error message term is translated, then passed as a parameter of the
            // errorLabelText term on the reason label.
            var errorText = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(result));

            GUIUtils.SetTerm(errorReasonLabel, errorLabelText, errorText);
        }
    }

    /// <summary>
    /// Removal predicate: true when the element's item has left the manager's list or is no longer
    /// valid.
    /// </summary>
    bool CheckIfInvalid(GUIElement_HubNewsItem guiNewsItem)
    {
        var matching = OnlineManager.Instance.NewsItems.Find(n => n.Id == guiNewsItem.NewsItem.Id);
        if (matching == null)
        {
            return true;
        }

        return !matching.IsValid;
    }

    void OnNewsItemsLoaded(OnlineClient.Result result)
    {
        // Load results can arrive while the screen's object is inactive; those are ignored.
        if (gameObject.activeInHierarchy)
        {
            UpdateNewsItems(result);

            // just restrict scroll stuff when showing and the scroll view is visible
            if (newsTransition.IsShowing && scrollView.gameObject.activeInHierarchy)
            {
                scrollView.RestrictWithinBounds(true);
            }
        }
    }
}

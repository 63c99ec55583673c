/*
 * Loads one leaderboard from a URL the caller supplies. The Friends scope posts the friend player
 * ids, and every other scope uses GET. On success, the "scores" list becomes Entries and
 * "lb_sorting" sets Sorting; any exception aborts with UnexpectedResponse. The second constructor
 * prefills Entries with Descending sorting, and OnRequestFinishedFromKT lets outside code feed a
 * response through the normal handling without DoProcess.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OnlineTask_LoadLeaderboard : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_LoadLeaderboard(string leaderboardId, LeaderboardScope scope, string url)
    {
        m_leaderboardId = leaderboardId;

        m_url = url;

        m_scope = scope;
    }

    public OnlineTask_LoadLeaderboard(string leaderboardId, LeaderboardScope scope, string url, List<OnlineLeaderboardEntry> entries) :
        this(leaderboardId, scope, url)
    {
        // The new list is replaced at once by the caller's list, which is stored as the same
        // reference, not copied.
        m_entries = new List<OnlineLeaderboardEntry>();
        m_entries = entries;
        // Only prefilled tasks start Descending; the other constructor leaves the Ascending field
        // default.
        m_sorting = LeaderboardSorting.Descending;
    }

    public string LeaderboardId
    {
        get { return m_leaderboardId; }
    }

    public LeaderboardScope Scope
    {
        get { return m_scope; }
    }

    public List<OnlineLeaderboardEntry> Entries
    {
        get { return m_entries; }
    }

    public LeaderboardSorting Sorting
    {
        get { return m_sorting; }
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LoadLeaderboard; }
    }

    public override string Url
    {
        get { return m_url; }
    }

    // Protected Members

    protected override Hashtable GetPostData()
    {
        if (m_scope == LeaderboardScope.Friends)
        {
            // For example, three friends give {"player_ids": [id1, id2, id3]}, with the list sized
            // to the friend count.
            ArrayList friendIdList = new ArrayList(OnlineManager.Instance.FriendPlayers.Count);

            OnlineManager.Instance.FriendPlayers.ForEach((f) => friendIdList.Add(f.id));

            return new Hashtable
            {
                { "player_ids", friendIdList }
            };
        }

        return null;
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            // A new list is made each time instead of clearing the old one, so a list passed to
            // the constructor or already taken from Entries is left unchanged.
            m_entries = new List<OnlineLeaderboardEntry>();

            // Set before parsing, so a failure partway leaves Ascending together with the entries
            // parsed so far.
            m_sorting = LeaderboardSorting.Ascending;

            Hashtable hashtable = (Hashtable)ResultObj;

            // Each score element is cast to Hashtable; any other element throws and leads to the
            // abort below.
            foreach (Hashtable scoreHashtable in HashtableUtils.GetArrayList(hashtable, "scores"))
            {
                OnlineLeaderboardEntry entry = new OnlineLeaderboardEntry(scoreHashtable);

                m_entries.Add(entry);
            }

            m_sorting = OnlineLeaderboard.ParseLeaderboardSorting(HashtableUtils.GetString(hashtable, "lb_sorting", string.Empty));

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    public void OnRequestFinishedFromKT(OnlineClient.Result result, object obj, System.Collections.Generic.Dictionary<string, string> responseHeaders)
    {
        // Runs the base handler, so status, LastResult and success or error dispatch behave as for
        // a request this task sent itself.
        OnRequestFinished(result, obj, responseHeaders);
    }

    public override string ToString()
    {
        return base.ToString() + string.Format(" - {0}, {1}", m_leaderboardId, m_scope);
    }

    // Private Members

    private string m_leaderboardId;
    private LeaderboardScope m_scope;
    private string m_url;
    private List<OnlineLeaderboardEntry> m_entries = new List<OnlineLeaderboardEntry>();
    private LeaderboardSorting m_sorting = LeaderboardSorting.Ascending;
}

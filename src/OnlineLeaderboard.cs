/*
 * Represents one leaderboard whose entries are fetched by queuing an OnlineTask_LoadLeaderboard on
 * OnlineManager and are stored when that task succeeds. Load skips queuing when a task for the
 * same list URL is already pending or running. The finish handler copies entries and sorting, sets
 * IsLoaded and then reports the result through the callback passed to the constructor.
 * ClearCachedData drops the client's cached response for the list URL and marks the board
 * unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class OnlineLeaderboard : ILeaderboard
{
    string m_id;
    LeaderboardScope m_scope;
    Action<OnlineLeaderboard, OnlineClient.Result> m_onLoaded;

    LeaderboardUnits m_units;
    LeaderboardSorting m_sorting;
    List<OnlineLeaderboardEntry> m_entries = new List<OnlineLeaderboardEntry>();


    public OnlineLeaderboard(string id, LeaderboardUnits units, LeaderboardScope scope, Action<OnlineLeaderboard, OnlineClient.Result> onLoaded)
    {
        m_id = id;
        m_units = units;
        m_scope = scope;
        m_onLoaded = onLoaded;

        IsLoaded = false;
    }

    /// <summary>
    /// Maps the id through GameTools.GetKTLeaderBoardID. Concatenating with an empty string turns a
    /// null result into an empty string.
    /// </summary>
    string leaderboardId
    {
        get{
            string leadboardIdStr = string.Empty;
            return leadboardIdStr + GameTools.GetKTLeaderBoardID(m_id);
        }
    }

    public string Id { get { return m_id; } }

    public LeaderboardScope Scope { get { return m_scope; } }

    public LeaderboardUnits Units { get { return m_units; } }

    public LeaderboardSorting Sorting { get { return m_sorting; } }

    public int EntryCount { get { return m_entries.Count; } }

    /// <summary>
    /// Scope picks the path segment; for example, id "weekly" with Friends scope gives
    /// "/scores/list/friends?lb_id=weekly", and every other scope uses "global". The URL is also
    /// the key for spotting a duplicate load and for clearing the cache.
    /// </summary>
    public string ListUrl { get { return "/scores/list/" + (m_scope == LeaderboardScope.Friends ? "friends" : "global") + "?lb_id=" + m_id; } }

    public bool IsLoaded { get; private set; }

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside 0 to EntryCount - 1.
    /// </summary>
    public ILeaderboardEntry GetEntry(int index)
    {
        return m_entries[index];
    }

    /// <summary>
    /// Returns the first matching entry, or null when none matches.
    /// </summary>
    public ILeaderboardEntry FindEntry(Predicate<OnlineLeaderboardEntry> func)
    {
        return m_entries.Find(func);
    }

    public void ForEach(Action<ILeaderboardEntry> action)
    {
        using (var enumerator = m_entries.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ILeaderboardEntry entry = enumerator.Current;
                action(entry);
            }
        }
    }

    /// <summary>
    /// Queues a load of this board unless one is already queued or running; the callback given to
    /// the constructor hears the result.
    /// </summary>
    public void Load()
    {
        if (OnlineManager.Instance.FindTask<OnlineTask_LoadLeaderboard>(t => t.Url == ListUrl) == null)
        {
            OnlineManager.Instance.AddTask(new OnlineTask_LoadLeaderboard(m_id, m_scope, ListUrl), OnLoadLeaderboardTaskFinished);
        }
    }

    /// <summary>
    /// On failure the previous entries, sorting and IsLoaded stay as they were, but the callback
    /// still runs with the failing result.
    /// </summary>
    void OnLoadLeaderboardTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LoadLeaderboard ltTask = (OnlineTask_LoadLeaderboard)task;
            m_entries = ltTask.Entries;
            m_sorting = ltTask.Sorting;
            IsLoaded = true;
        }

        if (m_onLoaded != null)
        {
            m_onLoaded(this, task.LastResult);
        }
    }

    /// <summary>
    /// Only the exact string "ASC" gives ascending; null, empty, lowercase "asc" and every other
    /// value give descending.
    /// </summary>
    public static LeaderboardSorting ParseLeaderboardSorting(string val)
    {
        if (!string.IsNullOrEmpty(val))
        {
            if (val == "ASC")
            {
                return LeaderboardSorting.Ascending;
            }
            else
            {
                return LeaderboardSorting.Descending;
            }
        }

        return LeaderboardSorting.Descending;
    }

    public void ClearCachedData()
    {
        OnlineClient.Instance.ClearCacheUrl(ListUrl, true);
        IsLoaded = false;
    }

    /// <summary>
    /// Converts users into Hashtables with the keys OnlineLeaderboardEntry reads; a score that does
    /// not parse as a double becomes 0. Each element must be a KTUser, or the foreach cast throws.
    /// </summary>
    ArrayList LeadboardScoreData(ArrayList users)
    {
        ArrayList data = new ArrayList();
        
        int numberOfUsers = users.Count;
        foreach(KTUser user in users)
        {
            Hashtable entryData = new Hashtable();
            entryData.Add("player_avatar", user.headerUrl);
            entryData.Add("player_id", user.userId);
            entryData.Add("player_name", user.nickname);
            double score = 0;
            entryData.Add("score", double.TryParse(user.score, out score) ? score : 0);
            entryData.Add("rank", user.rank);
            data.Add(entryData);
        }
        
        return data;
    }

    /// <summary>
    /// Builds five fixed entries in the same key layout, with scores falling from 50000 to 10000 in
    /// steps of 10000.
    /// </summary>
    ArrayList TestKTData()
    {
        ArrayList kt_Users = new ArrayList();

        Hashtable userData1 = new Hashtable();
        userData1.Add("player_avatar", "4552");
        userData1.Add("player_id", "adfa");
        userData1.Add("player_name", "aaaaaaa");
        userData1.Add("score", 50000d);

        kt_Users.Add(userData1);

        Hashtable userData2 = new Hashtable();
        userData2.Add("player_avatar", "8823");
        userData2.Add("player_id", "iup");
        userData2.Add("player_name", "hhgj");
        userData2.Add("score", 40000d);

        kt_Users.Add(userData2);

        Hashtable userData3 = new Hashtable();
        userData3.Add("player_avatar", "04553");
        userData3.Add("player_id", "sfdsf");
        userData3.Add("player_name", "erwt");
        userData3.Add("score", 30000d);

        kt_Users.Add(userData3);

        Hashtable userData4 = new Hashtable();
        userData4.Add("player_avatar", "920473");
        userData4.Add("player_id", "rwrwr");
        userData4.Add("player_name", "reqw");
        userData4.Add("score", 20000d);

        kt_Users.Add(userData4);

        Hashtable userData5 = new Hashtable();
        userData5.Add("player_avatar", "65410");
        userData5.Add("player_id", "qerr");
        userData5.Add("player_name", "eae");
        userData5.Add("score", 10000d);

        kt_Users.Add(userData5);

        return kt_Users;
    }
}

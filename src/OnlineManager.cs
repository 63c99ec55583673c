/*
 * Runs the game's online traffic as a queue of OnlineTask objects processed one at a time from
 * Update. Awake queues the server status and login tasks but leaves processing off until Init is
 * called. After that, each frame counts down a request block timer and either advances the current
 * task or starts the next one in priority order. HandleRequestError maps a task's failing result
 * to a block period or a fresh login. A successful login sets the player and config, raises
 * LoggedIn and starts the friend lookups, whose two result lists are merged into FriendPlayers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it is null until this component has woken.
	/// </summary>
	public static OnlineManager Instance;
    public const float RetryIntervalImmediate = 2f;
    /// <summary>
    /// HandleRequestError uses the 60-second intervals below as block periods, one for each class
    /// of failure.
    /// </summary>
    public const float RetryIntervalUserNetwork = 60f;
    public const float RetryIntervalMaintenance = 60f;
    public const float RetryIntervalServerError = 60f;
    public const float RetryIntervalGameCodeException = 60f;
    public const float RetryIntervalOtherError = 60f;
    public const float DelayAfterAwake = 3f;

    public Action LoggedIn;
    public Action LoggedOut;
    public Action<OnlineClient.Result> LoginFailed;
    public Action ConfigChanged;
    public Action FriendPlayersChanged;
    public Action<OnlineClient.Result> NewsItemsLoaded;

    /// <summary>
    /// Both start as InProgress in Awake and then hold the latest task result, including OK.
    /// </summary>
    OnlineClient.Result m_lastLoginError;
    OnlineClient.Result m_lastFriendLookupError;

    OnlinePlayer m_player = new OnlinePlayer();
    OnlineConfig m_config;
    List<OnlinePlayer> m_allFriendPlayers = new List<OnlinePlayer>();
    List<OnlinePlayer> m_saveGameFriendPlayers = new List<OnlinePlayer>();
    List<OnlinePlayer> m_accountFriendPlayers = new List<OnlinePlayer>();
    List<OnlineNewsItem> m_newsItems = new List<OnlineNewsItem>();
    /// <summary>
    /// The single task being run. A task leaves the queue when it becomes current, so HasTask and
    /// FindTask check both places.
    /// </summary>
    private OnlineTask m_currentTask;
    /// <summary>
    /// The server status and login tasks are reused instances: the login task is restarted and
    /// requeued instead of recreated, and its events are hooked once in Awake.
    /// </summary>
    OnlineTask_ServerStatus m_serverStatusTask = new OnlineTask_ServerStatus();
    OnlineTask_Login m_loginTask = new OnlineTask_Login();
    List<OnlineTask> m_queuedTasks = new List<OnlineTask>();

    /// <summary>
    /// False until Init runs, which keeps Update from ticking the block timer or touching tasks.
    /// </summary>
    bool m_canProcessTasks = false;

    public static bool IsGameUpdateRequiredForLogin { get; set; }
    public static bool IsGameUpdateRequiredForScores { get; set; }

    public List<OnlineTask> QueuedTasks { get { return m_queuedTasks; } }
    public bool IsLoggedIn { get; protected set; }
    public OnlineClient.Result LastLoginError { get { return m_lastLoginError; } }
    public OnlineClient.Result LastFriendLookupError { get { return m_lastFriendLookupError; } }
    public OnlineTask CurrentTask { get { return m_currentTask; } }
    public bool IsLoggingIn { get { return m_currentTask == m_serverStatusTask || m_currentTask == m_loginTask; } }

    static string LastPlayerIdKey = "last_online_player_id";
    static string SaveGamePlayerNameKey = "online_player_name";
    static string SaveGamePlayerAvatarKey = "online_player_avatar";

    /// <summary>
    /// The last player id is kept per device in PlayerPrefs, while name and avatar live in the save
    /// game.
    /// </summary>
    public string LastPlayerId { get { return PlayerPrefs.GetString(LastPlayerIdKey); } }

    public string PlayerName 
    { 
        get { return SaveGameManager.GetString(SaveGamePlayerNameKey); }
        // Writes to the save game, SaveGameManager.LocalPlayerName and the current player so the
        // three agree.
        set
        {
            SaveGameManager.SetString(SaveGamePlayerNameKey, value);
            SaveGameManager.LocalPlayerName = value;
            if (m_player != null)
            {
                m_player.name = value;
            }
        }
    }

    public string PlayerAvatar
    {
        get { return SaveGameManager.GetString(SaveGamePlayerAvatarKey); }
        set
        {
            SaveGameManager.SetString(SaveGamePlayerAvatarKey, value);
            if (m_player != null)
            {
                m_player.avatar = value;
            }
        }
    }

    public OnlinePlayer Player { get { return m_player; } }
    public List<OnlinePlayer> FriendPlayers { get { return m_allFriendPlayers; } }
    public List<OnlineNewsItem> NewsItems { get { return m_newsItems; } }
    public float BlockRequestsTimeRemaining { get; set; }
    public OnlineClient.Result BlockRequestsReason { get; protected set; }

    /// <summary>
    /// Must follow Awake, since Awake turns processing off again after queuing its startup tasks.
    /// </summary>
    public void Init()
    {
        m_canProcessTasks = true;
    }

    public void TestLogin(float loginDelay = 0f)
    {
        // The login time is updated even when the task is already queued or running, so a later
        // call can move it. Restart and queuing happen only when the task is absent.
        m_loginTask.TimeToLogin = Time.realtimeSinceStartup + loginDelay;
        if (!HasTask(m_loginTask))
        {
            m_loginTask.Restart();
            AddTask(m_loginTask);
        }
    }

    public void TestLogout(float loginDelay = 3f)
    {
        // Only the flag changes here; unlike HandleLoggedOut, no tasks are aborted and LoggedOut
        // is not raised.
        IsLoggedIn = false;
        TestLogin(loginDelay);
    }

    public void UpdatePlayerAfterLinkingAccount(OnlineAccount account, OnlinePlayer player)
    {
        // When linking resolved to a different player, the other authenticated accounts are linked
        // again and the save game is synchronised before the new player is adopted.
        if (m_player.id != player.id)
        {
            foreach (OnlineAccount instance in OnlineAccount.Instances)
            {
                if (account != instance && instance.IsAuthenticated)
                {
                    instance.Link(true, false);
                }
            }
            SaveGameManager.Synchronise(true);
        }

        SetPlayer(player);
    }

    /// <summary>
    /// Removes only queued tasks; the current task keeps running. The index advances only when
    /// nothing was removed, because RemoveAt shifts the rest down. For example, with [A:T, B, C:T],
    /// A is removed at 0, B is kept at 0, and C is removed at 1. Aborting waits until the loop
    /// ends, so abort handlers run against a queue that no longer holds these tasks.
    /// </summary>
    public void RemoveAllTasks<T>() where T : OnlineTask
    {
        List<OnlineTask> removedTasks = null;
        int i = 0;
        while (i < m_queuedTasks.Count)
        {
            if (m_queuedTasks[i] is T)
            {
                if (removedTasks == null)
                {
                    removedTasks = new List<OnlineTask>();
                }

                removedTasks.Add(m_queuedTasks[i]);
                m_queuedTasks.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (removedTasks != null)
        {
            removedTasks.ForEach(t => t.Abort(OnlineClient.Result.Aborted));
        }
    }

    /// <summary>
    /// Works like the overload above, with the predicate narrowing which tasks of type T are
    /// removed.
    /// </summary>
    public void RemoveAllTasks<T>(Predicate<T> predicate) where T : OnlineTask
    {
        List<OnlineTask> removedTasks = null;
        int i = 0;
        while (i < m_queuedTasks.Count)
        {
            if (m_queuedTasks[i] is T && predicate((T)m_queuedTasks[i]))
            {
                if (removedTasks == null)
                {
                    removedTasks = new List<OnlineTask>();
                }

                removedTasks.Add(m_queuedTasks[i]);
                m_queuedTasks.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (removedTasks != null)
        {
            removedTasks.ForEach(t => t.Abort(OnlineClient.Result.Aborted));
        }
    }

    public bool HasTask(OnlineTask task)
    {
        return m_currentTask == task || m_queuedTasks.Contains(task);
    }

    /// <summary>
    /// The running task wins over queued ones; the result is null when no task of type T exists.
    /// </summary>
    public T FindTask<T>() where T : OnlineTask
    {
        if (m_currentTask is T)
        {
            return (T)m_currentTask;
        }

        return (T)m_queuedTasks.Find(t => t is T);
    }

    public T FindTask<T>(Predicate<T> predicate) where T : OnlineTask
    {
        if (m_currentTask is T && predicate((T)m_currentTask))
        {
            return (T)m_currentTask;
        }

        return (T)m_queuedTasks.Find(t => t is T && predicate((T)t));
    }

    /// <summary>
    /// Nothing stops the same task being added twice, so callers check FindTask or HasTask first.
    /// Each call with a callback subscribes it again. The queue is re-sorted by ascending Priority
    /// after every add, and List.Sort is not stable, so tasks of equal priority may not keep their
    /// insertion order.
    /// </summary>
    public void AddTask(OnlineTask task, Action<OnlineTask> finishedCallback = null)
    {
        if (finishedCallback != null)
        {
            task.Finished += finishedCallback;
        }
        m_queuedTasks.Add(task);
        m_queuedTasks.Sort((OnlineTask a, OnlineTask b) => a.Priority.CompareTo(b.Priority));
    }

    public void LoadNews(bool clearCache = false)
    {
        // The cache is cleared only when a new news task will actually be queued.
        if (OnlineManager.Instance.FindTask<OnlineTask_LoadNews>() == null)
        {
            if (clearCache)
            {
                OnlineClient.Instance.ClearCacheUrl("/news/combined", false);
            }

            OnlineManager.Instance.AddTask(new OnlineTask_LoadNews(), OnLoadNewsFinished);
        }
    }

    /// <summary>
    /// A failed load keeps the old news list, but NewsItemsLoaded still fires with the result.
    /// </summary>
    void OnLoadNewsFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LoadNews loadNewsTask = (OnlineTask_LoadNews)task;
            m_newsItems = loadNewsTask.NewsItems;

        }

        if (NewsItemsLoaded != null)
        {
            NewsItemsLoaded(task.LastResult);
        }
    }

    /// <summary>
    /// Linking or unlinking an account changes which account friends exist, so both lookups run
    /// again.
    /// </summary>
    void OnAccountLinked(OnlineAccount account)
    {
        LookupFriends();
    }

    void OnAccountUnlinked(OnlineAccount account)
    {
        LookupFriends();
    }

    void OnLanguageChanged()
    {
        UpdateDevice();
    }

    public void UpdateDevice()
    {
        if (OnlineManager.Instance.FindTask<OnlineTask_UpdateDevice>() == null)
        {
            OnlineManager.Instance.AddTask(new OnlineTask_UpdateDevice());
        }
    }

    /// <summary>
    /// Does nothing when logged out. Otherwise it refreshes save-game friends and account friends
    /// independently, and each lookup merges into FriendPlayers when it finishes.
    /// </summary>
    public void LookupFriends()
    {
        if (!IsLoggedIn)
        {
            return;
        }

        LookupSaveGameFriends();
        LookupAccountFriends();

    }

    void LookupSaveGameFriends()
    {
        // With no save-game friends, the list is emptied and merged at once, without a server
        // call.
        if (SaveGameManager.Friends.Count > 0)
        {
            if (FindTask<OnlineTask_LookupFriendsById>() == null)
            {
                List<string> playerIds = new List<string>(SaveGameManager.Friends.Count);
                SaveGameManager.Friends.ForEach(f => playerIds.Add(f.id));
                AddTask(new OnlineTask_LookupFriendsById(playerIds), OnLookupFriendsByIdTaskFinished);
            }
        }
        else
        {
            m_saveGameFriendPlayers.Clear();
            CombineFriendPlayers();
        }
    }

    void OnLookupFriendsByIdTaskFinished(OnlineTask task)
    {
        // A failed lookup keeps the previous list and raises no change event.
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LookupFriendsById ltTask = (OnlineTask_LookupFriendsById)task;
            m_saveGameFriendPlayers = ltTask.FriendPlayers;

            CombineFriendPlayers();
        }
    }



    void LookupAccountFriends()
    {
        if (OnlineTask_LookupAccountFriends.DoesAnyAccountHaveFriends())
        {
            if (FindTask<OnlineTask_LookupAccountFriends>() == null)
            {
                AddTask(new OnlineTask_LookupAccountFriends(), OnLookupFriendsTaskFinished);
            }
        }
        else
        {
            m_accountFriendPlayers.Clear();
            CombineFriendPlayers();
        }
    }

    /// <summary>
    /// Unlike the save-game lookup, every result, failures included, is recorded in
    /// LastFriendLookupError.
    /// </summary>
    void OnLookupFriendsTaskFinished(OnlineTask task)
    {
        m_lastFriendLookupError = task.LastResult;

        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LookupAccountFriends ltTask = (OnlineTask_LookupAccountFriends)task;
            m_accountFriendPlayers = ltTask.FriendPlayers;

            CombineFriendPlayers();
        }
    }

    /// <summary>
    /// Account friends come first, and a save-game friend is added only if no account friend has
    /// the same id. For example, accounts [1, 2] and save game [2, 3] give [1, 2, 3], with player 2
    /// taken from the account list. FriendPlayersChanged fires on every merge, even when nothing
    /// changed.
    /// </summary>
    void CombineFriendPlayers()
    {
        m_allFriendPlayers.Clear();


        m_allFriendPlayers.AddRange(m_accountFriendPlayers);


        foreach (OnlinePlayer saveGameFriend in m_saveGameFriendPlayers)
        {
            if (m_allFriendPlayers.Find(f => f.id == saveGameFriend.id) == null)
            {
                m_allFriendPlayers.Add(saveGameFriend);
            }
        }

        if (FriendPlayersChanged != null)
        {
            FriendPlayersChanged();
        }
    }

    void OnLoginTaskFinished(OnlineTask task)
    {
        m_lastLoginError = task.LastResult;

        // Player and config are set before LoggedIn fires, so handlers can read them.
        if (task.LastResult == OnlineClient.Result.OK)
        {
            IsLoggedIn = true;
            SetPlayer(m_loginTask.Player);
            SetConfig(m_loginTask.Config);

            if (LoggedIn != null)
            {
                LoggedIn();
            }
            LookupFriends();
        }
    }

    /// <summary>
    /// A restarted login fails every queued task. The tasks are copied and the queue cleared before
    /// aborting, so any task an abort handler queues survives.
    /// </summary>
    void OnLoginTaskRestarted(OnlineTask task)
    {
        m_lastLoginError = task.LastResult;

        List<OnlineTask> queuedTasksBeforeLogin = new List<OnlineTask>(m_queuedTasks);
        m_queuedTasks.Clear();
        queuedTasksBeforeLogin.ForEach(t => t.Abort(OnlineClient.Result.Aborted));

        if (LoginFailed != null)
        {
            LoginFailed(task.LastResult);
        }
    }

    /// <summary>
    /// Advances at most one step per frame. A current task that is Waiting is started, or aborted
    /// with ServerBlocked while a block is active, and a Finished one is cleared; any other status
    /// is left alone. The next queued task is taken only on a frame with no current task, so at
    /// least one frame separates two tasks.
    /// </summary>
    void ProcessTasks()
    {
        bool blocked = BlockRequestsTimeRemaining > 0f;

        if (m_currentTask != null)
        {
            switch (m_currentTask.Status)
            {
                case OnlineTaskStatus.Waiting:
                    if (blocked)
                    {
                        m_currentTask.Abort(OnlineClient.Result.ServerBlocked);
                    }
                    else
                    {
                        m_currentTask.Start();
                    }
                    break;

                case OnlineTaskStatus.Finished:
                    m_currentTask = null;
                    break;
            }
        }
        else if (m_queuedTasks.Count > 0)
        {
            m_currentTask = m_queuedTasks[0];
            m_queuedTasks.RemoveAt(0);
            if (blocked)
            {
                m_currentTask.Abort(OnlineClient.Result.ServerBlocked);
            }
            else
            {
                m_currentTask.Start();
            }
        }
    }

    /// <summary>
    /// Maps a failing result to a side effect. The first group needs no action here. NotLoggedIn
    /// drops the session and requeues login, unless the login task itself failed. Network,
    /// maintenance, server and code failures set a block period, as does any result not listed. The
    /// update-required results only set their static flags.
    /// </summary>
    public void HandleRequestError(OnlineTask task)
    {
        float blockDelay = 0f;

        switch (task.LastResult)
        {
		case OnlineClient.Result.AlreadyExists:
        case OnlineClient.Result.ValidationFailed:
            case OnlineClient.Result.PlayerNotFound:
            case OnlineClient.Result.AccountNotFound:
            case OnlineClient.Result.EventNotFound:
            case OnlineClient.Result.LeaderboardNotFound:
            case OnlineClient.Result.LeaderboardClosed:

            case OnlineClient.Result.DataUnavailable:
            case OnlineClient.Result.DataConflict:
            case OnlineClient.Result.NoEffect:

            case OnlineClient.Result.ResolveLinkConflict:
            case OnlineClient.Result.AccountLogInAgain:
			case OnlineClient.Result.AccountBlocked:
			    case OnlineClient.Result.AccountUpdateSSO:
                case OnlineClient.Result.AccountNoPermission:
                case OnlineClient.Result.AccountAuthoriseApp:

            case OnlineClient.Result.DNSError:
            case OnlineClient.Result.CouldNotConnect:
            case OnlineClient.Result.RequestCanceled:

            case OnlineClient.Result.Aborted:
            case OnlineClient.Result.OK:
            case OnlineClient.Result.InProgress:
                break;

            case OnlineClient.Result.NotLoggedIn:
                if (IsLoggedIn)
                {
                    HandleLoggedOut();
                }

                if (task != m_loginTask)
                {
                    m_loginTask.Restart();
                    AddTask(m_loginTask);
                }
                break;

            case OnlineClient.Result.SendError:
            case OnlineClient.Result.ReceiveError:
            case OnlineClient.Result.WebClientPending:
			case OnlineClient.Result.OtherWebException:
                blockDelay = OnlineManager.RetryIntervalUserNetwork;
                break;

            case OnlineClient.Result.Maintenance:
                blockDelay = OnlineManager.RetryIntervalMaintenance;
                break;

            case OnlineClient.Result.ServerError:
            case OnlineClient.Result.UnexpectedResponse:
                blockDelay = OnlineManager.RetryIntervalServerError;
                break;

            case OnlineClient.Result.GameCodeException:
                blockDelay = OnlineManager.RetryIntervalGameCodeException;
                break;

            case OnlineClient.Result.GameUpdateRequiredForLogin:
                IsGameUpdateRequiredForLogin = true;
                break;

            case OnlineClient.Result.GameUpdateRequiredForScores:
                IsGameUpdateRequiredForScores = true;
                break;

            default:
                blockDelay = OnlineManager.RetryIntervalOtherError;
                break;
        }

        // A block only ever extends. With 30 seconds left, a 60-second error resets it to 60 and
        // records its reason; with 90 seconds left, nothing changes, the old reason included.
        if (task.LastResult != OnlineClient.Result.OK && blockDelay > 0f && BlockRequestsTimeRemaining < blockDelay)
        {
            BlockRequestsTimeRemaining = Mathf.Max(blockDelay, BlockRequestsTimeRemaining);
            BlockRequestsReason = task.LastResult;
        }
    }

    /// <summary>
    /// Aborts the running task and then every queued one, then raises LoggedOut. The queue is
    /// copied first, so the list is already empty while abort handlers run.
    /// </summary>
    void HandleLoggedOut()
    {
        IsLoggedIn = false;
        m_currentTask.Abort(OnlineClient.Result.Aborted);
        m_currentTask = null;

        List<OnlineTask> queuedTasks = new List<OnlineTask>(m_queuedTasks);
        m_queuedTasks.Clear();
        queuedTasks.ForEach(t => t.Abort(OnlineClient.Result.Aborted));

        if (LoggedOut != null)
        {
            LoggedOut();
        }
    }

    /// <summary>
    /// Stores the id on the device and overlays the locally saved name and avatar onto the server's
    /// player object. A null player clears the player without touching PlayerPrefs.
    /// </summary>
    public void SetPlayer(OnlinePlayer player)
    {
        m_player = player;

        if (player != null)
        {
            PlayerPrefs.SetString(LastPlayerIdKey, player.id);
            player.name = PlayerName;
            player.avatar = PlayerAvatar;
        }
    }

    /// <summary>
    /// Pushes the config to ads, items, missions and collectables before ConfigChanged fires. A
    /// null config is stored, which makes GetConfigFlag return false, but nothing else is updated.
    /// </summary>
    public void SetConfig(OnlineConfig config)
    {
        m_config = config;

        if (config != null)
        {
            AdManager.SetConfig(config.Ads);
            ItemManager.Instance.SetConfig(config.ItemConfigList);
            Singleton<MissionManager>.Instance.SetConfig(config.ItemConfigList);
            Singleton<CollectableManager>.Instance.RefreshCanSpawnStates();

            if (ConfigChanged != null)
            {
                ConfigChanged();
            }
        }
    }

    public bool GetConfigFlag(string flag)
    {
        return m_config != null ? m_config.Flags.Contains(flag) : false;
    }

    /// <summary>
    /// Resets static and instance state and hooks the login task's events plus the account and
    /// language events. It then queues the two startup tasks, which AddTask orders by priority.
    /// </summary>
    void Awake()
    {
		Instance = this;
        IsLoggedIn = false;
        BlockRequestsTimeRemaining = 0f;
        BlockRequestsReason = OnlineClient.Result.OK;
        IsGameUpdateRequiredForLogin = false;
        IsGameUpdateRequiredForScores = false;
        m_lastLoginError = OnlineClient.Result.InProgress;
        m_lastFriendLookupError = OnlineClient.Result.InProgress;

        m_loginTask.Finished += OnLoginTaskFinished;
        m_loginTask.Restarted += OnLoginTaskRestarted;

        OnlineAccount.Linked += OnAccountLinked;
        OnlineAccount.Unlinked += OnAccountUnlinked;
        LocManager.LanguageChanged += OnLanguageChanged;

        AddTask(m_serverStatusTask);
        AddTask(m_loginTask);
        m_canProcessTasks = false;
    }

    void Start()
    {       
    }
        
    void Update()
    {
        if (m_canProcessTasks)
        {
            // Unscaled time keeps the block counting down while the game's time scale is paused or
            // slowed, and the clamp stops it at 0.
            BlockRequestsTimeRemaining = Mathf.Max(0f, BlockRequestsTimeRemaining - Time.unscaledDeltaTime);
            ProcessTasks();
        }
    }
}

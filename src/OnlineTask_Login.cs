/*
 * Logs the device in by posting the game version, the device id and device details. On success, it
 * parses the player and config and saves the sent device id in PlayerPrefs, so the next login also
 * sends it as last_dev_id. DoStart holds the task in Waiting while TimeToLogin is still ahead or a
 * game update is required for login.
 */
using UnityEngine;
using System;
using System.Collections;

public class OnlineTask_Login : OnlineTask
{
    // Public Members

    public const string LastDevIdKey = "last_dev_id";
    public OnlinePlayer Player { get; private set; }
    public OnlineConfig Config { get; private set; }
    public float TimeToLogin { get; set; }

    // Private Members

    private string m_recentLoginIdentifier;
    private const float NetworkReconnectMinInterval = 5f;
    private const float ErrorReconnectMinInterval = 30f;

    // Constructors / Destructors / Info

    public OnlineTask_Login()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.Login; }
    }

    public override string Url
    {
        get { return "/login"; }
    }

    public static string LoginIdentifier
    {
        // Computed on each read and not cached by this class.
        get { return UUIDUtils.GetUniqueDeviceId(); }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        hashtable["game_ver"] = AppInfo.Version;

        // Captured here so that the id saved after success is exactly the one sent.
        m_recentLoginIdentifier = LoginIdentifier;

        hashtable["dev_id"] = m_recentLoginIdentifier;

        // Unity returns an empty string for a missing key, so the first login omits last_dev_id.
        string lastDevId = PlayerPrefs.GetString(LastDevIdKey);

        if (!string.IsNullOrEmpty(lastDevId))
        {
            hashtable[LastDevIdKey] = lastDevId;
        }

        hashtable["sec"] = OnlineClient.ServerSecData;
        hashtable["dev_model"] = SystemInfo.deviceModel;
        hashtable["dev_name"] = SystemInfo.deviceName;
        hashtable["dev_os"] = SystemInfo.operatingSystem;
        hashtable["dev_store"] = AppInfo.StoreName;
        hashtable["language"] = I2.Loc.LocalizationManager.CurrentLanguageCode;

        NotificationManager.AppendDeviceData(hashtable);

        return hashtable;
    }

    protected override void DoStart()
    {
        // For example, with TimeToLogin 40 and a realtime of 35 the task stays Waiting; the
        // update-required branch also holds. Nothing in this class starts it again.
        if (Time.realtimeSinceStartup < TimeToLogin)
        {
            // Wait until the local time is less than the best login time.
        }
        else if (OnlineManager.IsGameUpdateRequiredForLogin)
        {
        }
        else
        {
            Process();
        }
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            Hashtable thisResult = (Hashtable)ResultObj;

            Player = new OnlinePlayer(HashtableUtils.GetHashtable(thisResult, "player"));
            Config = new OnlineConfig(HashtableUtils.GetHashtable(thisResult, "config"));

            // Saved only after the player and config parsed without an exception.
            PlayerPrefs.SetString(LastDevIdKey, m_recentLoginIdentifier);

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    public override string ToString()
    {
        // For example, TimeToLogin 40 at time 35 shows "5"; once that time has passed, the value
        // is clamped to 0.
        return base.ToString() + " - " + Mathf.Max(0f, TimeToLogin - Time.realtimeSinceStartup);
    }
}

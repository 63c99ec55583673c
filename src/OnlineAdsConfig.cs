/*
 * Turns the ads section of the server config into typed settings: an ordered queue of ad manager
 * ids, a cycle flag, per-manager caps and a list of ignored zones. The Hashtable constructor runs
 * the parameterless one first, which supplies empty collections and cycling on, and then
 * overwrites each value from the data.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Limits for one ad manager. They are filled from its "cycle_cap" and "session_cap" entries, which
/// default to 1 and -1 when absent.
/// </summary>
public class OnlineAdManagerConfig
{
    public int cycleCap;
    public int sessionCap;
}

public class OnlineAdsConfig 
{
    public List<string> Queue { get; private set; }
    public bool Cycle { get; private set; }
    public Dictionary<string, OnlineAdManagerConfig> ManagerConfigDict { get; private set; }
    public List<string> IgnoredZones { get; private set; }

    public OnlineAdsConfig()
    {
        Queue = new List<string>();
        Cycle = true;
        ManagerConfigDict = new Dictionary<string, OnlineAdManagerConfig>();
        IgnoredZones = new List<string>();
    }

    /// <summary>
    /// Reads the login config's "ads" table: "queue" (manager ids in order), "cycle", "managers"
    /// (id to {cycle_cap, session_cap}) and "ignored_zones". Missing keys keep the defaults.
    /// </summary>
    public OnlineAdsConfig(Hashtable data) : this()
    {
        Queue = HashtableUtils.GetList<string>(data, "queue");
        Cycle = HashtableUtils.GetBool(data, "cycle", true);

        Hashtable managersData = HashtableUtils.GetHashtable(data, "managers");
        // Each key must be a string, because the foreach casts it; a non-string key throws
        // InvalidCastException.
        foreach (string id in managersData.Keys)
        {
            Hashtable managerData = HashtableUtils.GetHashtable(managersData, id);
            ManagerConfigDict[id] = new OnlineAdManagerConfig
            {
                cycleCap = HashtableUtils.GetInt(managerData, "cycle_cap", 1),
                sessionCap = HashtableUtils.GetInt(managerData, "session_cap", -1),
            };
        }

        IgnoredZones = HashtableUtils.GetList<string>(data, "ignored_zones");
    }
}

using System.Collections;
using System.Collections.Generic;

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

    /// <summary>
    /// Defaults to an empty queue, no manager settings and no ignored zones, with cycling on.
    /// </summary>
    public OnlineAdsConfig()
    {
        Queue = new List<string>();
        Cycle = true;
        ManagerConfigDict = new Dictionary<string, OnlineAdManagerConfig>();
        IgnoredZones = new List<string>();
    }

    public OnlineAdsConfig(Hashtable data)
    {

    }
}

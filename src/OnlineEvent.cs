/*
 * Holds one event's open state and timing, read from server data, and links it to the event
 * mission whose name equals the event id. Until FromHashtable runs, the properties return null,
 * false or 0.
 */
using System.Collections;

public class OnlineEvent
{
    string m_id;
    bool m_isOpen;
    int m_hoursUntilOpen;
    int m_hoursUntilClose;
    Mission m_mission;

    public string Id { get { return m_id; } }
    public bool IsOpen { get { return m_isOpen; } }
    public int HoursUntilOpen { get { return m_hoursUntilOpen; } }
    public int HoursUntilClose { get { return m_hoursUntilClose; } }
    public Mission Mission { get { return m_mission; } }

    public void FromHashtable(Hashtable data)
    {
        m_id = HashtableUtils.GetString(data, "id", string.Empty);
        m_isOpen = HashtableUtils.GetBool(data, "is_open", false);
        m_hoursUntilOpen = HashtableUtils.GetInt(data, "hours_until_open", 0);
        m_hoursUntilClose = HashtableUtils.GetInt(data, "hours_until_close", 0);
        m_mission = Singleton<MissionManager>.Instance.eventMissions.Find(m => m.name == m_id);
    }
}

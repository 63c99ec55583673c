/*
 * Starts a timer when a mission starts and shows its hint once more than showAfterTime seconds
 * have passed, unless a backflip or a booster use calls Complete first.
 */
using UnityEngine;

public class Comment_HoldToBackflip : Comment {
    [SerializeField]
    public float showAfterTime = 50f;

    /// <summary>
    /// Zero means no mission is running, and FixedUpdate only checks the elapsed time while this
    /// value is positive.
    /// </summary>
    private float m_missionStartedTime;

    void OnMissionStarted(Mission mission)
    {
        m_missionStartedTime = Time.time;
    }

    void OnMissionStopped()
    {
        m_missionStartedTime = 0f;
    }

    private void OnBackflipped(Player player)
    {
        Complete();
    }

    void OnBoosterUsed(Item_Booster booster)
    {
        Complete();
    }

    void OnEnable()
    {
        // Reset on enable so that a start time left from an earlier mission cannot trigger the
        // hint.
        m_missionStartedTime = 0f;
        Mission.MissionStarted += OnMissionStarted;
        Mission.Stopped += OnMissionStopped;
        Player.Backflipped += OnBackflipped;
        Item_Booster.Used += OnBoosterUsed;
    }

    void OnDisable()
    {
        Mission.MissionStarted -= OnMissionStarted;
        Mission.Stopped -= OnMissionStopped;
        Player.Backflipped -= OnBackflipped;
        Item_Booster.Used -= OnBoosterUsed;
    }

    protected void FixedUpdate()
    {
        if (m_missionStartedTime > 0f && Time.time - m_missionStartedTime > showAfterTime)
        {
            ShowMessagesAndComplete();
        }
    }


}

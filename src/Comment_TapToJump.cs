/*
 * Times from mission start and shows a jump hint after more than showAfterTime seconds, unless an
 * actor jump or a booster use calls Complete first.
 */
using UnityEngine;

public class Comment_TapToJump : Comment {
    [SerializeField]
    public float showAfterTime = 30f;

    private float m_missionStartedTime;

    void OnMissionStarted(Mission mission)
    {
        m_missionStartedTime = Time.time;
    }

    void OnMissionStopped()
    {
        m_missionStartedTime = 0f;
    }

    void OnActorJumped(Actor actor)
    {
        Complete();
    }

    void OnBoosterUsed(Item_Booster booster)
    {
        Complete();
    }

    void OnEnable()
    {
        m_missionStartedTime = 0f;
        Mission.MissionStarted += OnMissionStarted;
        Mission.Stopped += OnMissionStopped;
        Actor.ActorJumped += OnActorJumped;
        Item_Booster.Used += OnBoosterUsed;
    }

    void OnDisable()
    {
        Mission.MissionStarted -= OnMissionStarted;
        Mission.Stopped -= OnMissionStopped;
        Actor.ActorJumped -= OnActorJumped;
        Item_Booster.Used -= OnBoosterUsed;
    }

    protected void FixedUpdate()
    {
        // The hint waits while there is no current player or the player is a Player_Dead; for
        // example, with a start at 10 seconds and the default of 30, it fires on the first fixed
        // step after 40 seconds that has a live player.
        if (m_missionStartedTime > 0f && Time.time - m_missionStartedTime > showAfterTime && Player.Instance && ! (Player.Instance is Player_Dead))
        {
            ShowMessagesAndComplete();
        }
    }


}

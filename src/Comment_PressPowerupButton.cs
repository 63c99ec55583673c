/*
 * Records when the first random powerup is collected and shows its hint after more than
 * buttonNotPressedDuration seconds pass, unless a client powerup use calls Complete first.
 */
using UnityEngine;

public class Comment_PressPowerupButton : Comment {
    [SerializeField]
    public float buttonNotPressedDuration = 40f;

    private float m_collectedFirstPowerupTime;

    void OnMissionStopped()
    {
        m_collectedFirstPowerupTime = 0f;
    }

    void OnClientPowerupUsed(int targetPlayerUID, Powerup powerup)
    {
        Complete();
    }

    void OnCollectedPowerup(Collectable collectable)
    {
        // Only the first pickup sets the time, so later pickups do not restart the wait; a mission
        // stop resets it to zero.
        if (m_collectedFirstPowerupTime <= 0f)
        {
            m_collectedFirstPowerupTime = Time.time;
        }
    }

    void OnEnable()
    {
        m_collectedFirstPowerupTime = 0f;
        Mission.Stopped += OnMissionStopped;
        Collectable_RandomPowerup.Collected += OnCollectedPowerup;
        PowerupManager.Instance.ClientPowerupUsed += OnClientPowerupUsed;
    }

    void OnDisable()
    {
        Mission.Stopped -= OnMissionStopped;
        Collectable_RandomPowerup.Collected -= OnCollectedPowerup;

        // Uses Unity's null check, so unsubscribing is skipped when there is no PowerupManager
        // instance.
        if (PowerupManager.Instance)
        {
            PowerupManager.Instance.ClientPowerupUsed -= OnClientPowerupUsed;
        }
    }

    protected void FixedUpdate()
    {
        if (m_collectedFirstPowerupTime > 0f && Time.time - m_collectedFirstPowerupTime > buttonNotPressedDuration)
        {
            ShowMessagesAndComplete();
        }
    }
}

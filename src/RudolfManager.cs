using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Makes one reindeer at a time the Rudolf variant, either after a random delay or once the player
/// has enough followers.
/// </summary>
public class RudolfManager : Singleton<RudolfManager>
{
    public string reindeerCategory = "reindeer";
    public string defaultVariant = "default";
    public string rudolfVariant = "rudolf";

    public int minFollowerCountForRudolf = 2;

    public FloatRange randomRudolfDelay = new FloatRange(20f, 40f);

    private ModelMakeup m_rudolf;
    private bool m_isLookingForRudolf;
    private float m_timeUntilNextRandomRudolf;
    private ModelMakeup m_nextPotentialRudolf;
    /// <summary>
    /// Counts reindeer enabled minus disabled since the last LateUpdate; it is reset at the end of
    /// every LateUpdate.
    /// </summary>
    private int m_reindeersCreatedThisFrame;

    private void OnModelMakeupEnabled(ModelMakeup modelMakeup)
    {
        if (modelMakeup.category != reindeerCategory)
            return;

        // Track how many reindeers are being created this frame.
        m_reindeersCreatedThisFrame++;

        // Store the first reindeer with the correct category created this frame --
        // we'll decide whether or not to use it during LateUpdate.
        if (!m_nextPotentialRudolf)
        {
            m_nextPotentialRudolf = modelMakeup;
        }
    }

    private void OnModelMakeupDisabled(ModelMakeup modelMakeup)
    {
        if (modelMakeup.category != reindeerCategory)
            return;

        // A reindeer enabled and disabled in the same frame cancels out, so it cannot be chosen.
        m_reindeersCreatedThisFrame--;

        // If the reindeer with the current Rudolf variant is removed, make a new
        // Rudolf.
        if (modelMakeup == m_rudolf)
        {
            m_rudolf = null;
            m_isLookingForRudolf = true;
            // Losing Rudolf makes the next enabled reindeer take over straight away; the timer is
            // still re-rolled.
            m_timeUntilNextRandomRudolf = randomRudolfDelay.GetRandomValue();
        }
    }

    private void OnLocationLoaded()
    {
        // Restart the countdown to a Rudolf at a random time.
        m_timeUntilNextRandomRudolf = randomRudolfDelay.GetRandomValue();
    }

    private void OnEnable()
    {
        m_isLookingForRudolf = false;
        m_reindeersCreatedThisFrame = 0;
        m_timeUntilNextRandomRudolf = randomRudolfDelay.GetRandomValue();
        ModelMakeup.Enabled += OnModelMakeupEnabled;
        ModelMakeup.Disabled += OnModelMakeupDisabled;
        Location.Loaded += OnLocationLoaded;
    }

    private void OnDisable()
    {
        ModelMakeup.Enabled -= OnModelMakeupEnabled;
        ModelMakeup.Disabled -= OnModelMakeupDisabled;
        Location.Loaded -= OnLocationLoaded;
    }

    private void LateUpdate()
    {
        if (Mission.Instance.IsRunningOrStopped)
        {
            // Update the timer until the next Rudolf.
            if (m_timeUntilNextRandomRudolf > 0.0f)
            {
                m_timeUntilNextRandomRudolf -= Time.deltaTime;
            }

            if (m_isLookingForRudolf)
            {
                // If Rudolf was removed and we're looking for a new one, set him
                // to the `m_nextPotentialRudolf`, which was stored by
                // `OnModelMakeupEnabled`, since that occurs before `LateUpdate`
                // under normal circumstances.
                if (m_nextPotentialRudolf)
                {
                    m_rudolf = m_nextPotentialRudolf;
                    m_rudolf.SetVariant(rudolfVariant);
                }
            }
            else if (m_rudolf == null && m_nextPotentialRudolf && m_reindeersCreatedThisFrame > 0)
            {
                // Either the timer has run out or the player has enough followers; without a
                // player only the timer counts.
                if (m_timeUntilNextRandomRudolf <= 0.0f ||
                    (Player.Instance == true ? Player.Instance.Followers.Count >= minFollowerCountForRudolf : false))
                {
                    // If spawning a reindeer after the game started, set Rudolf to
                    // the latest potential Rudolf stored by `OnModelMakeupEnabled`
                    // and reset `m_timeUntilNextRandomRudolf` to zero.
                    m_rudolf = m_nextPotentialRudolf;
                    m_rudolf.SetVariant(rudolfVariant);
                    // Stays at zero, so any later reindeer qualifies once Rudolf is lost and not
                    // replaced at once.
                    m_timeUntilNextRandomRudolf = 0.0f;
                }
            }
        }

        // Candidates are only valid for the frame they were enabled in.
        if (m_rudolf != null)
            m_isLookingForRudolf = false;
        m_nextPotentialRudolf = null;
        m_reindeersCreatedThisFrame = 0;
    }

    [Conditional("LOCAL_DEBUG")]
    protected static void LocalLog(string format, params object[] args)
    {
    }
}

using UnityEngine;

/// <summary>
/// Counts zaps, but repeated zap events from the same trigger add only one until another trigger
/// zaps or that trigger is disabled.
/// </summary>
public class OnlineStatistic_Zap : OnlineStatistic
{
    public override void DoLoad()
    {
        // Reset on load so a trigger left from an earlier session does not hide the first zap.
        m_prevTrigger = null;

        FXElectricityArc.PlayerZapBegin += OnPlayerZapBegin;
        ElectricityTrigger.Disabled += OnElectricityTriggerDisabled;
    }

    public override void DoUnload()
    {
        FXElectricityArc.PlayerZapBegin -= OnPlayerZapBegin;
        ElectricityTrigger.Disabled -= OnElectricityTriggerDisabled;
    }

    // Private Members

    private ElectricityTrigger m_prevTrigger = null;

    // Private Methods

    private void OnPlayerZapBegin(Player player, ElectricityTrigger trigger)
    {
        // Don't count this zap if it is on the same trigger as the previous one.

        if (!m_prevTrigger || m_prevTrigger != trigger)
        {
            // Remembered so that repeated zap events from this trigger are not counted again.
            m_prevTrigger = trigger;

            // Zap!

            HandleIncremented(1);
        }
    }

    /// <summary>
    /// Disabling the remembered trigger clears it, so a later zap on it counts again.
    /// </summary>
    private void OnElectricityTriggerDisabled(ElectricityTrigger trigger)
    {
        if (m_prevTrigger == trigger)
        {
            m_prevTrigger = null;
        }
    }
}

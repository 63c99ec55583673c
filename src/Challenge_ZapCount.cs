/*
 * Counts chains of zaps from distinct electricity triggers that happen between contacts. A contact
 * that has a collision handler resets the chain, and a zap-begin event from a new trigger extends
 * it. When a trigger is disabled it is forgotten, so it can extend a chain again later.
 */
using System;
public class Challenge_ZapCount : Challenge_Count
{
    [Serializable]
    public class ZapRequirements
    {
        public string playerCategory;

        public int airChainCount = 1;
    }

    public ZapRequirements zapRequirements;

    private int m_airChainCount;

    private ElectricityTrigger m_prevTrigger;

    private void OnContact(Player player, Actor.ContactInfo contactInfo)
    {
        // Any contact that carries a collisionHandler ends the current air chain.
        if (contactInfo.collisionHandler)
        {
            m_airChainCount = 0;
        }
    }

    private void OnPlayerZapBegin(Player player, ElectricityTrigger trigger)
    {
        // Repeated begin events from the same trigger are ignored; for example, the sequence A, A,
        // B adds two to the chain.
        if (!m_prevTrigger || m_prevTrigger != trigger)
        {
            m_prevTrigger = trigger;
            m_airChainCount++;
            // When the chain is long enough but the player category fails, the chain is kept and
            // keeps growing.
            if (m_airChainCount >= zapRequirements.airChainCount && (string.IsNullOrEmpty(zapRequirements.playerCategory) || zapRequirements.playerCategory == player.Category))
            {
                IncrementCount(1);
                m_airChainCount = 0;
            }
        }
    }

    /// <summary>
    /// Forgetting the disabled trigger lets that same trigger extend the chain the next time it
    /// zaps.
    /// </summary>
    private void OnElectricityTriggerDisabled(ElectricityTrigger trigger)
    {
        if (m_prevTrigger == trigger)
        {
            m_prevTrigger = null;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_airChainCount = 0;
        m_prevTrigger = null;
        Player.Collided += OnContact;
        FXElectricityArc.PlayerZapBegin += OnPlayerZapBegin;
        ElectricityTrigger.Disabled += OnElectricityTriggerDisabled;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.Collided -= new Player.CollidedDelegate(OnContact);
        FXElectricityArc.PlayerZapBegin -= new FXElectricityArc.PlayerZapDelegate(OnPlayerZapBegin);
        ElectricityTrigger.Disabled -= new ElectricityTrigger.ElectricityTriggerDisableDelegate(OnElectricityTriggerDisabled);
    }
}

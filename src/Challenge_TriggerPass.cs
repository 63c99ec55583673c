/*
 * Counts InteractionTrigger.Passed events in which the trigger category, the source player's
 * category, its trick state and its ignition level all meet the configured requirements, adding
 * one per qualifying pass.
 */
using System;
public class Challenge_TriggerPass : Challenge_Count
{
    [Serializable]
    public class TriggerPassRequirements
    {
        public string interactionCategory;

        public string playerCategory;

        public bool performTrick;

        public FlamePowerup.Level ignitionLevel;
    }

    public TriggerPassRequirements triggerPassRequirements;

    private void OnPassed(InteractionTrigger trigger, Player sourcePlayer)
    {
        if (!string.IsNullOrEmpty(triggerPassRequirements.interactionCategory))
        {
            if (trigger.category != triggerPassRequirements.interactionCategory)
            {
                return;
            }
        }
        // The trick and ignition checks run only after the player category passes; any failing
        // check returns without counting.
        if (Challenge.CheckPlayerCategory(sourcePlayer, triggerPassRequirements.playerCategory))
        {
            if (triggerPassRequirements.performTrick && !sourcePlayer.IsPerformingTrick)
            {
                return;
            }
            // The player's ignition level must be at or above the configured one in the enum's
            // declared order.
            if (sourcePlayer.IgnitionLevel < triggerPassRequirements.ignitionLevel)
            {
                return;
            }
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InteractionTrigger.Passed += OnPassed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InteractionTrigger.Passed -= OnPassed;
    }
}

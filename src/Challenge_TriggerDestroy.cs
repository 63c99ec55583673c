/*
 * Counts DestroyTrigger.Triggered events whose trigger and player match the configured categories,
 * adding one per qualifying event while the component is enabled.
 */
using System;
public class Challenge_TriggerDestroy : Challenge_Count
{
    [Serializable]
    public class TriggerDestroyRequirements
    {
        public string triggerCategory;

        public string playerCategory;
    }

    public TriggerDestroyRequirements triggerDestroyRequirements;

    private void OnTriggered(Player player, DestroyTrigger trigger)
    {
        // A null or empty triggerCategory accepts any trigger; otherwise the categories must be
        // equal, and the player category check runs only after this filter passes.
        if (!string.IsNullOrEmpty(triggerDestroyRequirements.triggerCategory))
        {
            if (trigger.category != triggerDestroyRequirements.triggerCategory)
            {
                return;
            }
        }
        if (Challenge.CheckPlayerCategory(player, triggerDestroyRequirements.playerCategory))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        DestroyTrigger.Triggered += OnTriggered;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DestroyTrigger.Triggered -= OnTriggered;
    }
}

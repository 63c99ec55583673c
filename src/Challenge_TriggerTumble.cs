/*
 * Counts InteractionTrigger.Tumbled events caused by a player, adding one when both the trigger
 * category and the player category match the requirements.
 */
using System;
public class Challenge_TriggerTumble : Challenge_Count
{
    [Serializable]
    public class TriggerTumbleRequirements
    {
        public string interactionCategory;

        public string playerCategory;
    }

    public TriggerTumbleRequirements triggerTumbleRequirements;

    private void OnTumbled(InteractionTrigger trigger, Player sourcePlayer)
    {
        // A null or empty interactionCategory accepts every trigger; otherwise the trigger's
        // category must equal it exactly.
        if (!string.IsNullOrEmpty(triggerTumbleRequirements.interactionCategory))
        {
            if (trigger.category != triggerTumbleRequirements.interactionCategory)
            {
                return;
            }
        }
        if (Challenge.CheckPlayerCategory(sourcePlayer, triggerTumbleRequirements.playerCategory))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InteractionTrigger.Tumbled += OnTumbled;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InteractionTrigger.Tumbled -= OnTumbled;
    }
}

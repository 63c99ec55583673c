/*
 * Counts effect activations from two sources, single EffectTrigger events and MultiEffectTrigger
 * events. Two handlers apply the same filters: an optional effect category, an optional in-trick
 * requirement, and a mount-and-attachment check. Both events are attached in OnEnable and removed
 * in OnDisable, and each qualifying event adds one to the count.
 */
using System;
public class Challenge_TriggerEffect : Challenge_Count
{
    [Serializable]
    public class TriggerEffectRequirements
    {
        public string effectCategory;

        public string playerCategory;

        public string attachmentCategory;

        public bool performTrick;

        /// <summary>
        /// Chooses whether CheckMountAndAttachment joins the player category check and the
        /// attachment category check with OR (true) or AND (false).
        /// </summary>
        public bool eitherMountOrAttachment = true;
    }

    public TriggerEffectRequirements triggerEffectRequirements;

    private bool CheckMountAndAttachment(Player player)
    {
        // OR mode: a matching player category passes on its own; otherwise the attachment category
        // decides the result.
        if (triggerEffectRequirements.eitherMountOrAttachment)
        {
            if (!Challenge.CheckPlayerCategory(player, triggerEffectRequirements.playerCategory))
            {
                return Challenge.CheckAttachmentCategory(player, triggerEffectRequirements.attachmentCategory);
            }
            return true;
        }
        // AND mode: both checks must match, so a player category mismatch fails without looking at
        // attachments.
        if (Challenge.CheckPlayerCategory(player, triggerEffectRequirements.playerCategory))
        {
            return Challenge.CheckAttachmentCategory(player, triggerEffectRequirements.attachmentCategory);
        }
        return false;
    }

    private void OnPlayerTriggerEffect(Player player, EffectTrigger effectTrigger)
    {
        if (!string.IsNullOrEmpty(triggerEffectRequirements.effectCategory))
        {
            if (effectTrigger.effectCategory != triggerEffectRequirements.effectCategory)
            {
                return;
            }
        }
        if (triggerEffectRequirements.performTrick)
        {
            if (!player.IsPerformingTrick)
            {
                return;
            }
        }
        if (CheckMountAndAttachment(player))
        {
            IncrementCount(1);
        }
    }

    /// <summary>
    /// Mirrors OnPlayerTriggerEffect, except that the category is read from the
    /// MultiEffectTrigger's category field instead of effectCategory.
    /// </summary>
    private void OnPlayerTriggerMultiEffect(Player player, MultiEffectTrigger multiEffectTrigger)
    {
        if (!string.IsNullOrEmpty(triggerEffectRequirements.effectCategory))
        {
            if (multiEffectTrigger.category != triggerEffectRequirements.effectCategory)
            {
                return;
            }
        }
        if (triggerEffectRequirements.performTrick)
        {
            if (!player.IsPerformingTrick)
            {
                return;
            }
        }
        if (CheckMountAndAttachment(player))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EffectTrigger.OnPlayerTriggerEffect += OnPlayerTriggerEffect;
        MultiEffectTrigger.PlayerTriggeredMultiEffect += OnPlayerTriggerMultiEffect;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EffectTrigger.OnPlayerTriggerEffect -= OnPlayerTriggerEffect;
        MultiEffectTrigger.PlayerTriggeredMultiEffect -= OnPlayerTriggerMultiEffect;
    }
}

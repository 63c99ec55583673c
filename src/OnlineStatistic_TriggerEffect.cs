/*
 * Counts effects triggered by players, from both single and multi-effect triggers, with optional
 * filters on effect category and player category.
 */
using UnityEngine;

public class OnlineStatistic_TriggerEffect : OnlineStatistic
{
    public string effectCategory = string.Empty;
    public string playerCategory = string.Empty;

    public override void DoLoad()
    {
        EffectTrigger.OnPlayerTriggerEffect += OnPlayerTriggerEffect;
        MultiEffectTrigger.PlayerTriggeredMultiEffect += OnPlayerTriggerMultiEffect;
    }

    public override void DoUnload()
    {
        EffectTrigger.OnPlayerTriggerEffect -= OnPlayerTriggerEffect;
        MultiEffectTrigger.PlayerTriggeredMultiEffect -= OnPlayerTriggerMultiEffect;
    }

    private void OnPlayerTriggerEffect(Player player, EffectTrigger effectTrigger)
    {
        // An empty filter matches anything. For example, with effectCategory empty and
        // playerCategory "x", every effect counts but only for players whose category is "x".
        if (string.IsNullOrEmpty(effectCategory) || effectTrigger.effectCategory == effectCategory)
        {
            if (string.IsNullOrEmpty(playerCategory) || player.category == playerCategory)
            {
                HandleIncremented(1);
            }
        }
    }

    private void OnPlayerTriggerMultiEffect(Player player, MultiEffectTrigger multiEffectTrigger)
    {
        // Same filter rule as for single triggers, but it reads the multi trigger's category
        // field.
        if (string.IsNullOrEmpty(effectCategory) || multiEffectTrigger.category == effectCategory)
        {
            if (string.IsNullOrEmpty(playerCategory) || player.category == playerCategory)
            {
                HandleIncremented(1);
            }
        }
    }
}

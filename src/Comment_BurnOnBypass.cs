/*
 * Listens for burns caused by bypassing an interaction and calls ShowMessagesAndComplete when the
 * player, interaction and burn source categories all pass their filters and a chance roll
 * succeeds.
 */
using UnityEngine;

public class Comment_BurnOnBypass : Comment {
    public string[] playerCategories;
    public string[] interactionCategories;
    public string burnCategory;
    public float chance = 0.5f;

    private void OnBurned(Player player, InteractionTrigger interaction, string burnSourceCategory)
    {
        // Each filter that is left empty (a zero-length array, or an empty burnCategory) accepts
        // any value, so an unconfigured component fires on every such burn, subject only to
        // chance.
        if (playerCategories.Length == 0 || ListUtils.Contains(playerCategories, player.category))
        {
            if (interactionCategories.Length == 0 || ListUtils.Contains(interactionCategories, interaction.category))
            {
                if (string.IsNullOrEmpty(burnCategory) || burnCategory == burnSourceCategory)
                {
                    if (UnityEngine.Random.value <= chance)
                    {
                        ShowMessagesAndComplete();
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        BurnOnBypass.BurnedOnBypass += OnBurned;
    }

    private void OnDisable()
    {
        BurnOnBypass.BurnedOnBypass -= OnBurned;
    }
}

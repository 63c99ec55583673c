/*
 * Calls ShowMessagesAndComplete when a glide ignites at requiredLevel or higher, comparing
 * FlamePowerup.Level values by their underlying enum order.
 */
using UnityEngine;

public class Comment_Glide : Comment {
    public FlamePowerup.Level requiredLevel;

    private void OnGlideIgnite(Player player, FlamePowerup.Level level)
    {
        if (level >= requiredLevel)
        {
            ShowMessagesAndComplete();
        }
    }

    private void OnEnable()
    {
        Stunt_Glide.Ignited += OnGlideIgnite;
    }

    private void OnDisable()
    {
        Stunt_Glide.Ignited -= OnGlideIgnite;
    }
}

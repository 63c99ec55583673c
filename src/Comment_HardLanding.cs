/*
 * On a hard landing, calls ShowMessagesAndComplete when the player's category is listed (or the
 * list is empty), its IgnitionLevel is at least minIgnitionLevel, and a chance roll passes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Comment_HardLanding : Comment {
    public List<string> categories;
    public FlamePowerup.Level minIgnitionLevel;
    /// <summary>
    /// The default of 0.25 fires on roughly one qualifying landing in four.
    /// </summary>
    public float chance = 0.25f;

    private void OnHardLanding(Player player)
    {
        if (categories.Count <= 0 || categories.Contains(player.category))
        {
            if (player.IgnitionLevel >= minIgnitionLevel)
            {
                if (Random.value <= chance)
                {
                    ShowMessagesAndComplete();
                }
            }
        }
    }

    private void OnEnable()
    {
        Player.LandedHard += OnHardLanding;
    }

    private void OnDisable()
    {
        Player.LandedHard -= OnHardLanding;
    }

}

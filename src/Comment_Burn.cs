/*
 * On a burn event, calls ShowMessagesAndComplete with probability chance, but only for players
 * whose Category is listed; an empty list accepts every player.
 */
using UnityEngine;
using System.Collections.Generic;

public class Comment_Burn : Comment {
    public List<string> categories = new List<string>();
    public float chance = 0.5f;

    protected void OnBurned(Player player)
    {
        if (categories.Count <= 0 || categories.Contains(player.Category))
        {
            // Random.value lies in the range 0 to 1 inclusive, so a chance of 1 always passes.
            if (Random.value <= chance)
            {
                ShowMessagesAndComplete();
            }
        }
    }

    private void OnEnable()
    {
        Player.Burned += OnBurned;
    }

    private void OnDisable()
    {
        Player.Burned -= OnBurned;
    }
}

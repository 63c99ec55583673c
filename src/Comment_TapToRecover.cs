/*
 * Calls ShowMessagesAndComplete whenever damage turns the player into a Player_Tumble, with no
 * chance roll or category filter.
 */
using UnityEngine;

public class Comment_TapToRecover : Comment {

    void OnPlayerTakeDamage(Player previousPlayer, Player player)
    {
        if (player is Player_Tumble)
        {
            ShowMessagesAndComplete();
        }
    }

    void OnEnable()
    {
        Player.DamageTaken += OnPlayerTakeDamage;
    }

    void OnDisable()
    {
        Player.DamageTaken -= OnPlayerTakeDamage;
    }
}

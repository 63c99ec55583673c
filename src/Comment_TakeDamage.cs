/*
 * On a damage event, filters by the category of the player before and after the change, optionally
 * requires the new player to be a Player_Piledrive, then rolls chance before calling
 * ShowMessagesAndComplete.
 */
using UnityEngine;

public class Comment_TakeDamage : Comment {
    public string[] previousPlayerCategories;
    public string[] playerCategories;
    /// <summary>
    /// When false, the piledrive type check is skipped entirely.
    /// </summary>
    public bool piledrive;
    public float chance = 0.25f;

    void OnPlayerTakeDamage(Player previousPlayer, Player player)
    {
        if (previousPlayerCategories.Length <= 0 || CheckCategory(previousPlayer.category, previousPlayerCategories))
        {
            if (playerCategories.Length <= 0 || CheckCategory(player.category, playerCategories))
            {
                if (!piledrive || player is Player_Piledrive)
                {
                    if (UnityEngine.Random.value <= chance)
                    {
                        ShowMessagesAndComplete();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does a linear string match; empty arrays are handled by the length tests before this is
    /// called.
    /// </summary>
    bool CheckCategory(string category, string[] inCategories)
    {
        foreach (var c in inCategories) if (category == c) return true;
        return false;
    }

    protected void OnEnable()
    {
        Player.DamageTaken += OnPlayerTakeDamage;
    }

    protected void OnDisable()
    {
        Player.DamageTaken -= OnPlayerTakeDamage;
    }
}

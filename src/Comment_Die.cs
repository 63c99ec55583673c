/*
 * Detects death when PlayerManager adds a Player_Dead as the new player, then calls
 * ShowMessagesAndComplete if the chance roll passes; the old player is not used.
 */
using UnityEngine;

public class Comment_Die : Comment {
    public float chance = 1f;

    private void OnPlayerAdded(Player player, Player oldPlayer)
    {
        if (player is Player_Dead)
        {
            if (UnityEngine.Random.value <= chance)
            {
                ShowMessagesAndComplete();
            }
        }
    }

    protected void OnEnable()
    {
        PlayerManager.PlayerAdded += OnPlayerAdded;
    }

    protected void OnDisable()
    {
        PlayerManager.PlayerAdded -= OnPlayerAdded;
    }
}

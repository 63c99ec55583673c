/*
 * While the suit is applied, spawns a pooled ghost at the transform of any player whose trick
 * finishes successfully, through the static Player.TrickFinished event.
 */
using UnityEngine;

public class EquipmentSuit_TrickGhost : EquipmentSuit_PlayerBase
{
    public GhostBehaviour ghostPrefab;

    protected override void ApplyToPlayer(Player player)
    {
        Player.TrickFinished += OnPlayerTrickFinished;
    }

    protected override void RemoveFromPlayer(Player player)
    {
        Player.TrickFinished -= OnPlayerTrickFinished;
    }

    void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
    {
        if (success && ghostPrefab)
        {
            Pool.Spawn(ghostPrefab, player.transform.position, player.transform.rotation);
        }
    }
}

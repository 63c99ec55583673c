/*
 * Counts how often the player becomes a character of the configured category, either when Mission
 * spawns the player or when the player mounts another character.
 */
using UnityEngine;

public class OnlineStatistic_Mount : OnlineStatistic
{
    public string category = string.Empty;

    public override void DoLoad()
    {
        Mission.PlayerSpawned += OnPlayerSpawned;
        Player.Mounted += OnMount;
    }

    public override void DoUnload()
    {
        Mission.PlayerSpawned -= OnPlayerSpawned;
        Player.Mounted -= OnMount;
    }

    private void OnMount(Player previousPlayer, Player mountedPlayer, Actor sourceActor, bool wasDamageDone)
    {
        // The match is exact string equality, so an empty category only matches players whose
        // Category is also empty.
        if (category == mountedPlayer.Category)
        {
            HandleIncremented(1);
        }    
    }

    private void OnPlayerSpawned(Player player)
    {
        if (category == player.Category)
        {
            HandleIncremented(1);
        }
    }
}

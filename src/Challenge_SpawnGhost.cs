/*
 * Counts ghost spawns from GhostSpawner.Spawned; the event carries no player, so every check runs
 * against Player.Instance at the moment of the spawn.
 */
using System;
public class Challenge_SpawnGhost : Challenge_Count
{
    [Serializable]
    public class SpawnGhostRequirements
    {
        public string[] playerCategories;

        public FlamePowerup.Level ignitionLevel;
    }

    public SpawnGhostRequirements spawnGhostRequirements;

    private void OnGhostSpawned()
    {
        // Both conditions must hold: the category must match, and the ignition level must be at or
        // above the configured one in the enum's declared order.
        if (Challenge.CheckPlayerCategories(Player.Instance, spawnGhostRequirements.playerCategories) && Player.Instance.IgnitionLevel >= spawnGhostRequirements.ignitionLevel)
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GhostSpawner.Spawned += OnGhostSpawned;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GhostSpawner.Spawned -= OnGhostSpawned;
    }
}

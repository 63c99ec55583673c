/*
 * Counts damage events in which the damaged player is a Player_Piledrive that passes the
 * configured filters. OnEnable and OnDisable add and remove the static Player.DamageTaken handler
 * alongside the base hooks. Each qualifying event adds one through IncrementCount.
 */
using System;
using UnityEngine;
public class Challenge_Piledrive : Challenge_Count
{
    [Serializable]
    public class PiledriveRequirements
    {
        public PhysicsMaterial2D[] materials;

        public bool insideCave;
    }

    public PiledriveRequirements piledriveRequirements;

    private void OnDamageTaken(Player previousPlayer, Player player)
    {
        Player_Piledrive player_Piledrive = player as Player_Piledrive;
        if ((bool)player_Piledrive)
        {
            // An empty materials array accepts any material; otherwise the piledrive's current
            // material must appear in the array.
            if (piledriveRequirements.materials.Length > 0 && !ListUtils.Contains(piledriveRequirements.materials, player_Piledrive.PiledriveMaterial))
            {
                return;
            }
            if (piledriveRequirements.insideCave && !Singleton<PhysicsManager>.Instance.IsPointInCave(player.transform.position))
            {
                return;
            }
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.DamageTaken += OnDamageTaken;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.DamageTaken -= OnDamageTaken;
    }
}

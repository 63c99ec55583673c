/*
 * A pickup that spawns only while the base allows it and automatic photos are enabled.
 */
using UnityEngine;

public class Collectable_TrickShot : Collectable
{
    public override bool CanSpawn
    {
        get
        {
            return base.CanSpawn && !TrickShotManager.Instance.DisableAutomaticPhotos;
        }
    }

	protected override void OnCollect(Player player)
    {
        
    }
}

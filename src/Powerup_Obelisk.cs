/*
 * On the client hit by it, queues an obelisk spawn on the game spawn layer, ignoring the spawn
 * limit. Once the object exists it is given the sender's UID, which is what ObeliskBehaviour uses
 * for its owner label and speech.
 */
using UnityEngine;

public class Powerup_Obelisk : Powerup
{
    public SpawnParams spawnParams;

    //---------
    // private
    //-------------
    private void OnEnable()
    {
    }

    //---------
    // public
    //---------
    public override void OnPowerupApplied(int ownerPlayer)
    {
        base.OnPowerupApplied(ownerPlayer);

        // Copied into a local so the callback, which runs whenever the queued spawn happens, uses
        // the owner known at apply time.
        int capturedOwnerPlayerUID = OwnerPlayerUID;
        SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(spawnParams, SpawnManager.SpawnFlags.IgnoreSpawnLimit, 0, (GameObject instance) =>
                                                             {
                                                                PowerupOwner powerupOwner = instance.GetComponent<PowerupOwner>();
                                                                if(powerupOwner)
                                                                {
                                                                    powerupOwner.OwnerPlayerUID = capturedOwnerPlayerUID;
                                                                }
                                                             });
    }

    //---------
    // private
    //-------------
    private void OnDestroy()
    {
    }
}

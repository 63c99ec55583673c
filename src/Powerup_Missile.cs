/*
 * On the client hit by it, creates the missile prefab under this object's root and stamps it with
 * the sender's UID. Nothing is created when there is no local player.
 */
using UnityEngine;

public class Powerup_Missile : Powerup
{
    public GameObject prefab;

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

        if(!Player.Instance)
        {
            return;
        }

        GameObject instance = TransformUtils.Instantiate(prefab, transform.root, false, true);
        if(!instance)
        {
            return;
        }

        PowerupOwner owner = instance.GetComponent<PowerupOwner>();
        if(owner)
        {
            // Setting the UID through the property raises OwnerPlayerUIDChanged on the new object.
            owner.OwnerPlayerUID = OwnerPlayerUID;
        }
    }

    //---------
    // private
    //-------------
    private void OnDestroy()
    {
    }
}

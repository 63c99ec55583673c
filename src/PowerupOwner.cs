/*
 * Holds the UID of the player who placed an object and raises OwnerPlayerUIDChanged only when the
 * value actually changes. The UID resets to 0, meaning no owner, on Awake and on OnDespawn.
 */
using UnityEngine;

public class PowerupOwner : MonoBehaviour
{
    public System.Action OwnerPlayerUIDChanged;

    private int m_ownerPlayerUID;
    //--------
    public int OwnerPlayerUID
    {
        get
        {
            return m_ownerPlayerUID;
        }
        set
        { 
            int oldValue     = m_ownerPlayerUID;
            m_ownerPlayerUID = value;
            if(oldValue != value)
            {
                if(OwnerPlayerUIDChanged != null)
                {
                    OwnerPlayerUIDChanged();
                }
            }
        }
    }

    //---------
    // private
    //---------
    private void Awake()
    {
        m_ownerPlayerUID = 0;
    }

    //---------
    // private
    //---------
    private void OnDespawn()
    {
        // Set directly rather than through the property, so despawning raises no change event.
        m_ownerPlayerUID = 0;
    }
}

/*
 * Ignites the local player at the SuperBlue level for duration seconds, then despawns itself. A
 * static count covers overlapping copies. When the last one disables, the flame is doused only if
 * it is still SuperBlue, so a different ignition level gained meanwhile is kept.
 */
using UnityEngine;

public class Powerup_SuperBlueBoost : Powerup
{	
    public float duration = 6.0f;

    private static int s_refCount = 0;

    //---------
    // private
    //-------------
    private void Destroy()
    {
        Pool.Despawn(gameObject);
    }

    //---------
    // private
    //-------------
    private void OnEnable()
    {
        ++s_refCount;
        if(Player.Instance)
        {
            Player.Instance.Ignite(FlamePowerup.Level.SuperBlue);
        }

        Invoke("Destroy", duration);
    }

    //---------
    // private
    //-------------
    private void OnDisable()
    {
        CancelInvoke();

        if(--s_refCount <= 0)
        {
            if(Player.Instance)
            {
                if(Player.Instance.IgnitionLevel == FlamePowerup.Level.SuperBlue)
                {
                    Player.Instance.Douse();
                }
            }
        }
    }
}

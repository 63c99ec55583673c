/*
 * Gives the local player a magnet backpack for duration seconds, then despawns itself. The
 * backpack is a single static instance shared by all live magnet copies. It is spawned at the
 * player's position only if none exists, and a static ref count keeps it alive until the last copy
 * is disabled.
 */
using UnityEngine;

public class Powerup_Magnet : Powerup
{
    public MagnetBackpack magnetBackpackPrefab;
    public float          duration = 5.0f;

    private static MagnetBackpack s_magnetBackpackInstance;
    private static int s_refCount = 0;

    //---------
    // private
    //-------------
    private void SpawnBackpack()
    {
        if(!s_magnetBackpackInstance)
        {
            Vector3 spawnPos = Player.Instance ? Player.Instance.transform.position : Vector3.zero;
            s_magnetBackpackInstance = Pool.Spawn<MagnetBackpack>(magnetBackpackPrefab, spawnPos, Quaternion.identity);
        }
    }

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

        Invoke("SpawnBackpack", 0.0f);
        // Each copy runs its own timer, so with two overlapping magnets the backpack stays until
        // the later copy's duration ends.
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
            if(s_magnetBackpackInstance)
            {
                Pool.Despawn(s_magnetBackpackInstance);
                // Cleared so the next magnet spawns a new backpack.
                s_magnetBackpackInstance = null;
            }
        }
    }
}

/*
 * Reverses the local player's controls for duration seconds, then despawns itself. A static count
 * of live copies lets overlapping uses share one effect: only the first plays the start sound, and
 * only the last to disable restores normal controls and plays the end sound.
 */
using UnityEngine;

public class Powerup_ReverseControls : Powerup
{
    public Sound    soundOnEnable;
    public Sound    soundOnDisable;
    public float    duration = 5.0f;

    private static int s_refCount = 0;

    //---------
    // private
    //-------------
    private void PlayEnableSound()
    {
        SoundManager.Instance.PlaySound(soundOnEnable, SoundGroup.UI);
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

        Player.ReverseControls = true;

        if(s_refCount == 1)
        {
            Invoke("PlayEnableSound", 0.0f);
        }

        // Each copy starts its own timer, so overlapping uses end when the latest one expires.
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
            Player.ReverseControls = false;
            SoundManager.Instance.PlaySound(soundOnDisable, SoundGroup.UI);
        }
    }
}

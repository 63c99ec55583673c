/*
 * Flips the camera vertically for duration seconds on the client hit by it, then despawns itself.
 * A static count of live copies lets overlapping flips share one effect: only the first plays the
 * start sound, and only the last to disable unflips the camera and plays the end sound.
 */
using UnityEngine;

public class Powerup_Flip : Powerup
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

        MainCamera.Instance.FlipVertical = true;

        if(s_refCount == 1)
        {
            Invoke("PlayEnableSound", 0.0f);
        }

        // Despawning after duration triggers OnDisable, which ends the effect.
        Invoke("Destroy", duration);
    }

    //---------
    // private
    //-------------
    private void OnDisable()
    {
        // Cancels the pending Destroy and start sound so a copy disabled early does not despawn
        // again later.
        CancelInvoke();

        if(--s_refCount <= 0)
        {
            MainCamera.Instance.FlipVertical = false;
            SoundManager.Instance.PlaySound(soundOnDisable, SoundGroup.UI);
        }
    }
}

/*
 * Plays a random idle clip each time a random delay runs out, and on a trigger entry may play a
 * random flinch clip instead. After a flinch the idle timer is reset to the clip length plus a
 * fresh delay, so the next idle starts after it ends.
 */
using UnityEngine;

public class AmbientPigeon : MonoBehaviour
{
    public FloatRange idleDelay;
    public float flinchChance;
    public Animation anim;
    public AnimationClip[] idleClips;
    public AnimationClip[] flinchClips;

    private float m_idleTimer;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // A chance of 1 always flinches; the check happens on every trigger entry.
        if (Random.value <= flinchChance)
        {
            AnimationClip flinchClip = flinchClips[Random.Range(0, flinchClips.Length)];
            anim.Play(flinchClip.name);
            // A 1.5 s clip plus a 2 s delay means the next idle starts 3.5 s later.
            m_idleTimer = flinchClip.length + idleDelay.GetRandomValue();
        }
    }

    /// <summary>
    /// A new delay on each enable keeps birds that are enabled together from idling together.
    /// </summary>
    private void OnEnable()
    {
        m_idleTimer = idleDelay.GetRandomValue();
    }

    private void Update()
    {
        m_idleTimer -= Time.deltaTime;

        if (m_idleTimer <= 0)
        {
            anim.Play(idleClips[Random.Range(0, idleClips.Length)].name);
            m_idleTimer = idleDelay.GetRandomValue();
        }
    }
}

/*
 * Handles a level hazard's one-time reaction to a hit: the callback runs, an optional effect
 * spawns, the chosen behaviour applies and a replacement object appears. Re-enabling the object,
 * for example when the pool reuses it, undoes all of that so the hazard can be hit again.
 */
using UnityEngine;

public class Hazard : MonoBehaviour
{
    public enum OnHitBehaviour
    {
        Nothing = 0,
        DisableCollidersAndChildren = 1,
        Despawn = 2,
        PlayAnimation = 3
    }

    public delegate void OnHitDelegate(bool wasDamageDone);

    public string category = string.Empty;
    public GameObject hitEffect;
    public OnHitBehaviour onHit = OnHitBehaviour.DisableCollidersAndChildren;
    public Animation onHitAnimation;
    public GameObject replacementObject;
    public int count = 1;
    public bool ignoreInvulnerability;
    public bool isCeilingHazard;

    public OnHitDelegate OnHitCallback;

    private Collider2D[] m_colliders;

    private bool m_isHit;

    public void OnHit(bool wasDamageDone)
    {
        // Only the first hit counts until OnEnable clears the flag.
        if (m_isHit)
        {
            return;
        }
        if (OnHitCallback != null)
        {
            OnHitCallback(wasDamageDone);
        }
        if (hitEffect)
        {
            TransformUtils.Instantiate(hitEffect, base.transform);
        }
        switch (onHit)
        {
            case OnHitBehaviour.DisableCollidersAndChildren:
                if (m_colliders != null)
                {
                    ListUtils.ForEach(m_colliders, delegate (Collider2D c)
                    {
                        c.enabled = false;
                    });
                }
                for (int i = 0; i < base.transform.childCount; i++)
                {
                    base.transform.GetChild(i).gameObject.SetActive(false);
                }
                break;
            case OnHitBehaviour.Despawn:
                // The hit flag is still set on the despawned object; OnEnable clears it when the
                // pool brings the object back.
                Pool.Despawn(base.gameObject);
                break;
            case OnHitBehaviour.PlayAnimation:
                onHitAnimation.Play();
                break;
        }
        if ((bool)replacementObject)
        {
            replacementObject.SetActive(true);
        }
        m_isHit = true;
    }

    private void Start()
    {
        m_colliders = GetComponents<Collider2D>();
    }

    private void OnEnable()
    {
        m_isHit = false;
        if ((bool)replacementObject)
        {
            replacementObject.SetActive(false);
        }
        if ((bool)onHitAnimation)
        {
            // Rewinds the clip to its first frame and applies that pose with Sample, then disables
            // the state again, so the object shows its unhit pose without the animation playing.
            onHitAnimation[onHitAnimation.clip.name].time = 0f;
            onHitAnimation[onHitAnimation.clip.name].enabled = true;
            onHitAnimation.Sample();
            onHitAnimation[onHitAnimation.clip.name].enabled = false;
        }
        if (onHit == OnHitBehaviour.DisableCollidersAndChildren)
        {
            // Start fills the collider cache and runs after the first OnEnable, so on first
            // activation the array is still null and the colliders keep their own enabled state.
            if (m_colliders != null)
            {
                ListUtils.ForEach(m_colliders, delegate (Collider2D c)
                {
                    c.enabled = true;
                });
            }
            for (int i = 0; i < base.transform.childCount; i++)
            {
                base.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}

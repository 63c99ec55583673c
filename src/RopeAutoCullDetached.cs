/*
 * Culls this object once when it becomes visible while its ropes count as detached under
 * ropeAttachMode. Awake takes the VisibilityMonitor from the same GameObject if none is assigned.
 * OnEnable subscribes to its BecameVisible event and OnDisable unsubscribes. m_isCulled limits the
 * cull to one per enable, and OnEnable clears it so a pooled object can be culled again.
 */
using UnityEngine;

public class RopeAutoCullDetached : MonoBehaviour
{
    public enum CullMode
    {
        Despawn,
        Destroy,
        Disable,
        Rotate
    }

    public enum RopeAttachMode
    {
        Any,
        MasterAndSlave
    }

    public CullMode cullMode;
    public Vector3 cullRotation = Vector3.zero;
    public RopeAttachMode ropeAttachMode;

    public System.Collections.Generic.List<RopeHardpointMaster> ropeMasters = new System.Collections.Generic.List<RopeHardpointMaster>();
    public System.Collections.Generic.List<RopeHardpointSlave> ropeSlaves = new System.Collections.Generic.List<RopeHardpointSlave>();
    public VisibilityMonitor visibilityMonitor;

    private bool m_isCulled;

    /// <summary>
    /// Any needs at least one non-null attached master or slave, while MasterAndSlave needs at
    /// least one of each. Empty or all-null lists count as detached, so with both lists empty the
    /// object is culled on its first visibility event.
    /// </summary>
    bool IsAttached()
    {
        switch (ropeAttachMode)
        {
            case RopeAutoCullDetached.RopeAttachMode.Any:
                return ropeMasters.Find(e => e != null && e.IsAttached) != null || ropeSlaves.Find(e => e != null && e.IsAttached) != null;

            case RopeAutoCullDetached.RopeAttachMode.MasterAndSlave:
                return ropeMasters.Find(e => e != null && e.IsAttached) != null && ropeSlaves.Find(e => e != null && e.IsAttached) != null;

            default:
                return false;
        }
    }

    void OnBecameVisible()
    {
        if (!m_isCulled && !IsAttached())
        {
            m_isCulled = true;

            switch (cullMode)
            {
                case CullMode.Despawn:
                    Pool.Despawn(gameObject);
                    break;

                case CullMode.Destroy:
                    Destroy(gameObject);
                    break;

                case CullMode.Disable:
                    gameObject.SetActive(false);
                    // Forwarding visibility marks each slave as visible and takes it out of
                    // RopeHardpointSlave.availableHardpoints, so no master can pick it until the
                    // slave's OnEnable runs again.
                    ropeSlaves.ForEach(e => { if (e != null) e.OnBecameVisible(); });
                    break;

                case CullMode.Rotate:
                    // Pre-multiplying applies cullRotation about world axes on top of the current
                    // rotation, and m_isCulled stops it from stacking on later visibility events.
                    transform.rotation = Quaternion.Euler(cullRotation) * transform.rotation;
                    break;

                default:
                    break;
            }
        }
    }

    void Awake()
    {
        if (!visibilityMonitor)
        {
            visibilityMonitor = GetComponent<VisibilityMonitor>();
        }
    }

    void OnEnable()
    {
        m_isCulled = false;

        if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible += OnBecameVisible;
        }
    }

    void OnDisable()
    {
        if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible -= OnBecameVisible;
        }
    }
}

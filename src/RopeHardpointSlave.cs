/*
 * Slave hardpoints add themselves to a static availableHardpoints list while enabled. They leave
 * it when disabled or when their VisibilityMonitor reports them visible. Masters search this list
 * and filter it by CanAttach, which requires the slave to be neither attached nor visible. A slave
 * that was attached spawns effectOnDetach when it is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopeHardpointSlave : MonoBehaviour
{
    public VisibilityMonitor visibilityMonitor;
    public string ropeCategory;
    public GameObject effectOnDetach;

    private bool m_isAttached;
	private bool m_isVisible;

	private bool m_debugIsSelected;

    public bool IsAttached { get { return m_isAttached; } }

	public bool CanAttach { get { return !m_isAttached && !m_isVisible; } }

    /// <summary>
    /// Shared by every slave instance. Removal happens in OnDisable and OnBecameVisible, and Remove
    /// on an instance already taken out does nothing.
    /// </summary>
    public static List<RopeHardpointSlave> availableHardpoints = new List<RopeHardpointSlave>();

    void Awake()
    {
    }

    void OnEnable()
    {
        m_isAttached = false;
		// Clearing both flags before registering makes a reused pooled slave eligible again.
		m_isVisible = false;

        availableHardpoints.Add(this);

        if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible += OnBecameVisible;
        }
    }

    void OnDisable()
    {
        availableHardpoints.Remove(this);

        if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible -= OnBecameVisible;
        }

        // Only a slave marked by OnAttached spawns the detach effect, and nothing here clears that
        // mark before OnEnable.
        if (m_isAttached && effectOnDetach)
        {
            TransformUtils.Instantiate(effectOnDetach, transform, false, true);
        }
    }

    public void OnAttached()
    {
        m_isAttached = true;
    }

    /// <summary>
    /// Public so callers outside the monitor subscription, such as RopeAutoCullDetached, can also
    /// mark the slave visible.
    /// </summary>
    public void OnBecameVisible()
    {
		m_isVisible = true;
        availableHardpoints.Remove(this);
    }

    void OnDrawGizmos()
    {
        //prevent the gizmo when the object is selected, because it screws up the view
        if (!m_debugIsSelected)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(transform.position, 0.2f);
        }

        m_debugIsSelected = false;
    }

    void OnDrawGizmosSelected()
    {
        m_debugIsSelected = true;

        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.3f);

        // The lines open toward +x, the side a matching master sits on, since masters look for
        // slaves at a negative x offset.
        if (CanAttach)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(5f, 5f));
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(5f, -5f));
        }
    }
}

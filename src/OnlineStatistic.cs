/*
 * Base component for counters that listen to game events while loaded and report amounts through
 * Incremented. Load and Unload are guarded by m_isLoaded, so DoLoad and DoUnload each run once per
 * state change, even on repeated calls.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public abstract class OnlineStatistic : MonoBehaviour
{
    // Public Members

    public string Id { get; set; }
    public OnlineAccount Account { get; set; }
    /// <summary>
    /// Receives the statistic and the amount to add.
    /// </summary>
    public Action<OnlineStatistic, int> Incremented;

    // Constructors / Destructors / Info

    protected OnlineStatistic()
    {
    }

    // Public Methods

    public void Load()
    {
        if (!m_isLoaded)
        {
            m_isLoaded = true;
            DoLoad();
        }
    }

    public void Unload()
    {
        if (m_isLoaded)
        {
            m_isLoaded = false;
            DoUnload();
        }
    }

    // Protected Methods

    public abstract void DoLoad();
    public abstract void DoUnload();

    protected void HandleIncremented(int amount)
    {
        // Invoked without a null check, so Incremented must be assigned before a subclass reports
        // anything.
        Incremented(this, amount);
    }

    /// <summary>
    /// Calls to LocalLog are dropped at compile time unless LOCAL_DEBUG is defined.
    /// </summary>
    [Conditional("LOCAL_DEBUG")]
    protected void LocalLog(string format, params object[] args)
    {
    }

    // Private Members

    private bool m_isLoaded = false;
}

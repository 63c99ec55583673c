/*
 * Serves as the abstract base for debug windows: subclasses supply Name and Draw and may override
 * Update, IsAvailable and Dispose, while Active is plain read-write state.
 */
using UnityEngine;
using System;

/// <summary>
/// Base class for all DebugWindows.
/// </summary>
public abstract class DebugMenu : IDisposable
{
    /// <summary>
    /// Name of the window, displayed in Debugger.
    /// </summary>
    public abstract string Name
    {
        get;
    }

    /// <summary>
    /// Is this window currently active?
    /// </summary>
    public bool Active
    {
        get;
        set;
    }

    /// <summary>
    /// If IsAvailable returns false, the window will be hidden from DebugManagerUI.
    /// </summary>
    public virtual bool IsAvailable()
    {
        // By default a menu is available only while the title screen or the hub screen is open;
        // subclasses override this to widen or narrow that.
        return GUIScreen.Get<GUIScreen_Title>().IsOpen || GUIScreen.Get<GUIScreen_Hub>().IsOpen;
    }

    /// <summary>
    /// Update Window state.
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// Draw window contents. Contents are automatically wrapped in a scroll view.
    /// </summary>
    public abstract void Draw();

    /// <summary>
    /// Called when the window is destroyed.
    /// </summary>
    public virtual void Dispose()
    {
    }
}

/*
 * Contract for UI containers that directional input can move between; Navigate reports whether it
 * moved, and the repeat flag marks held-input repeats.
 */
using UnityEngine;

public interface IGUINavigatable
{
    Transform GetTransform();

    /// <summary>
    /// Navigates to a neighbouring container, if one exists.
    /// </summary>
    /// <returns><c>true</c>, if navigation was completed, <c>false</c> otherwise.</returns>
    /// <param name="navigationDir">Navigation dir.</param>
    /// <param name="isRepeat">If set to <c>true</c> is an auto-repeat navigation event.</param>
    bool Navigate(GUINavigationDir navigationDir, bool isRepeat);
}

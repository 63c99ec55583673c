/*
 * Extension methods that apply GUITransition queries and commands to a whole array. Timed calls
 * return the longest duration among the elements, so a caller can wait that long for the group. An
 * empty array gives 0 time, false from AreAnyShowing and true from AreAllHidden.
 */
using UnityEngine;

public static class GUITransitionUtils
{
    public static bool AreAnyShowing(this GUITransition[] transitions)
    {
        for (int i = 0; i < transitions.Length; i++) {
            if (transitions[i].IsShowing) {
                return true;
            }
        }
        return false;
    }
    public static bool AreAllHidden(this GUITransition[] transitions)
    {
        for (int i = 0; i < transitions.Length; i++) {
            if (!transitions[i].IsHidden) {
                return false;
            }
        }
        return true;
    }

    public static float HideAll(this GUITransition[] transitions)
    {
        float time = 0.0f;
        for (int i = 0; i < transitions.Length; i++) {
            // Longest wins, e.g. durations 0.3, 0.5 and 0 give 0.5.
            time = Mathf.Max(transitions[i].Hide(), time);
        }
        return time;
    }

    public static void SnapHideAll(this GUITransition[] transitions)
    {
        for (int i = 0; i < transitions.Length; i++) {
            transitions[i].SnapHide();
        }
    }

    public static float AutoShowAll(this GUITransition[] transitions)
    {
        float time = 0.0f;
        for (int i = 0; i < transitions.Length; i++) {
            // Elements with autoShow off are left as they are and add nothing to the returned
            // time.
            if (transitions[i].autoShow) {
                time = Mathf.Max(transitions[i].Show(), time);
            }
        }
        return time;
    }
    
    public static float ShowAll(this GUITransition[] transitions)
    {
        float time = 0.0f;
        for (int i = 0; i < transitions.Length; i++) {
            time = Mathf.Max(transitions[i].Show(), time);
        }
        return time;
    }

    public static void SnapShowAll(this GUITransition[] transitions)
    {
        for (int i = 0; i < transitions.Length; i++) {
            transitions[i].SnapShow();
        }
    }

    public static void SetVisibleAll(this GUITransition[] transitions, bool visible)
    {
        for (int i = 0; i < transitions.Length; i++) {
            // Uses the animated path, since snap stays false; the durations are thrown away.
            transitions[i].SetVisible(visible);
        }
    }
    
    public static void SetActiveAll(this GUITransition[] transitions, bool active)
    {
        for (int i = 0; i < transitions.Length; i++) {
            // Changes only activation, not transition state, so IsShowing can differ from whether
            // the object is active.
            transitions[i].gameObject.SetActive(active);
        }
    }
}

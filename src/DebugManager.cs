/*
 * Holds a static Instance slot and a DebugEnabled flag whose getter always returns false.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour {
    public static DebugManager Instance;

    public static bool DebugEnabled
    {
        get
        {
            return false;
        }
    }
}

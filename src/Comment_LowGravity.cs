/*
 * Calls ShowMessagesAndComplete when low gravity activates, subject to a chance roll that always
 * passes at the default of 1.
 */
using UnityEngine;

public class Comment_LowGravity : Comment {
    public float chance = 1f;

    void OnStarted()
    {
        if(UnityEngine.Random.value <= chance)
        {
            ShowMessagesAndComplete();
        }
    }

    void OnEnable()
    {
        LowGravity.Activated += OnStarted;
    }

    void OnDisable()
    {
        LowGravity.Activated -= OnStarted;
    }
}

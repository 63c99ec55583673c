/*
 * Calls ShowMessagesAndComplete when low gravity deactivates, subject to a chance roll that always
 * passes at the default of 1.
 */
using UnityEngine;

public class Comment_RestoreGravity : Comment {
    public float chance = 1f;

    void OnEnded()
    {
        if(UnityEngine.Random.value <= chance)
        {
            ShowMessagesAndComplete();
        }
    }

    void OnEnable()
    {
        LowGravity.Deactivated += OnEnded;
    }

    void OnDisable()
    {
        LowGravity.Deactivated -= OnEnded;
    }
}

/*
 * Calls ShowMessagesAndComplete when a landed backflip reports a consecutive count of at least
 * requiredConsecutiveCount; the mount category is ignored.
 */
using UnityEngine;

public class Comment_Backflip : Comment {
    [SerializeField] public int requiredConsecutiveCount = 1;

    private void OnBackflipLanded(int consecutiveCount, string mountCategory)
    {
        if (consecutiveCount >= requiredConsecutiveCount)
        {
            ShowMessagesAndComplete();
        }
    }

    private void OnEnable()
    {
        Stunt_Backflip.OnBackflipLanded += OnBackflipLanded;
    }

    private void OnDisable()
    {
        Stunt_Backflip.OnBackflipLanded -= OnBackflipLanded;
    }
}

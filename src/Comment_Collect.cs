/*
 * Calls ShowMessagesAndComplete with probability chance when the player collects something whose
 * category equals collectableCategory; an empty collectableCategory matches every collectable.
 */
using UnityEngine;

public class Comment_Collect : Comment {
    public string collectableCategory;
    public float chance = 0.5f;
    
    private void OnPlayerCollect(Player player, Collectable collectable)
    {
        if (string.IsNullOrEmpty(collectableCategory) || collectable.category == collectableCategory)
        {
            // With the default of 0.5, about half of matching pickups trigger it.
            if (UnityEngine.Random.value <= chance)
            {
                ShowMessagesAndComplete();
            }
        }
    }

    private void OnEnable()
    {
        Collectable.OnPlayerCollect += OnPlayerCollect;
    }

    private void OnDisable()
    {
        Collectable.OnPlayerCollect -= OnPlayerCollect;
    }
}

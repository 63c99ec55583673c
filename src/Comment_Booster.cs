/*
 * Reacts to a booster use by calling ShowMessagesAndComplete; if no booster is assigned, any
 * booster counts, otherwise only the assigned one.
 */
using UnityEngine;

public class Comment_Booster : Comment {
    public Item_Booster booster;

    private void OnUsed(Item_Booster usedBooster)
    {
        if (!booster || booster == usedBooster)
        {
            ShowMessagesAndComplete();
        }
    }

    private void OnEnable()
    {
        Item_Booster.Used += OnUsed;
    }

    private void OnDisable()
    {
        Item_Booster.Used -= OnUsed;
    }
}

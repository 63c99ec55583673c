/*
 * Calls ShowMessagesAndComplete on every freeze event, with no filter and no chance roll.
 */
using UnityEngine;

public class Comment_Freeze : Comment {

    protected void OnFreeze(Player previousPlayer, Player frozenPlayer)
    {
        ShowMessagesAndComplete();
    }

    private void OnEnable()
    {
        Player.Frozen += OnFreeze;
    }

    private void OnDisable()
    {
        Player.Frozen -= OnFreeze;
    }
}

/*
 * Calls ShowMessagesAndComplete when any ghost haunts, with probability chance; the default of 1
 * fires on every haunt, since Random.value never exceeds 1.
 */
using UnityEngine;
public class Comment_GhostHaunt : Comment {
    public float chance = 1f;

    private void OnGhostHaunt(GhostBehaviour ghost)
    {
        if (UnityEngine.Random.value <= chance)
        {
            this.ShowMessagesAndComplete();
        }
    }

    protected void OnEnable()
    {
        GhostBehaviour.GhostHaunt += this.OnGhostHaunt;
    }

    protected void OnDisable()
    {
        GhostBehaviour.GhostHaunt -= this.OnGhostHaunt;
    }
}

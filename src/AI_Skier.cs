/*
 * Subclass of AI whose Awake is empty and whose FixedUpdate only calls the base.
 */
using UnityEngine;

public class AI_Skier : AI
{
    private void Awake()
    {
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }
}

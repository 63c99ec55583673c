/*
 * An egg pickup that raises the coin Collected event first, then the parameterless
 * EasterEggCollected event.
 */
using UnityEngine;
using System;

public class Collectable_EasterEgg : Collectable_Coin
{
    public static Action EasterEggCollected;

    protected override void OnCollect(Player player)
    {
        base.OnCollect(player);

        if (EasterEggCollected != null)
        {
            EasterEggCollected();
        }
    }
}

/*
 * A powerup pickup that raises the static Collected event, then passes its game object to the game
 * powerup GUI piece.
 */
using UnityEngine;
using System;

public class Collectable_RandomPowerup : Collectable
{
    public static Action<Collectable_RandomPowerup> Collected;
	
	protected override void OnCollect(Player player)
    {
        if(Collected != null)
        {
            Collected(this);
        }

        GUIPiece.Get<GUIPiece_GamePowerup>().OnPickUpPowerup(gameObject);
	}
}

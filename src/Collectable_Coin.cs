/*
 * A coin pickup whose collection raises the static Collected event with itself.
 */
using UnityEngine;
using System;

public class Collectable_Coin : Collectable
{
	public static Action<Collectable_Coin> Collected;

	public int coinCount = 1;

	protected override void OnCollect(Player player)
	{
		if(Collected != null)
		{
			Collected(this);
		}
	}
}

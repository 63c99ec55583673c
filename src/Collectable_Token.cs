/*
 * A token pickup whose collection raises the static Collected event with itself.
 */
using UnityEngine;
using System;

public class Collectable_Token : Collectable
{
	public static Action<Collectable_Token> Collected;

	public int tokenCount = 1;
	
	protected override void OnCollect(Player player)
    {
        if(Collected != null)
        {
            Collected(this);
        }       
	}
}

/*
 * A consumable booster: the player holds a count of them (bought with coins or tokens, or given),
 * and a mission uses one at the start of a run or as a second chance.
 */
using System;
using UnityEngine;

public class Item_Booster : Item
{
	/// <summary>
	/// Raised after a booster has been used up in a run.
	/// </summary>
	public static Action<Item_Booster> Used;

	/// <summary>
	/// The player state swapped in when the booster is used (a mount or a rescue player).
	/// </summary>
	[Header("Booster")]
	public Player playerPrefab;

	/// <summary>
	/// How many of this booster the player holds.
	/// </summary>
	public int CurrentCount
	{
		get { return SaveGameManager.CurrentSaveGame.GetItemCount(name); }
	}

	public bool CanUse
	{
		get { return !Hidden; }
	}

	/// <summary>
	/// Boosters are consumables: never unlocked for good, only held (CurrentCount), so one more can always be bought.
	/// </summary>
	public override bool Unlocked
	{
		get { return false; }
	}

	/// <summary>
	/// Takes one booster from the player's stock and tells the listeners; false when none is held.
	/// </summary>
	public bool Use()
	{
		if(CurrentCount <= 0)
		{
			return false;
		}

		SaveGameManager.ConsumeItem(name, 1);
		if(Used != null)
		{
			Used(this);
		}
		return true;
	}
}

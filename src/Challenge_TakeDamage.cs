/*
 * Counts Player.DamageTaken events whose previous and current players pass optional category lists
 * and, when piledrive is set, a Player_Piledrive type check. Each filter is skipped when its list
 * is empty or its flag is false, so a default setup counts every damage event.
 */
using System;
using UnityEngine;
public class Challenge_TakeDamage : Challenge_Count
{
	[Serializable]
	public class TakeDamageRequirements
	{
		public string[] previousPlayerCategories;

		public string[] playerCategories;

		public bool piledrive;
	}

	public TakeDamageRequirements takeDamageRequirements;

	private void OnPlayerTakeDamage(Player previousPlayer, Player player)
	{
		if (takeDamageRequirements.previousPlayerCategories.Length > 0 && !CheckCategory(previousPlayer.category, takeDamageRequirements.previousPlayerCategories))
		{
			return;
		}
		if (takeDamageRequirements.playerCategories.Length > 0 && !CheckCategory(player.category, takeDamageRequirements.playerCategories))
		{
			return;
		}
		if (takeDamageRequirements.piledrive && !(player is Player_Piledrive))
		{
			return;
		}
		IncrementCount(1);
	}

	/// <summary>
	/// Uses exact, case-sensitive string equality and returns false for an empty list, though
	/// callers skip this check when the list is empty.
	/// </summary>
	private bool CheckCategory(string category, string[] inCategories)
	{
		for (int i = 0; i < inCategories.Length; i++)
		{
			if (category == inCategories[i])
			{
				return true;
			}
		}
		return false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.DamageTaken += OnPlayerTakeDamage;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.DamageTaken -= OnPlayerTakeDamage;
	}
}

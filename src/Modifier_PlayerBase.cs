/*
 * A modifier that changes the player: ApplyToPlayer runs on each player added (and on the current
 * one when enabled), RemoveFromPlayer on each player removed (and on the current one when
 * disabled), for the players whose category the modifier lists (all players when the list is
 * empty).
 */
using UnityEngine;

public class Modifier_PlayerBase : Modifier
{
	public string[] playerCategories = new string[0];

	protected virtual void ApplyToPlayer(Player player)
	{
	}

	protected virtual void RemoveFromPlayer(Player player)
	{
	}

	protected bool ShouldModifyPlayer(Player player)
	{
		return playerCategories.Length == 0 || ListUtils.Contains(playerCategories, player.category);
	}

	private void OnPlayerAdded(Player player, Player oldPlayer)
	{
		if (ShouldModifyPlayer(player))
		{
			ApplyToPlayer(player);
		}
	}

	private void OnPlayerRemoved(Player player)
	{
		if (ShouldModifyPlayer(player))
		{
			RemoveFromPlayer(player);
		}
	}

	protected override void OnEnable()
	{
		PlayerManager.PlayerAdded += OnPlayerAdded;
		PlayerManager.PlayerRemoved += OnPlayerRemoved;
		if (Player.Instance)
		{
			OnPlayerAdded(Player.Instance, null);
		}
	}

	protected override void OnDisable()
	{
		PlayerManager.PlayerAdded -= OnPlayerAdded;
		PlayerManager.PlayerRemoved -= OnPlayerRemoved;
		if (Player.Instance)
		{
			OnPlayerRemoved(Player.Instance);
		}
	}
}

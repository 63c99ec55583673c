/*
 * Owns the local player instance. A player is spawned from its prefab through the pool, given its
 * velocity and ignition, and announced through PlayerAdded; swapping a state for another prefab
 * marks the old player IsDisabling, hands its followers on, removes it and despawns it. The local
 * human player is Player.Instance.
 */
using System;
using UnityEngine;

public static class PlayerManager
{
	public enum PlayerType
	{
		Human_Local
	}

	/// <summary>
	/// Receives the new player and the player it replaced (null for a fresh spawn).
	/// </summary>
	public static Action<Player, Player> PlayerAdded;

	public static Action<Player> PlayerRemoved;

	/// <summary>
	/// With no old player this is the first spawn of a run.
	/// </summary>
	public static Player ReplacePlayer(Player oldPlayer, Player prefab, Vector3 position, Quaternion rotation, Vector2 velocity, FlamePowerup.Level ignitionLevel)
	{
		if (oldPlayer)
		{
			oldPlayer.IsDisabling = true;
		}
		Player player = AddPlayer(prefab, position, rotation, velocity, ignitionLevel, oldPlayer);
		if (oldPlayer)
		{
			oldPlayer.PassFollowersTo(player);
			RemovePlayer(oldPlayer);
		}
		return player;
	}

	public static void RemovePlayer(PlayerType playerType)
	{
		if (Player.Instance)
		{
			Player.Instance.IsDisabling = true;
			Player.Instance.PassFollowersTo(null);
			RemovePlayer(Player.Instance);
		}
	}

	private static Player AddPlayer(Player prefab, Vector3 position, Quaternion rotation, Vector2 velocity, FlamePowerup.Level ignitionLevel, Player oldPlayer)
	{
		Player player = Pool.Spawn(prefab, position, rotation);
		player.Actor.Velocity = velocity;
		if (ignitionLevel != FlamePowerup.Level.None)
		{
			player.Ignite(ignitionLevel);
		}
		Player.Instance = player;
		if (PlayerAdded != null)
		{
			PlayerAdded(player, oldPlayer);
		}
		return player;
	}

	private static void RemovePlayer(Player player)
	{
		if (Player.Instance == player)
		{
			Player.Instance = null;
		}
		if (PlayerRemoved != null)
		{
			PlayerRemoved(player);
		}
		Pool.Despawn(player.gameObject);
	}
}

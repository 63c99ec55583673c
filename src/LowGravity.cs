/*
 * A zone of low gravity: while the local player is inside its trigger, the player's gravity is
 * multiplied by gravityMultiplier (carried over to the new player when the player changes state).
 * Activated is raised when the player enters and Deactivated when it leaves.
 */
using System;
using UnityEngine;

public class LowGravity : MonoBehaviour
{
	public static Action Activated;
	public static Action Deactivated;

	public float gravityMultiplier = 0.3f;

	private Actor m_actor;
	private bool m_isActive;

	private void MultiplyGravity(ref float val)
	{
		val *= gravityMultiplier;
	}

	private void Apply(Player player)
	{
		Remove();
		m_actor = player.Actor;
		m_actor.basePhysics.gravityScale.multiplyCallback += MultiplyGravity;
	}

	private void Remove()
	{
		if (m_actor)
		{
			m_actor.basePhysics.gravityScale.multiplyCallback -= MultiplyGravity;
			m_actor = null;
		}
	}

	private void End()
	{
		Remove();
		m_isActive = false;
		if (Deactivated != null)
		{
			Deactivated();
		}
	}

	private void OnPlayerAdded(Player player, Player oldPlayer)
	{
		if (m_isActive)
		{
			Apply(player);
		}
	}

	private void OnPlayerRemoved(Player player)
	{
		if (m_actor == player.Actor)
		{
			Remove();
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();
		if (player && player == Player.Instance && !m_isActive)
		{
			m_isActive = true;
			Apply(player);
			if (Activated != null)
			{
				Activated();
			}
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		Player player = collider.GetComponent<Player>();
		if (player && player == Player.Instance && m_isActive)
		{
			End();
		}
	}

	private void OnEnable()
	{
		PlayerManager.PlayerAdded += OnPlayerAdded;
		PlayerManager.PlayerRemoved += OnPlayerRemoved;
	}

	private void OnDisable()
	{
		PlayerManager.PlayerAdded -= OnPlayerAdded;
		PlayerManager.PlayerRemoved -= OnPlayerRemoved;
		if (m_isActive)
		{
			End();
		}
	}
}

/*
 * Scores backflips on landing. Each full backflip in the air adds to the count, a clean landing
 * scores the descriptor for that count (the last one for longer runs) and raises
 * OnBackflipLanded with the count and the player's category; leaving the ground, taking damage and
 * OnReset drop the count.
 */
using System;
using UnityEngine;

public class Stunt_Backflip : Stunt
{
	[Serializable]
	public class BackflipDescriptor
	{
		public string description = "Backflip!";
		public int score = 250;
	}

	public static Action<int, string> OnBackflipLanded;

	public BackflipDescriptor[] backflipDescriptors;

	private int m_count;

	private void OnBackflipped(Player player)
	{
		m_count++;
	}

	private void OnLanded(Player player)
	{
		if (m_count <= 0)
		{
			return;
		}
		int count = m_count;
		m_count = 0;
		if (backflipDescriptors.Length > 0)
		{
			BackflipDescriptor descriptor = backflipDescriptors[Mathf.Min(count, backflipDescriptors.Length) - 1];
			Manager.AddScore(descriptor.score * count, descriptor.description, count);
		}
		if (OnBackflipLanded != null)
		{
			OnBackflipLanded(count, player.category);
		}
	}

	private void OnLeftGround(Player player)
	{
		m_count = 0;
	}

	private void OnDamageTaken(Player previousPlayer, Player player)
	{
		m_count = 0;
	}

	public override void OnReset()
	{
		m_count = 0;
	}

	protected override void OnEnable()
	{
		Player.Backflipped += OnBackflipped;
		Player.Landed += OnLanded;
		Player.LeftGround += OnLeftGround;
		Player.DamageTaken += OnDamageTaken;
	}

	protected override void OnDisable()
	{
		Player.Backflipped -= OnBackflipped;
		Player.Landed -= OnLanded;
		Player.LeftGround -= OnLeftGround;
		Player.DamageTaken -= OnDamageTaken;
	}
}

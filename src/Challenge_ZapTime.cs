/*
 * Accumulates time while the zapped player is the current Player.Instance and matches the
 * configured category. It tracks that player through the zap-begin and zap-end events from
 * FXElectricityArc.
 */
using System;
using UnityEngine;
public class Challenge_ZapTime : Challenge_Time
{
	[Serializable]
	public class ZapRequirements
	{
		public string playerCategory;

		public bool resetOnZapEnd;
	}

	public ZapRequirements zapRequirements;

	private Player m_currentZappedPlayer;

	private void OnPlayerZapBegin(Player player, ElectricityTrigger trigger)
	{
		m_currentZappedPlayer = player;
	}

	private void OnPlayerZapEnd(Player player, ElectricityTrigger trigger)
	{
		// Only the tracked player's own end event clears it, so an end event for another player
		// leaves the timer running.
		if (m_currentZappedPlayer == player)
		{
			m_currentZappedPlayer = null;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_currentZappedPlayer = null;
		FXElectricityArc.PlayerZapBegin += OnPlayerZapBegin;
		FXElectricityArc.PlayerZapEnd += OnPlayerZapEnd;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		FXElectricityArc.PlayerZapBegin -= OnPlayerZapBegin;
		FXElectricityArc.PlayerZapEnd -= OnPlayerZapEnd;
	}

	protected override void Update()
	{
		base.Update();
		if ((bool)m_currentZappedPlayer && m_currentZappedPlayer == Player.Instance && Challenge.CheckPlayerCategory(m_currentZappedPlayer, zapRequirements.playerCategory))
		{
			Increment(Time.deltaTime);
		}
		else if (zapRequirements.resetOnZapEnd)
		{
			// When resetOnZapEnd is set, any frame that fails the check resets the timer, not only
			// the frame of a zap end.
			ResetTime();
		}
	}
}

/*
 * Sits on an InteractionTrigger whose NPC burns what gets past it (a dragon, a fire): a player
 * that passes the trigger is set alight, and BurnedOnBypass reports the player, the trigger and
 * this burn's category.
 */
using System;
using UnityEngine;

public class BurnOnBypass : MonoBehaviour
{
	public static Action<Player, InteractionTrigger, string> BurnedOnBypass;

	public string burnCategory;

	private InteractionTrigger m_trigger;

	private void OnPassed(InteractionTrigger trigger, Player player)
	{
		if (trigger != m_trigger)
		{
			return;
		}
		player.Actor.Burn();
		if (BurnedOnBypass != null)
		{
			BurnedOnBypass(player, trigger, burnCategory);
		}
	}

	private void Awake()
	{
		m_trigger = GetComponent<InteractionTrigger>();
	}

	private void OnEnable()
	{
		InteractionTrigger.Passed += OnPassed;
	}

	private void OnDisable()
	{
		InteractionTrigger.Passed -= OnPassed;
	}
}

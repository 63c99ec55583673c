/*
 * While applied to a player whose actor is an Actor_Skier, adds jumpImpulseToAdd to both the
 * minimum and maximum jump impulse through ref callbacks; removal unsubscribes the same method.
 */
using UnityEngine;

public class Modifier_PlayerWukong : Modifier_PlayerBase
{
	public float jumpImpulseToAdd = 23f;

	protected override void ApplyToPlayer(Player player)
	{
		Actor_Skier actor_Skier = player.Actor as Actor_Skier;
		if ((bool)actor_Skier)
		{
			actor_Skier.minJumpImpulse.addCallback += ModifyJumpImpulse;
			actor_Skier.maxJumpImpulse.addCallback += ModifyJumpImpulse;
		}
	}

	protected override void RemoveFromPlayer(Player player)
	{
		Actor_Skier actor_Skier = player.Actor as Actor_Skier;
		if ((bool)actor_Skier)
		{
			actor_Skier.minJumpImpulse.addCallback -= ModifyJumpImpulse;
			actor_Skier.maxJumpImpulse.addCallback -= ModifyJumpImpulse;
		}
	}

	private void ModifyJumpImpulse(ref float val)
	{
		val += jumpImpulseToAdd;
	}
}

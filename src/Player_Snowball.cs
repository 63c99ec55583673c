/*
 * Rolled up in a snowball. The ball breaks when it slams into something faster than breakSpeed
 * along the contact normal, or into a wall; breaking raises BreakOnCollision and fuwaReward and
 * swaps in the break prefab (the mission's default player when none is set) with a kick upward.
 */
using System;
using UnityEngine;

public class Player_Snowball : Player
{
	public static Action<Player_Snowball> BreakOnCollision;
	public static Action fuwaReward;

	public float breakSpeed = 25f;
	public Vector2 breakVelocity = new Vector2(0f, 10f);
	public Player breakPrefab;
	public GameObject breakEffect;

	protected override void OnCollided(Actor.ContactInfo contactInfo)
	{
		base.OnCollided(contactInfo);
		if (IsDisabling)
		{
			return;
		}
		if (contactInfo.isCeilingContact || contactInfo.normalSpeed > breakSpeed)
		{
			Break();
		}
	}

	private void Break()
	{
		if (BreakOnCollision != null)
		{
			BreakOnCollision(this);
		}
		if (fuwaReward != null)
		{
			fuwaReward();
		}
		if (breakEffect)
		{
			Pool.Spawn(breakEffect, transform.position, transform.rotation);
		}
		Player prefab = breakPrefab ? breakPrefab : Mission.Instance.GetDefaultPlayerPrefab();
		PlayerManager.ReplacePlayer(this, prefab, transform.position, Quaternion.identity, Actor.Velocity + breakVelocity, IgnitionLevel);
	}
}

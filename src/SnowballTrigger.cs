/*
 * A rectangular hazard that first offers the player a snowball reaction and applies the normal
 * hazard hit only when Snowball returns false.
 */
using UnityEngine;

public class SnowballTrigger : Hazard_Rect
{
	protected override void HitPlayer(Player player)
	{
		if (player.Snowball(this) == false)
		{
			base.HitPlayer(player);
		}
	}
}

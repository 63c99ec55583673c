/*
 * A surface that actors of the right kind break through. An actor that lists this handler's
 * category in breakOnTouchCategories passes through it, unless it lands on top within
 * breakOnTouchNormalAngleThreshold of up; when the actor also lists the category in
 * destroyOnBreakCategories the owner is destroyed. A saucer's beam destroys the owner too.
 */
using UnityEngine;

public class BreakableCollisionHandler : CollisionHandler
{
	public SpaceshipDestroyable destroyableOwner;

	public override bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo)
	{
		Actor.BasePhysics physics = actor.basePhysics;
		if (physics.breakOnTouchCategories == null || !physics.breakOnTouchCategories.Contains(category))
		{
			return true;
		}
		if (Vector2.Angle(contactInfo.normal, Vector2.up) < physics.breakOnTouchNormalAngleThreshold)
		{
			return true;
		}
		if (destroyableOwner && physics.destroyOnBreakCategories != null && physics.destroyOnBreakCategories.Contains(category))
		{
			destroyableOwner.Destroy();
		}
		return false;
	}
}

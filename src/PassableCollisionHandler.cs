/*
 * Collision handler for surfaces that actors may pass through. CollisionTest returns true to
 * collide and false to let the actor through, checking in turn: speed along the normal, rail
 * permission, normal angle from world up, minimum tangent speed, and finally a veto from a Player
 * component. When a contact is ignored, CollisionIgnore also spawns an optional pooled effect at
 * the contact. The trigger is requested at Awake through CreateTriggerOnAwake.
 */
using UnityEngine;

public class PassableCollisionHandler : CollisionHandler
{
    [Tooltip("Whether this is a rail and can only be collided by a subset of actors")]
    public bool isRail = false;
    [Tooltip("Min speed that the actor needs to be moving along the tangent to collide")]
    public float minTangentSpeed = 0.0f;
    [Tooltip("Optional effect to spawn when an actor passes through")]
    public GameObject passEffect;

    [Tooltip("Max speed of the actor along the normal of the collision to collide")]
    public float maxNormalSpeed = 1000.0f;
    [Tooltip("Max angle from the collision normal to the world up vector to collide. Anything less than 90 will make collisions from below pass through")]
    public float maxNormalAngle = 180.0f;
    [Tooltip("Orient pass effect to normal, otherwise match direction of actor velocity")]
    public bool rotatePassEffectToNormal = true;

    [Tooltip("Whether the player passes through if it would otherwise be a hard landing (eg. while facing upside-down)")]
    public bool passOnHardLanding = true;

    protected override bool CreateTriggerOnAwake
    {
        get{ return true; }
    }

    public override bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo)
    {
        if (contactInfo.normalSpeed > maxNormalSpeed)
        {
            return false;
        }

        if (isRail && (!actor.basePhysics.collideWithRails))
        {
            return false;
        }

        if (maxNormalAngle < 180.0f)
        {
            // Atan2(x, y) gives the normal's angle from the local up axis, and adding the object's
            // Z rotation expresses it in world terms; abs after normalising gives 0..180. Example:
            // normal (1, 0) on an unrotated object is 90°, so it passes through when
            // maxNormalAngle is below 90.
            float normalAngle = Mathf.Abs(GeometryUtils.NormaliseAngle180(Mathf.Atan2(contactInfo.normal.x, contactInfo.normal.y) * Mathf.Rad2Deg + transform.eulerAngles.z));
            if (normalAngle > maxNormalAngle)
            {
                return false;
            }
        }

        if (minTangentSpeed > 0.0f)
        {
            // Relative velocity is projected onto the normal rotated a quarter turn, and its sign
            // is dropped.
            float tangentSpeed = Mathf.Abs(Vector2.Dot(GeometryUtils.RotateRight(contactInfo.normal), contactInfo.relativeVelocity));
            if (tangentSpeed < minTangentSpeed)
            {
                return false;
            }
        }

        Player player = actor.GetComponent<Player>();
        // Checked last, so the player can only turn a collision that every other test allowed into
        // a pass.
        if (player && player.ShouldPass(this, contactInfo))
        {
            return false;
        }

        return true;
    }

    public override void CollisionIgnore(Actor actor, Actor.ContactInfo contactInfo)
    {
        base.CollisionIgnore(actor, contactInfo);

        if (passEffect)
        {
            // Either the contact normal or the direction of the relative velocity becomes the
            // effect's up axis.
            Quaternion rotation = rotatePassEffectToNormal ? GeometryUtils.QuaternionFromUp(contactInfo.normal) : GeometryUtils.QuaternionFromUp(contactInfo.relativeVelocity);
            Pool.Spawn(passEffect, contactInfo.position, rotation);
        }
    }
}

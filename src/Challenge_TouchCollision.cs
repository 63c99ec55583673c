/*
 * Adds one to the count for each Player.Collided contact whose collider's shared PhysicsMaterial2D
 * is the configured material; the handler is attached only while the component is enabled.
 */
using UnityEngine;
public class Challenge_TouchCollision : Challenge_Count
{
    public PhysicsMaterial2D physicsMaterial;

    private void OnPlayerContact(Player player, Actor.ContactInfo contactInfo)
    {
        if (contactInfo.collider.sharedMaterial == physicsMaterial)
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.Collided += OnPlayerContact;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.Collided -= OnPlayerContact;
    }
}

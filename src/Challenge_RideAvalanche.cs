/*
 * Adds one to the count each time Stunt_NarrowEscape raises RideAvalanche for a player that passes
 * Challenge.CheckPlayerCategory against the configured category; the handler is attached only
 * while the component is enabled.
 */
using System;
public class Challenge_RideAvalanche : Challenge_Count
{
    [Serializable]
    public class RideAvalancheRequirements
    {
        public string playerCategory;
    }

    public RideAvalancheRequirements rideAvalancheRequirements;

    private void OnRideAvalanche(Player player)
    {
        if (Challenge.CheckPlayerCategory(player, rideAvalancheRequirements.playerCategory))
        {
            IncrementCount(1);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Stunt_NarrowEscape.RideAvalanche += OnRideAvalanche;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Stunt_NarrowEscape.RideAvalanche -= OnRideAvalanche;
    }
}

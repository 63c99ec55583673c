/// <summary>
/// A rectangular hazard that freezes the player it hits.
/// </summary>
public class FreezeTrigger : Hazard_Rect
{
    protected override void HitPlayer(Player player)
    {
        player.Freeze();
    }
}

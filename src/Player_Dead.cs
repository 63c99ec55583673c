/*
 * A player state that cannot be hurt, always breaks combos, and never dies by avalanche.
 */
using UnityEngine;

public class Player_Dead : Player
{
    public override bool IsInvulnerable { get { return true; } }
    public override bool AlwaysBreakCombo { get { return true; } }

    public override bool CanDieByAvalanche()
    {
        return false;
    }
}

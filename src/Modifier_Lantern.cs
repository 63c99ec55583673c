using UnityEngine;

public class Modifier_Lantern : Modifier_PlayerBase
{
    public FlamePowerup.Level LanternLevel = FlamePowerup.Level.Red;

    protected override void OnEnable()
    {
        base.OnEnable();

        FlamePowerup.paoZhu += paoZhu;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        FlamePowerup.paoZhu -= paoZhu;
    }

    /// <summary>
    /// Whatever the minimum level or player, this always answers LanternLevel.
    /// </summary>
    FlamePowerup.Level paoZhu(FlamePowerup.Level minLevel)
    {
		// keep it simple
		if( minLevel == FlamePowerup.Level.Yellow )
		{
			minLevel = LanternLevel;
		}

        Player player = Player.Instance;
        if (player && ShouldModifyPlayer(player))
        {
            return LanternLevel;
        }

        return LanternLevel;
    }
}

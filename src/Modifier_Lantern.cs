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
    /// Answers LanternLevel for an affected player when it exceeds the minimum level, else the minimum level.
    /// </summary>
    FlamePowerup.Level paoZhu(FlamePowerup.Level minLevel)
    {
		// keep it simple
		if( minLevel == FlamePowerup.Level.Yellow && Player.Instance && ShouldModifyPlayer(Player.Instance) )
		{
			minLevel = LanternLevel;
		}

        Player player = Player.Instance;
        if (player && ShouldModifyPlayer(player) && LanternLevel > minLevel)
        {
            return LanternLevel;
        }

        return minLevel;
    }
}

/// <summary>
/// Unlocks on load if any listed mission has been used, or later when a started mission's name
/// matches a listed one.
/// </summary>
public class OnlineAchievement_PlayMission : OnlineAchievement
{
	public Mission[] missions;

	public override void DoLoad()
	{
		Mission.MissionStarted += OnMissionStarted;

		foreach( Mission m in missions )
		{
			if( m.HasBeenUsed )
			{
				HandleUnlocked();
				break;
			}
		}
	}

	public override void DoUnload()
	{
		Mission.MissionStarted -= OnMissionStarted;
	}

	protected void OnMissionStarted( Mission mission )
	{
		if( ListUtils.FindByName<Mission>( missions, mission.name ) != null )
		{
			HandleUnlocked();
		}
	}
}

/*
 * Each frame adds Time.deltaTime while Player.Instance has the configured category and at least
 * the minimum ignition level. On any other frame the timer restarts from zero when
 * resetOnCategoryMismatch is set.
 */
using UnityEngine;
public class Challenge_TravelTime : Challenge_Time
{
	public string playerCategory;

	public FlamePowerup.Level minIgnitionLevel;

	public bool resetOnCategoryMismatch = true;

	protected override void Update()
	{
		base.Update();
		Player instance = Player.Instance;
		if ((bool)instance && instance.category == playerCategory && instance.IgnitionLevel >= minIgnitionLevel)
		{
			Increment(Time.deltaTime);
		}
		else if (resetOnCategoryMismatch)
		{
			ResetTime();
		}
	}
}

/// <summary>
/// Combines the settings of every entry in Instances through static properties. Height and speed
/// increases are summed starting from 0, and speed multipliers are multiplied starting from 1, so
/// with no instances the result is 0 and 1. With two default instances the height increase is 10,
/// the close multiplier is 1.25 × 1.25 = 1.5625, the far multiplier is 4, and each speed increase
/// is 10.
/// </summary>
public class Modifier_ThreatSpeed : Modifier_List<Modifier_ThreatSpeed>
{
	public float heightIncrease = 5f;

	public float closeSpeedMultiplier = 1.25f;

	public float closeSpeedIncrease = 5f;

	public float farSpeedMultiplier = 2f;

	public float farSpeedIncrease = 5f;

	public static float CombinedHeightIncrease
	{
		get
		{
			float num = 0f;
			for (int i = 0; i < Instances.Count; i++)
			{
				Modifier_ThreatSpeed modifier_ThreatSpeed = Instances[i];
				num += modifier_ThreatSpeed.heightIncrease;
			}
			return num;
		}
	}

	public static float CombinedCloseSpeedMultiplier
	{
		get
		{
			float num = 1f;
			for (int i = 0; i < Instances.Count; i++)
			{
				Modifier_ThreatSpeed modifier_ThreatSpeed = Instances[i];
				num *= modifier_ThreatSpeed.closeSpeedMultiplier;
			}
			return num;
		}
	}

	public static float CombinedCloseSpeedIncrease
	{
		get
		{
			float num = 0f;
			for (int i = 0; i < Instances.Count; i++)
			{
				Modifier_ThreatSpeed modifier_ThreatSpeed = Instances[i];
				num += modifier_ThreatSpeed.closeSpeedIncrease;
			}
			return num;
		}
	}

	public static float CombinedFarSpeedMultiplier
	{
		get
		{
			float num = 1f;
			for (int i = 0; i < Instances.Count; i++)
			{
				Modifier_ThreatSpeed modifier_ThreatSpeed = Instances[i];
				num *= modifier_ThreatSpeed.farSpeedMultiplier;
			}
			return num;
		}
	}

	public static float CombinedFarSpeedIncrease
	{
		get
		{
			float num = 0f;
			for (int i = 0; i < Instances.Count; i++)
			{
				Modifier_ThreatSpeed modifier_ThreatSpeed = Instances[i];
				num += modifier_ThreatSpeed.farSpeedIncrease;
			}
			return num;
		}
	}
}

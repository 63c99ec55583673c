/// <summary>
/// GetValue multiplies separationMultiplier over the Instances with a matching category, starting
/// from 1, so two matching defaults give 4. On enable and disable, after the base call, it asks the
/// SpawnManager for spawnLayer to recalculate separation for its category.
/// </summary>
public class Modifier_SpawnParamsSeparationMultiplier : Modifier_List<Modifier_SpawnParamsSeparationMultiplier>
{
	public string category;

	public SpawnLayer spawnLayer;

	public float separationMultiplier = 2f;

	public static float GetValue(string category)
	{
		float num = 1f;
		for (int i = 0; i < Instances.Count; i++)
		{
			Modifier_SpawnParamsSeparationMultiplier modifier_SpawnParamsSeparationMultiplier = Instances[i];
			if (modifier_SpawnParamsSeparationMultiplier.category == category)
			{
				num *= modifier_SpawnParamsSeparationMultiplier.separationMultiplier;
			}
		}
		return num;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		SpawnManager.GetInstance(spawnLayer).RecalculateSeparation(category);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		SpawnManager.GetInstance(spawnLayer).RecalculateSeparation(category);
	}
}

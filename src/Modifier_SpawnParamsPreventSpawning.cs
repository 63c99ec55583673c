/// <summary>
/// Returns true as soon as one entry in Instances has exactly the given category, and false when
/// none match.
/// </summary>
public class Modifier_SpawnParamsPreventSpawning : Modifier_List<Modifier_SpawnParamsPreventSpawning>
{
	public string category;

	public static bool Test(string category)
	{
		for (int i = 0; i < Instances.Count; i++)
		{
			Modifier_SpawnParamsPreventSpawning modifier_SpawnParamsPreventSpawning = Instances[i];
			if (modifier_SpawnParamsPreventSpawning.category == category)
			{
				return true;
			}
		}
		return false;
	}
}

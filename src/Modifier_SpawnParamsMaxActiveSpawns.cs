/// <summary>
/// Multiplies maxActiveSpawnsMultiplier over the Instances whose category matches, starting from 1:
/// two matching defaults give 4, and none give 1.
/// </summary>
public class Modifier_SpawnParamsMaxActiveSpawns : Modifier_List<Modifier_SpawnParamsMaxActiveSpawns>
{
	public string category;

	public float maxActiveSpawnsMultiplier = 2f;

	public static float GetValue(string category)
	{
		float num = 1f;
		for (int i = 0; i < Instances.Count; i++)
		{
			Modifier_SpawnParamsMaxActiveSpawns modifier_SpawnParamsMaxActiveSpawns = Instances[i];
			if (modifier_SpawnParamsMaxActiveSpawns.category == category)
			{
				num *= modifier_SpawnParamsMaxActiveSpawns.maxActiveSpawnsMultiplier;
			}
		}
		return num;
	}
}

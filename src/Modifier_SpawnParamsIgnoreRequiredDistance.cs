/// <summary>
/// Reports whether any entry in Instances has exactly the given category; with no instances the
/// answer is false.
/// </summary>
public class Modifier_SpawnParamsIgnoreRequiredDistance : Modifier_List<Modifier_SpawnParamsIgnoreRequiredDistance>
{
	public string category;

	public static bool Test(string category)
	{
		for (int i = 0; i < Instances.Count; i++)
		{
			Modifier_SpawnParamsIgnoreRequiredDistance modifier_SpawnParamsIgnoreRequiredDistance = Instances[i];
			if (modifier_SpawnParamsIgnoreRequiredDistance.category == category)
			{
				return true;
			}
		}
		return false;
	}
}

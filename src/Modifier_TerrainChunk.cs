/// <summary>
/// Registers itself with the Terrain singleton when enabled and unregisters when disabled, exposing
/// chunk categories and settings as fields.
/// </summary>
public class Modifier_TerrainChunk : Modifier
{
	public string[] chunkCategories;

	public bool ignoreRequiredDistance;

	public float occurancesMultiplier = 1f;

	protected override void OnEnable()
	{
		Singleton<Terrain>.Instance.AddModifier(this);
	}

	protected override void OnDisable()
	{
		Singleton<Terrain>.Instance.RemoveModifier(this);
	}
}

/// <summary>
/// Counts each time PlayerManager reports an added player that is a Player_Tumble; the replaced
/// player is ignored.
/// </summary>
public class Challenge_Tumble : Challenge_Count
{
	private void OnPlayerAdded(Player player, Player oldPlayer)
	{
		if (player is Player_Tumble)
		{
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		PlayerManager.PlayerAdded += OnPlayerAdded;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		PlayerManager.PlayerAdded -= OnPlayerAdded;
	}
}

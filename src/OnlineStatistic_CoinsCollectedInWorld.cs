/// <summary>
/// Adds the coin count of each Mission.CoinsCommitted event to the statistic, but only while it is
/// loaded.
/// </summary>
public class OnlineStatistic_CoinsCollectedInWorld : OnlineStatistic
{
    public override void DoLoad()
    {
        Mission.CoinsCommitted += OnCoinsCommitted;
    }

    public override void DoUnload()
    {
        Mission.CoinsCommitted -= OnCoinsCommitted;
    }

    private void OnCoinsCommitted(int count)
    {
        HandleIncremented(count);
    }
}

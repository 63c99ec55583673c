/// <summary>
/// Sums the coins spent on items: each SaveGameManager.ItemBought event adds that item's cost and
/// ignores its name.
/// </summary>
public class OnlineStatistic_CoinsSpentOnItems : OnlineStatistic
{
    public override void DoLoad()
    {
        SaveGameManager.ItemBought += OnItemBought;
    }

    public override void DoUnload()
    {
        SaveGameManager.ItemBought -= OnItemBought;
    }

    private void OnItemBought(string itemName, int cost)
    {
        HandleIncremented(cost);
    }
}

/*
 * Reports each coin pack purchase by adding the purchased count, listening to
 * Item_CoinPack.CoinsPurchased between DoLoad and DoUnload.
 */
using UnityEngine;

public class OnlineStatistic_CoinsPurchased : OnlineStatistic
{
    public override void DoLoad()
    {
        Item_CoinPack.CoinsPurchased += OnCoinsPurchased;
    }

    public override void DoUnload()
    {
        Item_CoinPack.CoinsPurchased -= OnCoinsPurchased;
    }

    private void OnCoinsPurchased(int count)
    {
        HandleIncremented(count);
    }
}

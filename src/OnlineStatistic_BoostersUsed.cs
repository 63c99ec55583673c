/*
 * Counts booster uses, adding one for each Item_Booster.Used event while loaded and detaching the
 * handler on unload.
 */
using UnityEngine;

public class OnlineStatistic_BoostersUsed : OnlineStatistic
{
    public override void DoLoad()
    {
        Item_Booster.Used += OnBoosterUsed;
    }

    public override void DoUnload()
    {
        Item_Booster.Used -= OnBoosterUsed;
    }

    private void OnBoosterUsed(Item_Booster booster)
    {
        HandleIncremented(1);
    }
}

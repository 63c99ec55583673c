/*
 * Counts easter eggs collected, whether in a level or through the map button. Both events share
 * one handler, and each adds one.
 */
using UnityEngine;

public class OnlineStatistic_EasterEggsCollected : OnlineStatistic
{
    public override void DoLoad()
    {
        Collectable_EasterEgg.EasterEggCollected += OnEasterEggCollected;

        GUIButton_MapEasterEgg.Collected += OnEasterEggCollected;
    }

    public override void DoUnload()
    {
        Collectable_EasterEgg.EasterEggCollected -= OnEasterEggCollected;

        GUIButton_MapEasterEgg.Collected -= OnEasterEggCollected;
    }

    private void OnEasterEggCollected()
    {
        HandleIncremented(1);
    }
}

using UnityEngine;

/// <summary>
/// Offer screen lets the user watch an ad without showing the offer screen in between
/// </summary>
public class GUIScreen_HubOffer : GUIScreen
{
    [Header("Offer")]
    public float offerFinishedCloseDelay = 0.5f;
    private string m_zoneId;
    private float m_offerFinishedCloseTimer;

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        return GUIScreen.Get<GUIScreen_HubShop>().UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
    }

    /// <summary>
    /// Stores the zone before transitioning, because OnOpened reads it to show the ad.
    /// </summary>
    public void ShowForZone(string zoneId)
    {
        m_zoneId = zoneId;
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(this, "shop", false, false);
    }

    public override bool OnBack()
    {
        // No back button or Android 'back' press
        return false;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        // Zero means idle; only a positive value counts down.
        m_offerFinishedCloseTimer = 0;
    }

    public override void OnOpened()
    {
        base.OnOpened();

        AdManager.ShowAd(m_zoneId, AdType.Offer, OnShowOfferFinished);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // When offer completed shown/not shown, firstly wait for closing delay time, then transition to the parent screen (usually the currency screen)
        if (m_offerFinishedCloseTimer > 0)
        {
            // Unscaled time keeps the countdown running even if game time is paused or scaled.
            m_offerFinishedCloseTimer -= Time.unscaledDeltaTime;

            if (AdManager.HasPendingRewards())
            {
                GUIScreen.Get<GUIScreen_HubGift>().ShowPendingAdRewards(true);
            }
            else if (m_offerFinishedCloseTimer <= 0)
            {
                GUIScreenManager.PopScreen();
            }
        }
    }

    void OnShowOfferFinished(bool shown)
    {
        // Set whether or not the ad was shown, so the screen always closes.
        m_offerFinishedCloseTimer = offerFinishedCloseDelay;
    }
}

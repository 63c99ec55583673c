/*
 * A popup shown when the player lacks coins or tokens. ShowCoinOrToken opens it, stores optional
 * buy and cancel callbacks and sets the buy label. It also decides whether a rewarded-video button
 * appears and moves the buy and cancel buttons to suit. Awake routes all three buttons to
 * OnButtonClicked and records the button positions that these layouts are offset from. The handler
 * runs the buy path, starts a video or runs the cancel callback, and then always hides the popup.
 */
using UnityEngine;

public class GUIPiece_HubGetCoins : GUIPiece
{
	public Sound[] showSounds;
	public GUIButton buyButton;
	public Item_CoinPack coinPack;
    public UILabel TokenLabel;

    public GUIButton earnButton;
	public GUIButton cancelButton;
    public UILabel BuyLabel;

    private Vector3 m_getCoinsBuyButtonInitialPos;
	public float buyButtonEarnOffsetX = 264.0f;
	private Vector3 m_getCoinsCancelButtonInitialPos;
	public float cancelButtonEarnOffsetX = -420.0f;
	private bool m_isToken;

	private const string OfferZoneId = "offer_shop";

    private bool showAd;
    private System.Action cancelClick;
    private System.Action buyClick;
    private void OnEarnCoinsButtonClicked(GUIButton button)
	{
		GUIScreen.Get<GUIScreen_HubOffer>().ShowForZone(OfferZoneId);
	}
	
	private void OnButtonClicked(GUIButton obj)
	{
        // Ignores clicks that arrive while the popup is not showing, such as after it has already
        // been hidden.
        if (IsShowing == false)
        {
            return;
        }
        if (obj == buyButton)
        {
            // A caller-supplied buy action replaces the default jump to the shop entirely.
            if (buyClick != null)
            {
                buyClick();
            }
            else
            {
                GUIScreen.Get<GUIScreen_HubShop>().SetPruductTabs(true);
                // Closes the video piece, if it is open, before jumping to the shop.
                if (GUIPiece.Get<GUIPiece_Yodo1Video>().IsShowing)
                {
                    GUIPiece.Get<GUIPiece_Yodo1Video>().Hide();
                }
                // Picks a fixed shop item and analytics event depending on whether the popup was
                // opened for tokens.
                if (m_isToken)
                {
                    GUIScreen_HubShop.GoToItem("Item_Product_TokenPack1");
                    Yodo1DataAnalytics.TrackDplusEvent("CLICK_JUMP_LACK_TOKEN");
                }
                else
                {
                    GUIScreen_HubShop.GoToItem("Item_Product_CoinPack2");
                    Yodo1DataAnalytics.TrackDplusEvent("CLICK_JUMP_LACK_COIN");
                }
            }
        }
        else if(obj == earnButton)
		{
            Yodo1SDKManager.ShowAdVideo(Yodo1SDKManager.VideoStatus.FREETOKEN);
		}
		else if (obj == cancelButton)
		{
            if (cancelClick != null)
            {
                cancelClick();
            }
		}
        // Every click path, including the video and cancel paths, closes the popup.
        Hide();
	}

	protected override void OnShowing()
	{
		base.OnShowing();
	}

    public void ShowCoinOrToken(bool isToken = false, System.Action buyAction = null, System.Action cancelAction = null)
    {
        Show(string.Empty);
        // Both callbacks are overwritten on every call, so passing null clears any left from an
        // earlier showing.
        cancelClick = cancelAction;
        buyClick = buyAction;
        // The video option is offered only for tokens, and only when ads are switched on and a
        // video is available.
        showAd = isToken && Yodo1U3dAdvert.SwitchAdVideo() && Yodo1SDKManager.HasAdVideo();
        
        m_isToken = isToken;

        if (isToken)
        {
            GUIUtils.SetTerm(BuyLabel, "BUY_TOKENS");
        }
        else
        {
            GUIUtils.SetTerm(BuyLabel, "BUY_COINS");
        }
        
        if(!showAd)
		{
			// Positions are always set from the values recorded in Awake, so repeated calls never
			// accumulate the offsets. With the defaults, the ad layout shifts buy 264 right and
			// cancel 420 left.
			buyButton.transform.localPosition = m_getCoinsBuyButtonInitialPos;
            cancelButton.transform.localPosition = m_getCoinsCancelButtonInitialPos;
        }
        else
		{
            ResetAd();
			
			buyButton.transform.localPosition = m_getCoinsBuyButtonInitialPos + new Vector3(buyButtonEarnOffsetX, 0.0f);
			cancelButton.transform.localPosition = m_getCoinsCancelButtonInitialPos + new Vector3(cancelButtonEarnOffsetX, 0.0f);
		}

		earnButton.gameObject.SetActive(showAd);
		
		UICamera.selectedObject = buyButton.gameObject;
		
		SoundManager.Instance.PlayRandomSound(showSounds, SoundGroup.UI);	
	}

    private void ResetAd()
    {
        // A countdown text is shown only if a video has already been watched and the wait interval
        // is positive. Otherwise the label shows the earn term directly.
        if (Yodo1SDKManager.instance.GetVideoWatchedCount() > 0)
        {
            int seconds = Yodo1SDKManager.instance.videoTimeInterval;
            if (seconds > 0)
            {
                TokenLabel.text = Yodo1SDKManager.instance.GetformatTime(seconds);
                // The callback puts the earn term back on the label once the timed update
                // finishes.
                Yodo1SDKManager.instance.GetformatTime(TokenLabel, seconds, () => { GUIUtils.SetTerm(TokenLabel, "EARN_COINS"); });
            }
            else
            {
                GUIUtils.SetTerm(TokenLabel, "EARN_COINS");
            }
        }
        else
        {
            GUIUtils.SetTerm(TokenLabel, "EARN_COINS");
        }
    }

    protected override void Awake()
	{
		base.Awake();

		earnButton.Clicked += OnButtonClicked;
		buyButton.Clicked += OnButtonClicked;
		cancelButton.Clicked += OnButtonClicked;

		// Recorded before any ShowCoinOrToken call moves the buttons, so these stay the base
		// layout.
		m_getCoinsBuyButtonInitialPos = buyButton.transform.localPosition;
		m_getCoinsCancelButtonInitialPos = cancelButton.transform.localPosition;
	}
}

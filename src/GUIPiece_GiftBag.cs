/*
 * Shows a purchasable gift-bag panel and runs its in-app purchase. Init sets the background,
 * layout and product id for the chosen type and records that type. The buy button, or a
 * Yodo1AndroidPay view where third-party pay is supported, leads to PurchaseProduct, which
 * subscribes to StoreManager's result events and starts the purchase. Whichever result handler
 * fires removes both subscriptions and clears the pending flag. On success, the recorded type
 * picks the handler that updates GUIPiece_GiftBagButton's bar, saves progress and logs analytics.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIPiece_GiftBag : GUIPiece
{
    /// <summary>
    /// Values double as keys of the buttons in GUIPiece_GiftBagButton; this panel only lays out and
    /// sells QGiftBag and DayGiftBag.
    /// </summary>
    public enum GiftType
    {
        videoAd,
        QGiftBag,
        LuxuryGiftBag,
        DayGiftBag,
        SuperGiftBag
    }

    public static readonly string productIdPaid_QGiftBag = "product_fresh";
    public static readonly string productIdPaid_DayGiftBag = "product_daily_gift";

    /// <summary>
    /// Written by the last Init call; PurchaseProduct picks its analytics event from it and
    /// ProductSucceeded picks the bought-handler from it.
    /// </summary>
    private GiftType tempType;

    public UITexture bg_texture;
    public GUITransition transition;
    public GameObject buttonBuy;
    public GUIButton buttonClose;
    public GameObject androidPayObj;
    private Yodo1AndroidPay androidPay;

    /// <summary>
    /// Set only by the two texture callbacks, so for any other type it keeps what an earlier Init
    /// left.
    /// </summary>
    private string tempProductId;

    [HideInInspector]
    public bool m_hasClickBuy = false;

    protected override void Awake()
    {
        base.Awake();
        buttonClose.Clicked += ClickClose;

        // With third-party pay the prefab is instantiated under androidPayObj and the buy button
        // is hidden; otherwise an NGUI click trigger is added to the buy button at runtime and
        // routed to Click_Buy.
        if (Yodo1SDKManager.isSupportThirdPay())
        {
            androidPay = GameObject.Instantiate(Resources.Load<Yodo1AndroidPay>("Yodo1Extend/Yodo1AndroidPay1")) as Yodo1AndroidPay;
            androidPay.transform.parent = androidPayObj.transform;
            androidPay.transform.localPosition = Vector3.one;
            androidPay.Init(Yodo1AndroidPay.AndroidPayType.GIFTDAILY);
            buttonBuy.gameObject.SetActive(false);
        }
        else
        {
            UIEventTrigger buyButton = buttonBuy.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(buyButton.onClick, Click_Buy);
        }
    }

    /**
	 * @brief:fresh gift bought
	 */
    public void onFreshGiftBught()
    {
        //remove QGiftbag from spinButton bar
        GUIPiece.Get<GUIPiece_GiftBagButton>().RemoveButton(GiftType.QGiftBag);

        //add DayGiftBag
        GUIPiece.Get<GUIPiece_GiftBagButton>().AddButton(GiftType.DayGiftBag);

        //change gift have bought
        SaveGameManager.QGiftBag = true;
        // Event names join a fixed prefix, the upper-cased pay type and the screen name from
        // GetParentUI, which is empty outside the hub and title screens; saving after the flag is
        // set persists the bought state.
        string screenstr = GetParentUI();
        Yodo1SDKManager.EventWithJson("BUY_SUCCESS_QGIFTBAG" + Yodo1SDKManager.payType.ToString().ToUpper() + screenstr, string.Empty);
        SaveGameManager.Save();
        SaveGameManager.Synchronise(false);
    }

    /**
	 * @biref:day gift bought
	 */
    public void onDayGiftBught()
    {
        //remove dayGiftbag from spinButton bar
        GUIPiece.Get<GUIPiece_GiftBagButton>().RemoveButton(GiftType.DayGiftBag);
        // Stores the purchase moment as the local time's default string form.
        SaveGameManager.HasBoughtedNewPlayerGift = System.DateTime.Now.ToString();

        string screenstr = GetParentUI();
        Yodo1SDKManager.EventWithJson("BUY_SUCCESS_DAYGIFTBAG" + Yodo1SDKManager.payType.ToString().ToUpper() + screenstr, string.Empty);
        SaveGameManager.Save();
        SaveGameManager.Synchronise(false);
    }

    /**
	 * @brief:payment listener
	 */
    public void ProductSucceeded(string parm, string transactionId)
    {
        // Both subscriptions go first, so these handlers serve one purchase only; then the type
        // from Init selects the fresh or daily handler, and any other type just closes the panel.
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= this.ProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= this.ProductFailed;
        m_hasClickBuy = false;
        switch (this.tempType)
        {
            //remove this spin button
            case GiftType.QGiftBag:
                this.onFreshGiftBught();
                break;
            //remove this spin button
            case GiftType.DayGiftBag:
                this.onDayGiftBught();
                break;
            default:
                break;
        }
        Hide();
    }
    /**
	 * @brief:payment failed
	 */
    public void ProductFailed(string parm)
    {
        // tempType and tempProductId are left as they are, so tapping buy again retries the same
        // product.
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        GameTools.PopWindows("GIFT_FAIL", "GIFT_FAIL_DES", null);
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= this.ProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= this.ProductFailed;
        m_hasClickBuy = false;
    }

    /// <summary>
    /// Returning true marks the back action as handled; unlike ClickClose the background stays
    /// assigned.
    /// </summary>
    public override bool OnBack()
    {
        Hide();
        return true;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        transition.Show();
    }

    /**
	 * @brief:init UI
	 */
    public void Init(GiftType type)
    {
        // LoadTexture calls its callback before its first yield, so layout and tempProductId are
        // already set when StartCoroutine returns; other types load nothing and only update
        // tempType.
        string path = string.Empty;
        switch (type)
        {
            case GiftType.QGiftBag:
                path = "Texture/bg_QGiftBag";
                this.StartCoroutine(LoadTexture(path, this.LoadQGiftBag));
                break;
            case GiftType.DayGiftBag:
                path = "Texture/bg_DayGiftBag";
                this.StartCoroutine(LoadTexture(path, this.LoadDayGiftBag));
                break;
            default:
                break;
        }
        this.tempType = type;
    }

    /// <summary>
    /// Resources.Load is synchronous, so the texture, or null for a missing path, reaches the
    /// callback at once.
    /// </summary>
    private IEnumerator LoadTexture(string path, Action<Texture> actionEvent)
    {
        if (actionEvent != null)
        {
            actionEvent(Resources.Load(path) as Texture);
        }
        yield return new WaitForEndOfFrame();
    }

    private void LoadQGiftBag(Texture texture)
    {
        this.bg_texture.mainTexture = texture;
        this.bg_texture.width = 1240;
        this.bg_texture.height = 1104;
        this.bg_texture.transform.localPosition = new Vector3(0, 50, 0);

        tempProductId = productIdPaid_QGiftBag;
        this.buttonBuy.transform.localPosition = new Vector3(0, -660, 0);
        this.buttonClose.transform.localPosition = new Vector3(700, 350, 0);
    }

    private void LoadDayGiftBag(Texture texture)
    {
        this.bg_texture.mainTexture = texture;
        this.bg_texture.width = 1594;
        this.bg_texture.height = 826;
        this.bg_texture.transform.localPosition = new Vector3(0, -50, 0);

        tempProductId = productIdPaid_DayGiftBag;
        this.buttonBuy.transform.localPosition = new Vector3(0, -650, 0);
        this.buttonClose.transform.localPosition = new Vector3(770, 300, 0);
    }

    public void ClickClose(GUIButton button)
    {
        // Clears the background so the next Init must assign it again.
        this.bg_texture.mainTexture = null;
        Hide();
    }

    public void Click_Buy()
    {
        if (m_hasClickBuy)
        {
            return;
        }
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Show(string.Empty);
        PurchaseProduct();
    }
    /**
	 * @brief:click buy button
	 */
    public void PurchaseProduct()
    {
        // Also shows the loading overlay, so it works when called directly without Click_Buy.
        if (m_hasClickBuy)
        {
            return;
        }
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Show(string.Empty);
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += this.ProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed += this.ProductFailed;

        if (tempType == GiftType.QGiftBag)
        {
            Yodo1SDKManager.EventWithJson("BUY_QGIFTBAG" + Yodo1SDKManager.payType.ToString().ToUpper() + GetParentUI(), string.Empty);
        }
        else if (tempType == GiftType.DayGiftBag)
        {
            Yodo1SDKManager.EventWithJson("BUY_DAYGIFTBAG" + Yodo1SDKManager.payType.ToString().ToUpper() + GetParentUI(), string.Empty);
        }

        // Set before the store call so any re-entry while the purchase runs is ignored.
        m_hasClickBuy = true;
        Singleton<StoreManager>.Instance.PurchaseProduct(this.tempProductId,false,string.Empty);//go to pay
    }

    private string GetParentUI()
    {
        // Uses the screen stored on the button bar by ShowAdvideoButton; hub and title screens
        // give their class name, any other screen or none gives an empty string.
        GUIScreen screenUI = GUIPiece.Get<GUIPiece_GiftBagButton>().GetParentUI<GUIScreen>();
        string screenstr = string.Empty;
        if (screenUI is GUIScreen_Hub)
        {
            screenstr = "GUIScreen_Hub";
        }
        else if (screenUI is GUIScreen_Title)
        {
            screenstr = "GUIScreen_Title";
        }
        return screenstr;
    }
}

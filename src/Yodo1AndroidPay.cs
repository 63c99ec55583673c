/*
 * Presents a message pay button and an other pay button, and routes a click to the purchase flow
 * of the view type passed to Init. Init records that view type, fills the discount label, and
 * either wires the click handlers or greys the buttons out when the map gift is already bought. A
 * click stores the chosen method in the static Yodo1SDKManager.payType before dispatching on the
 * stored view type.
 */
using UnityEngine;

public class Yodo1AndroidPay : MonoBehaviour
{
    public UISprite icon;
    public GUIButton messagePay;
    public GUIButton otherPay;

    Yodo1SDKManager.PayType payType;

    public UILabel discount;

    public UILabel messagePayLabel;
    public UILabel otherPayLabel;

    public enum AndroidPayType
    {
        SHOP,//shop商店
        GIFTRICH,//富人礼包
        GIFTDAILY,//每日礼包
        GIFTMAP,//地图礼包
        GIFTMAP2,//地图礼包2
        MAINMISSION,//一元任务
        RELIVE//复活
    }

    AndroidPayType _viewName;

    public void Init(AndroidPayType name)
    {
        _viewName = name;
        SetDisCountLabel(name);

        string table = Yodo1SDKManager.ShowThirdDiscount();
        
        // Example: a discount value of "8" is put in front of the existing label text. An empty
        // value or a value of zero or less clears the label instead. A non-empty value that is not
        // an integer makes int.Parse throw.
        if (!string.IsNullOrEmpty(table) && int.Parse(table) > 0)
        {
            string temp = discount.text.ToString();
            discount.text = table + temp;
        }
        else
        {
            discount.text = string.Empty;
            icon.gameObject.SetActive(false);
        }

        if (name == AndroidPayType.GIFTMAP)
        {
            // A stored value of exactly 1 marks this map gift as bought. GIFTMAP2 checks its own
            // key the same way.
            bool gift48Purchase = (SaveGameManager.GetMapGiftArr("gift48Purchase") == 1) ? true : false;
            if (gift48Purchase)
            {
                SetPayDisibled();
            }
            else
            {
                SetDelegate();
            }
        }
        else if (name == AndroidPayType.GIFTMAP2)
        {
            bool gift52Purchase = (SaveGameManager.GetMapGiftArr("gift52Purchase") == 1) ? true : false;
            if (gift52Purchase)
            {
                SetPayDisibled();
            }
            else
            {
                SetDelegate();
            }
        }
        else
        {
            SetDelegate();
        }
    }

    void SetDelegate()
    {
        // AddComponent adds a new trigger on each call. RemoveDelegate later finds one with
        // GetComponent.
        UIEventTrigger trigger = messagePay.gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(trigger.onClick, new EventDelegate.Callback(MessageDelegate));

        UIEventTrigger trigger2 = otherPay.gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(trigger2.onClick, new EventDelegate.Callback(OtherDelegate));
    }

    public void RemoveDelegate()
    {
        UIEventTrigger trigger = messagePay.gameObject.GetComponent<UIEventTrigger>();
        EventDelegate.Remove(trigger.onClick, new EventDelegate.Callback(MessageDelegate));

        UIEventTrigger trigger2 = otherPay.gameObject.GetComponent<UIEventTrigger>();
        EventDelegate.Remove(trigger2.onClick, new EventDelegate.Callback(OtherDelegate));

        SetPayDisibled();
    }

    /// <summary>
    /// The type argument is ignored. Because Init calls this first, the icon is hidden on both
    /// discount branches.
    /// </summary>
    public void SetDisCountLabel(AndroidPayType type)
    {
        otherPayLabel.text = "其他支付";
        icon.gameObject.SetActive(false);
    }

    public void SetPayTypeHide(Yodo1SDKManager.PayType type)
    {
        // Amigo hides the message button and Other hides the other button; any other type shows
        // both.
        messagePay.gameObject.SetActive((int)type == (int)Yodo1SDKManager.PayType.Amigo ? false : true);
        otherPay.gameObject.SetActive(type == Yodo1SDKManager.PayType.Other ? false : true);
    }

    /// <summary>
    /// Greys both buttons and the icon with the SDK's dark colour and disables both buttons.
    /// </summary>
    public void SetPayDisibled()
    {
        messagePay.sprite.color = Yodo1SDKManager.instance.darkColor;
        messagePay.IsDisabled = true;
        otherPay.sprite.color = Yodo1SDKManager.instance.darkColor;
        otherPay.IsDisabled = true;
        icon.color = Yodo1SDKManager.instance.darkColor;
    }

    public void MessageDelegate()
    {
        Yodo1SDKManager.payType = Yodo1SDKManager.PayType.Message;
        ButtonClickAction((int)Yodo1SDKManager.PayType.Message);
    }

    public void OtherDelegate()
    {
        Yodo1SDKManager.payType = Yodo1SDKManager.PayType.Other;
        ButtonClickAction((int)Yodo1SDKManager.PayType.Other);
    }

    public Yodo1SDKManager.PayType GetPayType()
    {
        // Returns this component's own field, not the static Yodo1SDKManager.payType that the
        // click handlers set.
        return payType;
    }

    void ButtonClickAction(int type)
    {
        // GIFTRICH and MAINMISSION do nothing, and GIFTMAP and GIFTMAP2 have no case. Clicks from
        // those views only record the pay type.
        switch (_viewName)
        {
            case AndroidPayType.SHOP:
                GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.OnBuyProductClick();
                break;
            case AndroidPayType.GIFTDAILY:                

                GUIPiece.Get<GUIPiece_GiftBag>().PurchaseProduct();

                break;
            case AndroidPayType.GIFTRICH:
                break;
            case AndroidPayType.MAINMISSION:
                break;
            case AndroidPayType.RELIVE:
                GUIScreen.Get<GUIScreen_GameDead>().OnAndroidReliveButtonClick(null);
                break;
        }
		
    }
}

/*
 * Drives a title-screen button that either opens a gift bag or, for the video ad type, shows a
 * reward count or a countdown to the next ad. Setting Type names the object and picks the layout.
 * The video ad layout starts ResetAdWatch, which reschedules itself through the SDK timer until
 * the interval runs out. OnClick forwards to whichever callbacks are assigned.
 */
using UnityEngine;

public class Title_Button : GUIButton
{
    public GameObject Contain;

    public UILabel iconName;
    public UISprite icon;

    public UISprite videoIcon;

    public GameObject headIcon;

    public GameObject videoAdContain;

    public UILabel TokenCountlabel;
    public UISprite TokenSprite;

    public UILabel Timerlabel;

    public UILabel namelabel;
    GUIPiece_GiftBag.GiftType type;
    public GUIPiece_GiftBag.GiftType  Type
    {
        set
        {
            type = value;
            // Object names such as "button_videoAd" come from the enum's ToString.
            name = "button_" + type;
            if (type == GUIPiece_GiftBag.GiftType.videoAd)
            {
                
                Contain.SetActive(false);
                videoAdContain.SetActive(true);
                TokenSprite.spriteName = "gui_icon_coin";
                // Each colour channel is a byte value divided by 255 to fit Unity's 0–1 range.
                TokenCountlabel.color=new Color(244.0f/255,210.0f/255,63.0f/255,1);
                TokenCountlabel.effectColor= new Color(109.0f/255,74/255.0f,11.0f/255,1);
                ResetAdWatch();
            }
            else
            {
                string term = "Gift_" + type;
                icon.spriteName = "icon_giftbag_" + type;
                GUIUtils.SetTerm(iconName, term);
            }
        }
        get
        {
            return type;
        }
    }


    public void Init(string str)
    {
        name = str + "_Button";
        string term = "title_" + str;
        // Example: "shop" gives the term "TITLE_SHOP" and the sprite "icon_shop".
        GUIUtils.SetTerm(iconName, term.ToUpper());
        icon.spriteName = "icon_" + str;
    }

    public System.Action action;
    public System.Action<GUIPiece_GiftBag.GiftType> actionIndexEvent;
    public void OnClick()
    {
        // If both callbacks are set, both fire, and action runs first.
        if(action!=null)
            action();

        if(actionIndexEvent!=null)
            actionIndexEvent(Type);
    }

    string SetIcon(string str, bool lbl)
    {
        string result = string.Empty;
        result = "icon_" + str;

        return result;
    }

    public bool ResetAdWatch()
    {
       
        // Returns true only while a countdown is running. When no video has been watched yet, or
        // the interval is not positive, the ad reward count is shown instead.
        if (Yodo1SDKManager.instance.GetVideoWatchedCount() > 0)
        {
            if (Yodo1SDKManager.instance.videoTimeInterval > 0)
            {
                ReSetLabel(false, Yodo1SDKManager.instance.GetformatTime(Yodo1SDKManager.instance.videoTimeInterval));
                // The completion callback re-enters this method, so the countdown restarts until
                // videoTimeInterval is no longer positive.
                Yodo1SDKManager.instance.GetformatTime(Timerlabel, Yodo1SDKManager.instance.videoTimeInterval, () =>
                {
                    ResetAdWatch();
                   
                });
                return true;
            }
            else
            {
                ReSetLabel(true, Yodo1SDKManager.instance.AdRewardCount() + "");
                return false;
            }

        }
        else
        {
            ReSetLabel(true, Yodo1SDKManager.instance.AdRewardCount() + "");
            return false;
        }
    }
    void ReSetLabel(bool act, string str)
    {
        // Writes to the videoAd button held by the gift bag piece when that button exists, and
        // otherwise to this button's own labels. Without the piece nothing changes.
        GUIPiece_GiftBagButton piece = GUIPiece.Get<GUIPiece_GiftBagButton>();
        if (piece==null) return;

         Title_Button button=piece.GetButton(GUIPiece_GiftBag.GiftType.videoAd);
        

        if(button!=null&&button.transform!=null)
        {
            button.namelabel.gameObject.SetActive(act);
            button.TokenCountlabel.gameObject.SetActive(act);
            button.Timerlabel.gameObject.SetActive(!act);
            button.TokenSprite.spriteName = "gui_icon_coin";
            button.TokenCountlabel.color = new Color(244.0f / 255, 210.0f / 255, 63.0f / 255, 1);
            if (act)
            {
                button.TokenCountlabel.text = str;
                
            }
            else
            {
                button.Timerlabel.text = str;
            }
        }
        else
        {
            namelabel.gameObject.SetActive(act);
            TokenCountlabel.gameObject.SetActive(act);
            Timerlabel.gameObject.SetActive(!act);

            if (act)
            {
                TokenCountlabel.text = str;
            }
            else
            {
                Timerlabel.text = str;
            }
        }

    }

   
}

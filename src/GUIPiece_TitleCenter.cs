/*
 * Builds a row of title buttons from a name-to-Action dictionary. ClearTarget destroys the
 * previous buttons, or creates the collections on first use. AddActions and AddUMengConfig
 * register entries depending on platform checks, and InitCenterButton makes one TitleButton clone
 * per entry and centers the row through the GUITransition positions. Start is overridden with an
 * empty body, so the base Start does not run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIPiece_TitleCenter : GUIPiece
{
    /// <summary>
    /// Keys are passed to Title_Button.Init. Each key may be added only once between clears,
    /// because Dictionary.Add throws on a repeated key.
    /// </summary>
    Dictionary<string, Action> centerButtonActions;
    List<Title_Button> centernButtons;
    public GameObject TitleButton;
    /// <summary>
    /// Horizontal spacing between buttons, in local units.
    /// </summary>
    int wide = 200;
    float height = -480;

    protected override void Start()
    {

    }

    private void InitCenterButton()
    {
        int i = 0;
        foreach (var y in centerButtonActions)
        {
            GameObject g = TransformUtils.Instantiate(TitleButton, base.transform);
            // The i-th entry is placed at x = i * 200, in dictionary enumeration order.
            g.transform.localPosition = new Vector3(i * wide, 0f);
            g.transform.localScale = Vector3.one;
            g.layer = LayerMask.NameToLayer("NGUI");

            Title_Button t = g.GetComponent<Title_Button>();
            t.Init(y.Key);
            t.action = y.Value;
            centernButtons.Add(t);
            i++;
        }
        //准备偏移位置
        Decimal ii = (Decimal)i / new Decimal(2);
        base.transform.GetComponent<GUITransition>().showPos = new Vector3(-(float)ii * wide + 70, -565f, 0);
        base.transform.GetComponent<GUITransition>().hidePos = new Vector3(-(float)ii * wide + 70, -1000f, 0);
    }

    private void ClearTarget()
    {
        // First call: creates both collections and returns, since there is nothing to destroy.
        if (centernButtons == null)
        {
            centernButtons = new List<Title_Button>();
            centerButtonActions = new Dictionary<string, Action>();
            return;
        }
        for (int i = 0; i < centernButtons.Count; i++)
        {
            // Skips entries whose objects were already destroyed, because those compare equal to
            // null.
            if (centernButtons[i] != null)
                NGUITools.Destroy(centernButtons[i].gameObject);
        }
        centernButtons.Clear();
        centerButtonActions.Clear();
    }

    private void AddActions()
    {
        centerButtonActions.Add("exit", () =>
        {
            Yodo1SDKManager.instance.ShowExitGame();
        });
        centerButtonActions.Add("about", () =>
        {
            GUIPiece_Yodo1Help.Yodo1HelpType type = GUIPiece_Yodo1Help.Yodo1HelpType.Normal;
            //如果是天翼渠道，则显示特殊的"关于"界面
            if (Yodo1U3dUtils.GetPublishChannelCode().Equals("CT"))
            {
                // Any other channel code keeps the Normal help type.
                type = GUIPiece_Yodo1Help.Yodo1HelpType.Special;
            }
            GUIPiece.Get<GUIPiece_Yodo1Help>().Init(type);
            GUIPiece.Get<GUIPiece_Yodo1Help>().Show();
        });
        // These entries are added only when the SDK checks report support.
        if (Yodo1SDKManager.isShowMoreGame())
        {
            centerButtonActions.Add("moregame_android", () =>
            {
                Yodo1SDKManager.ShowMoreGame();
            });
        }
        if (Yodo1SDKManager.isSupportKT())
        {
            centerButtonActions.Add("community", () =>
            {
                KTManager.ShowKT();
                Yodo1SDKManager.EventWithJson("PRESS_KTPLAY",string.Empty);
            });
        }
        centerButtonActions.Add("shop", () =>
        {
            Yodo1SDKManager.EventWithJson("SHOW_SHOP", "UI");
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop");
            Yodo1SDKManager.EventWithSwitchScreenAndType("CLICK_SHOP", Yodo1SDKManager.EventKind.NONE, "GUIScreen_Hub");
        });
        centerButtonActions.Add("versus", () =>
        {
            Yodo1SDKManager.EventWithJson("TITLECENTER", "VERSUS");
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus");
            Yodo1SDKManager.EventWithSwitchScreenAndType("CLICK_PVP", Yodo1SDKManager.EventKind.NONE, "GUIScreen_Hub");
        });
    }

    private void AddUMengConfig()
    {
        // Entries here depend on online config switches rather than the SDK checks.
        if (UmengOnlineConfig.GetSwitchByKey("Yodo1SDK_KTPlay"))
        {
            centerButtonActions.Add("community", () =>
            {
                KTManager.ShowKT();
            });
        }

        if (UmengOnlineConfig.GetSwitchByKey("Yodo1SDK_GMG"))
        {
            centerButtonActions.Add("more", () =>
            {
                Yodo1SDKManager.ShowMoreGame();
            });
        }
    }

    protected override void OnShowing()
    {
        base.OnShowing();
    }
}

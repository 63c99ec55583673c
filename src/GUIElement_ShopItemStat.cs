using UnityEngine;

/// <summary>
/// Icon which displays the state of the item.
/// Wing: +Fly, -Flap
/// Jetpack: +Fly, -Glide
/// </summary>
public class GUIElement_ShopItemStat :GUIElement_Base 
{
    public UISprite iconSprite;
    public UILabel descriptionLabel;
    public GUILabelTheme positiveLabelTheme;
    public GUILabelTheme negativeLabelTheme;
    public string positiveIconSpriteName = "gui_icon_tick";
    public string negativeIconSpriteName = "gui_icon_cross";
}

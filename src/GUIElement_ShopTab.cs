using UnityEngine;

/// <summary>
/// Selector button used to switch types.
/// </summary>
public class GUIElement_ShopTab :GUIElement_Base
{
    public UISprite iconSprite;
    public GUIButton button;
    public UISprite hotSprite;

    /// <summary>
    /// Write-only; the selected state lives on the button.
    /// </summary>
    public bool IsSelected {
        set {
            button.IsSelected = value;
        }
    }
}

using UnityEngine;

public class GUIElement_UnlockMissionItem : GUIElement_Base
{
    public UISprite icon;
    public UILabel name;

    private Item m_Item;

    public Item item
    {
		get {return m_Item;}
        set 
        {
            m_Item = value;

            // Icon sprite names are the item's icon name with "_circle" appended; the value is
            // dereferenced, so null is not accepted.
            icon.spriteName = value.iconName + "_circle";
            
			string itemName = GUIUtils.GetTermTranslation(value.DisplayName);
			string itemUnlockMapString = GUIUtils.GetTermTranslation("UNLUCK_MAP_MISSION");

			// The translated format string is expected to hold {0} for the item's name.
			name.text = string.Format(itemUnlockMapString,itemName);
        }
    }

}

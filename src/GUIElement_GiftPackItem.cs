/*
 * Fills an icon and caption for a gift pack entry. Coin and token packs use fixed sprites with the
 * translated category plus "x" and the count, such as "x500". Missions use their location circle
 * icon from the alternate atlas. Other items use their own icon, and a count of 0 leaves off the
 * suffix.
 */
using UnityEngine;

public class GUIElement_GiftPackItem : GUIElement_Base
{
	public UISprite icon;
	public UILabel name;
	public UIAtlas atlas;
	
	public void Init(Item item, int count = 0)
	{
		if (item is Item_CoinPack)
		{
			icon.spriteName = "gui_item_coin";
			name.text = GUIUtils.GetTermTranslation("ITEM_CATEGORY_COINS") + "x" + count;
			// Scale is reset to one only for coin and token packs; the other branches leave it as
			// it was.
			icon.transform.localScale = Vector3.one;
		}
		else if (item is Item_TokenPack)
		{
			icon.spriteName = "gui_item_token";
			name.text = GUIUtils.GetTermTranslation("ITEM_CATEGORY_TOKENS") + "x" + count;
			icon.transform.localScale = Vector3.one;
		}
		else
		{
			if (item is Mission)
			{
				icon.atlas = atlas;
				icon.spriteName = GameTools.GetLocationCircleIcon(item);
			}
			else
			{
				icon.spriteName = item.iconName;
			}
			
			name.text = count == 0 ? GUIUtils.GetTermTranslation(item.DisplayName) : GUIUtils.GetTermTranslation(item.DisplayName) + "x" + count;
		}
	}
}

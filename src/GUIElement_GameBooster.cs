/*
 * A booster button row: the booster's icon and how many the player holds.
 */
using UnityEngine;

public class GUIElement_GameBooster : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;
	public UILabel countLabel;

	private Item_Booster m_boosterItem;

	public Item_Booster BoosterItem
	{
		get { return m_boosterItem; }
		set
		{
			m_boosterItem = value;
			iconSprite.spriteName = value.IconName;
			countLabel.text = value.CurrentCount.ToString();
		}
	}
}

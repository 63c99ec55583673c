/*
 * Fills a hub item tile when Item is assigned: icon, localized name and a star widget from the
 * referenced prefab. The button theme follows the item's state, with equipped taking priority over
 * unlocked and unlocked over locked, and the locked widget shows only in the locked case. A
 * mission counts as equipped when it is the current main mission, while other items ask
 * ItemManager. A null item is stored and the display left unchanged.
 */
using UnityEngine;

public class GUIElement_HubItemProgress : GUIElement_Base
{
	public GUIButton button;
	public GUIButtonTheme normalButtonTheme;
	public GUIButtonTheme lockedButtonTheme;
	public GUIButtonTheme equippedButtonTheme;
	
	public UISprite iconSprite;
	public UILabel nameLabel;
		
	public PrefabReference starRef;
	public UIWidget equipppedWidget;
	public UIWidget lockedWidget;

	private Item m_item;
	
	public Item Item
	{
		get { return m_item;}		
		set 
		{
			m_item = value;
			
			if (m_item)
			{
				bool equipped = false;

				if (m_item is Mission)
				{
					equipped = MissionManager.Instance.CurrentMainMission == m_item;
				}
				else
				{
					equipped = ItemManager.Instance.IsItemEquipped(m_item);
				}

				iconSprite.spriteName = m_item.IconName;
				nameLabel.SetTerm(m_item.DisplayName);

				starRef.GetInstance<GUIElement_CommonStar>().Setup(m_item);
				equipppedWidget.enabled = equipped;

				// Equipped wins over the lock state, so an equipped item never shows the locked
				// widget.
				if (equipped)
				{
					button.Theme = equippedButtonTheme;
					lockedWidget.enabled = false;
				}
				else if (m_item.Unlocked)
				{
					button.Theme = normalButtonTheme;
					lockedWidget.enabled = false;
				}
				else
				{
					button.Theme = lockedButtonTheme;
					lockedWidget.enabled = true;
				}
			}
		}
	}
}

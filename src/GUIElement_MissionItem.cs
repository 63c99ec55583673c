/*
 * Shows a mission item: setting item uses its iconName with "circle" appended as the sprite and
 * sets its localised name.
 */
using UnityEngine;

public class GUIElement_MissionItem : GUIElement_Base
{
	public UISprite icon;
	public UILabel name;

	private Item m_item = null;
	public Item item
	{
		get { return m_item; }
		set
		{ 
			m_item = value;
			icon.spriteName = m_item.iconName + "circle";
			GUIUtils.SetTerm(name, item.DisplayName);
		}
	}
}

/*
 * Shows one account's icon, copying the account's iconName into the sprite whenever Account is
 * set.
 */
using UnityEngine;

public class GUIElement_HubFriendsPlayerAccount : GUIElement_Base
{
	public UISprite sprite;

	private OnlineAccount m_account;

	public OnlineAccount Account
	{
		get { return m_account; }
		set
		{
			m_account = value;
			sprite.spriteName = m_account.iconName;
		}
	}
}

/*
 * Shows one online account's icon and name in the hub. Linked accounts show at full opacity with
 * their name and an enabled button. Unlinked accounts are dimmed to accountSpriteDisabledOpacity,
 * show the disconnectedNameText term, and have the button disabled.
 */
using UnityEngine;

public class GUIElement_HubAccountPlayerName : GUIElement_Base 
{
	public UISprite accountSprite;
	public float accountSpriteDisabledOpacity;
	public UILabel playerName;
	public GUIButton button;

	private OnlineAccount m_account;

	/// <summary>
	/// Used as a localization term through SetTerm rather than as literal text.
	/// </summary>
	public string disconnectedNameText = "NOT_CONNECTED";

	public OnlineAccount Account { get { return m_account; } }

	public bool IsAccountNameValid
	{
		get
		{
			return m_account.IsLinked;
		}
	}

	public bool IsSelected
	{
		get
		{
			return button.IsSelected;
		}
		set
		{
			button.IsSelected = value;
		}
	}
	
	public void Setup(OnlineAccount account)
	{
		m_account = account;
		accountSprite.spriteName = m_account.iconName;

		if (IsAccountNameValid)
		{
			accountSprite.alpha = 1f;
			playerName.text = m_account.AccountName;

			button.IsDisabled = false;
		}
		else
		{
			accountSprite.alpha = accountSpriteDisabledOpacity;
			playerName.SetTerm(disconnectedNameText);

			button.IsDisabled = true;
		}
	}
}

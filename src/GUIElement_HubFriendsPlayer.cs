/*
 * Shows one friend in the hub friends list. Setup fills the avatar, name, rank, star and medal
 * counts, and a row of icons for the player's online accounts. The local player gets its own theme
 * and a button that cannot toggle. IsSelected swaps the stats panel for the selected panel, and
 * CompareTo defers to OnlinePlayer so that sorted rows follow the players' order.
 */
using UnityEngine;

public class GUIElement_HubFriendsPlayer : GUIElement_Base, System.IComparable<GUIElement_HubFriendsPlayer>
{
	public GUIButton selectToggleButton;
	public GUIButtonTheme normalSelectToggleButtonTheme;
	public GUIButtonTheme localSelectToggleButtonTheme;
	public GUIButton removeButton;

	public UISprite iconSprite;
	public UILabel playerNameLabel;
	public Color normalPlayerNameColour = Color.white;
	public Color localPlayerNameColour = Color.yellow;

	public GUITransition statsTransition;
	public UILabel rankLabel;
	public UILabel starCountLabel;
	public UILabel goldMedalCountLabel;
	public UILabel silverMedalCountLabel;
	public UILabel bronzeMedalCountLabel;

	public GUITransition selectedTransition;
	public GameObject accountsObject;
	public GUIElementList accountList;
	public UILabel accountsConnectedByLabel;

	private OnlinePlayer m_player;

	public OnlinePlayer Player { get { return m_player; } }

	public bool IsLocalPlayer { get; private set; }

	public bool IsSelected
	{
		get
		{
			return selectedTransition.IsShowing;
		}

		set
		{
			selectedTransition.SetVisible(value);
			statsTransition.SetVisible(!value);
		}
	}

	public void Setup(OnlinePlayer player)
	{
		m_player = player;

		// The row counts as local when the player id equals the last player id known to
		// OnlineManager.
		IsLocalPlayer = player.id == OnlineManager.Instance.LastPlayerId;

		if (IsLocalPlayer)
		{
			selectToggleButton.Theme = localSelectToggleButtonTheme;
			// ToggleMode None stops the local player's row from being toggled.
			selectToggleButton.toggleMode = GUIButton.ToggleMode.None;
			playerNameLabel.color = localPlayerNameColour;
		}
		else
		{
			selectToggleButton.Theme = normalSelectToggleButtonTheme;
			selectToggleButton.toggleMode = GUIButton.ToggleMode.Toggle;
			playerNameLabel.color = normalPlayerNameColour;
		}

		selectToggleButton.IsSelected = false;

		Item avatarItem = ItemManager.Instance.GetItem("avatar", m_player.avatar);
		// An unknown avatar id falls back to the default item of the avatar set.
		if (!avatarItem)
		{
			avatarItem = ItemManager.Instance.GetItemSet("avatar").DefaultItem;
		}
		iconSprite.spriteName = avatarItem.iconName;

		statsTransition.SnapShow();
		selectedTransition.SnapHide();

		rankLabel.text = m_player.rank.ToString();
		starCountLabel.text = m_player.stars.ToString("D0");
		// A null or empty name shows SaveGameManager.DefaultPlayerName.
		playerNameLabel.text = !string.IsNullOrEmpty(m_player.name) ? m_player.name : SaveGameManager.DefaultPlayerName;
		goldMedalCountLabel.text = m_player.goldMedals.ToString();
		silverMedalCountLabel.text = m_player.silverMedals.ToString();
		bronzeMedalCountLabel.text = m_player.bronzeMedals.ToString();

		// The icons are rebuilt from this player's accounts, each account type once; a row reused
		// for another player drops the earlier player's icons.
		accountList.ClearElements();
		foreach (OnlinePlayer.AccountInfo accountInfo in m_player.accounts)
		{
			// The lookup skips accounts already listed, so two entries for the same account give
			// one icon.
			if (accountList.FindElement<GUIElement_HubFriendsPlayerAccount>((GUIElement_HubFriendsPlayerAccount a) => { return a.Account == accountInfo.account; }) == null)
			{
				GUIElement_HubFriendsPlayerAccount element = accountList.AddElement<GUIElement_HubFriendsPlayerAccount>();
				element.Account = accountInfo.account;
			}
		}

		accountsObject.SetActive(accountList.ElementCount > 0);
		// The remove button appears only when the player has no accounts listed.
		removeButton.gameObject.SetActive(accountList.ElementCount == 0);

		if (accountList.ElementCount > 0)
		{
			accountList.UpdateElementPositions();

			// The caption sits left of the list by spacing × count; with spacing 40 and 3 icons,
			// it is 120 units left of the list's local position.
			accountsConnectedByLabel.transform.localPosition = accountList.transform.localPosition + new Vector3(-accountList.spacing * accountList.ElementCount, 0f);
		}
	}

	public int CompareTo(GUIElement_HubFriendsPlayer other)
	{
		return m_player.CompareTo(other.m_player);
	}
}

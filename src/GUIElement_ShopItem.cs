/*
 * One item tile in a shop category: icon, name, and either its price (coins, tokens or money) or
 * that it is owned, with the new, discount and equipped markers and a booster's count held.
 * UpdateAfterPurchase refreshes the tile after any purchase.
 */
using UnityEngine;

public class GUIElement_ShopItem : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UILabel countLabel;
	public GameObject coinIcon;
	public GameObject tokenIcon;
	public GameObject ownedObject;
	public GameObject lockedObject;
	public GameObject newObject;
	public GameObject discountObject;
	public GameObject equippedObject;

	private Item m_item;

	/// <summary> Position among the category's items, as added; the sort's last tie-break. </summary>
	public int SortIndex { get; set; }

	public Item Item
	{
		get { return m_item; }
		set { m_item = value; UpdateAfterPurchase(); }
	}

	public bool IsEquipped
	{
		set
		{
			equippedObject.SetActive(value);
			button.IsSelected = value;
		}
	}

	public void UpdateAfterPurchase()
	{
		iconSprite.spriteName = m_item.IconName;
		GUIUtils.SetTerm(nameLabel, m_item.DisplayName);

		bool owned = m_item.Unlocked && !(m_item is Item_Product);
		ownedObject.SetActive(owned);
		lockedObject.SetActive(!m_item.IsAvailable);
		newObject.SetActive(m_item.IsNew);
		discountObject.SetActive(m_item.IsDiscounted);
		Item_Booster booster = m_item as Item_Booster;
		countLabel.text = booster != null ? booster.CurrentCount.ToString() : string.Empty;

		bool tokens = m_item.TokenCost > 0;
		coinIcon.SetActive(!owned && !tokens && m_item.CoinCost > 0);
		tokenIcon.SetActive(!owned && tokens);
		priceLabel.gameObject.SetActive(!owned);
		if (tokens)
			priceLabel.text = m_item.TokenCost.ToString();
		else if (m_item.CoinCost > 0)
			priceLabel.text = m_item.CoinCost.ToString();
		else
			priceLabel.text = m_item.MoneyCost > 0 ? m_item.MoneyCost.ToString("0.00") : string.Empty;
	}
}

/*
 * A named group of items (avatar, equipment, scarf, costume, vehicle, collection, gift,
 * challenge_star) of which at most one is equipped; the equipped item's name is kept in the save
 * game, and the item at defaultIndex is the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSet : MonoBehaviour
{
	private const string EquippedKeyPrefix = "equipped-";

	public List<Item> itemsList = new List<Item>();
	public int defaultIndex = 0;
	/// <summary>
	/// Sets whose items are worn or ridden have one equipped; other sets (gifts, packs) none.
	/// </summary>
	public bool canEquip = true;

	private Item m_equippedItem;

	public Item DefaultItem
	{
		get { return (defaultIndex >= 0 && defaultIndex < itemsList.Count) ? itemsList[defaultIndex] : null; }
	}

	/// <summary>
	/// The equipped item; setting it stores its name in the save game.
	/// </summary>
	public Item EquippedItem
	{
		get { return m_equippedItem; }
		set
		{
			if(!canEquip)
			{
				return;
			}
			m_equippedItem = value;
			SaveGameManager.SetString(EquippedKeyPrefix + name, value != null ? value.name : string.Empty);
		}
	}

	/// <summary>
	/// Reads the equipped item back from the save game; an unknown or missing name equips the
	/// default item.
	/// </summary>
	public void LoadEquipped()
	{
		if(!canEquip)
		{
			m_equippedItem = null;
			return;
		}

		string equippedName = SaveGameManager.GetString(EquippedKeyPrefix + name, string.Empty);
		Item item = itemsList.Find(i => i != null && i.name == equippedName);
		m_equippedItem = item != null ? item : DefaultItem;
	}
}

/*
 * Owns the item sets: looks items up by name, set or product id, equips them, applies shop value
 * table rows and online price config, and loads the equipped items from the save game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : Singleton<ItemManager>
{
	public List<ItemSet> itemSets = new List<ItemSet>();
	/// <summary>
	/// The shop value table (one row per item); loaded into ShopValueManager on the first Load.
	/// </summary>
	public TextAsset shopValueTable;

	private bool m_isLoaded;
	private bool m_hasLoadedValueTable;

	public bool IsLoaded
	{
		get { return m_isLoaded; }
	}

	public ItemSet GetItemSet(string itemSetName)
	{
		return itemSets.Find(s => s.name == itemSetName);
	}

	public ItemSet GetItemSet(Item item)
	{
		return itemSets.Find(s => s.itemsList.Contains(item));
	}

	public Item GetItem(string itemName)
	{
		foreach(ItemSet itemSet in itemSets)
		{
			Item item = itemSet.itemsList.Find(i => i != null && i.name == itemName);
			if(item != null)
			{
				return item;
			}
		}
		return null;
	}

	public Item GetItem(string itemSetName, string itemName)
	{
		ItemSet itemSet = GetItemSet(itemSetName);
		return itemSet != null ? itemSet.itemsList.Find(i => i != null && i.name == itemName) : null;
	}

	public Item FindProduct(string productId)
	{
		foreach(ItemSet itemSet in itemSets)
		{
			Item item = itemSet.itemsList.Find(i => i != null && !string.IsNullOrEmpty(i.ProductID) && i.ProductID == productId);
			if(item != null)
			{
				return item;
			}
		}
		return null;
	}

	public bool IsItemEquipped(Item item)
	{
		if(item == null)
		{
			return false;
		}
		ItemSet itemSet = GetItemSet(item);
		return itemSet != null && itemSet.EquippedItem == item;
	}

	/// <summary>
	/// Equips an unlocked item in its set; a locked one is refused.
	/// </summary>
	public bool EquipItem(Item item)
	{
		ItemSet itemSet = GetItemSet(item);
		if(itemSet == null || !item.Unlocked)
		{
			return false;
		}
		itemSet.EquippedItem = item;
		SaveGameManager.Save();
		return true;
	}

	/// <summary>
	/// Reads the value table rows onto the items and the equipped items from the save game.
	/// reloadEquipped false keeps what is equipped now and only fills sets with nothing equipped.
	/// </summary>
	public void Load(bool reloadEquipped)
	{
		LoadValueTable();

		foreach(ItemSet itemSet in itemSets)
		{
			foreach(Item item in itemSet.itemsList)
			{
				if(item != null)
				{
					item.valueData = ShopValueManager.instance.GetDataFromItem(item);
				}
			}

			if(reloadEquipped || itemSet.EquippedItem == null)
			{
				itemSet.LoadEquipped();
			}
		}

		RefreshCurrentCosts();
		m_isLoaded = true;
	}

	public void LoadProductList()
	{
		if(!m_isLoaded)
		{
			Load(true);
		}
	}

	public void RefreshCurrentCosts()
	{
		foreach(ItemSet itemSet in itemSets)
		{
			itemSet.itemsList.ForEach(i => { if(i != null) { i.RefreshCurrentCost(); } });
		}
	}

	public void SetConfig(List<OnlineItemConfig> itemConfigList)
	{
		foreach(OnlineItemConfig itemConfig in itemConfigList)
		{
			Item item = GetItem(itemConfig.itemName);
			if(item != null)
			{
				item.SetConfig(itemConfig);
			}
		}
		RefreshCurrentCosts();
	}

	/// <summary>
	/// Equips the default item of every set that has something else equipped but locked.
	/// </summary>
	public void UnequipLockedItems()
	{
		foreach(ItemSet itemSet in itemSets)
		{
			if(itemSet.EquippedItem != null && !itemSet.EquippedItem.Unlocked)
			{
				itemSet.EquippedItem = itemSet.DefaultItem;
			}
		}
	}

	public void EquipDefaults()
	{
		foreach(ItemSet itemSet in itemSets)
		{
			itemSet.EquippedItem = itemSet.DefaultItem;
		}
	}

	public void UnlockAllItems()
	{
		foreach(ItemSet itemSet in itemSets)
		{
			foreach(Item item in itemSet.itemsList)
			{
				if(item != null && !item.Unlocked)
				{
					SaveGameManager.AddRewardItem(item.name, 1, string.Empty);
				}
			}
		}
	}

	public void MarkEquippedItemsUsed()
	{
		foreach(ItemSet itemSet in itemSets)
		{
			if(itemSet.EquippedItem != null)
			{
				SaveGameManager.CurrentSaveGame.SetItemUsed(itemSet.EquippedItem.name);
			}
		}
	}

	private void LoadValueTable()
	{
		if(m_hasLoadedValueTable || shopValueTable == null)
		{
			return;
		}
		m_hasLoadedValueTable = true;

		foreach(List<ExcelDataManager.ItemCellInfo> row in ExcelDataManager.ReadTable(shopValueTable.text))
		{
			ShopValueManager.instance.LoadData(new ShopValueData(row));
		}
	}

	private void Start()
	{
		Load(true);

		// The first mission instance is created once the items it reads are in place.
		if(!Mission.Instance && Singleton<MissionManager>.Instance)
		{
			Singleton<MissionManager>.Instance.Load();
		}
	}
}

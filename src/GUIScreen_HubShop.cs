/*
 * The shop. Tabs group item sets (or the product packs bought with money); the open tab lists each
 * set as a category of item tiles. Selecting a tile shows the item on the pedestal with its price;
 * the pedestal's button buys it (coins or tokens, or through the store for products) or equips it
 * once owned. Too few coins or tokens opens the "not enough" popup. GoToItem opens the shop on an
 * item from anywhere.
 */
using System;
using UnityEngine;

public class GUIScreen_HubShop : GUIScreen
{
	[Serializable]
	public class Tab
	{
		public string title = "SHOP";
		public string[] itemSetNames = new string[0];
		/// <summary> A tab of products bought with money (coin and token packs). </summary>
		public bool isProductTab;
		public GUIElement_ShopTab button;
	}

	/// <summary> The selected item shown large, with its buy or equip button. </summary>
	[Serializable]
	public class ItemPedestal
	{
		public UILabel nameLabel;
		public UILabel priceLabel;
		public GUIButton buyButton;
		public UILabel buyButtonLabel;

		[NonSerialized]
		public GUIScreen_HubShop shop;

		public void OnBuyProductClick()
		{
			shop.BuySelectedItem();
		}
	}

	public Tab[] tabs = new Tab[0];
	public GUIElementList categoryList;
	public ItemPedestal itemPedestal = new ItemPedestal();
	public Transform cameraTarget;
	public CameraTargetSettings cameraTargetSettings = new CameraTargetSettings();
	public string buyTerm = "BUY";
	public string equipTerm = "EQUIP";
	public string equippedTerm = "EQUIPPED";

	private bool m_showProductTabs;
	private Tab m_currentTab;
	private Item m_selectedItem;

	public Item SelectedItem { get { return m_selectedItem; } }

	/// <summary> Opens the shop on the named item. </summary>
	public static void GoToItem(string itemName)
	{
		GUIScreen_HubShop shop = Get<GUIScreen_HubShop>();
		Item item = ItemManager.Instance.GetItem(itemName);
		shop.SetPruductTabs(item is Item_Product);
		shop.SelectItem(item);
		if (!shop.IsOpen)
			Get<GUIScreen_HubScreenTransition>().TransitionTo(shop, "shop", false, false);
	}

	/// <summary> Shows the product tabs (true) or the item tabs (false). </summary>
	public void SetPruductTabs(bool showProducts)
	{
		m_showProductTabs = showProducts;
		foreach (Tab tab in tabs)
		{
			if (tab.button)
				tab.button.gameObject.SetActive(tab.isProductTab == showProducts);
		}
		if (m_currentTab == null || m_currentTab.isProductTab != showProducts)
			m_currentTab = Array.Find(tabs, t => t.isProductTab == showProducts);
		if (IsOpen)
			BuildCurrentTab();
	}

	/// <summary> Selects the item, opening the tab that holds it. </summary>
	public void SelectItem(Item item)
	{
		m_selectedItem = item;
		if (!item)
			return;
		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
		Tab tab = itemSet ? Array.Find(tabs, t => Array.IndexOf(t.itemSetNames, itemSet.name) >= 0) : null;
		if (tab != null)
			m_currentTab = tab;
		if (IsOpen)
			BuildCurrentTab();
	}

	public void BuySelectedItem()
	{
		Item item = m_selectedItem;
		if (!item)
			return;

		if (item is Item_Product)
		{
			Singleton<StoreManager>.Instance.PurchaseProduct(item.ProductID);
		}
		else if (item.Unlocked)
		{
			ItemManager.Instance.EquipItem(item);
		}
		else if (item.TokenCost > 0)
		{
			if (SaveGameManager.Tokens < item.TokenCost)
			{
				GUIPiece.Get<GUIPiece_HubGetCoins>().ShowCoinOrToken(true);
				return;
			}
			SaveGameManager.TokenBuyItem(item.TokenCost, item.name);
			ItemManager.Instance.EquipItem(item);
			SaveGameManager.Save();
		}
		else
		{
			if (SaveGameManager.Coins < item.CoinCost)
			{
				GUIPiece.Get<GUIPiece_HubGetCoins>().ShowCoinOrToken(false);
				return;
			}
			SaveGameManager.CoinBuyItem(item.CoinCost, item.name);
			ItemManager.Instance.EquipItem(item);
			SaveGameManager.Save();
		}
		RefreshItems();
	}

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if (!cameraTarget)
			return false;
		currentTarget.pos = cameraTarget.position;
		currentTarget.ApplySettings(cameraTargetSettings);
		return true;
	}

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening()
	{
		base.OnOpening();
		if (m_currentTab == null || m_currentTab.isProductTab != m_showProductTabs)
			SetPruductTabs(m_showProductTabs);
		BuildCurrentTab();
		GUIPiece.Get<GUIPiece_HubCoinCount>().Show();
	}

	public override void OnClosing()
	{
		base.OnClosing();
		GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
	}

	private void BuildCurrentTab()
	{
		categoryList.ClearElements();
		if (m_currentTab == null)
			return;

		foreach (Tab tab in tabs)
		{
			if (tab.button)
				tab.button.IsSelected = tab == m_currentTab;
		}
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);

		for (int i = 0; i < m_currentTab.itemSetNames.Length; ++i)
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(m_currentTab.itemSetNames[i]);
			if (!itemSet)
				continue;
			GUIElement_ShopItemSetCategory category = categoryList.AddElement<GUIElement_ShopItemSetCategory>();
			category.Setup(itemSet.name, string.Empty, 0, null, i, OnItemSelected, null, null);
			foreach (Item item in itemSet.itemsList)
			{
				if (item && !item.Hidden)
					category.AddItem(item);
			}
			category.FinishAddingItems();
		}
		categoryList.UpdateElementPositions();

		if (!m_selectedItem || m_currentTab != FindTab(m_selectedItem))
		{
			GUIElement_ShopItem first = categoryList.ElementCount > 0 ? FirstItem() : null;
			m_selectedItem = first ? first.Item : null;
		}
		UpdatePedestal();
	}

	private GUIElement_ShopItem FirstItem()
	{
		GUIElement_ShopItem first = null;
		categoryList.ForEachElement<GUIElement_ShopItemSetCategory>(c =>
		{
			if (!first && c.itemList.ElementCount > 0)
				first = c.itemList.GetElementAt<GUIElement_ShopItem>(0);
		});
		return first;
	}

	private Tab FindTab(Item item)
	{
		ItemSet itemSet = ItemManager.Instance.GetItemSet(item);
		return itemSet ? Array.Find(tabs, t => Array.IndexOf(t.itemSetNames, itemSet.name) >= 0) : null;
	}

	private void RefreshItems()
	{
		categoryList.ForEachElement<GUIElement_ShopItemSetCategory>(c => c.UpdateAllItemsAfterPurchase());
		categoryList.ForEachElement<GUIElement_ShopItemSetCategory>(c =>
			c.itemList.ForEachElement<GUIElement_ShopItem>(e => e.IsEquipped = ItemManager.Instance.IsItemEquipped(e.Item)));
		UpdatePedestal();
	}

	private void UpdatePedestal()
	{
		Item item = m_selectedItem;
		itemPedestal.buyButton.gameObject.SetActive(item);
		if (!item)
		{
			itemPedestal.nameLabel.text = string.Empty;
			itemPedestal.priceLabel.text = string.Empty;
			return;
		}

		GUIUtils.SetTerm(itemPedestal.nameLabel, item.DisplayName);
		bool owned = item.Unlocked && !(item is Item_Product);
		if (owned)
		{
			itemPedestal.priceLabel.text = string.Empty;
			GUIUtils.SetTerm(itemPedestal.buyButtonLabel, ItemManager.Instance.IsItemEquipped(item) ? equippedTerm : equipTerm);
		}
		else
		{
			itemPedestal.priceLabel.text = item is Item_Product ? item.MoneyCost.ToString("0.00")
				: (item.TokenCost > 0 ? item.TokenCost.ToString() : item.CoinCost.ToString());
			GUIUtils.SetTerm(itemPedestal.buyButtonLabel, buyTerm);
		}
	}

	private void OnItemSelected(GUIElement_ShopItem element)
	{
		m_selectedItem = element.Item;
		UpdatePedestal();
	}

	private void OnTabButtonClicked(GUIButton button)
	{
		Tab tab = Array.Find(tabs, t => t.button && t.button.button == button);
		if (tab != null && tab != m_currentTab)
		{
			m_currentTab = tab;
			m_selectedItem = null;
			BuildCurrentTab();
		}
	}

	private void OnBuyButtonClicked(GUIButton button)
	{
		itemPedestal.OnBuyProductClick();
	}

	private void OnPurchaseProductSucceeded(string productId, string transactionId)
	{
		if (IsOpen)
			RefreshItems();
	}

	protected override void Awake()
	{
		base.Awake();
		itemPedestal.shop = this;
		itemPedestal.buyButton.Clicked += OnBuyButtonClicked;
		foreach (Tab tab in tabs)
		{
			if (tab.button)
				tab.button.button.Clicked += OnTabButtonClicked;
		}
	}

	private void Start()
	{
		if (Singleton<StoreManager>.Instance)
			Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseProductSucceeded;
	}
}

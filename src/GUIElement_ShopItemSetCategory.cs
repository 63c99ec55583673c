using UnityEngine;

/// <summary>
/// A specific category of a shop item.
/// Contains the items which appear ingame.
/// </summary>
public class GUIElement_ShopItemSetCategory :GUIElement_Base 
{
    [Header("Default header")]
    public GameObject defaultHeaderObject;
    public UILabel defaultHeaderNameLabel;
    
    [Header("Rank requirement header")]
    public GameObject rankHeaderObject;
    public UILabel rankHeaderLabel;

    [Header("Item requirement header")]
    public GameObject itemHeaderObject;
    public UISprite itemHeaderIconSprite;
    public UILabel itemHeaderNameLabel;

    [Header("Subcategory header")]
    public GameObject subcategoryHeaderObject;
    public UILabel subcategoryHeaderNameLabel;

    [Header("Common")]
    public GUILabelTheme headerLabelNormalTheme;
    public GUILabelTheme headerLabelLockedTheme;

    [Header("Items")]
    public GUIElementList itemList;

    private System.Action<GUIElement_ShopItem> m_selectItemCallback = null;
    private GUIButton.CustomNavigateDelegate m_itemNavigateCallback = null;
    private GUIButton.FocusedDelegate m_itemFocusedCallback = null;

	public string rankHeaderLabelTerm = "RANK_X";

    public override Vector2 SizeOffset {
        get {
            // Calculate size. It is the total size of the header and items.
            return new Vector2(0, itemList.AccumulatedSizeOffset.y);
        }
    }

    public string CategoryDisplayName { private set; get; }
    public string SubcategoryDisplayName { private set; get; }
    public int RankRequirement { private set; get; }
    public Item ItemRequirement { private set; get; }
    public int SortIndex { private set; get; }
    public bool HasDiscountedItem { private set; get; }
    public bool HasProduct { private set; get; }

    /// <summary>
    /// Every header other than the default one is switched off, and the item list and the
    /// discount/product flags are reset, so reusing a category never carries over old items.
    /// </summary>
    public void Setup(string categoryDisplayName, string subcategoryDisplayName, int rankRequirement, Item itemRequirement, int sortIndex, System.Action<GUIElement_ShopItem> selectItemCallback, GUIButton.CustomNavigateDelegate onItemKeyCallback, GUIButton.FocusedDelegate onItemFocusedCallback) {
        CategoryDisplayName = categoryDisplayName;
        SubcategoryDisplayName = subcategoryDisplayName;
        RankRequirement = rankRequirement;
        ItemRequirement = itemRequirement;
        SortIndex = sortIndex;

        defaultHeaderObject.SetActive(true);
        rankHeaderObject.SetActive(false);
        itemHeaderObject.SetActive(false);
        subcategoryHeaderObject.SetActive(false);

        GUIUtils.SetTerm(defaultHeaderNameLabel, categoryDisplayName);

        m_selectItemCallback = selectItemCallback;
        m_itemNavigateCallback = onItemKeyCallback;
        m_itemFocusedCallback = onItemFocusedCallback;

        itemList.ClearElements();
        HasDiscountedItem = false;
        HasProduct = false;
    }

    public void AddItem(Item item)
    {
        GUIElement_ShopItem itemElement = itemList.AddElement<GUIElement_ShopItem>();
        itemElement.Item = item;
        itemElement.button.Clicked = OnItemClicked;
        itemElement.button.CustomNavigate = m_itemNavigateCallback;
        itemElement.button.Focused = m_itemFocusedCallback;
        itemElement.IsEquipped = ItemManager.Instance.IsItemEquipped(item);
        // Positions start at 1 because the count already includes this element; the sort comparers
        // use it as the final tie-break to keep insertion order.
        itemElement.SortIndex = itemList.ElementCount;

        if (item.IsDiscounted)
        {
            HasDiscountedItem = true;
        }

        if (item is Item_Product)
        {
            HasProduct = true;
        }
    }

    /// <summary>
    /// Call this once after the last AddItem; until then the elements keep insertion order and
    /// their positions are not computed.
    /// </summary>
    public void FinishAddingItems()
    {
        // Sort the items.
        if (HasProduct)
        {
            // If any of our items are products then sort all products above items.
            itemList.SortElements<GUIElement_ShopItem>(CompareProducts);
        }
        else
        {
            itemList.SortElements<GUIElement_ShopItem>(CompareItems);
        }

        // Compute item positions.
        itemList.UpdateElementPositions();
    }

    /// <summary>
    /// Compare 2 shop items of type product.
    /// Should sort discounted items first.
    /// If neither item is discounted then we fall back on preserving the original order.
    /// </summary>
    private int CompareProducts(GUIElement_ShopItem a, GUIElement_ShopItem b)
    {
        // Sort discount items first.
        if (a.Item.IsDiscounted)
        {
            if (!b.Item.IsDiscounted)
            {
                return -1;
            }
        }
        else if (b.Item.IsDiscounted)
        {
            return 1;
        }

        // Sort by original order.
        return a.SortIndex.CompareTo(b.SortIndex);
    }

    /// <summary>
    /// Compare 2 shop items of type item.
    /// Should sort available items first, then free items, then purchasable items sorted by price.
    ///
    /// 1) Both include valueData, default to valueData.sort.
    /// 2) Locked items first, then unlocked.
    /// 3) Free items first.
    /// 4) Discounted items second (these will already be placed first as they are owned).
    /// 5) Coin price.
    /// 6) Preserve original order.
    /// </summary>
    private int CompareItems(GUIElement_ShopItem a, GUIElement_ShopItem b )
    {
        // Sort by value data when both items have it.
        if (a.Item.valueData != null && b.Item.valueData != null)
        {
            if ((a.Item.Unlocked && b.Item.Unlocked)
             || (!a.Item.Unlocked && !b.Item.Unlocked))
            {
                return a.Item.valueData.m_sort.CompareTo(b.Item.valueData.m_sort);
            }

            // When both items have value data, unlock state and then the sort field decide the
            // order. Locked items come first because an unlocked a returns 1.
            return a.Item.Unlocked? 1 : -1;
        }

        // Sort free items first.
        if (a.Item.CoinCost == 0)
        {
            // A negative coin cost counts as neither free nor priced here, so it falls through to
            // the discount and price checks.
            if (b.Item.CoinCost > 0) {
                return -1;
            }
        }
        else if (b.Item.CoinCost == 0)
        {
            return 1;
        }

        // Sort discount items first.
        if (a.Item.IsDiscounted)
        {
            if (!b.Item.IsDiscounted)
            {
                return -1;
            }
        }
        else if (b.Item.IsDiscounted)
        {
            return 1;
        }

        // Coin cost.
        int costComparison = a.Item.CoinCost.CompareTo(b.Item.CoinCost);
        if (costComparison != 0)
        {
            return costComparison;
        }

        // Sort by original order.
        return a.SortIndex.CompareTo(b.SortIndex);
    }

    public void UpdateAllItemsAfterPurchase()
    {
        itemList.ForEachElement<GUIElement_ShopItem>((GUIElement_ShopItem c)=>{
            c.UpdateAfterPurchase();
        });
    }

    /// <summary>
    /// The clicked element is found by matching its button. The select callback is invoked without
    /// a null check, so Setup must have provided one.
    /// </summary>
    private void OnItemClicked(GUIButton button)
    {
        GUIElement_ShopItem itemElement = itemList.FindElement<GUIElement_ShopItem>((GUIElement_ShopItem e) => {
            return e.button == button;
        });
        m_selectItemCallback(itemElement);
    }
}

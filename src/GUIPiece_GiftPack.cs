using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class GUIPiece_GiftPack : GUIPiece
{
    public UILabel titleLable;
    public UILabel desLable;
    public GUIModel guiModel;
    public GUITransition transition;
    public UIGrid grid;
    public GUIElement_GiftPackItem elementItem;
    public BigsizegiftPack Bigsize_giftPack;
    public ModelRenderer playerModel;
    public GUIButton BuyButton;
    public GUIButton otherButton;
    public GUIButton messageButton;
    public GUIButton DailyButton;
    public GUIButton CloseButton;
    /// <summary>
    /// The item shown by the last Init; the purchase paths read its ProductID, MoneyCost and name.
    /// </summary>
    private Item m_Item;
    /// <summary>
    /// Name of the item that CaculatorPushProduct picked most recently.
    /// </summary>
    private string LastPushName = string.Empty;
    private Item pushItem;
    /// <summary>
    /// Set by PushItem after Init and invoked at the end of the close branch. Free and successful
    /// purchases also close through that branch, so it runs for them too.
    /// </summary>
    public Action toDo;
    private Item_Equipment equipmentItem;
    private GUIModel m_currentItemModelInstance;
    // 礼包包含两种形式： 1、物品形式的礼包 2、已打包好的礼包
    [Serializable]
    public class BigsizegiftPack
    {
        public UILabel label;
        public GameObject model;
        public GameObject giftIcon;
        public GameObject mapCollectionObj;
        public UISprite[] sprites;
    }

    /// <summary>
    /// 次日推送礼包缓存类
    /// </summary>
    [Serializable]
    public class PushItemsData
    {
        public Item item;
        public bool pushed;
    }
    /// <summary>
    /// Ordered queue checked before the random fallback. An entry's pushed flag is set once it has
    /// been offered, and nothing in this class resets it.
    /// </summary>
    public List<PushItemsData> pushItemData;
    // 已加载的模型物品的记录
    private Dictionary<string, List<Bundle>> previewBundlesDic = new Dictionary<string, List<Bundle>>();
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Every button goes to one handler, which tells them apart by comparing the sender.
        BuyButton.Clicked += OnButtonClicked;
        otherButton.Clicked += OnButtonClicked;
        messageButton.Clicked += OnButtonClicked;
        CloseButton.Clicked += OnButtonClicked;
        DailyButton.Clicked += OnButtonClicked;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        transition.Show();
    }

    public void Init(Item item)
    {
        // With null the panel is neither filled nor shown.
        if (item == null)
            return;
        m_Item = item;
        // The term's first placeholder gets MoneyCost and the second gets OrgPrice.
        desLable.text = string.Format(GUIUtils.GetTermTranslation("ITEM_GIFT_TITLEDES"), item.MoneyCost.ToString(), item.OrgPrice);
        GUIUtils.SetTerm(titleLable, item.DisplayName + "_AND");
        GUIUtils.SetTerm(Bigsize_giftPack.label, item.name.ToUpper() + "_GIFTPACK");
        //判断是否走sdk支付还是第三方支付
        bool isThirdPay = Yodo1SDKManager.isSupportThirdPay() && !Yodo1SDKManager.CheckIfOtherPaytypeOnly(item.MoneyCost);
        // The two free packs show only DailyButton, which grants the reward without a store
        // purchase. Every other pack shows BuyButton when isThirdPay is false, or otherButton and
        // messageButton when it is true.
        if (item.name == "Item_Gift_Welfare" || item.name == "Item_Gift_Newbie")
        {
            DailyButton.gameObject.SetActive(true);
            BuyButton.gameObject.SetActive(false);
            otherButton.gameObject.SetActive(false);
            messageButton.gameObject.SetActive(false);
        }
        else
        {
            BuyButton.gameObject.SetActive(!isThirdPay);
            otherButton.gameObject.SetActive(isThirdPay);
            messageButton.gameObject.SetActive(isThirdPay);
            DailyButton.gameObject.SetActive(false);
        }
        // The old grid elements are cleared and the big-pack parts hidden before any new content
        // is added.
        Show(string.Empty);
        guiModel.ResetRenderers();
        DeleteList();
        RestBigSizePack();
        // 礼包里有限时道具的时候不显示大图标
        bool isLimitItemInPack = true;

        // 优惠券 代币礼包
        if (item.Reward.coin != 0)
        {
            // The whole coin amount becomes the count of a single element; for example, coin 500
            // adds one coin-pack element with count 500.
            AddItem(ItemManager.Instance.GetItem("Item_Product_CoinPack1"), item.Reward.coin);
        }
        if (item.Reward.token != 0)
        {
            AddItem(ItemManager.Instance.GetItem("Item_Product_TokenPack1"), item.Reward.token);
        }

        // Keys other than "gifts" and "packs" are ignored.
        Dictionary<string, List<Item>> packageItems = ShopValueManager.instance.GetGiftPacks(item);
        foreach (var dic in packageItems)
        {
            if (dic.Key == "gifts")
            {
                foreach (var i in dic.Value)
                {
                    AddItem(i, i.RewardCount);
                }
            }
            else if (dic.Key == "packs")
            {
                isLimitItemInPack = false;
                BigSizePack(dic.Value);
            }
        }

        // Runs after all elements are added. DeleteList detached the old children, so only the new
        // ones are laid out.
        grid.Reposition();
        Bigsize_giftPack.giftIcon.SetActive(isLimitItemInPack);
        Dictionary<string, int> eventName = new Dictionary<string, int>();
        eventName.Add(item.name, 1);
        // Reports the shown pack's name with the value 1.
        Yodo1DataAnalytics.TrackDplusEvent<int>("SHOW_PUSH_GIFT", eventName);
    }

    private void AddItem(Item item, int count)
    {
        // Clones the template under the grid and resets its local position and scale, so it starts
        // at the grid origin before Reposition places it.
        GUIElement_GiftPackItem go = TransformUtils.Instantiate<GUIElement_GiftPackItem>(this.elementItem, this.grid.transform);

        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.Init(item, count);
    }

    void DeleteList()
    {
        List<Transform> transforms = new List<Transform>();
        // Children are collected first because detaching them while enumerating the transform
        // would change what is being enumerated.
        foreach (Transform child in grid.transform)
        {
            if (child != null)
                transforms.Add(child);
        }
        // Unity's Destroy takes effect only at the end of the frame. Detaching removes the
        // children from the grid right away, so a Reposition in the same frame ignores them.
        grid.transform.DetachChildren();
        foreach (Transform child in transforms)
        {
            Destroy(child.gameObject);
        }
    }

    IEnumerator WaitForFrame(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    void RestBigSizePack()
    {
        Bigsize_giftPack.model.SetActive(false);
        Bigsize_giftPack.mapCollectionObj.SetActive(false);
        Bigsize_giftPack.giftIcon.SetActive(false);
        // Releases the equipped equipment and scarf bundles, and only when they are loaded. The
        // close branch adds the references back only when they are not loaded.
        BundleManager.Instance.BeginReferenceScope(base.name);
        //使用和穿戴中的物品减一
        Item currentItem = ItemManager.Instance.GetItemSet("equipment").EquippedItem;
        if (currentItem != null && BundleManager.Instance.IsLoaded(currentItem.bundles))
        {
            BundleManager.Instance.RemoveReference(currentItem.bundles, currentItem, true);
        }


        Item currentScarf = ItemManager.Instance.GetItemSet("scarf").EquippedItem;
        if (currentScarf != null && BundleManager.Instance.IsLoaded(currentScarf.bundles))
        {
            BundleManager.Instance.RemoveReference(currentScarf.bundles, currentScarf, true);
        }
        BundleManager.Instance.EndReferenceScope(base.name);
    }

    // 已打包好的礼包
    private void BigSizePack(List<Item> list)
    {

        BundleManager.Instance.BeginReferenceScope(base.name);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                // A Mission's icon goes into the sprite slot with the same index as the list
                // entry, so sprites needs at least as many slots as the list has entries.
                if (list[i] is Mission)
                {
                    Bigsize_giftPack.mapCollectionObj.SetActive(true);
                    Bigsize_giftPack.label.gameObject.SetActive(false);
                    var mission = list[i] as Mission;
                    Bigsize_giftPack.sprites[i].spriteName = GameTools.GetLocationCircleIcon(mission);
                }
                else
                {

                    Bigsize_giftPack.model.SetActive(true);
                    Bigsize_giftPack.label.gameObject.SetActive(true);

                    // StartCoroutine runs LoadModel right away up to its first yield, so its
                    // AddReference happens inside the scope opened above. The wait for loading
                    // continues in later frames.
                    StartCoroutine(LoadModel(list[i]));
                }
            }
        }
        // Applies the model object's own layer to all of its children.
        NGUITools.SetChildLayer(Bigsize_giftPack.model.transform, Bigsize_giftPack.model.layer);
        BundleManager.Instance.EndReferenceScope(base.name);
    }

    #region 物品小模型展示部分 

    /// <summary>
    /// true sets the ski and trick_left flags and clears snowboard; false does the reverse. Each
    /// case also applies its own fixed rotation.
    /// </summary>
    private void UpdateState(bool ski)
    {
        if (ski)
        {
            guiModel.SetBool("snowboard", false);
            guiModel.SetBool("ski", true);
            guiModel.SetBool("trick_left", true);
            guiModel.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(-0.5917664f, 39.46056f, -1.777771f));
        }
        else
        {
            guiModel.SetBool("ski", false);
            guiModel.SetBool("trick_left", false);
            guiModel.SetBool("snowboard", true);
            guiModel.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(1.633324f, 118.5178f, -5.176208f));
        }
    }

    private IEnumerator LoadModel(Item item)
    {


        // An item without Bundles loads nothing and leaves the pose unchanged.
        if (item.Bundles != null)
        {
            if (!BundleManager.Instance.IsLoaded(item.Bundles))
            {
                BundleManager.Instance.AddReference(item.Bundles, item.name, false);
            }
            // Each name can be recorded only once until the close branch clears the dictionary,
            // because Dictionary.Add throws on a repeated key.
            previewBundlesDic.Add(item.name, item.Bundles);
            // Polls once per frame until every bundle reports loaded, then links them.
            while (!BundleManager.Instance.IsLoaded(item.Bundles))
                yield return null;
            BundleManager.Instance.ForceLink(item.Bundles);
            if (item is Item_Equipment)
            {
                Item_Equipment Item_Equipment = item as Item_Equipment;
                // Any modelBooleanName other than "ski" or "snowboard" leaves the current pose as
                // it is.
                if (Item_Equipment.modelBooleanName.Equals("ski"))
                {
                    UpdateState(true);
                }
                else if (Item_Equipment.modelBooleanName.Equals("snowboard"))
                {
                    UpdateState(false);
                }
            }
        }
        yield break;
    }
    #endregion
    #region 次日推送礼包
    public void PushItem(Action action = null)
    {
        // When no candidate exists the panel is not shown and action is not stored.
        Item itemGift = CaculatorPushProduct();
        if (itemGift == null)
            return;
        Init(itemGift);
        toDo = action;
    }

    private Item CaculatorPushProduct()
    {
        // Reset so that a call finding no candidate returns null.
        pushItem = null;
        for (int i = 0; i < pushItemData.Count; i++)
        {
            if (!pushItemData[i].pushed)
            {
                // An entry qualifies if it is not recorded as purchased, or if it is the welfare
                // gift and DailyGift() is true. For example, with the queue [A purchased, B not],
                // B is returned and marked pushed, and the next call moves past it.
                if ((!SaveGameManager.GetGiftItemStatus(pushItemData[i].item.name)) || (pushItemData[i].item.name == "Item_Gift_Welfare" && GiftManager.Instance.DailyGift()))
                {
                    LastPushName = pushItemData[i].item.name;
                    pushItemData[i].pushed = true;
                    return pushItemData[i].item;
                }
            }
        }
        // Fallback pool: every gift item except the daily and fresh gifts. The welfare gift joins
        // when DailyGift() is true; otherwise it is filtered by purchase status like the rest.
        List<Item> list = ItemManager.Instance.GetItemSet("gift").itemsList;
        List<Item> listNotInData = new List<Item>();
        foreach (var item in list)
        {
            // 排除开局礼包礼包和每日礼包
            if (item.name == "Item_Gift_Daily" || item.name == "Item_Gift_Fresh")
                continue;
            //添加每日福利
            if (item.name == "Item_Gift_Welfare" && GiftManager.Instance.DailyGift())
            {
                listNotInData.Add(item);
            }
            else
            {
                bool isPurchase = SaveGameManager.GetGiftItemStatus(item.name);
                if (!isPurchase)
                {
                    listNotInData.Add(item);
                }
            }
        }
        if (listNotInData.Count > 0)
        {
            // Seeded from a new Guid hash on each call. Next's upper bound is exclusive, so with 4
            // candidates the index is 0 to 3.
            System.Random rd = new System.Random(Guid.NewGuid().GetHashCode());
            int index = rd.Next(0, listNotInData.Count);
            pushItem = listNotInData[index];
            LastPushName = pushItem.name;
        }

        if (pushItem)
        {
            LastPushName = pushItem.name;
        }
        return pushItem;
    }
    #endregion
    #region 按钮回调
    void OnButtonClicked(GUIButton button)
    {
        if (button == BuyButton)
        {
            // Uses the Other pay type when the cost allows only that, otherwise Trd.
            Yodo1SDKManager.payType = Yodo1SDKManager.CheckIfOtherPaytypeOnly(m_Item.MoneyCost) ? Yodo1SDKManager.PayType.Other : Yodo1SDKManager.PayType.Trd; ;
            PurchaseProduct();
        }
        // This chain is separate from the Buy check above; a button matches at most one branch.
        if (button == DailyButton)
        {
            DailyPurchaseProduct();
        }
        else if (button == messageButton)
        {
            Yodo1SDKManager.payType = Yodo1SDKManager.PayType.Message;
            PurchaseProduct();
        }
        else if (button == otherButton)
        {
            Yodo1SDKManager.payType = Yodo1SDKManager.PayType.Other;
            PurchaseProduct();
        }
        else if (button == CloseButton)
        {
            // Hides the panel first, then drops the references this panel took for previews, but
            // only for bundles still loaded.
            Hide();
            BundleManager.Instance.BeginReferenceScope(base.name);
            if (previewBundlesDic.Count > 0)
            {
                foreach (KeyValuePair<string, List<Bundle>> dic in previewBundlesDic)
                {
                    if (BundleManager.Instance.IsLoaded(dic.Value))
                    {
                        BundleManager.Instance.RemoveReference(dic.Value, dic.Key, true);
                    }
                }
                previewBundlesDic.Clear();
            }
            //关闭商店的时候重新将装备加载，为了Tween Animation 有对象绑定
            Item currentItem = ItemManager.Instance.GetItemSet("equipment").EquippedItem;
            // Restores references to the gear released in RestBigSizePack when it is no longer
            // loaded.
            if (currentItem != null && !BundleManager.Instance.IsLoaded(currentItem.bundles))
            {
                BundleManager.Instance.AddReference(currentItem.bundles, currentItem, false);
            }
            Item currentScarf = ItemManager.Instance.GetItemSet("scarf").EquippedItem;
            if (currentScarf != null && !BundleManager.Instance.IsLoaded(currentScarf.bundles))
            {
                BundleManager.Instance.AddReference(currentScarf.bundles, currentScarf, false);
            }
            BundleManager.Instance.EndReferenceScope(base.name);

            // Runs after all reference changes, so the callback sees the restored equipment.
            if (toDo != null)
                toDo();
        }
    }

    private void PurchaseProduct()
    {
        // The loading overlay stays up until one of the two handlers hides it.
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Show(string.Empty);
        // Both handlers unsubscribe both events, so each attempt's subscriptions are removed by
        // whichever result arrives.
        StoreManager.Instance.OnPurchaseProductSucceeded += ProductSucceeded;
        StoreManager.Instance.OnPurchaseProductFailed += ProductFailed;
        StoreManager.Instance.PurchaseProduct(m_Item.ProductID);
    }


    private void DailyPurchaseProduct()
    {
        //购物获得奖励
        m_Item.OnPurchase(string.Empty);
        // Only the welfare pack stores the current local time, as a string.
        if (m_Item.name == "Item_Gift_Welfare")
        {
            //保存花费时间
            SaveGameManager.GiftTime = System.DateTime.Now.ToString();
        }
        OnButtonClicked(CloseButton);
        GUIPiece.Get<GUIPiece_BuySucessTip>().ShowText(m_Item);
    }

    /// <summary>
    /// 关闭菊花，取消监听，刷新界面
    /// </summary>
    /// <param name="parm"></param>
    /// <param name="transitionId"></param>
    public void ProductSucceeded(string parm, string transitionId)
    {
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        StoreManager.Instance.OnPurchaseProductSucceeded -= ProductSucceeded;
        StoreManager.Instance.OnPurchaseProductFailed -= ProductFailed;
        GameTools.PopWindows("YODO1_TIP_BACK_TITLE", "DES_TOKEN_BUY_SCESS");
        //刷新购物页面礼包提示
        GUIScreen.Get<GUIScreen_HubMainMissions>().OnChangeGiftState();
        OnButtonClicked(CloseButton);
    }

    /// <summary>
    /// On failure the panel stays open after the popup, so the player can try again.
    /// </summary>
    public void ProductFailed(string parm)
    {
        GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
        //弹出购物失败窗口
        GameTools.PopWindows("GIFT_FAIL", "GIFT_FAIL_DES");
        StoreManager.Instance.OnPurchaseProductSucceeded -= ProductSucceeded;
        StoreManager.Instance.OnPurchaseProductFailed -= ProductFailed;
    }
    #endregion
}

/*
 * Keeps shop value records in eleven category lists and answers lookups and reward grants against
 * them. LoadData files each record by an exact match of its type string against the mtypes table.
 * GetDataFromItemName finds an item name's category by substring, then searches that category's
 * list by exact name. The reward methods parse a record's Rewards JSON, where top-level "gifts" or
 * "packs" keys hold nested objects, and then either credit currencies and items through
 * SaveGameManager or turn the entries into Item lists for display. All state lives in the lazily
 * created singleton, so records must be loaded before any lookup can succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;

public class ShopValueManager
{
    #region Inner Classes

    /// <summary>
    /// Each value is an index into mtypes, so the enum order and the mtypes order must stay
    /// aligned. Adding a category means adding it to both at the same position.
    /// </summary>
    enum ShopValueTypes
    {
        Costume = 0,
        Scarf,
        Equipment,
        Vehicle,
        Booster,
        Collection,
        Pack,
        Gift,
        Mission,
        Func,
        Star
    }

    #endregion

    #region Properties

    public List<ShopValueData> costumeList
    {
        get{ return _costumeList; }
    }

    public List<ShopValueData> scarfList
    {
        get{ return _scarfList; }
    }

    public List<ShopValueData> equipmentList
    {
        get{ return _equipmentList; }
    }
    public List<ShopValueData> vehicleList
    {
        get{ return _vehicleList; }
    }
    public List<ShopValueData> boosterList
    {
        get{ return _boosterList; }
    }
    public List<ShopValueData> collectionList
    {
        get{ return _collectionList; }
    }
    public List<ShopValueData> produtcList
    {
        get{ return _produtcList; }
    }
    public List<ShopValueData> giftList
    {
        get{ return _giftList; }
    }

    public List<ShopValueData> missionList
    {
        get{ return _missionList; }
    }

    public List<ShopValueData> starList
    {
        get{ return _starList; }
    }
    public List<ShopValueData> funcList
    {
        get{ return _funcList; }
    }

    #endregion

    #region Fields
    /// <summary>
    /// Every GetDataFromItemName call overwrites this with the category it last matched, and no
    /// other method in this class reads it.
    /// </summary>
    ShopValueTypes shopType;
    static ShopValueManager _instance;

    /// <summary>
    /// These are the JSON keys whose values are nested reward objects rather than counts. Each
    /// reward parser here unpacks them one level.
    /// </summary>
    public const string giftPack_Gifts = "gifts";
    public const string giftPack_Packs = "packs";

    /// <summary>
    /// These lowercase type strings are indexed by ShopValueTypes. LoadData compares against them
    /// exactly, while GetDataFromItemName uses a case-insensitive substring test where the first
    /// entry in this order wins.
    /// </summary>
    string[] mtypes = new string[]
    {
        "costume",
        "scarf",
        "equipment",
        "vehicle",
        "booster",
        "collection",
        "pack",
        "gift",
        "mission",
        "func",
        "challengestar"
    };

    List<ShopValueData> _costumeList = new List<ShopValueData>();
    List<ShopValueData> _scarfList = new List<ShopValueData>();
    List<ShopValueData> _equipmentList = new List<ShopValueData>();
    List<ShopValueData> _vehicleList = new List<ShopValueData>();
    List<ShopValueData> _boosterList = new List<ShopValueData>();
    List<ShopValueData> _collectionList = new List<ShopValueData>();
    List<ShopValueData> _produtcList = new List<ShopValueData>();
    List<ShopValueData> _giftList = new List<ShopValueData>();
    List<ShopValueData> _missionList = new List<ShopValueData>();
    List<ShopValueData> _starList = new List<ShopValueData>();
    List<ShopValueData> _funcList = new List<ShopValueData>();

    #endregion

    #region Singleton

    /// <summary>
    /// The instance is created on first access and reused by every later call.
    /// </summary>
    public static ShopValueManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ShopValueManager();
            }
            return _instance;
        }
    }

    #endregion

    #region publicMethod

    public void LoadData(ShopValueData data)
    {
        // A record whose type is not in mtypes falls through every branch and is dropped silently.
        // A duplicate record is appended again, and Find then returns the one added first.
        if (data == null)return;

        if (data.type == mtypes[(int)ShopValueTypes.Costume])
        {
            _costumeList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Scarf])
        {
            _scarfList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Equipment])
        {
            _equipmentList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Vehicle])
        {
            _vehicleList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Booster])
        {
            _boosterList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Collection])
        {
            _collectionList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Pack])
        {
            _produtcList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Gift])
        {
            _giftList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Mission])
        {
            _missionList.Add(data);
        }
            
        else if (data.type == mtypes[(int)ShopValueTypes.Star])
        {
            _starList.Add(data);
        }
        else if (data.type == mtypes[(int)ShopValueTypes.Func])
        {
            _funcList.Add(data);
        }
    }

    public ShopValueData GetDataFromItem(Item item)
    {
        return GetDataFromItemName(item.name);
    }

    /// <summary>
    /// Example: "Item_Scarf_Red" lowercases to "item_scarf_red", which contains "scarf" at index 1.
    /// It is then searched in the scarf list by exact, case-sensitive Name.
    /// </summary>
    public ShopValueData GetDataFromItemName(string itemName)
    {
        int index = 0;
        // The loop stops at the first entry contained in the name. With no match the index ends at
        // 11, which is no enum member, so the switch reaches default and returns null. A null
        // itemName throws at ToLower.
        for (; index < mtypes.Length; index++)
        {
            if (itemName.ToLower().Contains(mtypes[index].ToLower()))
            {
                break;
            }
        }

        shopType = (ShopValueTypes)index;
        switch (shopType)
        {
            case ShopValueTypes.Costume:
                // Find returns null when no record's Name equals itemName exactly.
                return _costumeList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Scarf:
                return _scarfList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Equipment:
                return _equipmentList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Vehicle:
                return _vehicleList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Booster:
                return _boosterList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Collection:
                return _collectionList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Pack:
                return _produtcList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Gift:
                return _giftList.Find((a) => { return a.Name == itemName; });

            case ShopValueTypes.Mission:
                return _missionList.Find((a) => { return a.Name == itemName; });
                
            case ShopValueTypes.Star:
                return _starList.Find((a) => { return a.Name == itemName; });
            case ShopValueTypes.Func:
                return _funcList.Find((a) => { return a.Name == itemName; });
            default:
                return null;
        }
    }

    public void AddItemRewards(Item item)
    {
        // Nothing is granted or saved when the item has no value record.
        if (item.valueData == null) return;
        string rewards = item.valueData.Rewards;

        if (!string.IsNullOrEmpty(rewards))
        {
            // Example: {"coin":100,"gifts":{"Item_Magnet":2}} credits 100 coins, then 2 of
            // Item_Magnet from the nested object.
            var dic = JsonExtensions.dictionaryFromJson(rewards);
            foreach (var key in dic.Keys)
            {
                if (key == giftPack_Gifts || key == giftPack_Packs)
                {
                    var pack = JsonExtensions.dictionaryFromJson(dic[key].ToString());
                    foreach (var item1 in pack.Keys)
                    {
                        AddItems(item1, pack);
                    }
                }
                else
                {
                    AddItems(key, dic);
                }
            }

			// Save and sync happen once, after every entry has been credited.
			SaveGameManager.Save();
			SaveGameManager.Synchronise(false);
        }
        else
        {
            // Without a Rewards string the item itself is granted once.
            SaveGameManager.AddRewardItem(item.name, 1, string.Empty);
        }
    }

    /// <summary>
    /// This method matches whole names only, while AddItems matches substrings.
    /// </summary>
    public void AddItem(string itemName, int count)
    {
        if (itemName.Equals("token"))
        {
            SaveGameManager.AddTokens(count, string.Empty);
        }
        else if (itemName.Equals("coin"))
        {
            SaveGameManager.AddCoins(count, string.Empty);
        }
        else
        {
            SaveGameManager.AddRewardItem(itemName, count, string.Empty);
        }
    }

    public void AddItems(string itemName, Dictionary<string, object> dic)
    {
        // The tests run in this order and the first substring hit wins, so a key containing both
        // "token" and "Item" counts as tokens. Keys that match none of the tests are ignored.
        if (itemName.Contains("token"))
        {
            SaveGameManager.AddTokens(Convert.ToInt32(dic[itemName]), string.Empty);
            Yodo1DataAnalytics.TalkingDataOnReward(Convert.ToInt32(dic[itemName]), "GIFT_REWARD", Yodo1DataAnalytics.CurrencyType.TOKEN);
        }
        else if (itemName.Contains("coin"))
        {
            SaveGameManager.AddCoins(Convert.ToInt32(dic[itemName]), string.Empty);
        }
        else if (itemName.Contains("Item"))
        {
            SaveGameManager.AddRewardItem(itemName, Convert.ToInt32(dic[itemName]), string.Empty);
        }
        else if (itemName.Contains("Mission"))
        {
            SaveGameManager.AddRewardItem(itemName, Convert.ToInt32(dic[itemName]), string.Empty);
            // Granting a mission also resets its try count and refreshes the title screen's try
            // label.
            SaveGameManager.SetTryMapCount(itemName,0);
            Singleton<Title>.Instance.CheckTryLabelStatus();
            // The record is looked up again by name. A cost of zero records no purchase event, and
            // a record with both costs records two events.
            if(GetDataFromItemName(itemName).TokenCost>0){
                Yodo1DataAnalytics.TalkingDataOnPurchase(itemName, 1, 0, Yodo1DataAnalytics.CurrencyType.TOKEN);
            }
            if(GetDataFromItemName(itemName).CoinCost>0){
                Yodo1DataAnalytics.TalkingDataOnPurchase(itemName, 1, 0, Yodo1DataAnalytics.CurrencyType.COIN);
            }
           
        }
    }

    public int GetItemRewardCurrency(Item item, string type)
    {
        // The record is looked up by the item's name rather than taken from item.valueData, so the
        // result depends on what LoadData has received.
        var data = GetDataFromItem(item);
        if (data == null) { return 0; }

        string rewards = data.Rewards;

        if (!string.IsNullOrEmpty(rewards))
        {
            var dic = JsonExtensions.dictionaryFromJson(rewards);
            // Returns the amount of the first key containing type, in dictionary enumeration
            // order. Nested gift and pack entries are searched when their parent key is reached.
            // Returns 0 when nothing matches.
            foreach (var key in dic.Keys)
            {
                if (key == giftPack_Gifts || key == giftPack_Packs)
                {
                    var pack = JsonExtensions.dictionaryFromJson(dic[key].ToString());
                    foreach (var item1 in pack.Keys)
                    {
                        if (item1.Contains(type))
                        {
                            return Convert.ToInt32(pack[item1]);
                        }
                    }
                }
                else if (key.Contains(type))
                {
                    return Convert.ToInt32(dic[key]);
                }
            }
        }

        return 0;
    }

    public List<Item> GetItemRewardItems(Item item)
    {
        var list = new List<Item>();
        // Every path returns a list, never null.
        if (item.valueData == null)
        {
            return list;
        }
        string rewards = item.valueData.Rewards;

        if (!string.IsNullOrEmpty(rewards))
        {
            return GetItemsFromJson(rewards);
        }
        return list;
    }

    public Dictionary<string, List<Item>> GetGiftPacks(Item item)
    {
        // The result maps "gifts" and/or "packs" to their parsed items. Loose top-level entries
        // are merged into the "gifts" list, which is created if the JSON had none.
        var dictionary = new Dictionary<string, List<Item>>();
        if (item.valueData == null)
        {
            return dictionary;
        }
        string rewards = item.valueData.Rewards;

        if (!string.IsNullOrEmpty(rewards))
        {
            var dic = JsonExtensions.dictionaryFromJson(rewards);
            var itemList = new List<Item>();

            foreach (var key in dic.Keys)
            {
                if (key == giftPack_Gifts || key == giftPack_Packs)
                {
                    dictionary.Add(key, GetItemsFromJson(dic[key].ToString()));
                }
                else
                {
                    AddItemList(ref itemList, key, Convert.ToInt32(dic[key]));
                }
            }

            if (itemList.Count > 0)
            {
                if (dictionary.ContainsKey(giftPack_Gifts))
                {
                    dictionary[giftPack_Gifts].AddRange(itemList);
                }
                else
                {
                    dictionary.Add(giftPack_Gifts, itemList);
                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Parses one level of gifts/packs nesting into a flat list through AddItemList.
    /// </summary>
    List<Item> GetItemsFromJson(string jsons)
    {
        var itemList = new List<Item>();
        var dic = JsonExtensions.dictionaryFromJson(jsons);

        foreach (var key in dic.Keys)
        {
            if (key == giftPack_Gifts || key == giftPack_Packs)
            {
                var pack = JsonExtensions.dictionaryFromJson(dic[key].ToString());
                foreach (var item1 in pack.Keys)
                {
                    AddItemList(ref itemList, item1, Convert.ToInt32(pack[item1]));
                }
            }
            else
            {
                AddItemList(ref itemList, key, Convert.ToInt32(dic[key]));
            }
        }

        return itemList;
    }

    /// <summary>
    /// Only keys containing "Item" or "Mission" become entries, so currency keys such as coin or
    /// token are skipped. The list passed in is also the list returned.
    /// </summary>
    List<Item> AddItemList(ref List<Item> itemList, string itemName, int count)
    {
        if (itemName.Contains("Item"))
        {
            Item item = ItemManager.Instance.GetItem(itemName);
            if (item)
            {
                // The count is written onto the Item that ItemManager returns, before it is
                // listed.
                item.RewardCount = count;
                itemList.Add(item);
            }
        }
        else if (itemName.Contains("Mission"))
        {
            Mission mission = Singleton<MissionManager>.Instance.GetMissionByMissionName(itemName);
            // Missions are added without a count, so the amount from the JSON is not applied to
            // them.
            itemList.Add(mission);
        }
        return itemList;
    }


    public string GetItemProductID(Item item)
    {
        var data = GetDataFromItem(item);
        // Returns an empty string when no loaded record matches the item's name.
        if (data == null) return string.Empty;

        return data.ProductID;
    }

    #endregion
}

/*
 * Builds one shop entry from a spreadsheet row given as key/value cells and exposes the parsed
 * values through read-only properties. The constructor walks the cells once and fills a field for
 * each recognised key. Most keys carry an "_AND" suffix added by GetPlatform, while KEY, TYPE, MAP
 * and BUFF are matched as written. Numbers are parsed with TryParse, so a blank or malformed cell
 * leaves 0, and cells with unrecognised keys are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 414

public class ShopValueData
{
    private const string KEY = "KEY";
    private const string TYPE = "TYPE";
    private const string SORT = "SORT";
    private const string COIN = "COIN";
    private const string TOKEN = "TOKEN";
    private const string RMB = "RMB";
    private const string GIFT_ORG = "GIFTORG";
    private const string RANK = "RANK";
    private const string REWARDS = "REWARDS";
    private const string STAR = "STAR";
    private const string QUALITY = "QUALITY";
    private const string MAP = "MAP";
    private const string BUFF = "BUFF";
    private const string UNLOCK_STAR = "UNLOCK_STAR";
    private const string PRODUCTID = "PRODUCTID";

    /// <summary>
    /// Casts 1 through 4 to Item.EQuality; anything else, including the 0 from a failed parse,
    /// gives None.
    /// </summary>
    private Item.EQuality GetQuaility(int quaility)
    {
        if (quaility > 0 && quaility <= 4)
        {
            return (Item.EQuality)quaility;
        }
        return Item.EQuality.None;
    }

    /// <summary>
    /// Appends the "_AND" suffix, so COIN becomes "COIN_AND".
    /// </summary>
    private string GetPlatform(string str)
    {
        return str + "_AND";
    }

    /// <summary>
    /// A null list leaves every field at its default. Null cells are skipped, and when a key
    /// appears twice the later cell wins.
    /// </summary>
    public ShopValueData(List<ExcelDataManager.ItemCellInfo> infoList)
    {
        if (infoList == null)
            return;
        // Shared by every integer branch. TryParse sets it to 0 on failure, so a bad cell never
        // inherits an earlier cell's number.
        int num = 0;
        for (int index = 0; index < infoList.Count; ++index)
        {
            if (infoList[index] != null)
            {
                if (infoList[index].key.Equals(KEY))
                {
                    this._name = infoList[index].value;
                }                
				else if (infoList[index].key.Equals(TYPE))
                {
                    this._type = infoList[index].value;
                }
				else if (infoList[index].key.Equals(GetPlatform(SORT)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._sort = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(COIN)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._CoinCost = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(TOKEN)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._TokenCost = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(RMB)))
                {
                    // The money price is parsed as a float, so "6.5" keeps its fraction, unlike
                    // the integer costs.
                    float result = 0f;
                    float.TryParse(infoList[index].value, out result);
                    this._MoneyCost = result;
                }
                else if (infoList[index].key.Equals(GetPlatform(GIFT_ORG)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._OrgPrice = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(RANK)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._Rank = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(REWARDS)))
                {
                    this._Rewards = infoList[index].value;
                }
                else if (infoList[index].key.Equals(GetPlatform(PRODUCTID)))
                {
                    this._ProductID = infoList[index].value;
                }
                else if (infoList[index].key.Equals(GetPlatform(STAR)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._Star = num;
                }
                else if (infoList[index].key.Equals(GetPlatform(QUALITY)))
                {
                    int.TryParse(infoList[index].value, out num);
                    this._Quality = GetQuaility(num);
                }
                else if (infoList[index].key.Equals(MAP))
                {
                    // Stores the name returned by GameTools.GetLockMapIconName for the cell, not
                    // the raw cell value.
                    this._Map = GameTools.GetLockMapIconName(infoList[index].value);
                }
                else if (infoList[index].key.Equals(BUFF))
                {
                    // The buff value is parsed as a float, so fractional values survive.
                    float result = 0f;
                    float.TryParse(infoList[index].value, out result);
                    this._Buff = result;
                }
                else if (infoList[index].key.Equals(GetPlatform(UNLOCK_STAR)))
                {
                    // Parsed as an integer before being stored as a float, so "2.5" fails the
                    // parse and becomes 0.
                    int.TryParse(infoList[index].value, out num);
                    this._UnlockStar = (float)num;
                }
            }
        }
    }

    private string _name;
    public string Name
    {
        get
        {
            return this._name;
        }
    }

    private string _type;
    public string type
    {
        get
        {
            return this._type;
        }
    }
    /// <summary>
    /// Sort order read from the SORT_AND cell.
    /// </summary>
    private int _sort;
    public int m_sort
    {
        get
        {
            return this._sort;
        }
    }
    private int _CoinCost;
    public int CoinCost
    {
        get
        {
            return this._CoinCost;
        }
    }
    private int _TokenCost;
    public int TokenCost
    {
        get
        {
            return this._TokenCost;
        }
    }
    private float _MoneyCost;
    public float MoneyCost
    {
        get
        {
            return this._MoneyCost;
        }
    }
    /// <summary>
    /// Value read from the GIFTORG_AND cell as an integer.
    /// </summary>
    private int _OrgPrice;
    public int OrgPrice
    {
        get
        {
            return this._OrgPrice;
        }
    }
    private int _Rank;
    public int Rank
    {
        get
        {
            return this._Rank;
        }
    }
    private string _Rewards;
    public string Rewards
    {
        get
        {
            return this._Rewards;
        }
    }
    private string _ProductID;
    public string ProductID
    {
        get
        {
            return this._ProductID;
        }
    }
    private int _Star;
    public int Star
    {
        get
        {
            return this._Star;
        }
    }
    private Item.EQuality _Quality;
    public Item.EQuality Quality
    {
        get
        {
            return this._Quality;
        }
    }

   
    private string _Map;
    public string Map
    {
        get
        {
            return this._Map;
        }
    }

    private float _Buff;
    public float Buff
    {
        get
        {
            return this._Buff;
        }
    }

    private float _UnlockStar;
    public float UnlockStar
    {
        get
        {
            return this._UnlockStar;
        }
    }
}

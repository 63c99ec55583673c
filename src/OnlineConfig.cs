/*
 * Parses the login config into ad settings, per-item discount settings and a set of flag strings,
 * which OnlineManager.SetConfig then hands to the game systems.
 */
using System.Collections;
using System.Collections.Generic;

public class OnlineItemConfig
{
    public string itemName;
    public bool discounted;
    public int discountCost;

    public override string ToString()
    {
        // Gives a comma-separated form; for example, name "gem", discounted true and cost 5 give
        // "gem,True,5".
        return itemName + "," + discounted.ToString() + "," + discountCost.ToString();
    }
}

public class OnlineConfig
{
    public OnlineAdsConfig Ads { get; private set; }
    public List<OnlineItemConfig> ItemConfigList { get; private set; }
    public List<string> Flags { get; private set; }

    public OnlineConfig(Hashtable data)
    {
        Ads = new OnlineAdsConfig(HashtableUtils.GetHashtable(data, "ads"));

        ItemConfigList = new List<OnlineItemConfig>();
        Hashtable itemsData = HashtableUtils.GetHashtable(data, "items");
        // Each key becomes the item name, and items come out in the Hashtable's enumeration order,
        // which is not the order written in the data.
        foreach (string key in itemsData.Keys)
        {
            Hashtable itemData = HashtableUtils.GetHashtable(itemsData, key);

            OnlineItemConfig newItemConfig = new OnlineItemConfig
            {
                itemName = key,
                discounted = HashtableUtils.GetBool(itemData, "discounted", false),
                discountCost = HashtableUtils.GetInt(itemData, "discount_cost", 0),
            };

            ItemConfigList.Add(newItemConfig);
        }

        Flags = new List<string>();
        ArrayList flags = HashtableUtils.GetArrayList(data, "flags");
        foreach (string flag in flags)
        {
            // Skips repeats so each flag appears once; for example, [a, b, a] gives [a, b].
            if (!Flags.Contains(flag))
            {
                Flags.Add(flag);
            }
        }
    }
}

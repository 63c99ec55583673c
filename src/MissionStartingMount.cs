/*
 * A reward that is also an objective, completed once its mission's current plus pending stars
 * reach requiredStars. Granting it selects this mount on its mission rather than adding an item.
 * It has no score or description of its own, reports itself as its reward, and takes its icon from
 * the mission. Its selection icon follows an item set's equipped item when itemSetName names a
 * known set.
 */
using UnityEngine;
using System.Collections;

public class MissionStartingMount : Reward, IObjective
{
	public string itemSetName;
	public Mission mission;
	public string displayName;
	public string selectTitle;
	public int requiredStars;
	public string startingMountName;
	public GUIModel model;
	public Bundle[] bundles;
	public Model signModel;
	public int signMapOffset;
	public Bundle[] signBundles;



    public override GUIModel Model 
    {
        get 
        {
            return model;
        }
    }

    public override System.Collections.Generic.IList<Bundle> Bundles
    {
        get 
        {
            return bundles;
        }
    }

    public override string AnalyticsDescription 
    {
        get 
        {
            return string.Format("{0}-{1}", this.mission.name, this.startingMountName);
        }
    }

    public string IconName
    {
        get 
        {
            return mission.iconName;
        }
    }

    public string Description
    {
        get 
        {
            return string.Empty;
        }
    }

    public int Score
    {
        get 
        {
            return 0;
        }
    }

    public LeaderboardUnits ScoreUnits
    {
        get 
        {
            return LeaderboardUnits.Point;
        }
    }

    public int RewardStars
    {
        get 
        {
            return 0;
        }
    }

    public Reward Reward
    {
        get 
        {
            return this;
        }
    }

    public bool IsComplete
    {
        get
        {
            // Pending stars count toward the threshold, so 4 current and 2 pending stars meet a
            // requirement of 6.
            return (mission.CurrentStars + mission.PendingStars) >= requiredStars;
        }
    }

    public bool IsFinalised
    {
        get
        {
            // A mount needing no stars always reads as finalised without consulting the save,
            // although the setter still writes the flag.
            return (requiredStars == 0) ? true : SaveGameManager.GetStartingMountIsFinalised(mission.name, name);
        }

        set
        {
            SaveGameManager.SetStartingMountIsFinalised(mission.name, name, value);
        }
    }

    public string UniqueId 
    {
        get 
        {
            return StringUtils.Concat(mission.name, "-", name);
        }
    }

    public string SelectionIconName
    {
        get
        {
            if(string.IsNullOrEmpty(itemSetName) == false)
            {
                ItemSet itemSet = ItemManager.Instance.GetItemSet(itemSetName);
                
                if(itemSet != null)
                {
                    // Uses the set's default item when nothing is equipped; with no set name or an
                    // unknown set, the Reward's own iconName is returned.
                    return (itemSet.EquippedItem != null ? itemSet.EquippedItem.iconName : itemSet.DefaultItem.iconName);
                }
            }
            
            return iconName;
        }
    }

    public override void GiveToPlayer(string transactionId)
    {
        // Granting does not add an item; it switches the starting mount on the mission.
        mission.SelectStartingMount(this);
    }
    
    public void SendVOEvent2D(VOEvent voEvent)
    {
        if(model != null)
        {
            // Nothing is sent when no model is assigned.
            model.SendVOEvent2D(voEvent, true);
        }
    }
}

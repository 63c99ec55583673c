/*
 * A serialisable OR of player-progress checks used to decide tutorial page sets. IsMet returns
 * true on the first check that passes: always-show, rank, stars, an equipped item, an owned item,
 * an affordable item, a finalised challenge, or a finalised star-gated starting mount. With
 * nothing set it returns false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialCondition
{
	public bool alwaysShow;
	/// <summary>
	/// A value of 0 or below disables the rank check; only positive thresholds are compared.
	/// </summary>
	public int minRank = -1;
	public int minStarCount = -1;
	
	public List<Item> equippedItems;
	public List<Item> ownedItems;
	public List<Item> canBuyItems;
	public List<Challenge> completedChallenges;
	public List<Mission> missionStartingMounts;

	public bool IsMet()
	{
		if (this.alwaysShow == true)
		{
			return true;
		}

		if (minRank > 0 && RankManager.Instance.CurrentRank >= minRank)
		{
			return true;
		}

		if (minStarCount > 0 && ChallengeManager.Instance.TotalCurrentStars >= minStarCount)
		{
			return true;
		}

		foreach (Item item in this.equippedItems)
		{
			ItemSet itemSet = ItemManager.Instance.GetItemSet(item);

			if (itemSet.EquippedItem == item)
			{
				return true;
			}
		}

		foreach (Item item in this.ownedItems)
		{
			// Boosters count as owned only while some are held; other items count once unlocked.
			if (item is Item_Booster)
			{
				Item_Booster booster = item as Item_Booster;

				if (booster.CurrentCount > 0)
				{
					return true;
				}
			}
			else if (item.Unlocked)
			{
				return true;
			}
		}

		foreach (Item item in this.canBuyItems)
		{
			// Passes if at least one listed item costs no more than the saved coin balance.
			if (item.CoinCost <= SaveGameManager.Coins)
			{
				return true;
			}
		}

		foreach (Challenge challenge in this.completedChallenges)
		{
			if (challenge.IsFinalised)
			{
				return true;
			}
		}

		foreach (Mission mission in this.missionStartingMounts)
		{
			foreach(MissionStartingMount startingMount in mission.startingMounts)
			{
				// Only starting mounts that require stars take part; free ones never satisfy the
				// condition.
				if (startingMount.requiredStars > 0 && startingMount.IsFinalised)
				{
					return true;
				}
			}
		}

		return false;
	}
}

/*
 * One thing the player can own, buy, equip or be given: a shop entry, a booster, a gift product, a
 * map. Ownership and the viewed/used flags live in the save game under the item's name. Prices
 * come from the inspector, are replaced by the shop value table row (valueData) when it has one,
 * and a discount from the online item config applies on top (RefreshCurrentCost).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
	/// <summary>
	/// Shop quality grade; the value table stores 1..4, anything else reads as None.
	/// </summary>
	public enum EQuality
	{
		None = 0,
		Normal,
		Good,
		Rare,
		Legendary
	}

	[Serializable]
	public class Requirements
	{
		/// <summary>
		/// When set, this item is unlocked as soon as the required item is.
		/// </summary>
		public Item item;
	}

	/// <summary>
	/// Coins and tokens a product pack hands out, read from its value table rewards.
	/// </summary>
	public class RewardCurrency
	{
		public int coin;
		public int token;
	}

	[Header("Item")]
	public string displayName;
	public string iconName;
	public string imageName;
	public GUIModel model;
	public List<Bundle> bundles = new List<Bundle>();
	public List<Bundle> previewBundles = new List<Bundle>();
	public Requirements requirements = new Requirements();
	public List<Challenge> challenges = new List<Challenge>();
	public List<string> challengeFlags = new List<string>();
	/// <summary>
	/// Modifiers a run starts with while this item is equipped.
	/// </summary>
	public List<Modifier> modifiers = new List<Modifier>();

	[Header("Cost")]
	public int coinCost;
	public int tokenCost;
	public float moneyCost;
	public int orgPrice;
	public string productId;
	public bool hidden;

	/// <summary>
	/// The shop value table row of this item; null when the table has none.
	/// </summary>
	[NonSerialized]
	public ShopValueData valueData;

	private int m_currentCoinCost;
	private int m_currentTokenCost;
	private bool m_costRefreshed;
	private OnlineItemConfig m_config;

	public int RewardCount { get; set; }

	public virtual string DisplayName
	{
		get { return string.IsNullOrEmpty(displayName) ? name : displayName; }
	}

	public string IconName
	{
		get { return iconName; }
	}

	public List<Bundle> Bundles
	{
		get { return bundles; }
	}

	public int BaseCoinCost
	{
		get { return valueData != null ? valueData.CoinCost : coinCost; }
	}

	public int BaseTokenCost
	{
		get { return valueData != null ? valueData.TokenCost : tokenCost; }
	}

	public int CoinCost
	{
		get
		{
			if(!m_costRefreshed)
			{
				RefreshCurrentCost();
			}
			return m_currentCoinCost;
		}
	}

	public int TokenCost
	{
		get
		{
			if(!m_costRefreshed)
			{
				RefreshCurrentCost();
			}
			return m_currentTokenCost;
		}
	}

	public float MoneyCost
	{
		get { return valueData != null ? valueData.MoneyCost : moneyCost; }
	}

	public int OrgPrice
	{
		get { return valueData != null ? valueData.OrgPrice : orgPrice; }
	}

	public string ProductID
	{
		get { return (valueData != null && !string.IsNullOrEmpty(valueData.ProductID)) ? valueData.ProductID : productId; }
	}

	public RewardCurrency Reward
	{
		get
		{
			RewardCurrency reward = new RewardCurrency();
			reward.coin = ShopValueManager.instance.GetItemRewardCurrency(this, "coin");
			reward.token = ShopValueManager.instance.GetItemRewardCurrency(this, "token");
			return reward;
		}
	}

	/// <summary>
	/// Owned (bought or given), unlocked through its required item, or free.
	/// </summary>
	public virtual bool Unlocked
	{
		get
		{
			if(SaveGameManager.GetItem(name) != null)
			{
				return true;
			}
			if(requirements != null && requirements.item != null)
			{
				return requirements.item.Unlocked;
			}
			return BaseCoinCost <= 0 && BaseTokenCost <= 0 && MoneyCost <= 0f;
		}
	}

	/// <summary>
	/// Unlocked and not yet viewed. Setting it false marks the item viewed.
	/// </summary>
	public virtual bool IsNew
	{
		get
		{
			SaveGameItem saved = SaveGameManager.GetItem(name);
			return Unlocked && (saved == null || !saved.HasBeenViewed);
		}
		set
		{
			if(Unlocked)
			{
				SaveGameManager.CurrentSaveGame.SetItemViewed(name, !value);
			}
		}
	}

	/// <summary>
	/// A locked item whose online config offers it cheaper than its base cost.
	/// </summary>
	public virtual bool IsDiscounted
	{
		get { return !Unlocked && m_config != null && m_config.discounted; }
	}

	public bool Hidden
	{
		get { return hidden; }
	}

	public bool IsAvailable
	{
		get { return !Hidden; }
	}

	public bool HasBeenUsed
	{
		get
		{
			SaveGameItem saved = SaveGameManager.GetItem(name);
			return saved != null && saved.HasBeenUsed;
		}
	}

	/// <summary>
	/// Stars of this item's objectives already finalised.
	/// </summary>
	public virtual int CurrentStars
	{
		get
		{
			int stars = 0;
			foreach(Challenge challenge in challenges)
			{
				if(challenge != null && challenge.IsFinalised)
				{
					stars += challenge.RewardStars;
				}
			}
			return stars;
		}
	}

	public virtual int MaxStars
	{
		get
		{
			int stars = 0;
			foreach(Challenge challenge in challenges)
			{
				if(challenge != null)
				{
					stars += challenge.RewardStars;
				}
			}
			return stars;
		}
	}

	/// <summary>
	/// Stars of objectives complete but not yet finalised.
	/// </summary>
	public virtual int PendingStars
	{
		get
		{
			int stars = 0;
			foreach(Challenge challenge in challenges)
			{
				if(challenge != null && challenge.IsComplete && !challenge.IsFinalised)
				{
					stars += challenge.RewardStars;
				}
			}
			return stars;
		}
	}

	public void SetConfig(OnlineItemConfig config)
	{
		m_config = config;
		RefreshCurrentCost();
	}

	/// <summary>
	/// Current costs: the base costs, with the online discount cost replacing the coin cost (or
	/// the token cost of a token-only item) while the item is discounted.
	/// </summary>
	public void RefreshCurrentCost()
	{
		m_costRefreshed = true;
		m_currentCoinCost = BaseCoinCost;
		m_currentTokenCost = BaseTokenCost;

		if(m_config != null && m_config.discounted)
		{
			if(m_currentCoinCost > 0 || m_currentTokenCost <= 0)
			{
				m_currentCoinCost = m_config.discountCost;
			}
			else
			{
				m_currentTokenCost = m_config.discountCost;
			}
		}
	}

	/// <summary>
	/// Called when the item has been paid for with money: the pack's contents are granted, or the
	/// item itself when it lists none.
	/// </summary>
	public virtual void OnPurchase(string transactionId)
	{
		if(valueData != null)
		{
			ShopValueManager.instance.AddItemRewards(this);
		}
		else
		{
			SaveGameManager.AddRewardItem(name, Mathf.Max(1, RewardCount), transactionId);
		}
	}
}

/*
 * A money product that gives coins; the amount is the value table reward, else RewardCount.
 */
using System;
using UnityEngine;

public class Item_CoinPack : Item_Product
{
	public static Action<int> CoinsPurchased;

	public int coinCount;

	public override void OnPurchase(string transactionId)
	{
		int coins = Reward.coin > 0 ? Reward.coin : Mathf.Max(coinCount, RewardCount);
		SaveGameManager.AddCoins(coins, transactionId);
		if(CoinsPurchased != null)
		{
			CoinsPurchased(coins);
		}
	}
}

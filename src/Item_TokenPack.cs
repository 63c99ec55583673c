/*
 * A money product that gives tokens; the amount is the value table reward, else RewardCount.
 */
using UnityEngine;

public class Item_TokenPack : Item_Product
{
	public int tokenCount;

	public override void OnPurchase(string transactionId)
	{
		int tokens = Reward.token > 0 ? Reward.token : Mathf.Max(tokenCount, RewardCount);
		SaveGameManager.AddTokens(tokens, transactionId);
	}
}

/*
 * A product bought with real money (gift bags, packs); its contents come from the shop value
 * table's rewards. Gift products are remembered as bought so the gift list can order them.
 */
using UnityEngine;

public class Item_Product : Item
{
	[Header("Product")]
	public bool BuyMultiTimes;
	public int Order;
	/// <summary>
	/// Online switch key that must be on for the product to be offered; empty for always.
	/// </summary>
	public string onlineControlParam;

	public override void OnPurchase(string transactionId)
	{
		SaveGameManager.AddGiftItemBought(name);
		base.OnPurchase(transactionId);
	}
}

/*
 * The store of a build without billing: nothing can be bought or restored, and every request
 * answers with its failure event.
 */
using UnityEngine;

public class StoreManager_None : StoreManager
{
	public override bool IsBillingSupported { get { return false; } }
	public override bool IsRestoreTransactionsSupported { get { return false; } }

	public override void RestorePayment()
	{
	}

	public override void RestoreTransactions()
	{
		HandleRestoreTransactionsFailed("not supported");
	}

	public override bool GetProductFormattedCost(Item product, ref string cost, ref string currency)
	{
		return false;
	}

	public override bool CanPurchaseProduct(Item product)
	{
		return false;
	}

	public override void LoadProductList(string[] productIds)
	{
	}

	public override void PurchaseProduct(string productId, bool showConfirm = false, string title = "")
	{
		HandlePurchaseProductFailed("not supported");
	}
}

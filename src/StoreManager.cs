/*
 * The in-app store: the platform variants (StoreManager_Android, StoreManager_None and those
 * built on it) buy products and restore purchases through their SDKs and answer through the
 * events below. A success grants the product as an item purchase and records the transaction.
 */
using UnityEngine;
using System;

public abstract class StoreManager : Singleton<StoreManager>
{
	/// <summary>The store page that OpenStore shows (rate or update the app).</summary>
	public string storeUrl = string.Empty;

	public event Action<string, string> OnPurchaseProductSucceeded;	// product id, transaction id
	public event Action<string> OnPurchaseProductFailed;			// reason, "__cancel" when the player cancelled
	public event Action OnRestoreTransactionsSucceeded;
	public event Action<string> OnRestoreTransactionsFailed;

	public abstract bool IsBillingSupported { get; }
	public abstract bool IsRestoreTransactionsSupported { get; }

	public abstract void RestorePayment();
	public abstract void RestoreTransactions();
	public abstract bool GetProductFormattedCost(Item product, ref string cost, ref string currency);
	public abstract bool CanPurchaseProduct(Item product);
	public abstract void LoadProductList(string[] productIds);
	public abstract void PurchaseProduct(string productId, bool showConfirm = false, string title = "");

	public virtual void OpenStore()
	{
		if (!string.IsNullOrEmpty(storeUrl))
		{
			Application.OpenURL(storeUrl);
		}
	}

	protected void HandlePurchaseProductSucceeded(string productId, string cost, string currency, string receipt, string signature, string transactionId)
	{
		Item product = ItemManager.Instance.FindProduct(productId);
		if (product)
		{
			product.OnPurchase(transactionId ?? string.Empty);
		}

		AnalyticsManager.SendTransaction(productId, cost, currency, receipt, signature);

		if (OnPurchaseProductSucceeded != null)
		{
			OnPurchaseProductSucceeded(productId, transactionId);
		}
	}

	protected void HandlePurchaseProductFailed(string reason)
	{
		if (OnPurchaseProductFailed != null)
		{
			OnPurchaseProductFailed(reason);
		}
	}

	protected void HandleRestoreTransactionsSucceeded()
	{
		if (OnRestoreTransactionsSucceeded != null)
		{
			OnRestoreTransactionsSucceeded();
		}
	}

	protected void HandleRestoreTransactionsFailed(string reason)
	{
		if (OnRestoreTransactionsFailed != null)
		{
			OnRestoreTransactionsFailed(reason);
		}
	}

	/// <summary>
	/// Reports a purchase that has been sent to the payment SDK and waits for its answer.
	/// </summary>
	protected void TalkingDataPurchaseingWaitConfirmCallBack(string orderId, string productId, float moneyCost, string currency, double virtualCurrencyAmount, string channel)
	{
		Item product = ItemManager.Instance.FindProduct(productId);
		string productName = product ? product.name : productId;
		Yodo1U3dConstants.PayType payType = Yodo1SDKManager.payType == Yodo1SDKManager.PayType.Other ? Yodo1U3dConstants.PayType.PayTypeChannel : Yodo1U3dConstants.PayType.PayTypeSMS;
		Yodo1DataAnalytics.TalkingDataOnChargeRequest(orderId, productId, moneyCost, virtualCurrencyAmount, productName, payType);
	}

	protected void TalkingDataPurchaseSuccessfulCallBack(string orderId)
	{
		Yodo1DataAnalytics.TalkingDataOnChargeSuccess(orderId);
	}
}

/*
 * Stand-in for the Yodo1 payment SDK. There is no billing off the device, so every purchase
 * answers unpaid (failed) through the purchase delegate; goods are never confirmed as sent.
 * A stand-in: no payment channel is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class Yodo1U3dPayment
{
	public static List<Yodo1U3dConstants.PayType> getPayTypeList()
	{
		return new List<Yodo1U3dConstants.PayType> { Yodo1U3dConstants.PayType.PayTypeSMS, Yodo1U3dConstants.PayType.PayTypeChannel };
	}

	public static void purchase(string productId, Yodo1U3dConstants.PayType payType)
	{
		Debug.Log("[Yodo1 stand-in] purchase " + productId + " by " + payType + ": unpaid");
		if (Yodo1U3dSDK.PurchaseDelegate != null)
		{
			Yodo1U3dSDK.PurchaseDelegate(Yodo1U3dConstants.PayStatus.PayFail, string.Empty, productId, payType);
		}
	}

	public static void sendGoods(string orderId)
	{
		Debug.Log("[Yodo1 stand-in] send goods " + orderId);
	}
}

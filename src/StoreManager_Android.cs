/*
 * Runs Android in-app purchases through Yodo1SDKManager. PurchaseProduct finds the item and either
 * pays at once or opens a popup whose buttons call ConfirmePurchase or CancelPurchase.
 * ConfirmePurchase logs a pending order, subscribes PurchaseCallBack and starts payment. The
 * callback unsubscribes, reports success or failure to the base handlers, and may show an
 * interstitial on failure. purchasingProduct and orderId carry state between these steps, so a
 * second purchase started before the callback overwrites them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

    public partial class StoreManager_Android : StoreManager {

        public override bool IsBillingSupported {
            get { return m_billingSupported; }
        }
        
        public override bool IsRestoreTransactionsSupported {
            get { return true; }
        }
        
        public override void RestorePayment(){
            
        }
        
        bool m_billingSupported = true;
        
        // Use this for initialization
        void Start () {
        
        }
        
        
        public override void RestoreTransactions ()
        {
            // Every product here is a pack granted when bought: nothing is left to restore.
            HandleRestoreTransactionsSucceeded();
        }
        
        
        /// <summary>
        /// Cost is the plain MoneyCost number, so 6 becomes "6", with a fixed currency symbol; the
        /// method always reports success.
        /// </summary>
        public override bool GetProductFormattedCost (Item product, ref string cost, ref string currency)
        {
            cost = product.MoneyCost.ToString();
            currency = "元";
            return true;
        }
        
        public override bool CanPurchaseProduct (Item product)
        {
            return true;
        }
        
        public override void LoadProductList (string[] productIds)
        {

        }

        Item purchasingProduct;

        string orderId;
        private void ConfirmePurchase() {
            // gz starts at 1 and takes the reward's coin amount for gift items; it is sent with
            // the pending order.
            double gz = 1;
            if (purchasingProduct is Item_Product_Gift)
            {
                gz = ((Item_Product_Gift)purchasingProduct).Reward.coin;
            }
            if (purchasingProduct)
            {
                // The order id is a prefix plus local time to the second; PurchaseCallBack later
                // marks this same id as paid.
                orderId = "Yodo1" + DateTime.Now.ToString("yyyyMMddHHmmss");
                TalkingDataPurchaseingWaitConfirmCallBack(orderId, purchasingProduct.ProductID, purchasingProduct.MoneyCost, "CNY", gz, Yodo1U3dUtils.GetPublishChannelCode());
                // Each Pay gets one subscription, and PurchaseCallBack removes itself, so repeated
                // purchases do not stack handlers.
                Yodo1SDKManager.PurchaseCallBack += PurchaseCallBack;
                Yodo1SDKManager.Pay(purchasingProduct.ProductID);
            }else{
				HandlePurchaseProductFailed("error");
			}
		}
        private void CancelPurchase() {
            // Reports a user cancel with the "__cancel" reason, distinct from the "error" and
            // "fail" reasons used elsewhere.
            HandlePurchaseProductFailed("__cancel");
        }

        public override void PurchaseProduct(string productId, bool showConfirm = false, string title = "")
        {

            Item product = ItemManager.Instance.FindProduct(productId);
            purchasingProduct = product;
            // Without a confirm the payment starts at once; with one, the payment waits for the
            // popup's confirm button.
            if (!showConfirm)
            {
                ConfirmePurchase();
            }
            else
            {

                string productName = product.DisplayName + "_AND";

                string context = string.Format(GUIUtils.GetTermTranslation("YODO1_BUY_CONFIRM_DES"), product.MoneyCost, GUIUtils.GetTermTranslation(productName));
                // Here the popup has a single button wired to CancelPurchase and no confirm
                // action, so this branch never starts a payment.
                if (Yodo1SDKManager.isSupportWechat())
                {
                    GameTools.PopWindows(string.Empty, title, CancelPurchase, null, GUIPiece_Tip.ETipType.singleButton);
                }
                else
                {
                    GameTools.PopWindows(title, context, ConfirmePurchase, CancelPurchase, GUIPiece_Tip.ETipType.buyButton);
                }
            }
        }

		public void PurchaseCallBack(Yodo1U3dConstants.PayStatus result){
            GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
            Yodo1SDKManager.PurchaseCallBack -= PurchaseCallBack;
            // Statuses other than success, fail and cancel only hide the loading piece and
            // unsubscribe, without reporting a result.
            if(result == Yodo1U3dConstants.PayStatus.PaySuccess){
                HandlePurchaseProductSucceeded(purchasingProduct.ProductID,purchasingProduct.MoneyCost.ToString(),null,null,null,null);
                TalkingDataPurchaseSuccessfulCallBack(orderId);
            }
            else if (result == Yodo1U3dConstants.PayStatus.PayFail || result == Yodo1U3dConstants.PayStatus.PayCancel)
            {
				// isShowAD allows one interstitial per ShowAdTime window: it is set here and
				// cleared by LockTime, which waits in scaled time.
				if(!isShowAD&&Yodo1SDKManager.instance.m_isShowAd_IAP){
				    Yodo1SDKManager.showInterstitialAd(Yodo1SDKManager.VideoStatus.RELIVE);
				    isShowAD=true;
				    StartCoroutine(LockTime());
				}
				HandlePurchaseProductFailed("fail");
            }
		}
		
		private bool isShowAD = false;
		System.Collections.IEnumerator LockTime()
		{
			yield return new WaitForSeconds(Yodo1SDKManager.instance.ShowAdTime);
			isShowAD = false;
		}
        /// <summary>
        /// Hides the loading piece whenever the app regains focus, as well as in PurchaseCallBack.
        /// </summary>
        void OnApplicationFocus(bool focused)
        {
            if (focused )
            {
                GUIPiece.Get<GUIPiece_Yodo1Loading>().Hide();
            }
        }
    }

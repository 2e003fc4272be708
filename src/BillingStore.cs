/*
 * Implements the store on top of BillingManager: a purchase by string id calls
 * BillingManager.Instance.Pay, and the result comes back through BillingManager's PurchaseSuccess
 * and PurchaseFail events. The constructor calls InitStore, which subscribes the two handlers only
 * when running in play mode on Android. Whichever handler fires first builds a PurchaseResultData,
 * hands it to the callback saved in qi and then clears qi. On the CTEStore channel the id reported
 * on success is the product id remembered when the purchase began, not the id from the event.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using UniShare;

public class BillingStore : StoreBase
{
    string currentProductId;
    string _productId;
    public BillingStore()
    {
        Debug.Log("BillingStore is inited!!!!!!!!!!!!");
        isStoreInited = false;
        buying = false;
        tempProductId = string.Empty;
        InitStore();
    }
    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
    }
    public override void PurchaseItem(string productId,Action<PurchaseResultData> purchaseCallback)
    {
        // A purchase started before the previous one resolves overwrites qi, so only the latest
        // caller receives a result.
        qi = purchaseCallback;
        BillingManager.Instance.Pay(productId);
        if(BillingManager.Instance.channelEnum == BillingChannelEnum.CTEStore)
        {
            // Only the CTEStore channel needs this id, because OnPurchased reports it in place of
            // the id that comes with the event.
            _productId = productId;
        }
    }
    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }

    public override void PurchaseItem(ProductEnum productId, Action<PurchaseResultData> purchaseCallback)
    {
    }
    public override void InitStore()
    {
        if (Application.isPlaying && Application.platform == RuntimePlatform.Android && !isStoreInited)
        {
            // Removing the handlers before adding them means a repeated init cannot attach each
            // handler twice.
            ClearEvents();
			
            RegisterEvents();
            isStoreInited = true;
        }
    }
			
    private void OnPurchased(string id)
    {
        PurchaseResultData result = new PurchaseResultData () ;
		result.result = PurchaseResultEnum.PURCHASED;
		
        Debug.Log("Billing purchase successfully: --------------> " + id);
		
        result.id = id;
        
        if (BillingManager.Instance.channelEnum == BillingChannelEnum.CTEStore)
        {
            result.id = _productId;
        }
        
        if(qi != null)
        {
            qi(result);
            // Clearing qi means a second event for the same purchase reaches no caller.
            qi = null;
        }
    }
    
    private void OnFailedToPurchase(string err)
    {
        Debug.Log("Billing err:" + err);
        PurchaseResultData result = new PurchaseResultData () ;
		// A FAILED result carries no id, and the error text goes only to the log.
		result.result = PurchaseResultEnum.FAILED;
        
        if(qi != null)
        {
            qi(result);
            qi = null;
        }
    }

    private void ClearEvents()
    {
		BillingManager.Instance.PurchaseSuccess -= OnPurchased;
		BillingManager.Instance.PurchaseFail -= OnFailedToPurchase;
    }

    private void RegisterEvents()
    {
		BillingManager.Instance.PurchaseSuccess += OnPurchased;
		BillingManager.Instance.PurchaseFail += OnFailedToPurchase;
    }
}

/*
 * Implements the store with the same result-delivery shape as BillingStore but without a payment
 * back end. The constructor runs InitStore, which on Android in play mode calls ClearEvents and
 * RegisterEvents, both empty here, and then marks the store inited. A purchase by string only
 * saves the callback in qi. OnPurchased sends a PURCHASED result with the given id, and
 * OnFailedToPurchase sends a FAILED result. Each hands its result to that callback once and then
 * clears it.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using UniShare;


/// <summary>
/// KY store.
/// </summary>
public class KYStore : StoreBase
{
    public KYStore()
    {
        Debug.Log("KYStore is inited!!!!!!!!!!!!");
        isStoreInited = false;
        buying = false;
        tempProductId = string.Empty;
        InitStore();
    }
    public override void InitStore()
    {
        // In the editor outside play mode, or on other platforms, isStoreInited stays false, so
        // StoreManager.InitStore will try again on its next call.
        if (Application.isPlaying && Application.platform == RuntimePlatform.Android && !isStoreInited)
        {
            ClearEvents();

            RegisterEvents();
            isStoreInited = true;
        }
    }

    public override void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
        qi = purchaseCallback;
    }
    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }

    private void OnPurchased(string id)
    {
        PurchaseResultData result = new PurchaseResultData(); 
        result.result = PurchaseResultEnum.PURCHASED;
        
        Debug.Log("purchase successfully: --------------> " + id);
        
        result.id = id;

        if (qi != null)
        {
            qi(result);
            // Clearing qi ensures that a later success or failure event is not delivered to a
            // caller that has already been answered.
            qi = null;
        }
    }

    private void OnFailedToPurchase(string err)
    {
        Debug.Log("MMBilling err:" + err);
        PurchaseResultData result = new PurchaseResultData();
        // The error text is only logged, and the FAILED result leaves id unset.
        result.result = PurchaseResultEnum.FAILED;

        if (qi != null)
        {
            qi(result);
            qi = null;
        }
    }

    private void ClearEvents()
    {
    }

    private void RegisterEvents()
    {
    }
}

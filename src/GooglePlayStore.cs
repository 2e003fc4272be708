/*
 * Implements the store but does nothing: the constructor only resets the shared purchase state,
 * init, both purchase overloads and restore have empty bodies, so no callback passed to them is
 * invoked, and id conversion returns an empty string.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using UniShare;

public class GooglePlayStore : StoreBase
{
    Action<PurchaseResultData> callback;
    public GooglePlayStore()
    {
        isStoreInited = false;
        buying = false;
        tempProductId = string.Empty;
    }
    
    public override void InitStore()
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {

    }

    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }
}

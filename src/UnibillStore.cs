using System;
using UnityEngine;


/// <summary>
/// Unibill store. The Unibill billing plugin is not in the build, so a purchase only keeps its
/// callback; nothing is granted without a billing answer.
/// </summary>
public class UnibillStore : StoreBase
{
    public UnibillStore()
        : base()
    {
        Debug.Log("UnibillStore is inited!!!!!!!!!!!!");
        isStoreInited = false;
        buying = false;
        tempProductId = string.Empty;
        InitStore();
    }

    public override void InitStore()
    {
    }

    public override void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
        tempProductId = productId;
        qi = purchaseCallback;
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
    }

    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }
}

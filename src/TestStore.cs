/*
 * Implements the store so that every request succeeds at once, on the caller's thread and with no
 * store or init step. Both purchase overloads report PURCHASED, and restore reports a single
 * PURCHASED item.
 */
using System;


/// <summary>
/// Test store.
/// </summary>
public class TestStore : StoreBase
{
    public TestStore()
        : base()
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
        PurchaseResultData result = new PurchaseResultData();
        result.result = PurchaseResultEnum.PURCHASED;
        // Only this overload echoes the requested id back in the result.
        result.id = productId;
        // If the callback is null, the purchase completes silently and nobody is told.
        if (purchaseCallback != null)
        {
            purchaseCallback(result);
        }
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
        RestoredItem item = new RestoredItem();
        item.result = PurchaseResultEnum.PURCHASED;
        if (callback != null)
        {
            callback(item);
        }
    }

    public override void InitStore()
    {
    }

    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }

    public override void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback)
    {
        // The enum overload sets no id, so the result's id keeps its default value.
        PurchaseResultData result = new PurchaseResultData();
        result.result = PurchaseResultEnum.PURCHASED;
        if (purchaseCallback != null)
        {
            purchaseCallback(result);
        }
    }
}

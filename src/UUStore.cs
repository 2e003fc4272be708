/*
 * Implements the store with empty bodies for init, both purchase overloads and restore, so no
 * callback passed to them is invoked; id conversion returns an empty string.
 */
using System;


/// <summary>
/// UU store.
/// </summary>
public class UUStore : StoreBase
{
    public UUStore()
        : base()
    {
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
    }

    public override void InitStore()
    {
    }

    public override void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
    }

    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }
}

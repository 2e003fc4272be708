/*
 * Implements the store with empty bodies for init, both purchase overloads and restore, so no
 * callback passed to them is ever invoked; id conversion returns an empty string.
 */
using System;


/// <summary>
/// Uni pay store.
/// </summary>
public class UniPayStore : StoreBase
{
    public UniPayStore()
        : base()
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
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
    }
}

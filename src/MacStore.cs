/*
 * Implements the store with empty bodies for init, both purchase overloads and restore, so no
 * callback passed to them is ever invoked; id conversion returns an empty string.
 */
using System;


/// <summary>
/// Mac store.
/// </summary>
public class MacStore : StoreBase
{
    /// <summary>
    /// Leaves the fields at their defaults, so tempProductId is null here rather than empty.
    /// </summary>
    public MacStore()
        : base()
    {
    }

    public override void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback)
    {
    }

    protected override string ConvertGeneralProductIdToStoreId(ProductEnum product)
    {
        return string.Empty;
    }

    public override void PurchaseItem(ProductEnum productId, Action<PurchaseResultData> purchaseCallback)
    {
    }

    public override void RestoreTransactions(Action<RestoredItem> callback)
    {
    }

    public override void InitStore()
    {
    }
}

/// <summary>
/// Store named by the "store" key of the game config; None leaves the store unset.
/// </summary>
public enum StoreEnum
{
    None,
    AppStore,
    MacStore,
    UnibillStore,
    GooglePlayStore,
    TestStore,
    KYStore,
    YYStore,
    UUStore,
    STStore,
    BillingStore
}

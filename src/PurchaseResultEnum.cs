/// <summary>
/// Answer of a store purchase or restore; only PURCHASED grants anything.
/// </summary>
public enum PurchaseResultEnum
{
    PURCHASED,
    FAILED,
    CANCELLED,
    DEFERRED
}

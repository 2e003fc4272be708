/// <summary>
/// Billing channel choices; None, value 0, is the unset default.
/// </summary>
public enum BillingChannelEnum
{
    None,
    WoStore,
    AndGame,
    EGame,
    CTEStore,
    UcStore,
    UcAndGameStore,
    ThreeNet,
    QiHu360,
    XiaoMi
}

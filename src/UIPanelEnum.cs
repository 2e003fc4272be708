/// <summary>
/// Panel ids for PanelController; None (0) means no panel.
/// </summary>
public enum UIPanelEnum
{
    None,
    /// <summary>
    /// Members take consecutive values from 0 in the order written, so inserting or moving one
    /// renumbers every later panel wherever the number itself is stored or compared.
    /// </summary>
    AboutUsPanel,
    AddLifeForeverPanel,
    AskRequestPanel,
    BackpackPanel,
    BuyAreaPanel,
    BuySuccessPanel,
    ClearancePanel,
    CustomerServicePanel,
    DailyLandingPanel,
    DataRemindPanel,
    FailureReasonPanel,
    FirstChargePanel,
    GiftPanel,
    LevelInfoPanel,
    LoginPanel,
    LoseTipsPanel,
    MapPanel,
    MenuPanel,
    MessagePanel,
    PassLevelPanel,
    PostPanel,
    RemoveAdsPanel,
    RewardPanel,
    ShopPanel,
    SureBuyPanel,
    SureLeavePanel,
    SureUsePanel,
    TipsforBuyCoinPanel,
    UpdateVersionPanel,
    WinTipsPanel
}

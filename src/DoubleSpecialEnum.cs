/// <summary>
/// Double special match kinds, numbered from None 0 through DoubleTCrossMatch 7.
/// </summary>
public enum DoubleSpecialEnum
{
    None,
    ConvertSameColorToSpecialMatch,
    DoubleCrossMatch,
    MixedCrossMatch,
    StripeMatch,
    ClearScreenMatch,
    CombinationCrossMatch,
    DoubleTCrossMatch
}

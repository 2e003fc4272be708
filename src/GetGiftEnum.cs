/// <summary>
/// State of one day in the daily landing calendar: none not reached, hasGift claimable today,
/// getGift already claimed, DisEable switched off.
/// </summary>
public enum GetGiftEnum
{
    none,
    hasGift,
    getGift,
    DisEable
}

/// <summary>
/// The player's answer to the rating prompt.
/// </summary>
public enum RateMeResultEnum
{
    RATED,
    DECLINED,
    REMIND
}

/// <summary>
/// Blocker types numbered 0 to 10, with None as the default.
/// </summary>
public enum BlockerTypeEnum
{
    None,
    Ice,
    HeavyIce,
    CrackedStone,
    Stone,
    Cage,
    EvilEye,
    SpiderWeb,
    QuickSand,
    ColorStar,
    SpecialStone
}

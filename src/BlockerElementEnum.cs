/// <summary>
/// Blocker element kinds; None at 0 is the default value.
/// </summary>
public enum BlockerElementEnum
{
    None,
    StartFire,
    StartFlower,
    StartMashroom,
    StartSun,
    StartTree,
    StartWater
}

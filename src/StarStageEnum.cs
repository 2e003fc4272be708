/// <summary>
/// Star thresholds of a level; the values 1-3 are the star counts written in Level_Config
/// ("1:1000,2:2000,3:3000") and cast from the reached star count.
/// </summary>
public enum StarStageEnum
{
    None,
    OneStar,
    TwoStar,
    ThreeStar
}

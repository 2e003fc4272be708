/// <summary>
/// One star threshold of a level: the score needed for starType.
/// </summary>
public class StarStageModel
{
    public StarStageEnum starType;
    public int starScore;
}

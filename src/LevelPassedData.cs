/// <summary>
/// One passed level of the player data template: level number, stars and score.
/// </summary>
public class LevelPassedData
{
    public int id;
    public int star;
    public int score;
}

using System.Collections.Generic;

/// <summary>
/// Player progress template read from Config/PlayerData: play count and passed levels.
/// </summary>
public class PlayerData
{
    public int playTimesCount;
    public List<LevelPassedData> levelsPassed = new List<LevelPassedData>();
}

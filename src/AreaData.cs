/// <summary>
/// Plain data record holding an area name, its start and end levels, and required star and key
/// counts, with no behavior of its own.
/// </summary>
public class AreaData
{
    public string area = string.Empty;
    public int startLevel;
    public int endLevel;
    public int needStars;
    public int needKey;
}

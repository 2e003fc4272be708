/// <summary>
/// Kind of quest goal built by TaskFactory.
/// </summary>
public enum TaskType
{
    ScoreAtLevel,
    ArchiveStars
}

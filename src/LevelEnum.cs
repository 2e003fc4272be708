/// <summary>
/// Kind of level; level data stores it as an int: None 0, Battle 1, NoBattle 2.
/// </summary>
public enum LevelEnum
{
    None,
    Battle,
    NoBattle
}

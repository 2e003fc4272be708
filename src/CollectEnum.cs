/// <summary>
/// Collection goal kinds numbered 0 to 3, with None as the default.
/// </summary>
public enum CollectEnum
{
    None,
    CollectFruit,
    CollectTiles,
    DestroyIce
}

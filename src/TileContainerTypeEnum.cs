/// <summary>
/// Kind of board cell: Normal cells hold tiles, Ground is the bottom of a column, Ceiling and
/// Spawner sit above the playable rows, Solid and Empty hold nothing.
/// </summary>
public enum TileContainerTypeEnum
{
    None,
    Normal,
    Empty,
    Ground,
    Ceiling,
    Solid,
    Spawner
}

/// <summary>
/// Kind of board piece; it picks the per-type behaviour a Tile uses. Normal is 0, the default of a
/// placed tile.
/// </summary>
public enum TileTypeEnum
{
    Normal,
    Item,
    Spawner,
    SpecialHorizon,
    SpecialVertical,
    MatchT,
    MatchFive,
    Super,
    ColorStar,
    QuickSand,
    SpiderWeb,
    DoubleObstacle,
    DiscolourTile,
    TimeBomb,
    TimeBonus
}

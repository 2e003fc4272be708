/// <summary>
/// Whether a cell holds a tile (or a blocker that fills it).
/// </summary>
public enum TileContainerStateEnum
{
    Filled,
    Unfilled
}

/// <summary>
/// Engine layers by number; the names match the layer names (LayerMask.NameToLayer).
/// </summary>
public enum LayerMaskEnum
{
    UI = 5,
    Tile = 8,
    TileContainer = 9,
    Blocker = 10,
    Spawner = 11,
    GuideMask = 12
}

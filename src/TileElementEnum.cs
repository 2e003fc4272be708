global using TileElementTypeEnum = TileElementEnum;

/// <summary>
/// Tile colours and their sprite names. The six colours are 1 to 6 in the order of
/// BlockerElementEnum, because spawning casts Random.Range(1, count) to this enum; the special
/// sprite names follow them.
/// </summary>
public enum TileElementEnum
{
    None,
    TileFire,
    TileFlower,
    TileMashroom,
    TileSun,
    TileTree,
    TileWater,
    TileFireHorizontalSpecial,
    TileFlowerHorizontalSpecial,
    TileMashroomHorizontalSpecial,
    TileSunHorizontalSpecial,
    TileTreeHorizontalSpecial,
    TileWaterHorizontalSpecial,
    TileFireVerticalSpecial,
    TileFlowerVerticalSpecial,
    TileMashroomVerticalSpecial,
    TileSunVerticalSpecial,
    TileTreeVerticalSpecial,
    TileWaterVerticalSpecial,
    TileFireTSpecial,
    TileFlowerTSpecial,
    TileMashroomTSpecial,
    TileSunTSpecial,
    TileTreeTSpecial,
    TileWaterTSpecial,
    RainbowPotion
}

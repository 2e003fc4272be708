/// <summary>
/// Shop and backpack item kinds, numbered by position so each value equals the item's id in
/// Config/ItemConfig: 1-3 are the pre-level destroyers, 4-8 the in-game boosters, 9-11 the
/// continue items, 12-13 the lives. CountStart is returned for ids missing from the config.
/// </summary>
public enum ItemType
{
    None,
    RandomDestroyer,
    EnergyBallFiveDestroyer,
    RaiseTenPerDestroyer,
    Hammer,
    HorizontalMagicStick,
    VerticalMagicStick,
    CrossMagicStick,
    SwappingItem,
    FiveMoreSteps,
    FiveMoreTime,
    ResurrectionInGame,
    FiveMoreLife,
    TwityNineMoreLife,
    Gold,
    CountStart
}

/// <summary>
/// What the board is waiting for: None is free play, CantMoveTiles blocks swipes, the Use*
/// values wait for the target of a chosen booster.
/// </summary>
public enum GameStateEnum
{
    None,
    CantMoveTiles,
    UseHammerItem,
    UseSwappingItem,
    UseHorizontalMagicStickItem,
    UseVerticalMagicStickItem,
    UseCrossMagicStickItem
}

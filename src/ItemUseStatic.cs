/// <summary>
/// Payload of the OnUsedGameItem message: which item was used and, for a revive at game end,
/// the blood and moves it gave back.
/// </summary>
public class ItemUseStatic
{
    public ItemType itemType;
    public int addMoves;
    public float addBlood;
    /// <summary>
    /// True when the item was used on the game-over screen; the booster bar is then left as is.
    /// </summary>
    public bool inGameEnd;
}

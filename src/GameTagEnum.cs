/// <summary>
/// Object tags looked up by name (ToString) with GameObject.FindGameObjectWithTag.
/// </summary>
public enum GameTagEnum
{
    GameController,
    GameManager,
    TileGameRoot,
    Pet,
    Enemy
}

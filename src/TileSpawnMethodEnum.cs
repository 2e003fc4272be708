/// <summary>
/// How a spawner picks colours: Auto draws them evenly, Probablity by the level's weights.
/// </summary>
public enum TileSpawnMethodEnum
{
    Auto,
    Probablity
}

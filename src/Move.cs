/// <summary>
/// One queued drop step for a container: the tile that caused it and how many cells it counts.
/// </summary>
public class Move
{
    public TileBehaviour sourceTile;
    public int unit;
}

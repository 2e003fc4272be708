using System.Collections.Generic;

/// <summary>
/// One match found by TileMatch: its kind, the tiles in it, the index in matchedTiles of the tile
/// that becomes the special, and whether it came from a player move.
/// </summary>
public class TileMatchResult
{
    public TileMatchType matchType = TileMatchType.NoMatch;
    public List<TileBehaviour> matchedTiles = new List<TileBehaviour>();
    public int convertTileIndex;
    public bool manuallyMoved;
}

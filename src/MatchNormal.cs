/*
 * Handles a plain match. MergeNeighbours destroys each matched row and column tile that is not
 * newly converted, all with one shared TileStateData, and adds no score here.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchNormal : MatchBase
{
	Tile _ownerTile;
	public MatchNormal (Tile tile) : base (tile)
	{
		_ownerTile = tile;
	}
	
	public override void MergeNeighbours ()
	{
		TileStateData data = new TileStateData();
		List<Tile> neighbourWatches = _ownerTile.matchableTilesRow;
		if (neighbourWatches != null && neighbourWatches.Count>0) {
			foreach (Tile neighbour in neighbourWatches) {
				if (!neighbour.newlyConverted) {
					neighbour.Destruct(data);
				}
			}
		}	
		
		List<Tile> neighbourFaces = _ownerTile.matchableTilesCol;
		if (neighbourFaces != null && neighbourFaces.Count>0) {
			foreach (Tile neighbour in neighbourFaces) {
				if (!neighbour.newlyConverted) {
					neighbour.Destruct (data);
				}
			}
		}
		
		// The owner is destroyed last, and only when it was not just converted into a special
		// tile.
		if (!_ownerTile.newlyConverted) {
			_ownerTile.Destruct (data);
		}
	}

    public override void SetMatchType(MatchTypeEnum matchType)
    {
    }
}

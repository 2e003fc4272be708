/*
 * Handles a T-shaped match. The constructor marks the owner newly converted and turns it into a T
 * special. MergeNeighbours destroys the other matched tiles, adds the flat matchT score and counts
 * the item type.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchT : MatchBase
{
	private Tile _ownerTile;
	
	public MatchT(Tile tile):base(tile)
	{
		_ownerTile = tile;
		// The flag is set before ConvertToT, so the owner is already protected when its neighbours
		// are destroyed.
		_ownerTile.newlyConverted = true;
		_ownerTile.ConvertToT ();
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
					neighbour.Destruct(data);
				}
			}
		}
		
		int point = ConfigContext.Instance.configFiles.scorePoint.matchT;
		TileGameManager.Instance.IncreaseScoreCount (point);
		TileGameManager.Instance.IncreaseItemCount(_ownerTile.itemType);
	}

    public override void SetMatchType(MatchTypeEnum matchType)
    {
    }
}

/*
 * Handles the super match. The owner is marked newly converted so it survives. MergeNeighbours
 * destroys the matched neighbours, then adds the flat matchSuper score and counts the owner's item
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only plain partners are destroyed; partners that are newly converted are
/// left on the board.
/// </summary>
public class MatchSuper : MatchBase
{
	Tile _ownerTile;
	
	public MatchSuper(Tile tile):base(tile)
	{
		_ownerTile=tile;
		_ownerTile.newlyConverted=true; 
		_ownerTile=tile;
	}


    public override void MergeNeighbours()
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
		
		// This is a flat config value, unlike MatchFive, which passes its score through
		// GetComboScore.
		int point = ConfigContext.Instance.configFiles.scorePoint.matchSuper;
		TileGameManager.Instance.IncreaseScoreCount (point);
		TileGameManager.Instance.IncreaseItemCount(_ownerTile.itemType);
    }

    public override void SetMatchType(MatchTypeEnum matchType)
    {
    }
}

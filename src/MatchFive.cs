/*
 * Handles a five-tile match. The owner tile is marked newly converted on construction, so it
 * survives. MergeNeighbours destroys every matched row and column tile that is not newly
 * converted, sharing one TileStateData, then adds the combo-scaled matchFive points and counts the
 * owner's item type.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchFive : MatchBase
{
	private Tile _ownerTile;
	
	public MatchFive (Tile tile):base(tile)
	{
		_ownerTile = tile;
		// Setting this flag keeps the owner out of this merge's destruction, and out of any other
		// merge that checks newlyConverted.
		_ownerTile.newlyConverted = true;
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
		int point = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.matchFive);
		TileGameManager.Instance.IncreaseScoreCount (point);
		TileGameManager.Instance.IncreaseItemCount(_ownerTile.itemType);
	}

    public override void SetMatchType(MatchTypeEnum matchType)
    {
    }
}

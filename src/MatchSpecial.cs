/*
 * Handles a four-tile match that turns the owner into a striped special. The constructor counts
 * the item and converts the owner to a horizontal or vertical special. MergeNeighbours then
 * destroys the other matched tiles and adds the flat matchSpecial score.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchSpecial : MatchBase
{
    private Tile _ownerTile;
	
	public MatchSpecial(Tile tile):base(tile)
	{
		_ownerTile=tile;
		// Conversion happens at construction, so the newlyConverted flag is already set before
		// MergeNeighbours runs.
		ConvertMe();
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
		// A flat score with no combo scaling, unlike MatchFive.
		int point = ConfigContext.Instance.configFiles.scorePoint.matchSpecial;
		TileGameManager.Instance.IncreaseScoreCount (point);
    }
	
	void ConvertMe()
	{
		TileGameManager.Instance.IncreaseItemCount(_ownerTile.itemType);
		_ownerTile.newlyConverted = true;
		// The stripe direction follows the tile's move direction. Only a tile with neither
		// direction gets a random choice.
		if(_ownerTile.moveDirection == MoveDirectionEnum.Horizontal){
			_ownerTile.ConvertToSpecialHorizon();
		}else if(_ownerTile.moveDirection == MoveDirectionEnum.Vertical){
			_ownerTile.ConvertToSpecialVertical();
		}else{
			// The integer overload returns 0 to 100. Values 51 to 100 (50 of 101) give horizontal,
			// and 0 to 50 give vertical.
			float rnd = UnityEngine.Random.Range(0,101);
			bool isHo = rnd > 50 ? true : false;
			if(isHo){
				_ownerTile.ConvertToSpecialHorizon();
			}else{
				_ownerTile.ConvertToSpecialVertical();
			}
		}
	}

    public override void SetMatchType(MatchTypeEnum matchType)
    {
    }
}

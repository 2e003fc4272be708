/*
 * Collects the board around a tile for a mixed cross double-special merge. Neighbour links are
 * walked out to a 5x5 block centred on the tile and cached in fields. The cells are split into an
 * inner 3x3 ring (centre included) and the 16 cells of the outer border, keeping only Normal
 * containers. The tiles currently held by filled, non-obstacle containers in each ring are then
 * gathered into two lists without duplicates.
 */
using System.Collections.Generic;

public class MixedCrossMatch:DoubleSpecialMatchBase
{
	
	/// <summary>
	/// Cells one step away in a straight line.
	/// </summary>
	TileContainerBase _up, _down,_left,_right;
	
	/// <summary>
	/// Corner cells of the inner 3x3 ring.
	/// </summary>
	TileContainerBase _upLeft, _upRight, _downLeft, _downRight;
	
	/// <summary>
	/// Cells two steps away in a straight line, which are the midpoints of the outer border.
	/// </summary>
	TileContainerBase _upper, _downer, _lefter, _righter;
	
	/// <summary>
	/// Outer cells around the up-left corner: one up from _upLeft, one left from it, and the corner
	/// two up and two left.
	/// </summary>
	TileContainerBase _upLeftU, _upLeftL, _upLefter;
	
	TileContainerBase _upRightU, _upRightR, _upRighter;
	
	/// <summary>
	/// The down-left and down-right groups follow the same pattern, with _downLefter and
	/// _downRighter as the outer corners.
	/// </summary>
	TileContainerBase _downLeftL, _downLeftD, _downLefter;
	TileContainerBase _downRightR, _downRightD, _downRighter;
	
	/// <summary>
	/// Up to 9 containers: the centre and its eight neighbours.
	/// </summary>
	List<TileContainerBase> _innerRing;
	/// <summary>
	/// Up to 16 containers on the border of the 5x5 block.
	/// </summary>
	List<TileContainerBase> _externRing;
	List<Tile> _innerRingTiles;
	List<Tile> _externRingTiles;
	Task _doubleSpecialMergeRoutine;
	/// <summary>
	/// Only the tile and its container are stored here; the neighbour fields and lists stay unset
	/// until DoubleSpecialMerge runs.
	/// </summary>
	public MixedCrossMatch(Tile tile)
	{
		_tile = tile;
		_currentContainer = _tile.GetCurrentContainer();
	}
	
	/// <summary>
	/// Fresh lists are created on each merge, so results from a previous merge are discarded.
	/// </summary>
	void InitLists()
	{
		_innerRing = new List<TileContainerBase>();
		_externRing = new List<TileContainerBase>();
		_innerRingTiles = new List<Tile>();
		_externRingTiles = new List<Tile>();
	}
	
	/// <summary>
	/// The order matters: the lists must exist before CacheContainers fills them, and the tiles can
	/// only be read once the rings are built.
	/// </summary>
	public override void DoubleSpecialMerge(TileStateData data)
	{
		InitLists();
		CacheContainers ();
		CacheAvailableTilesFromContainer();
	}

	/// <summary>
	/// Links are followed only from non-null cells, so cells beyond the board edge stay null.
	/// Example: on the top row _up is null, and _upLeft stays null.
	/// </summary>
	void CacheContainers ()
	{
		_up = _currentContainer.neighborUp;
		_down = _currentContainer.neighborDown;
		_left = _currentContainer.neighborLeft;
		_right = _currentContainer.neighborRight;
		_upLeft = _up != null ? _up.neighborLeft : null;
		_upRight = _up != null ? _up.neighborRight : null;
		_downLeft = _down != null ? _down.neighborLeft : null;
		_downRight = _down != null ? _down.neighborRight : null;
		_upper = _up != null ? _up.neighborUp : null;
		_downer = _down != null ? _down.neighborDown : null;
		_lefter = _left != null ? _left.neighborLeft : null;
		_righter = _right != null ? _right.neighborRight : null;
		_upLeftU = _upLeft != null ? _upLeft.neighborUp : null;
		_upLeftL = _upLeft != null ? _upLeft.neighborLeft : null;
		// This is the corner two up and two left. It is reached through _upLeftU, so it stays null
		// if the cell above _upLeft is missing.
		_upLefter = _upLeftU != null ? _upLeftU.neighborLeft : null;
		_upRightU = _upRight != null ? _upRight.neighborUp : null;
		_upRightR = _upRight != null ? _upRight.neighborRight : null;
		_upRighter = _upRightU != null ? _upRightU.neighborRight : null;
		_downLeftL = _downLeft != null ? _downLeft.neighborLeft : null;
		_downLeftD = _downLeft != null ? _downLeft.neighborDown : null;
		_downLefter = _downLeftD != null ? _downLeftD.neighborLeft : null;
		_downRightR = _downRight != null ? _downRight.neighborRight : null;
		_downRightD = _downRight != null ? _downRight.neighborDown : null;
		_downRighter = _downRightD != null ? _downRightD.neighborRight : null;
		
		// The rings are rebuilt right after the links are cached, so they always reflect the
		// current neighbours.
		InitContainerList ();
	}
	
	/// <summary>
	/// The inner ring is added starting at the centre, then right, then counter-clockwise. Any
	/// missing cell or non-Normal container is left out.
	/// </summary>
	void InitContainerList()
	{
		_innerRing.Clear ();
		if (_currentContainer != null)
			if(_currentContainer.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_currentContainer);
		if(_right != null)
			if(_right.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_right);
		if(_upRight != null)
			if(_upRight.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_upRight);
		if(_up != null)
			if(_up.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_up);
		if(_upLeft != null)
			if(_upLeft.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_upLeft);
		if(_left != null)
			if(_left.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_left);
		if(_downLeft != null)
			if(_downLeft.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_downLeft);
		if(_down != null)
			if(_down.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_down);
		if(_downRight != null)
			if(_downRight.containerType == TileContainerTypeEnum.Normal)
				_innerRing.Add (_downRight);
		// The outer ring runs counter-clockwise from two cells to the right. With every cell
		// present it holds 16 entries.
		_externRing.Clear ();
		if(_righter != null)
			if(_righter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_righter);
		if(_upRightR != null)
			if(_upRightR.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upRightR);
		if(_upRighter != null)
			if(_upRighter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upRighter);
		if(_upRightU != null)
			if(_upRightU.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upRightU);
		if(_upper != null)
			if(_upper.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upper);
		if(_upLeftU != null)
			if(_upLeftU.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upLeftU);
		if(_upLefter != null)
			if(_upLefter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_upLefter);
		if(_upLeftL != null) 
			if (_upLeftL.containerType == TileContainerTypeEnum.Normal)
				 _externRing.Add (_upLeftL);
		if(_lefter != null)
			if(_lefter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_lefter);
		if(_downLeftL != null)
			if(_downLeftL.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downLeftL);
		if(_downLefter != null)
			if(_downLefter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downLefter);
		if(_downLeftD != null)
			if(_downLeftD.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downLeftD);
		if(_downer != null)
			if(_downer.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downer);
		if(_downRightD != null)
			if(_downRightD.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downRightD);
		if(_downRighter != null)
			if(_downRighter.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downRighter);
		if(_downRightR != null)
			if(_downRightR.containerType == TileContainerTypeEnum.Normal)
				_externRing.Add (_downRightR);
	}
	
	/// <summary>
	/// Only filled, non-obstacle Normal containers contribute. Containers whose
	/// GetCurrentMatchableTile returns null add nothing.
	/// </summary>
	void CacheAvailableTilesFromContainer ()
	{
		_innerRingTiles.Clear ();
		_externRingTiles.Clear ();
		foreach (TileContainerBase container in _innerRing) {
			if (!container.isObstacle && 
				container.containerType == TileContainerTypeEnum.Normal &&
				container.containerState == TileContainerStateEnum.Filled) {
				Tile tmp = container.GetCurrentMatchableTile ();
				// The Contains check keeps each tile in a list at most once, even when two
				// containers report the same tile.
				if (tmp != null && !_innerRingTiles.Contains (tmp))
					_innerRingTiles.Add (tmp);
			}
		}
		foreach (TileContainerBase container in _externRing) {
			if (!container.isObstacle && 
				container.containerType == TileContainerTypeEnum.Normal && 
				container.containerState == TileContainerStateEnum.Filled) {
				Tile tmp = container.GetCurrentMatchableTile ();
				if (tmp != null && !_externRingTiles.Contains (tmp))
					_externRingTiles.Add (tmp);
			}
		}
	}
}

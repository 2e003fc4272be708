/*
 * Abstract base for match handlers; subclasses implement MergeNeighbours and SetMatchType.
 */
using UnityEngine;

public abstract class MatchBase
{
	public MatchTypeEnum matchType;
	public GameObject effect;
	public TileContainerBase _currentContainer;
	protected MatchBase(Tile tile)
	{
	}
	
	public abstract void MergeNeighbours ();

	public abstract void SetMatchType (MatchTypeEnum matchType);
}

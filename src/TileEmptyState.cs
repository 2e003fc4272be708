/*
 * An empty tile state that only sets its state name on init.
 */
using UnityEngine;

[System.Serializable]
public class TileEmptyState : TileBaseState
{	
	public TileEmptyState()
	{

	}

	public override void InitState()
	{
		base.InitState();
		stateName = StateEnum.EmptyState;
	}
}

/*
 * A stationary state for blocker tiles. At init, it marks the container filled and an obstacle.
 * For quicksand, it also sets hasSand and clears the stock tile; OnExit clears hasSand again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TileBlockerStationaryState : TileBaseState
{
    public TileBlockerStationaryState()
    {
        
    }

    public override void InitState()
    {
        base.InitState();

        stateName = StateEnum.TileBlockerStationaryState;

        // These flags are set once here in InitState, not on every OnEnter.
        _currentContainer.containerState = TileContainerStateEnum.Filled;
        _currentContainer.isObstacle = true;
        if (tile.tileType == TileTypeEnum.QuickSand)
        {
            _currentContainer.haveStockTile = false;
            _currentContainer.hasSand = true;
        }
    }

    public override void OnEnter(object data)
    {
        // Every entry clears the container's spawn trigger.
        _currentContainer.triggeredToSpawn = false;
    }

    public override void OnExit()
    {
        if (tile.tileType == TileTypeEnum.QuickSand)
        {
            _currentContainer.hasSand = false;
        }
	}
}

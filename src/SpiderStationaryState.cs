/*
 * Holds a spider tile in place on the board. While the tile is in this state, its container is
 * registered in the manager's obstacle list and marked filled and spidered, with no stock tile and
 * no spawn trigger. Exit clears the spidered flag and removes the container from the list.
 */
using UnityEngine;

/// <summary>
/// 蜘蛛障碍物静止状态
/// </summary>
[System.Serializable]
public class SpiderStationaryState : TileBaseState
{
	private TileStateData _data;

	public SpiderStationaryState()
	{

	}

	public override void InitState()
	{
		base.InitState();
		stateName = StateEnum.SpiderStationaryState;
		tile.newlySpawned = false;
		// The Contains check keeps the container from being added twice when the state is
		// initialised again.
		if (!TileGameManager.Instance.obstacleContainers.Contains(tile.GetCurrentContainer()))
		{
			TileGameManager.Instance.obstacleContainers.Add(tile.GetCurrentContainer());
		}
	}

	public override void OnEnter(object data)
	{
		// Null data keeps the earlier _data.
		if (data != null)
		{
			_data = new TileStateData();
			_data = data as TileStateData;
		}

		if (_currentContainer != null)
		{
			_currentContainer.containerState = TileContainerStateEnum.Filled;
			_currentContainer.isSpidered = true;
			_currentContainer.haveStockTile = false;
			_currentContainer.triggeredToSpawn = false;
		}
	}

    public override void OnExit()
	{
		if (_currentContainer != null)
		{
			_currentContainer.isSpidered = false;
		}
		// Removes the container the tile reports now, which is looked up again rather than taken
		// from _currentContainer.
		TileGameManager.Instance.obstacleContainers.Remove(tile.GetCurrentContainer());
	}
}

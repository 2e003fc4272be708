/*
 * Removes a color star tile from the board. On entry it frees the tile's container, adds the tile
 * to the destroy list once and removes it from the active and blocker lists, then starts a
 * coroutine. The coroutine waits until end of frame, triggers spawning, marks the column changed,
 * adds combo score and unspawns the tile. Exiting stops the coroutine if it is still running.
 */
using System;
using TileTypes;
using UnityEngine;
using System.Collections;
using GameResources;

[Serializable]
public class ColorStarDestroyState : TileBaseState
{
	
	private float _destroyPause;

	private TileStateData _data;
	private tk2dTextMesh _label;
	private Task _unspawnTileRoutine;
	private Task _triggerContainerSliderCheckRoutine;

    public ColorStarDestroyState()
	{
	}

	public override void InitState ()
	{
		base.InitState();
		stateName = StateEnum.ColorStarDestroyState;
		// Passes this state's tile to OnNeighbourDestroied during initialization, not on entry.
		OnNeighbourDestroied(this.tile);
	}

	public override void OnEnter (object data)
	{

		_destroyPause = TileGameManager.Instance.configData.destroyPause;

		// With null data, _data and _label keep whatever an earlier entry set.
		if(data != null)
		{
			_data = data as TileStateData;
			_label = _data.label;
		}

		_currentContainer.isObstacle = false;
		_currentContainer.haveStockTile = false;

		_currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
		
		tile.Mute(true);
		
		// The Contains check keeps the tile from being queued twice.
		if(!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
			TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);

		if(TileGameManager.Instance.activeTiles.Contains(tile))
			TileGameManager.Instance.activeTiles.Remove(tile);

		if(TileGameManager.Instance.tileBlockers.Contains(tile))
			TileGameManager.Instance.tileBlockers.Remove(tile);

		_unspawnTileRoutine = new Task(UnspawnTileRoutine(), true);
	}

    IEnumerator UnspawnTileRoutine() 
	{
		tile.destroying = true;

		// The global counter counts this tile across the end-of-frame wait and drops only after
		// Hide.
		TileGameManager.totalTileDestroyCount ++;

		_currentContainer.OnTileDestroied(tile);

		yield return new WaitForEndOfFrame();
		
		TriggerToSpawnAll();
		
		_currentContainer.containerState = TileContainerStateEnum.Unfilled;
		_currentContainer.SetJustDestroiedMarkOn(4);
		_currentContainer.groundContainer.column.changed = true;

		tile.Hide();

		TileGameManager.totalTileDestroyCount --;

		// The configured destroyColorStar points are passed through GetComboScore before being
		// added.
		int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.destroyColorStar);
		TileGameManager.Instance.IncreaseScoreCount(comboScore);

		tile.destroying = false;
		UnspawnMe();
		
		yield return null;
	}

	public override void OnExit ()
	{

		if(_unspawnTileRoutine != null && _unspawnTileRoutine.Running)
			_unspawnTileRoutine.Stop();
	}
}

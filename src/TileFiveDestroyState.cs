/*
 * Runs the removal of a match-five tile after it has been destroyed. OnEnter puts the destroy-five
 * score from config into the shared TileStateData, frees the tile's container, adds the tile to
 * the merge's pending-destroy list and drops it from the active tiles. Unless the tile was merged
 * manually, it also starts the tile's five-tile destruction. UnspawnTileRoutine then clears
 * _spawnTriggered, so the next OnLateUpdate does the scoring, spawn trigger, pool return and
 * notifications, hides the tile, and waits for tile.destroying to turn false before calling
 * UnspawnMe.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileFiveDestroyState : TileBaseState
{
    private GameObject _parObj;
    private TileStateData _data;
    private int _score;

    /// <summary>
    /// Gate for the one-time work in OnLateUpdate: cleared at the end of OnEnter, then set again by
    /// the first late update that follows.
    /// </summary>
    private bool _spawnTriggered;
    /// <summary>
    /// Kept as a field so the WaitUntil in OnLateUpdate can poll WaitDestroyDone until the tile
    /// finishes its destruction.
    /// </summary>
    private UntilTaskPredicate _waitDele;
    public TileFiveDestroyState()
    {
    }

    public override void InitState()
    {
        base.InitState();

        stateName = StateEnum.TileFiveDestroyState;

        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data)
    {

        if (data != null)
        {
            _data = data as TileStateData;

            _parObj = _data.obj;
        }

        _score = ConfigContext.Instance.configFiles.scorePoint.destroyFive;
        _data.score = _score;

        // Looked up here if it is not set yet; every later step that touches _currentContainer
        // depends on it.
        if (_currentContainer == null)
        {
            _currentContainer = GetCurrentContainer();

        }

        if (_currentContainer != null)
        {
            _currentContainer.haveStockTile = false;
            _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
        }

        CleanUpTargetContainer();

        tile.Mute(true);

        // The Contains check keeps the tile in the pending list just once, even if several destroy
        // paths reach it.
        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
        {
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);
        }


        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }


        // Tiles flagged manuallyMerged skip DestructFive, so this state starts no destruction
        // effect for them.
        if (!tile.manuallyMerged)
        {
            tile.DestructFive(_data);
        }

        _waitDele = WaitDestroyDone;

        UnspawnTileRoutine();



    }


    private void UnspawnTileRoutine()
    {


        _currentContainer.OnTileDestroied(tile);
        _currentContainer.groundContainer.column.changed = true;



        _spawnTriggered = false;

    
    }

    public override void OnLateUpdate()
    {
        if (!_spawnTriggered)
        {

            TriggerToSpawn();

            _spawnTriggered = true;

            _currentContainer.containerState = TileContainerStateEnum.Unfilled;
            _currentContainer.SetJustDestroiedMarkOn(4);

            // The config score stored in _data goes through the combo calculation before it is
            // added to the total.
            int comboScore = TileGameManager.Instance.GetComboScore(_data.score);
            TileGameManager.Instance.IncreaseScoreCount(comboScore);

            TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchFive);

            TileGameManager.totalTileDestroyCount++;

            if (_parObj)
            {
                ObjectPoolManager.Unspawn(_parObj);
            }


            NotifyUtil.SendNotifyToHamster("Combo", 2);

            if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
            {
                NotifyUtil.SendNotifyToEnemy("Combo", 2);
            }

            tile.Hide();


            // UnspawnMe waits until tile.destroying is false, so the tile is released only after
            // its destruction sequence ends.
            ScheduledTaskManager.main.WaitUntil(_waitDele).Then(() =>
            {
                UnspawnMe();
            });
        }


    }


    bool WaitDestroyDone(float elapse)
    {

        return !tile.destroying;
    }


    public override void OnExit()
    {

    }
}

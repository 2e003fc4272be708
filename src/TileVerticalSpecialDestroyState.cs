/*
 * Destroy state for a tile removed through DestructVertical, scored with the special-destroy
 * value. OnEnter takes the score, queues the tile for destruction, removes it from the active list
 * and marks its column changed. The first late update then triggers a refill, marks the container
 * Unfilled, hides the tile, sends combo notices and scores through GetComboScore. It also counts
 * the item plus MatchSpecial. The tile is unspawned only after tile.destroying becomes false.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

[Serializable]
public class TileVerticalSpecialDestroyState : TileBaseState
{
    private GameObject _parObj;
    private TileStateData _data;

    private int _score;

    private bool _spawnTriggered;

    private UntilTaskPredicate _waitDele;

    #region life cycle

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.TileVerticalSpecialDestroyState;
        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data)
    {
        // Null data reuses the previous _data; the first entry needs real data because _data.score
        // is set below.
        if (data != null)
        {
            _data = data as TileStateData;
            _parObj = _data.obj;
        }

        _score = ConfigContext.Instance.configFiles.scorePoint.destroySpecial;
        _data.score = _score;
        if (_currentContainer == null)
            _currentContainer = GetCurrentContainer();
        if (_currentContainer != null)
        {
            _currentContainer.haveStockTile = false;
            _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
        }

        CleanUpTargetContainer();

        tile.Mute(true);

        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);

        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }

        _data.sourceTile = tile;

        // Without a double-special type the tile runs its vertical destruction; otherwise only the
        // bookkeeping here happens.
        if (tile.doubleSpecialType == DoubleSpecialEnum.None)
        {
            tile.DestructVertical(_data);
        }

        _waitDele = WaitDestroyDone;
        UnspawnTileRoutine();
    }

    private void UnspawnTileRoutine()
    {
        if (_currentContainer != null)
        {
            // The column is flagged changed before the container is told of the destruction.
            _currentContainer.groundContainer.column.changed = true;

            _currentContainer.OnTileDestroied(tile);
        }

        // Cleared so OnLateUpdate runs its one-time block on the next late update.
        _spawnTriggered = false;
    }

    public override void OnLateUpdate()
    {
        if (!_spawnTriggered)
        {
            TriggerToSpawn();
            _spawnTriggered = true;
            if (_currentContainer != null)
            {
                _currentContainer.containerState = TileContainerStateEnum.Unfilled;
                _currentContainer.SetJustDestroiedMarkOn(4);
            }

            if (_parObj)
            {
                ObjectPoolManager.Unspawn(_parObj);
            }

            #region 逻辑

            tile.Hide();
            NotifyUtil.SendNotifyToHamster("Combo", 2);
            // Battle levels also send the combo notice to the enemy side.
            if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
            {
                NotifyUtil.SendNotifyToEnemy("Combo", 2);
            }
            var score = TileGameManager.Instance.GetComboScore(_data.score);

            TileGameManager.Instance.IncreaseScoreCount(score);

            TileGameManager.Instance.IncreaseItemCount(tile.itemType);
            TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
            TileGameManager.totalTileDestroyCount++;
            effect.PlayTileDestroy(tile.GetPosition());
            ScheduledTaskManager.main.WaitUntil(_waitDele).Then
            (
                () => { UnspawnMe(); }
            );

            #endregion
        }
    }

    /// <summary>
    /// The elapsed time is ignored; the wait ends as soon as the tile is no longer destroying.
    /// </summary>
    private bool WaitDestroyDone(float elapse)
    {
        return !tile.destroying;
    }


    #endregion life cycle

    #region exit

    public override void OnExit()
    {
    }

    #endregion
}

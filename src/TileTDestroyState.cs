/*
 * Destroy state for a tile removed through DestructT. OnEnter records the score, removes the tile
 * from the active list, queues it for destruction and notifies its container. The first late
 * update after that does the one-time work: it triggers a refill, marks the container Unfilled,
 * scores through GetComboScore, counts items and plays the effect. The tile returns to the pool
 * only once tile.destroying is false.
 */
#region

using System;
using UnityEngine;

#endregion

[Serializable]
public class TileTDestroyState : TileBaseState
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
        stateName = StateEnum.TileTDestroyState;
        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data)
    {
        // With null data, _data keeps its value from an earlier entry; the first entry needs
        // non-null data because _data.score is written next.
        if (data != null)
        {
            _data = data as TileStateData;
            _parObj = _data.obj;
        }

        _score = ConfigContext.Instance.configFiles.scorePoint.destroyT;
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

        // Both list updates are guarded, so entering again does not add the tile twice.
        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);

        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }

        _data.sourceTile = tile;

        // DestructT runs only for tiles without a double-special type.
        if (tile.doubleSpecialType == DoubleSpecialEnum.None)
        {
            tile.DestructT(_data);
        }

        _waitDele = WaitDestroyDone;
        UnspawnTileRoutine();
    }

    private void UnspawnTileRoutine()
    {
        if (_currentContainer != null)
        {
            _currentContainer.OnTileDestroied(tile);
            _currentContainer.groundContainer.column.changed = true;
        }

        // Reset here so the next OnLateUpdate runs the one-time block below exactly once.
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

            // Unity's object test is false for a missing or destroyed object, so nothing is
            // unspawned in that case.
            if (_parObj)
            {
                ObjectPoolManager.Unspawn(_parObj);
            }

            #region 逻辑

            NotifyUtil.SendNotifyToHamster("Combo", 2);
            if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
            { 
                NotifyUtil.SendNotifyToEnemy("Combo", 2);
            }
            tile.Hide();
            var score = TileGameManager.Instance.GetComboScore(_data.score);

            TileGameManager.Instance.IncreaseScoreCount(score);

            TileGameManager.Instance.IncreaseItemCount(tile.itemType);
            TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchT);
            TileGameManager.totalTileDestroyCount++;
            effect.PlayTileDestroy(tile.GetPosition());
            // WaitDestroyDone is polled until tile.destroying turns false, and only then is the
            // tile unspawned.
            ScheduledTaskManager.main.WaitUntil(_waitDele).Then
            (
                () => { UnspawnMe(); }
            );

            #endregion
        }
    }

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

/*
 * Runs the removal of a horizontal special tile. OnEnter stores the special-destroy score in the
 * shared TileStateData, frees the container, drops the tile from the active tiles and adds it once
 * to the merge's pending-destroy list. It then marks the tile as the data's source tile and, when
 * the tile has no double-special type, starts its horizontal destruction. The next OnLateUpdate,
 * gated by _spawnTriggered, triggers a spawn, returns the pooled object, sends combo
 * notifications, hides the tile, adds the combo score and item counts, plays the destroy effect,
 * and waits for tile.destroying to clear before calling UnspawnMe.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileHorizontalSpecialDestroyState : TileBaseState
{
    private GameObject _parObj;
    private int _score;


    /// <summary>
    /// Cleared by UnspawnTileRoutine at the end of OnEnter so the cleanup in OnLateUpdate runs once
    /// per entry.
    /// </summary>
    private bool _spawnTriggered;
    private TileStateData _data;
    private UntilTaskPredicate _waitDele;
    public TileHorizontalSpecialDestroyState()
    {
    }

    public override void InitState()
    {
        base.InitState();

        stateName = StateEnum.TileHorizontalSpecialDestroyState;

        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data)
    {
        if (data != null)
        {
            _data = data as TileStateData;

            _parObj = _data.obj;
        }

        _score = ConfigContext.Instance.configFiles.scorePoint.destroySpecial;
        _data.score = _score;

        // Uses the container set by the base state, with no lookup here.
        _currentContainer.haveStockTile = false;
        _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();

        CleanUpTargetContainer();

        tile.Mute(true);



        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }


        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
        {
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);
        }


        // DestructHorizontal receives the data with this tile set as sourceTile.
        _data.sourceTile = tile;
        // Tiles that are part of a double-special combination skip DestructHorizontal here.
        if (tile.doubleSpecialType == DoubleSpecialEnum.None)
        {
            tile.DestructHorizontal(_data);
        }



        _waitDele = WaitDestroyDone;

        UnspawnTileRoutine();
    }
    private void UnspawnTileRoutine()
    {
        _currentContainer.groundContainer.column.changed = true;
        _currentContainer.OnTileDestroied(tile);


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


            // The special-destroy score stored in _data goes through the combo calculation before
            // it is added.
            int comboScore = TileGameManager.Instance.GetComboScore(_data.score);
            TileGameManager.Instance.IncreaseScoreCount(comboScore);


            // Counts the tile's own item type and also a MatchSpecial item.
            TileGameManager.Instance.IncreaseItemCount(tile.itemType);

            TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
            TileGameManager.totalTileDestroyCount++;


            effect.PlayTileDestroy(tile.GetPosition());

            // UnspawnMe waits until tile.destroying is false.
            ScheduledTaskManager.main.WaitUntil(_waitDele).Then(() =>
            {
                UnspawnMe();
            });
        }





    }

    bool WaitDestroyDone(float elapse)
    {
        return  !tile.destroying;
    }


    public override void OnExit()
    {

    }
}

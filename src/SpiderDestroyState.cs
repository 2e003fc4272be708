/*
 * Destroys a spider-web tile. Entry notifies the four neighbours, frees the container, puts the
 * tile on the merge's destroy list and drops it from the active list. The first OnLateUpdate then
 * triggers spawning, marks the cell unfilled and the column changed, hides the tile, counts the
 * item and score, and returns the tile to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public  class SpiderDestroyState : TileBaseState {
    private TileStateData _data;
    private bool _spawnTriggered;
    private UntilTaskPredicate _waitDele;

    public override void InitState() {
        base.InitState();
        stateName = StateEnum.SpiderDestroyState;
        // Runs in InitState, which the machine calls on each entry just before OnEnter, so the
        // neighbours hear of the destruction first.
        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data) {
        // Stays true until just before unspawning; WaitDestroyDone reports that moment.
        tile.destroying = true;
        if(_currentContainer == null) {
            _currentContainer = GetCurrentContainer();
        }
        if (_currentContainer != null) {
            // Cleared here, before the spawn scans in OnLateUpdate, so scans that stop at spidered
            // containers pass this cell.
            _currentContainer.isSpidered = false;
            _currentContainer.haveStockTile = false;
            #region destroied container count
            _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
            #endregion
            _currentContainer.OnTileDestroied(tile);
        }
        tile.Mute(true);
        // Guarded so the tile is listed only once even if the state is entered again.
        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile)) {
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);
        }
        if (TileGameManager.Instance.activeTiles.Contains(tile)) {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }
        _waitDele = WaitDestroyDone;
        _spawnTriggered = false;
    }

    public override void OnLateUpdate() {
        if (!_spawnTriggered) {
            _spawnTriggered = true;
            TriggerToSpawnAll();

            if (_currentContainer != null) {
                #region destroy effect

                #region step 1 : judge the container state 
                _currentContainer.containerState = TileContainerStateEnum.Unfilled;
                #endregion

                #region step 2 : set the tile had destroyed flag to neighbour, can avoid the potential error
                _currentContainer.SetJustDestroiedMarkOn(4);
                #endregion

                // have move, so we must set the up container can drop down marked
                _currentContainer.groundContainer.column.changed = true;
                #endregion
            }

            tile.Hide();

            #region collect data
            TileGameManager.totalTileDestroyCount++;
            TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.SpiderWeb);
            int scoreByType = ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(BlockerTypeEnum.SpiderWeb);
            int score = TileGameManager.Instance.GetComboScore(scoreByType);
            TileGameManager.Instance.IncreaseScoreCount(score);
            #endregion

            // Cleared before UnspawnMe, which returns the tile to the pool.
            tile.destroying = false;
            UnspawnMe();
        }
    }

    private bool WaitDestroyDone(float elapse) {
        return !tile.destroying;
    }

    public override void OnExit() {
    }
}

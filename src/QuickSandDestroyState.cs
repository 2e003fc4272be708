/*
 * Removes a quicksand tile in two steps run by the tile state machine. OnEnter frees the
 * container's stock flag, counts the destroyed cell and drops the tile from the active list. The
 * first OnLateUpdate then clears the sand and obstacle flags, triggers spawning, marks the cell
 * unfilled and the column changed, adds the score, plays the effect and returns the tile to the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuickSandDestroyState : TileBaseState {
    private TileStateData _data;
    private bool _spawnTriggered;

    public override void InitState() {
        base.InitState();
        stateName = StateEnum.QuickSandDestroyState;
    }

    public override void OnEnter(object data) {
        if (_currentContainer != null) {
            _currentContainer.haveStockTile = false;
            #region destroied container count
            _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
            #endregion
            _currentContainer.OnTileDestroied(null);
        }
        if (TileGameManager.Instance.activeTiles.Contains(tile)) {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }
        tile.Mute(true);
        // Reset on every entry so the late-update work below runs exactly once per entry.
        _spawnTriggered = false;
    }

    public override void OnLateUpdate() {
        if (!_spawnTriggered) {
            _spawnTriggered = true;
            // Clears the flags the stationary state set, because the column scans in the base
            // class stop at any container with isObstacle or hasSand.
            _currentContainer.isObstacle = false;
            _currentContainer.hasSand = false;
            TriggerToSpawnAll();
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

            TileGameManager.Instance.sandDestroied = true;
            #region collect data
            TileGameManager.totalTileDestroyCount++;
            int score = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.destroyQuickSand);
            TileGameManager.Instance.IncreaseScoreCount(score);
            #endregion

            effect.QuickSand(_currentContainer.GetPosition());
            // Comes last, because unspawning resets the tile for reuse by the pool.
            UnspawnMe();
        }
    }

    public override void OnExit() {
    }
}

/*
 * Removes a tile over two frames. OnEnter does the bookkeeping: it clears the stock tile, counts
 * the removal in the column, mutes the tile and drops it from the active list. It then starts a
 * Task that frees the container and, a frame later, adds item, destroy and score counts, plays the
 * match sound and unspawns the tile.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class TileDelayDestroyState : TileBaseState
{
    private float _destroyPause;

    private Task _unspawnTileRoutine;
    public TileDelayDestroyState()
    {
    }

    public override void InitState()
    {
        base.InitState();
        // Reports the same state name as TileDestroyState.
        stateName = StateEnum.TileDestroyState;

        OnNeighbourDestroied(tile);
    }

    public override void OnEnter(object data)
    {
        _destroyPause = TileGameManager.Instance.configData.destroyPause;
        _currentContainer.haveStockTile = false;
        _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();

        tile.Mute(true);

        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }

        // The Task is kept so OnExit can stop it if the state ends before it finishes.
        _unspawnTileRoutine = new Task(UnspawnTileRoutine(), true);
    }

    //--> unspawn tile
    IEnumerator UnspawnTileRoutine()
    {
        if (_currentContainer.currentSpawner != null)
        {
            // The spawner is told about the empty container only when HaveCapInColumn returns
            // false.
            bool haveCap = HaveCapInColumn();
            if (!haveCap)
            {
                _currentContainer.currentSpawner.OnContainerTileDestroy(_currentContainer);
            }
        }

        _currentContainer.containerState = TileContainerStateEnum.Unfilled;
        _currentContainer.SetJustDestroiedMarkOn(4);

        // Freeing the container and crediting the tile are split across this one-frame yield.
        yield return null;
        _currentContainer.OnTileDestroied(tile);
        TileGameManager.Instance.IncreaseItemCount(tile.itemType);
        TileGameManager.totalTileDestroyCount++;

        // Scores the configured destroyLeftMoveTile value, not a combo score.
        int score = ConfigContext.Instance.configFiles.scorePoint.destroyLeftMoveTile;
        TileGameManager.Instance.IncreaseScoreCount(score);

		SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchNormal"));
		
		UnspawnMe();
    }

    public override void OnExit()
    {
        if (_unspawnTileRoutine != null && _unspawnTileRoutine.Running)
            _unspawnTileRoutine.Stop();
    }
}

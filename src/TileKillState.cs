/*
 * Removes a tile from play: it clears its container's stock flag, raises the column's destroyed
 * count, mutes the tile, removes it from the active tile list and returns its GameObject to the
 * object pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileKillState : TileBaseState
{

    public TileKillState() : base()
    {
    }

    public override void InitState()
    {
        base.InitState();
    }

    public override void OnEnter(object data)
    {
        TileStateData stateData = new TileStateData();
        if (data != null)
        {
            stateData = data as TileStateData;
        }

        _currentContainer.haveStockTile = false;
        _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
        this.tile.Mute(true);
        if (TileGameManager.Instance.activeTiles.Contains(this.tile))
        {
            TileGameManager.Instance.activeTiles.Remove(this.tile);
        }
        ObjectPoolManager.Unspawn(this.tile.gameObject);
    }
}

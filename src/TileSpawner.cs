/*
 * Tile behaviour for the spawner tile. A single stationary state is registered, every other
 * transition request is ignored, and TestDestroyState always reports false, so the tile never
 * leaves rest and never counts as destroying. Its sprite is chosen by tile type rather than by
 * element, and its renderer is switched off on each Update.
 */
using UnityEngine;

/// <summary>
/// 魔法瓶
/// </summary>
public class TileSpawner : TileBase {

    #region 初始化
    public TileSpawner(Tile tile)
    {
        _tile = tile;
        InitTile();
    }

    protected override void InitTile()
    {
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    public override bool TestStationaryState()
    {
        bool ret = false;
        if (stateMachine.currentState == spawnerStationaryState)
        {
            ret = true;
        }
        return ret;
    }

    public override bool TestDestroyState()
    {
        return false;
    }

    protected override void InitStates()
    {
        spawnerStationaryState = new TileSpawnerStationaryState();
        stateMachine.AddState(spawnerStationaryState);
        stateMachine.SetDefaultState(spawnerStationaryState);
    }

    protected override void SetTileElementType(TileElementEnum elementType)
    { 
        // The element type argument is ignored; every element shows the same Spawner sprite.
        _tile.tileSprite.SetSprite( TileTypeEnum.Spawner.ToString());
    }
    #endregion

    #region 状态切换
    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != spawnerStationaryState)
        {
            stateMachine.GoToState(spawnerStationaryState, data);
        }
    }
    #endregion

    #region 状态修改
    public override void Update()
    {
        // Runs on each update, so the renderer stays hidden even if something turns it back on.
        _tile.tileSprite.GetComponent<Renderer>().enabled = false;
    }

    public override void GoDropState(object data)
    {
    }

    public override void GoSlideState(object data)
    {
    }

    public override void GoMoveState(object data)
    {
    }

    public override void GoSwitchState(object data)
    {
    }

    public override void GoDestroyState(object data)
    {
    }

    public override void GoDelayDestroyState(object data)
    {
    }

    public override void GoKillState(object data)
    {
    }

    
    #endregion
}

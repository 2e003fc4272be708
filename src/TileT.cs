/*
 * Tile behaviour for the T-shaped special tile. It registers stationary, drop, slide, move, kill
 * and switch states plus its own TileTDestroyState, with stationary as the default, and each Go*
 * call skips re-entering the current state. Refresh returns any particle child to the pool, picks
 * a random element when the tile has none, and swaps the sprite to the matching T special.
 * Destruction always goes through TileTDestroyState with the tile's _parObject as state data,
 * whatever data the caller passes.
 */
using UnityEngine;

/// <summary>
/// T型特效：不使用新建块实现
/// </summary>
public class TileT : TileBase
{
    #region 初始化相关
    public TileT(Tile tile)
    {
        _tile = tile;
        InitTile();
    }
    /// <summary>
    /// 创建状态机
    /// </summary>
    protected override void InitTile()
    {
        // The machine belongs to the Tile, so the states added here are the ones that Tile runs.
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    /// <summary>
    /// 初始化FSM所有状态
    /// </summary>
    protected override void InitStates()
    {
        tileStationaryState = new TileStationaryState();
        dropState = new TileDropState();
        slideState = new TileSlideState();
        moveState = new TileMoveState();
        killState = new TileKillState();
        switchState = new TileSwitchState();
        tileTDestroyState = new TileTDestroyState();
        //添加状态
        stateMachine.AddState(tileStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(moveState);
        stateMachine.AddState(killState);
        stateMachine.AddState(switchState);
        stateMachine.AddState(tileTDestroyState);

        //默认状态：静止状态
        stateMachine.SetDefaultState(tileStationaryState);
    }

    #endregion

    #region 状态测试
    public override bool TestStationaryState()
    {
        bool ret = false;
        if (stateMachine.currentState == tileStationaryState)
        {
            ret = true;
        }
        return ret;
    }

    public override bool TestDestroyState()
    {
        bool ret = false;
        if (stateMachine.currentState == tileTDestroyState)
        {
            ret = true;
        }
        return ret;
    }
    #endregion

    #region 刷新
    public override void Refresh()
    {
        // Any particle left on the tile goes back to the pool before the new look is applied.
        ParticleSystem par = _tile.GetComponentInChildren<ParticleSystem>();
        if (par) ObjectPoolManager.Unspawn(par.transform);

        //非基础块UI随机
        if (_tile.tileElementType == TileElementEnum.None
            && _tile.GetElementTypeCount() >= 1)
        {
            // Index 0 is never chosen; with 7 element types, for example, the result is 1 to 6.
            int iRand = Random.Range(1, _tile.GetElementTypeCount());  //randrange只取0-n-1
            _tile.tileElementType = (TileElementEnum)iRand;
            // Passes the chosen element on to the Tile's SetEditorNormalTileItemType as well.
            _tile.SetEditorNormalTileItemType(_tile.tileElementType);
        }
        SpawnSpecialTileT();
        SpawnParticleT();
    }

    private void SpawnSpecialTileT()
    {
        // Elements without a case here, such as None, keep their current sprite.
        switch(_tile.tileElementType)
        {
            case TileElementEnum.TileFire:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFireTSpecial.ToString());
                break;
            case TileElementEnum.TileSun:
                _tile.tileSprite.SetSprite(TileElementEnum.TileSunTSpecial.ToString());
                break;
            case TileElementEnum.TileTree:
                _tile.tileSprite.SetSprite(TileElementEnum.TileTreeTSpecial.ToString());
                break;
            case TileElementEnum.TileWater:
                _tile.tileSprite.SetSprite(TileElementEnum.TileWaterTSpecial.ToString());
                break;
            case TileElementEnum.TileMashroom:
                _tile.tileSprite.SetSprite(TileElementEnum.TileMashroomTSpecial.ToString());
                break;
            case TileElementEnum.TileFlower:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFlowerTSpecial.ToString());
                break;
        }
    }
    private void SpawnParticleT()
    {
    }

    private void SpawnParticleTRoutine(GameObject par)
    {
        // Waits one frame before parenting the particle to the tile; its local z is then the
        // tile's world z minus 0.01, a small offset toward negative z.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
            par.transform.parent = _tile.transform;
            Vector3 pos = _tile.transform.position;
            par.transform.localPosition = new Vector3(0, 0, pos.z - 0.01f);

        });
    }
    #endregion
    #region 状态切换函数
    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != tileStationaryState)
        {
            stateMachine.GoToState(tileStationaryState, data);
        }
    }

    public override void GoDropState(object data)
    {
        if (stateMachine.currentState != dropState)
        {
            stateMachine.GoToState(dropState, data);
        }
    }

    public override void GoSlideState(object data)
    {
        if (stateMachine.currentState != slideState)
        {
            stateMachine.GoToState(slideState, data);
        }
    }

    public override void GoMoveState(object data)
    {
        // Move and switch exclude each other, so a swap cannot start during a move, and the
        // reverse.
        if (stateMachine.currentState != moveState
            && stateMachine.currentState != switchState)
        {
            stateMachine.GoToState(moveState, data);
        }
    }

    public override void GoSwitchState(object data)
    {
        if (stateMachine.currentState != switchState
            && stateMachine.currentState != moveState)
        {
            stateMachine.GoToState(switchState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        // The caller's data is replaced by a new TileStateData that carries _parObject into the
        // destroy state.
        TileStateData stateData = new TileStateData();
        stateData.obj = this._parObject;
        // TestDestroyState checks only the current state, so a request made while already in
        // TileTDestroyState does nothing.
        if(TestDestroyState() == false)
        {
            stateMachine.GoToState(tileTDestroyState, stateData);   
        }
    }

    /// <summary>
    /// Empty: a T tile has no delayed-destroy state, so such requests are ignored.
    /// </summary>
    public override void GoDelayDestroyState(object data)
    {
    }

    public override void GoKillState(object data)
    {
        if(stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }
    #endregion
}

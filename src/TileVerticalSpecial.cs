/*
 * Tile behaviour for the vertical-clear special tile. It registers stationary, drop, slide, move,
 * switch and kill states plus TileVerticalSpecialDestroyState, with stationary as the default.
 * Refresh returns any particle child to the pool, picks a random element when the tile has none,
 * and sets that element's vertical special sprite. Destroy requests always enter its own destroy
 * state carrying _parObject, and are skipped while the tile is already in it.
 */
using UnityEngine;

/// <summary>
/// 竖消特效
/// </summary>
[System.Serializable]
public class TileVerticalSpecial : TileBase
{
    #region 初始化相关
    public TileVerticalSpecial(Tile tile)
    {
        _tile = tile;
        InitTile();
    }
    /// <summary>
    /// 创建状态机
    /// </summary>
    protected override void InitTile()
    {
        // Takes the Tile's machine first, since InitStates adds every state to it.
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
        verticalSpecialDestroyState = new TileVerticalSpecialDestroyState();
        //添加状态
        stateMachine.AddState(tileStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(moveState);
        stateMachine.AddState(switchState);
        stateMachine.AddState(killState);
        stateMachine.AddState(verticalSpecialDestroyState);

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
        if (stateMachine.currentState == verticalSpecialDestroyState)
        {
            ret = true;
        }
        return ret;
    }
    #endregion

    #region 刷新
    public override void Refresh()
    {
        ParticleSystem par = _tile.GetComponentInChildren<ParticleSystem>();
        // Clears any particle left from an earlier look before the new sprite is set.
        if (par) ObjectPoolManager.Unspawn(par.transform);

        //非基础块UI随机
        if (_tile.tileElementType == TileElementEnum.None
            && _tile.GetElementTypeCount() >= 1)
        {
            // Index 0 is excluded; with 7 element types, for example, the pick is 1 to 6.
            int iRand = Random.Range(1, _tile.GetElementTypeCount());  //randrange只取0-n-1
            _tile.tileElementType = (TileElementEnum)iRand;
            _tile.SetEditorNormalTileItemType(_tile.tileElementType);
        }
        SpawnSpecialParticleHorizon();
        SpawnSpecialTileVertical();
    }

    private void SpawnSpecialTileVertical()
    {
        // Unlisted elements, such as None, leave the sprite unchanged.
        switch(_tile.tileElementType)
        {
            case TileElementEnum.TileFire:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFireVerticalSpecial.ToString());
                break;
            case TileElementEnum.TileSun:
                _tile.tileSprite.SetSprite(TileElementEnum.TileSunVerticalSpecial.ToString());
                break;
            case TileElementEnum.TileTree:
                _tile.tileSprite.SetSprite(TileElementEnum.TileTreeVerticalSpecial.ToString());
                break;
            case TileElementEnum.TileWater:
                _tile.tileSprite.SetSprite(TileElementEnum.TileWaterVerticalSpecial.ToString());
                break;
            case TileElementEnum.TileMashroom:
                _tile.tileSprite.SetSprite(TileElementEnum.TileMashroomVerticalSpecial.ToString());
                break;
            case TileElementEnum.TileFlower:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFlowerVerticalSpecial.ToString());
                break;
        }
    }

    private void SpawnSpecialParticleHorizon()
    {
    }

    private void SpawnSpecialRoutineHorizon(GameObject par)
    {
        // Parenting waits one frame; the particle then sits at the tile's centre, with its local z
        // set to the tile's world z minus 0.01.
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
        // Drop is guarded against re-entry here, while slide below is not.
        if (stateMachine.currentState != dropState)
        {
            stateMachine.GoToState(dropState, data);
        }
    }

    public override void GoSlideState(object data)
    {
        stateMachine.GoToState(slideState, data);
    }

    public override void GoMoveState(object data)
    {
        // Move and switch exclude each other, so neither can start while the other is running.
        if (stateMachine.currentState != moveState && stateMachine.currentState != switchState)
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
        // Whatever data the caller passes is replaced by a TileStateData holding _parObject.
        TileStateData stateData = new TileStateData();
        stateData.obj = this._parObject;
        // Only the current state is tested, so a repeated request while destroying is ignored.
        if(TestDestroyState() == false)
        {
            stateMachine.GoToState(verticalSpecialDestroyState, stateData);   
        }
    }

    public override void GoKillState(object data)
    {
        // Kill is entered only once; a repeated request while in killState is ignored.
        if(stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }

    /// <summary>
    /// Empty: this tile has no delayed-destroy state.
    /// </summary>
    public override void GoDelayDestroyState(object data)
    {
    }
    #endregion
}

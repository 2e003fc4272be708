/*
 * State-machine behaviour for an ordinary tile. It binds to the Tile's own state machine,
 * registers eight states with stationary as the default, and guards each transition request. The
 * Go* methods are the entry points other code calls: most skip the request when the tile is
 * already in that state or in a conflicting one, while drop and slide always re-enter. The Test*
 * methods let callers ask whether the tile is resting or being removed.
 */
using UnityEngine;

[System.Serializable]
public class TileNormal : TileBase {
    public TileNormal(Tile tile)
    {
        _tile = tile;
        InitTile();
    }

    #region 初始化相关
    protected override void InitTile()
    {
        // The machine must be taken before InitStates runs, because InitStates adds its states to
        // this shared machine.
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    protected override void InitStates()
    {
        tileStationaryState = new TileStationaryState();
        dropState = new TileDropState();  
        slideState = new TileSlideState();
        moveState = new TileMoveState();
        switchState = new TileSwitchState();
        destroyState = new TileDestroyState();
        killState = new TileKillState();
        delayDestroyState = new TileDelayDestroyState();

        //添加状态
        stateMachine.AddState(tileStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(moveState);
        stateMachine.AddState(switchState);
        stateMachine.AddState(destroyState);
        stateMachine.AddState(killState);
        stateMachine.AddState(delayDestroyState);

        //默认状态：静止状态
        stateMachine.SetDefaultState(tileStationaryState);
    }
    #endregion

    #region 状态测试
    public override bool TestStationaryState()
    {
        bool ret = false;
        if(stateMachine.currentState == tileStationaryState)
        {
            ret = true;
        }
        return ret;
    }

    public override bool TestDestroyState()
    {
        bool ret = false;
        // Also checks NextState, so a tile already queued for either destroy state counts as
        // destroying before the switch happens.
        if (stateMachine.currentState == destroyState || stateMachine.currentState == delayDestroyState || stateMachine.NextState == destroyState || stateMachine.NextState == delayDestroyState)
        {
            ret = true;
        }
        return ret;
    }
    #endregion

    #region 切换状态
    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != tileStationaryState)
        {
            // A newly spawned tile may go stationary from any state, including destroy; any other
            // tile in destroyState stays there.
            if (_tile.newlySpawned)
            {
                stateMachine.GoToState(tileStationaryState, data);
            }
            else
            {
                // 正在消除过程中禁止切换到静止态
                if (stateMachine.currentState != destroyState)
                {
                    stateMachine.GoToState(tileStationaryState, data);
                }
            }
        }
    }

    public override void GoDropState(object data)
    {
        // There is no guard here, so a drop request re-enters dropState even when the tile is
        // already dropping.
        stateMachine.GoToState(dropState, data);
    }

    public override void GoSlideState(object data)
    {
        stateMachine.GoToState(slideState, data);
    }

    public override void GoMoveState(object data)
    {
        // Move and switch exclude each other, so a tile that is being swapped cannot start a
        // second move.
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
        // Inactive tiles and tiles already in destroyState are ignored, so destruction is not
        // started twice.
        if (stateMachine.currentState != destroyState
        && _tile.gameObject.activeSelf)
        {
            stateMachine.GoToState(destroyState, data);
        }
    }

    public override void GoKillState(object data)
    {
        if(stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }

    public override void GoDelayDestroyState(object data)
    {
        if (stateMachine.currentState != delayDestroyState)
        {
            stateMachine.GoToState(delayDestroyState, data);
        }
    }
    #endregion
}

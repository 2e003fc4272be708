/*
 * Tile behaviour for the spider. It registers its own stationary, move, switch and destroy states
 * plus the shared kill state, with stationary as the default. Drop, slide and delayed-destroy
 * requests are empty, so this class never makes the spider fall, slide or wait to be destroyed.
 * Every other Go* call is skipped when the spider is already in the target state.
 */
using UnityEngine;

/// <summary>
/// 蜘蛛
/// </summary>
[System.Serializable]
public class TileSpider : TileBase{

    #region 初始化
    public TileSpider(Tile tile)
    {
        _tile = tile;
        InitTile();
    }

    protected override void InitTile()
    {
        // Uses the Tile's own state machine, so the states are registered on the component that
        // drives the tile.
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    protected override void InitStates()
    {
        spiderStationaryState = new SpiderStationaryState();
        spiderMoveState = new SpiderMoveState();
        spiderSwitchState = new SpiderSwitchState();
        spiderDestroyState = new SpiderDestroyState();
        killState = new TileKillState();
        //添加状态
        stateMachine.AddState(spiderStationaryState);
        stateMachine.AddState(spiderMoveState);
        stateMachine.AddState(spiderSwitchState);
        stateMachine.AddState(spiderDestroyState);
        stateMachine.AddState(killState);
        //默认状态：静止状态
        stateMachine.SetDefaultState(spiderStationaryState);
    }

    #endregion

    #region 测试状态
    public override bool TestStationaryState()
    {
        bool ret = false;
        if (stateMachine.currentState == spiderStationaryState)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Compares against spiderDestroyState, the state GoDestroyState enters.
    /// </summary>
    public override bool TestDestroyState()
    {
        bool ret = false;
        if (stateMachine.currentState == spiderDestroyState)
        {
            ret = true;
        }
        return ret;
    }
    #endregion

    #region 刷新
    public override void Update()
    {
    }
    #endregion

    #region 状态切换函数
    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != spiderStationaryState)
        {
            stateMachine.GoToState(spiderStationaryState, data);
        }
    }

    /// <summary>
    /// Left empty, so drop requests are ignored and the spider keeps its cell.
    /// </summary>
    public override void GoDropState(object data)
    {
    }

    public override void GoSlideState(object data)
    {
    }

    public override void GoMoveState(object data)
    {
        // Move and switch exclude each other, so a swap in progress is not interrupted by a move,
        // and the reverse.
        if (stateMachine.currentState != spiderMoveState
            && stateMachine.currentState != spiderSwitchState)
        {
            stateMachine.GoToState(spiderMoveState, data);
        }
    }

    public override void GoSwitchState(object data)
    {
        if (stateMachine.currentState != spiderSwitchState
            && stateMachine.currentState != spiderMoveState)
        {
            stateMachine.GoToState(spiderSwitchState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        // Only re-entry is blocked; unlike ordinary tiles, there is no check that the GameObject
        // is active.
        if (stateMachine.currentState != spiderDestroyState)
        {
            stateMachine.GoToState(spiderDestroyState, data);
        }
    }

    public override void GoKillState(object data)
    {
        if (stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }

    public override void GoDelayDestroyState(object data)
    {
    }
    #endregion
}

using UnityEngine;

/// <summary>
/// Per-type behaviour of a Tile (normal, item, specials, spawner, spider, tile blockers). Each kind
/// builds its own states on the tile's shared state machine and fills the slots it uses; the Tile
/// forwards its state changes to the kind matching its tile type.
/// </summary>
[System.Serializable]
public class TileBase
{
    protected Tile _tile;
    public TileStateMachine stateMachine;
    protected GameObject _parObject;

    public TileBaseState tileStationaryState;
    public TileBaseState dropState;
    public TileBaseState slideState;
    public TileBaseState moveState;
    public TileBaseState switchState;
    public TileBaseState destroyState;
    public TileBaseState killState;
    public TileBaseState delayDestroyState;
    public TileBaseState tileEmptyState;

    public TileBaseState tileItemStationaryState;
    public TileBaseState tileItemMoveState;
    public TileBaseState tileItemSwitchState;
    public TileBaseState tileItemDestroyState;

    public TileBaseState tileFiveMoveState;
    public TileBaseState tileFiveSwitchState;
    public TileBaseState tileFiveDestroyState;

    public TileBaseState horizontalSpecialDestroyState;
    public TileBaseState verticalSpecialDestroyState;
    public TileBaseState tileTDestroyState;

    public TileBaseState spawnerStationaryState;

    public TileBaseState spiderStationaryState;
    public TileBaseState spiderMoveState;
    public TileBaseState spiderSwitchState;
    public TileBaseState spiderDestroyState;

    public TileBaseState colorStarDestroyState;
    public TileBaseState tileBlockerStationaryState;
    public TileBaseState quickSandStationaryState;
    public TileBaseState quickSandDestroyState;

    #region 初始化
    protected virtual void InitTile()
    {
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    protected virtual void InitStates()
    {
    }

    /// <summary>
    /// Shows the plain sprite of a colour; kinds with a fixed look override it.
    /// </summary>
    protected virtual void SetTileElementType(TileElementEnum elementType)
    {
        SetTileElementType(elementType.ToString());
    }

    protected void SetTileElementType(string spriteName)
    {
        if (_tile.tileSprite != null)
        {
            _tile.tileSprite.SetSprite(spriteName);
        }
    }
    #endregion

    #region 状态测试
    public virtual bool TestStationaryState()
    {
        return stateMachine.currentState == tileStationaryState;
    }

    public virtual bool TestDestroyState()
    {
        return stateMachine.currentState == destroyState;
    }

    public bool TestSlideState()
    {
        return slideState != null && stateMachine.currentState == slideState;
    }

    public bool TestDropState()
    {
        return dropState != null && stateMachine.currentState == dropState;
    }
    #endregion

    #region 刷新
    /// <summary>
    /// Called by the tile every frame.
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// Called after the tile turned into this kind, to dress it.
    /// </summary>
    public virtual void Refresh()
    {
    }

    /// <summary>
    /// Called before the tile is converted to another kind, to undo what this kind hooked up.
    /// </summary>
    public virtual void ResetWhenConvert()
    {
    }
    #endregion

    #region 状态切换
    public virtual void GoStationaryState(object data)
    {
        GoToSlot(tileStationaryState, data);
    }

    public virtual void GoDropState(object data)
    {
        GoToSlot(dropState, data);
    }

    public virtual void GoSlideState(object data)
    {
        GoToSlot(slideState, data);
    }

    public virtual void GoMoveState(object data)
    {
        GoToSlot(moveState, data);
    }

    public virtual void GoSwitchState(object data)
    {
        GoToSlot(switchState, data);
    }

    public virtual void GoDestroyState(object data)
    {
        GoToSlot(destroyState, data);
    }

    public virtual void GoKillState(object data)
    {
        GoToSlot(killState, data);
    }

    public virtual void GoDelayDestroyState(object data)
    {
        GoToSlot(delayDestroyState, data);
    }

    /// <summary>
    /// A kind without the state, or already in it, ignores the request.
    /// </summary>
    private void GoToSlot(TileBaseState state, object data)
    {
        if (state != null && stateMachine.currentState != state)
        {
            stateMachine.GoToState(state, data);
        }
    }
    #endregion
}

/*
 * Drives an item tile on the tile's shared state machine. It uses item-specific stationary, move,
 * switch and destroy states alongside the common drop, slide and kill states, and it starts in the
 * empty state rather than stationary. Refresh replaces any particle child with an edge effect
 * chosen by item type: blue for the frying pan and yellow for the cake. Other item types get no
 * effect. Each Go method enters its state only if it is not already there, and move and switch
 * block each other.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TileItem : TileBase
{
    public TileItem(Tile tile)
    {
        _tile = tile;
        InitTile();
    }

    protected override void InitTile()
    {
        // The state machine is taken from the tile before the states are created, so InitStates
        // needs it to be set first.
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    protected override void InitStates()
    {
        tileItemStationaryState = new TileItemStationaryState();
        dropState = new TileDropState();
        slideState = new TileSlideState();
        killState = new TileKillState();
        tileItemMoveState = new TileItemMoveState();
        tileItemSwitchState = new TileItemSwitchState();
        tileItemDestroyState = new TileItemDestroyState();
        tileEmptyState = new TileEmptyState();

        stateMachine.AddState(tileItemStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(killState);
        stateMachine.AddState(tileItemMoveState);
        stateMachine.AddState(tileItemSwitchState);
        stateMachine.AddState(tileItemDestroyState);
        stateMachine.AddState(tileEmptyState);
        // The default is the empty state. The item stationary state is reached only through
        // GoStationaryState.
        stateMachine.SetDefaultState(tileEmptyState);
    }

    public override void Refresh()
    {
        ParticleSystem existAni = _tile.GetComponentInChildren<ParticleSystem>();
        if (existAni)
        {
            // An old particle child is returned to the pool before a new effect is chosen.
            ObjectPoolManager.Unspawn(existAni.transform);
        }
        SpawnItemEffect();
    }

    private void SpawnItemEffect()
    {
        if (_tile.itemType == ItemTypeEnum.FryingPan)
        {
            _parObject = EffectLibrary.GetInstance().GetBlueEdgeEffect(_tile.GetPosition());
        }
        else if (_tile.itemType == ItemTypeEnum.Cake)
        {
            _parObject = EffectLibrary.GetInstance().GetYellowEdgeEffect(_tile.GetPosition());
        }
        else
        {
            // For other item types nothing is scheduled and _parObject keeps its previous value.
            return;
        }
        SpawnItemRoutine(_parObject);
    }

    private void SpawnItemRoutine(GameObject par)
    {
        // After one frame the effect becomes a child of the tile at local x and y 0, with local z
        // set to the tile's world z minus 0.01.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            par.transform.parent = _tile.transform;
            Vector3 pos = _tile.transform.position;
            par.transform.localPosition = new Vector3(0, 0, pos.z - 0.01f);
        });
    }

    public override bool TestStationaryState()
    {
        bool isStationaryState = false;
        // Compares against the item stationary state, not the empty default, so a freshly set-up
        // item tile reports false until GoStationaryState runs.
        if (stateMachine.currentState == tileItemStationaryState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override bool TestDestroyState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == tileItemDestroyState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != tileItemStationaryState)
        {
            stateMachine.GoToState(tileItemStationaryState, data);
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
        // Move and switch block each other, so an item already moving or switching does not start
        // the other.
        if (stateMachine.currentState != tileItemMoveState &&
            stateMachine.currentState != tileItemSwitchState)
        {
            stateMachine.GoToState(tileItemMoveState, data);
        }
    }

    public override void GoSwitchState(object data)
    {
        if (stateMachine.currentState != tileItemSwitchState &&
            stateMachine.currentState != tileItemMoveState)
        {
            stateMachine.GoToState(tileItemSwitchState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        // The caller's data passes unchanged to the item destroy state.
        if (stateMachine.currentState != tileItemDestroyState)
        {
            stateMachine.GoToState(tileItemDestroyState, data);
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
}

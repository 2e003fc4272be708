/*
 * Turns a tile into a horizontal special of its element. Refresh returns any old particle child to
 * the pool, gives a tile with no element a random element, and swaps the sprite to the matching
 * horizontal variant. The class adds the common drop, slide, move, switch and kill states plus its
 * own destroy state to the tile's shared state machine, with stationary as the default. Move and
 * switch refuse to start while either is active. The destroy request builds fresh state data
 * carrying the particle object instead of using the caller's data.
 */
using UnityEngine;
using System;

public class TileHorizontalSpecial : TileBase
{
    public TileHorizontalSpecial(Tile tile)
    {
        _tile = tile;
        InitTile();
    }

    protected override void InitTile()
    {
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
        killState = new TileKillState();
        horizontalSpecialDestroyState = new TileHorizontalSpecialDestroyState();

        stateMachine.AddState(tileStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(moveState);
        stateMachine.AddState(switchState);
        stateMachine.AddState(killState);
        stateMachine.AddState(horizontalSpecialDestroyState);
        stateMachine.SetDefaultState(tileStationaryState);
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Refresh()
    {
        ParticleSystem existAni = _tile.GetComponentInChildren<ParticleSystem>();
        if (existAni)
        {
            ObjectPoolManager.Unspawn(existAni.transform);
        }
        // Only a tile without an element gets a random one. The draw starts at 1 so enum value 0
        // is not picked. When GetElementTypeCount is 0 the element stays None.
        if (_tile.tileElementType == TileElementEnum.None)
        {
            if (_tile.GetElementTypeCount() > 0)
            {
                int elementIndex = UnityEngine.Random.Range(1, _tile.GetElementTypeCount());
                _tile.tileElementType = (TileElementEnum)elementIndex;
                // The item type is updated to follow the new element.
                _tile.SetEditorNormalTileItemType(_tile.tileElementType);
            }
        }
        SpawnSpecialTileHorizon();
        SpawnSpecialParticleHorizon();
    }

    private void SpawnSpecialTileHorizon()
    {
        // Elements without a case, None included, leave the current sprite unchanged.
        switch (_tile.tileElementType)
        {
            case TileElementEnum.TileFire:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFireHorizontalSpecial.ToString());
                break;
            case TileElementEnum.TileSun:
                _tile.tileSprite.SetSprite(TileElementEnum.TileSunHorizontalSpecial.ToString());
                break;
            case TileElementEnum.TileTree:
                _tile.tileSprite.SetSprite(TileElementEnum.TileTreeHorizontalSpecial.ToString());
                break;
            case TileElementEnum.TileWater:
                _tile.tileSprite.SetSprite(TileElementEnum.TileWaterHorizontalSpecial.ToString());
                break;
            case TileElementEnum.TileMashroom:
                _tile.tileSprite.SetSprite(TileElementEnum.TileMashroomHorizontalSpecial.ToString());
                break;
            case TileElementEnum.TileFlower:
                _tile.tileSprite.SetSprite(TileElementEnum.TileFlowerHorizontalSpecial.ToString());
                break;

        }

    }

    private void SpawnSpecialParticleHorizon()
    {

    }

    private void SpawnSpecialRoutineHorizon(GameObject par)
    {
        // After one frame the effect becomes a child of the tile at local x and y 0, with local z
        // set to the tile's world z minus 0.01.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
            par.transform.parent = _tile.transform;
            Vector3 pos = _tile.transform.position;
            par.transform.localPosition = new Vector3(0, 0, pos.z - 0.01f);
        });
    }

    public override bool TestStationaryState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == tileStationaryState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override bool TestDestroyState()
    {
        bool isStationaryState = false;
        // True only while the horizontal destroy state is active.
        if (stateMachine.currentState == horizontalSpecialDestroyState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }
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
        // Move and switch block each other, so a tile already moving or switching does not start
        // the other.
        if (stateMachine.currentState != moveState &&
            stateMachine.currentState != switchState)
        {
            stateMachine.GoToState(moveState, data);
        }
    }

    public override void GoSwitchState(object data)
    {
        if (stateMachine.currentState != switchState &&
            stateMachine.currentState != moveState)
        {
            stateMachine.GoToState(switchState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        // The caller's data is not used; the new TileStateData carries only the particle object.
        TileStateData d = new TileStateData();
        d.obj = _parObject;
        if (stateMachine.currentState != horizontalSpecialDestroyState)
        {
            stateMachine.GoToState(horizontalSpecialDestroyState, d);
        }
    }

    public override void GoDelayDestroyState(object data)
    {
    }

    public override void GoKillState(object data)
    {
        if (stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }
}

/*
 * Turns a tile into the rainbow special. Refresh clears the element and item type, returns any old
 * particle child to the pool and sets the rainbow-potion sprite. The class adds its own state set
 * to the tile's shared state machine, with dedicated move, switch and destroy states and
 * stationary as the default. Move and switch requests are refused while either of those states is
 * active. The destroy request passes on the caller's state data with this tile's particle object
 * attached.
 */
using UnityEngine;

public class TileFiveSpecial : TileBase
{
    /// <summary>
    /// Particle object handed to the destroy state through the state data.
    /// </summary>
    private GameObject _parObject;

    public TileFiveSpecial(Tile tile)
    {
        _tile = tile;
        InitTile();
    }


    protected override void InitTile()
    {
        // The state machine is taken from the tile here, so InitTile must run before any Go
        // method.
        stateMachine = _tile.stateMachine;
        InitStates();
    }

    protected override void InitStates()
    {
        tileStationaryState = new TileStationaryState();
        dropState = new TileDropState();
        slideState = new TileSlideState();
        tileFiveMoveState = new TileFiveMoveState();
        tileFiveSwitchState = new TileFiveSwitchState();
        tileFiveDestroyState = new TileFiveDestroyState();
        killState = new TileKillState();

        stateMachine.AddState(tileStationaryState);
        stateMachine.AddState(dropState);
        stateMachine.AddState(slideState);
        stateMachine.AddState(tileFiveMoveState);
        stateMachine.AddState(tileFiveSwitchState);
        stateMachine.AddState(killState);
        stateMachine.AddState(tileFiveDestroyState);
        // All states are added before stationary is named as the default.
        stateMachine.SetDefaultState(tileStationaryState);
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Refresh()
    {
        // A particle system left as a child from earlier use is returned to the pool first.
        ParticleSystem existAni = _tile.GetComponentInChildren<ParticleSystem>();
        if (existAni)
        {
            ObjectPoolManager.Unspawn(existAni.transform);
        }
        // The rainbow tile carries no element and no item type.
        _tile.SetElementType(TileElementEnum.None);
        _tile.SetItemTypeSimple(ItemTypeEnum.None);
        SpawnSpecialParticleHorizon();
        SpawnSpecialFive();
    }

    private void SpawnSpecialFive()
    {
        _tile.tileSprite.SetSprite(TileElementEnum.RainbowPotion.ToString());
    }

    private void SpawnSpecialParticleHorizon()
    {

    }

    private void SpawnMatchFiveRoutine(GameObject par)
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
        if (stateMachine.currentState == tileFiveDestroyState)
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
        // Move and switch block each other, so a tile that is already moving or switching does not
        // start the other.
        if (stateMachine.currentState != tileFiveMoveState &&
            stateMachine.currentState != tileFiveSwitchState)
        {
            stateMachine.GoToState(tileFiveMoveState, data);
        }
    }

    public override void GoSwitchState(object data)
    {
        if (stateMachine.currentState != tileFiveSwitchState &&
            stateMachine.currentState != tileFiveMoveState)
        {
            stateMachine.GoToState(tileFiveSwitchState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        // Callers must pass a TileStateData; the particle object is attached to it before the
        // transition.
        TileStateData d = data as TileStateData;
        d.obj = _parObject;
        if (stateMachine.currentState != tileFiveDestroyState)
        {
            stateMachine.GoToState(tileFiveDestroyState, d);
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

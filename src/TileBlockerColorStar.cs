/*
 * Wraps a Tile as a colour-star blocker that takes a set number of hits before it is removed. On
 * creation it adds the tile to TileGameManager's blocker list and its container to the
 * obstacle-container list, and it reads the remaining hits from the tile. It shows the count in a
 * child text mesh and lowers it on each destroy call. Only the stationary and destroy states are
 * added to the shared state machine, so drop, slide, move, switch, kill and delayed-destroy
 * requests do nothing.
 */
using System.Collections;
using UnityEngine;

public class TileBlockerColorStar : TileBase
{
    /// <summary>
    /// Hits left, copied from the tile's durability in InitTile and written to the label after
    /// every hit.
    /// </summary>
    private int _durability;
    private tk2dTextMesh _durabilityLabel;
    private Task _destroyRoutine;

    public TileBlockerColorStar(Tile tile)
    {
        _tile = tile;
        stateMachine = _tile.stateMachine;
        InitTile();
    }

    protected override void InitTile()
    {
        _durability = _tile.durability;
        // The Contains checks stop the container and the tile from being listed twice if InitTile
        // runs again.
        if (!TileGameManager.Instance.obstacleContainers.Contains(_tile.GetCurrentContainer()))
        {
            TileGameManager.Instance.obstacleContainers.Add(_tile.GetCurrentContainer());
        }
        if (!TileGameManager.Instance.tileBlockers.Contains(_tile))
        {
            TileGameManager.Instance.tileBlockers.Add(_tile);
        }
        _durabilityLabel = _tile.GetComponentInChildren<tk2dTextMesh>();
        InitStates();

    }



    public override bool TestStationaryState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == tileBlockerStationaryState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override bool TestDestroyState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == colorStarDestroyState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override void Update()
    {
        // Maps the tile's element type to a blocker element and passes that name on, so the
        // blocker's type follows the tile's current element on every update.
        BlockerElementEnum targetType = _tile.TileToBlockerType(_tile.tileElementType);
        SetTileElementType(targetType.ToString());
    }

    protected override void InitStates()
    {
        tileBlockerStationaryState = new TileBlockerStationaryState();
        colorStarDestroyState = new ColorStarDestroyState();
        stateMachine.AddState(tileBlockerStationaryState);
        stateMachine.AddState(colorStarDestroyState);
    }

    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != tileBlockerStationaryState)
        {
            stateMachine.GoToState(tileBlockerStationaryState, data);
        }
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

    public override void GoKillState(object data)
    {
    }

    public override void GoDestroyState(object data)
    {
        // The count is lowered and the item is credited before the threshold test, so even the
        // final hit counts. For example, with durability 2 the first hit shows 1 and the second
        // hit reaches 0 and removes the blocker.
        _durability--;
        TileGameManager.Instance.IncreaseItemCount(_tile.itemType);
        if (_durability <= 0)
        {
            // At zero the tile and its container leave the manager's lists before the destroy
            // state starts.
            TileGameManager.Instance.obstacleContainers.Remove(_tile.GetCurrentContainer());
            TileGameManager.Instance.tileBlockers.Remove(_tile);
            _durabilityLabel.text = _durability.ToString();
            TileStateData d = new TileStateData();
            // The label reaches the destroy state inside the state data.
            d.label = _durabilityLabel;
            if (stateMachine.currentState != colorStarDestroyState)
            {
                stateMachine.GoToState(colorStarDestroyState, d);
            }

        }
        else
        {
            _durabilityLabel.text = _durability.ToString();
        }

    }

    private IEnumerator DestroyRoutine()
    {
        yield return null;
    }

    public override void GoDelayDestroyState(object data)
    {
    }

}

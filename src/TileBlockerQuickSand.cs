/*
 * Turns a tile into a quicksand blocker that never moves and is cleared by a neighbouring clear.
 * Each update resets the sand sprite and re-registers the tile with TileGameManager's quicksand
 * and obstacle-container lists. It also hooks the container's neighbour-destroyed event and
 * returns to the stationary state. Destroy undoes those registrations and enters the quicksand
 * destroy state; both GoDestroyState and the event handler lead there.
 */
using System.Collections.Generic;
using UnityEngine;
public class TileBlockerQuickSand : TileBase
{
    private int _durability;
    /// <summary>
    /// Captured in InitTile so that Destroy removes the handler from the same container it was
    /// added to.
    /// </summary>
    private TileContainerBase _currentContainer;
    private List<TileContainerBase> _sandSlots;

    public TileBlockerQuickSand(Tile tile)
    {
        _tile = tile;
        _durability = _tile.durability;
        stateMachine = tile.stateMachine;
        InitStates();
    }

    public override bool TestStationaryState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == quickSandStationaryState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override bool TestDestroyState()
    {
        bool isStationaryState = false;
        if (stateMachine.currentState == quickSandDestroyState)
        {
            isStationaryState = true;
        }
        return isStationaryState;
    }

    public override void Refresh()
    {
        // The element type is cleared before re-registering, so the sand carries no element.
        _tile.SetElementType(TileElementEnum.None);
        InitTile();
    }

    public override void Update()
    {

        _tile.tileSprite.SetSprite(TileTypeEnum.QuickSand.ToString());
        // InitTile runs on every update. The obstacle list and the event subscription are guarded
        // against duplicates, and AddQuickSand is called each time.
        InitTile();
        GoStationaryState(null);
    }

    protected override void InitTile()
    {
        _currentContainer = _tile.GetCurrentContainer();
        TileGameManager.Instance.AddQuickSand(_tile);
        if (!TileGameManager.Instance.obstacleContainers.Contains(_tile.GetCurrentContainer()))
        {
            TileGameManager.Instance.obstacleContainers.Add(_tile.GetCurrentContainer());
        }


        if (!_currentContainer.IsOnTileNeighbourDestroiedEventRegistered(
            new TileContainerBase.tileDestroiedHandler(OnContainerNeighbourDestroied)))
        {
            _currentContainer.OnTileNeighbourDestroiedEvent += OnContainerNeighbourDestroied;
        }
    }

    protected override void InitStates()
    {
        quickSandStationaryState = new QuickSandStationaryState();
        quickSandDestroyState = new QuickSandDestroyState();
        stateMachine.AddState(quickSandStationaryState);
        stateMachine.AddState(quickSandDestroyState);
    }

    public void OnContainerNeighbourDestroied(TileBehaviour destroiedTile)
    {
        // Neighbouring quicksand is ignored. Any other cleared tile that was not converted by an
        // item destroys this one, since both branches call Destroy.
        if (destroiedTile.tileType != TileTypeEnum.QuickSand && destroiedTile != null)
        {
            if (destroiedTile.destroiedByFive && !destroiedTile.convertedByItem)
            {
                Destroy();
            }
            else if (!destroiedTile.convertedByItem)
            {
                Destroy();
            }
        }
    }

    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != quickSandStationaryState)
        {
            stateMachine.GoToState(quickSandStationaryState, data);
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
        Destroy();
    }

    private void Destroy()
    {
        TileGameManager.Instance.RemoveQuickSand(_tile);
        if (TileGameManager.Instance.obstacleContainers.Contains(_tile.GetCurrentContainer()))
        {
            TileGameManager.Instance.obstacleContainers.Remove(_tile.GetCurrentContainer());
        }
        // Removing a handler that is not subscribed leaves a C# event unchanged, so repeated
        // Destroy calls pass this step.
        _currentContainer.OnTileNeighbourDestroiedEvent -= OnContainerNeighbourDestroied;
        if (stateMachine.currentState != quickSandDestroyState)
        {
            stateMachine.GoToState(quickSandDestroyState, null);
        }
    }

    public override void GoDelayDestroyState(object data)
    {
    }
}

/*
 * Settles a tile into its cell. On entry it marks the current container as filled by this tile and
 * clears its spawn, stock and booking flags. It checks the container directly below, and if that
 * is a Ground item receiver, it schedules the tile's destruction for 30 frames after its column is
 * still. One frame after entry it reads the container again and may play the drop animation if the
 * tile came from the drop or slide state. _enterVersion lets a later exit or re-entry cancel that
 * delayed callback.
 */
using UnityEngine;

[System.Serializable]
public class TileItemStationaryState : TileBaseState
{
    private TileStateData _data;

    private TileContainerBase _containerBelow;

    private Vector3 _centerDownRayCastPoint;
    private Vector3 _centerDownOffset;
    private Task _delayEnterRoutine;
    /// <summary>
    /// Token for the delayed callback in DelayEnterRoutine; OnExit and each new entry increment it.
    /// </summary>
    private int _enterVersion;
    private bool _canPlayAnimation = true;
    private Task _waitToDestroyRoutine;

    private UntilTaskPredicate _waitColumnStillDele;

    public TileItemStationaryState()
        : base()
    {
    }

    public override void InitState()
    {
        base.InitState();
        _waitColumnStillDele = new UntilTaskPredicate(WaitColumnStill);
        stateName = StateEnum.TileItemStationaryState;
    }

    public override void OnEnter(object data)
    {
        _canPlayAnimation = true;
        if (data != null)
        {
            _data = new TileStateData();
            _data = data as TileStateData;
        }

        if (_currentContainer != null)
        {
            _currentContainer.destinationMark = false;
            _currentContainer.triggeredToSpawn = false;
            _currentContainer.currentTile = tile;
            _currentContainer.containerState = TileContainerStateEnum.Filled;
            _currentContainer.haveStockTile = false;
            _currentContainer.isBooked = false;
            // A container with a free socket turns off the drop animation for this entry.
            if (_currentContainer.hasAvailableSocket)
            {
                _canPlayAnimation = false;
            }
            else
            {
                _canPlayAnimation = true;
            }
        }

        this.tile.verticalMatchChecked = true;


        InitRayPosition();

        //check itemreceiver 
        RaycastHit2D hitInfo = _rayCaster.CastRayDown(_centerDownRayCastPoint, 0.3f, _cLayerMask);
        // A 0.3-long ray on the container mask starts 0.2 below the tile's bottom edge, so it hits
        // the container underneath rather than the tile's own cell.
        if (hitInfo.transform != null)
        {
            _containerBelow = hitInfo.transform.GetComponent<TileContainerBase>();
            if (_containerBelow.containerType == TileContainerTypeEnum.Ground)
            {
                if (_containerBelow.isItemReciever == true)
                {
                    this.tile.inItemReciever = true;

                    ScheduledTaskManager.main.WaitUntil(_waitColumnStillDele).Then(() =>
                    {
                        ScheduledTaskManager.main.WaitForFrame(30).Then(() =>
                        {
                            this.tile.GoDestroyState();
                        });
                    });
                }
            }
        }

        DelayEnterRoutine();
    }

    private void DelayEnterRoutine()
    {

        // Example: entry sets the version to 3, and OnExit raises it to 4 before the frame passes,
        // so the callback sees 3 != 4 and returns.
        int version = ++_enterVersion;
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            if (version != _enterVersion)
                return;
            _currentContainer = GetCurrentContainer();
            if (_currentContainer != null)
            {
                _currentContainer.isBooked = false;
            }

            if (!this.tile.onSpot && _canPlayAnimation)
            {
                if (tile.stateMachine.previousState == tile.currentTile.dropState || tile.stateMachine.previousState == tile.currentTile.slideState)
                {
                    tile.PlayDropVerticalAnimation();
                }
            }
        });
    }

    /// <summary>
    /// Polled by the scheduler. If the container is null, the first call only fetches it and
    /// returns false, so a true result comes at the earliest on a later poll.
    /// </summary>
    bool WaitColumnStill(float elapsed)
    {
        if (_currentContainer == null)
        {
            _currentContainer = tile.GetCurrentContainer();
            return false;
        }

        if (_currentContainer.groundContainer.column.isColumnStill == true)
        {
            return true;
        }

        return false;
    }

    private void InitRayPosition()
    {
        // Example: for a tile height of 1, the offset is -(0.5 + 0.2) = -0.7.
        _centerDownOffset = new Vector3(0, -(this.tile.GetTileSize().y * 0.5f + 0.2f), 0);
        _centerDownRayCastPoint = this._transform.position + _centerDownOffset;
    }

    public override void OnExit()
    {
        this.tile.onSpot = false;
        _enterVersion++;
    }
}

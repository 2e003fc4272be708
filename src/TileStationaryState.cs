/*
 * Resting state of a tile. On entry it claims its container as Filled, and one frame later it
 * frees the booking and may play a landing animation. For the first three late updates it marks
 * the container Filled again. On exit it releases the container and cancels any delayed work still
 * pending.
 */
#region

using System;

#endregion

[Serializable]
public class TileStationaryState : TileBaseState
{
    private int _count;
    private int _enterVersion;
    private bool _canPlayAnimation = true;

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.StationaryState;
        tile.verticalMatchChecked = false;
    }


    public override void OnEnter(object data)
    {
        _canPlayAnimation = true;
        _currentContainer = GetCurrentContainer();
        if (_currentContainer != null)
        {
            _currentContainer.destinationMark = false;
            _currentContainer.triggeredToSpawn = false;
            _currentContainer.currentTile = tile;
            _currentContainer.containerState = TileContainerStateEnum.Filled;
            _currentContainer.haveStockTile = false;
            if (_currentContainer.hasAvailableSocket)
            {
                // A container with an available socket suppresses the landing animation.
                _canPlayAnimation = false;
            }
            else
            {
                _canPlayAnimation = true;
            }
        }

        _count = 0;
        DelayEnter();
    }

    private void DelayEnter()
    {
        // Each entry and each exit increments _enterVersion, so a callback queued by an earlier
        // entry sees a newer version and does nothing.
        int version = ++_enterVersion;
        ScheduledTaskManagerDelegate work = () =>
        {
            if (version != _enterVersion)
                return;
            _currentContainer = GetCurrentContainer();
            if (_currentContainer != null)
                _currentContainer.isBooked = false;
            if (!tile.onSpot && _canPlayAnimation)
            {
                // The landing animation plays only when the tile arrived by dropping or sliding
                // and is not already on its spot.
                if (tile.stateMachine.previousState == tile.currentTile.dropState ||
                    tile.stateMachine.previousState == tile.currentTile.slideState)
                {
                    tile.PlayDropVerticalAnimation();
                }
            }
        };
        //wait one frame to set
        ScheduledTaskManager.main.WaitForFrame(1).Then(work);
    }

    public override void OnLateUpdate()
    {
        // Sets Filled again on the first three late updates only, in case the container was marked
        // Unfilled during that window.
        if (_count < 3)
        {
            if (_currentContainer == null)
                _currentContainer = GetCurrentContainer();

            if (_currentContainer != null && _currentContainer.containerState == TileContainerStateEnum.Unfilled)
            {
                _currentContainer.containerState = TileContainerStateEnum.Filled;
                _currentContainer = GetCurrentContainer();
            }

            _count++;
        }
    }


    public override void OnExit()
    {
        if (_currentContainer == null)
            _currentContainer = GetCurrentContainer();
        if (_currentContainer != null)
            _currentContainer.currentTile = null;

        tile.onSpot = false;
        _enterVersion++;
    }
}

/*
 * Moves the neighbour tile in a swap. On entry it records its own position and tweens linearly to
 * the target position given by the dragging tile. One frame after the tween ends, it checks the
 * dragging tile's match result and type. It stays only when the source has a real match and is
 * neither an Item nor a MatchFive that was not newly converted; otherwise it slides back to where
 * it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileItemSwitchState : TileBaseState
{

    private float _tileSwapSpeed = 0.15f;
    private float _tileSlideDelay;

    TileStateData _data;
    TileBehaviour _sourceTile;

    private bool _isDraging;

    private Vector3 _originalPosition;
    private Vector3 _targetPosition;


    public TileItemSwitchState() : base()
    {
    }

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.TileItemSwitchState;
    }

    public override void OnEnter(object data)
    {
        _data = data as TileStateData;
        _tileSwapSpeed = this.tile.configData.tileSwapSpeed;
        _tileSlideDelay = this.tile.configData.tileSlideDelay;
        SetTilePositions();

        // The dragging tile's home cell, which the move state writes into the shared data.
        _targetPosition = _data.targetPosition;
        _sourceTile = _data.sourceTile;

        _isDraging = true;
        MoveTile();
    }

    private void MoveTile()
    {
        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, _targetPosition, _tileSwapSpeed)
            .setEase(LeanTweenType.linear)
            .setOnComplete(OnMoveComplete);
    }

    private void OnMoveComplete()
    {
        OnMoveCompleteAction();
    }

    private void OnMoveCompleteAction()
    {
        // The one-frame wait gives the move state a frame to write its match result before this
        // state reads the source tile's result.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            if (_sourceTile.matchResult == null || _sourceTile.matchResult.matchType == MatchTypeEnum.None)
            {
                SlideBack();
            }
            else if (_sourceTile.tileType == TileTypeEnum.Item)
            {
                SlideBack();
            }
            else if (_sourceTile.tileType == TileTypeEnum.MatchFive)
            {
                if (_sourceTile.newlyConverted == true)
                {
                    this.tile.GoStationaryState();
                }
                else
                {
                    SlideBack();
                }
            }
            else
            {
                this.tile.GoStationaryState();
            }
        });
    }

    private IEnumerator OnMoveCompleteRoutine()
    {
        yield return new WaitForSeconds(_tileSlideDelay);

        if (_sourceTile.matchResult == null || _sourceTile.matchResult.matchType == MatchTypeEnum.None)
        {
            SlideBack();
        }
        else if (_sourceTile.tileType == TileTypeEnum.Item)
        {
            SlideBack();
        }
        else if (_sourceTile.tileType == TileTypeEnum.MatchFive)
        {
            if (_sourceTile.newlyConverted == true)
            {
                this.tile.GoStationaryState();
            }
            else
            {
                SlideBack();
            }
        }
        else
        {
            this.tile.GoStationaryState();
        }
    }


    private void SetTilePositions()
    {
        // Captured before the tween, so SlideBack returns the tile to its cell from before the
        // swap.
        _originalPosition = _transform.position;
    }

    /// <summary>
    /// Unlike the move state's slide back, this one plays no sound and sends no notifications; it
    /// only tweens back and goes stationary.
    /// </summary>
    private void SlideBack()
    {
        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed)
            .setEase(LeanTweenType.easeInOutExpo)
            .setOnComplete(OnSlideComplete);
    }

    private void OnSlideComplete()
    {
        this.tile.GoStationaryState();
    }

    public override void OnExit()
    {
        _isDraging = false;
    }
}

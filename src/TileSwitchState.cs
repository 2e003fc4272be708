/*
 * Moves a tile toward the swap target given in TileStateData, then decides its next state. OnEnter
 * records the starting position and starts a linear tween. When the tween finishes, the code waits
 * one frame, then either hands the match to the merge system, lets the tile rest, or tweens it
 * back to where it started.
 */
#region

using System;
using UnityEngine;

#endregion

[Serializable]
public class TileSwitchState : TileBaseState
{
    private float _tileSlideDelay; //整个滑动来回的时间
    private TileStateData _data;
    private TileBehaviour _sourceTile;

    private bool _isDraging;
    private Vector3 _originalPosition;
    private Vector3 _targetPosition;

    private float _speed = 1.7f;
    private float _tileSwapSpeed = 0.15f;

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.SwitchState;
    }

    public override void OnEnter(object data)
    {
        // data must be a TileStateData; anything else leaves _data null, and the reads below
        // throw.
        _data = data as TileStateData;
        
        _tileSwapSpeed = tile.configData.tileSwapSpeed;
        
        _tileSlideDelay = tile.configData.tileSlideDelay;
        
        // Captured before the move starts, so SlideBack can return the tile to its spot from
        // before the swap.
        SetTilePositions();

        _targetPosition = _data.targetPosition;
        _sourceTile = _data.sourceTile;

        _isDraging = true;
        MoveTile();
    }

    private void MoveTile()
    {
        // Cancels any running tween on this object so two moves do not compete for its position.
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
        ScheduledTaskManager.main.WaitForFrame(1).Then(
            () =>
            {
                // When the source tile has a double-special type, nothing happens here and the
                // tile stays in this state.
                if (_sourceTile.doubleSpecialType == DoubleSpecialEnum.None)
                {
                    // A MatchFive source merges this tile only when the source was newly converted
                    // and this tile has a match; otherwise the tile rests.
                    if (_sourceTile.tileType == TileTypeEnum.MatchFive)
                    {
                        if (_sourceTile.newlyConverted)
                        {
                            if (tile.matchResult.matchType != TileMatchType.NoMatch)
                            {
                                TileGameManager.Instance.tileMerge.MergeMatch(tile.matchResult);
                            }
                            else
                            {
                                tile.GoStationaryState();
                            }
                        }
                        else
                        {
                            tile.GoStationaryState();
                        }
                    }
                    else
                    {
                        // If this tile has no match, it slides back when the source is an Item or
                        // also has no match; if only the source matched, this tile just rests.
                        if (tile.matchResult == null ||
                            tile.matchResult.matchType == TileMatchType.NoMatch)
                        {
                            if (_sourceTile.tileType == TileTypeEnum.Item)
                            {
                                SlideBack();
                            }
                            else if (_sourceTile.matchResult == null ||
                                     _sourceTile.matchResult.matchType == TileMatchType.NoMatch)
                            {
                                SlideBack();
                            }
                            else
                            {
                                tile.GoStationaryState();
                            }
                        }
                        else
                        {
                            TileGameManager.Instance.tileMerge.MergeMatch(tile.matchResult);
                        }
                    }
                }
            });
    }

    private void  SetTilePositions()
    {
        _originalPosition = _transform.position;
    }

    private void SlideBack()
    {
        LeanTween.cancel(tile.gameObject);

        // The return trip uses easeInOutExpo over the same duration as the forward move.
        LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed)
            .setEase(LeanTweenType.easeInOutExpo)
            .setOnComplete(OnSlideComplete);
    }


    private void OnSlideComplete()
    {
        // The convert booking is cleared only on the slide-back path.
        tile.isBookedForConvert = false;

        tile.GoStationaryState();
    }

    #region exit


    public override void OnExit()
    {
        _isDraging = false;
    }

    #endregion exit
}

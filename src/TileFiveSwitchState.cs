/*
 * Moves the tile that a match-five tile was swapped with into that tile's old slot. OnEnter reads
 * the target slot and source tile from the TileStateData the move state passed, then tweens the
 * tile there. After the slide delay, if the source has no double-special type, a spider web or
 * item source makes this tile slide back to its stationary state, and any other source goes to
 * MergeFive.
 */
using UnityEngine;

[System.Serializable]
public class TileFiveSwitchState : TileBaseState
{

	float _tileSwapSpeed = 0.15f;
	float _tileSlideDelay;

    TileStateData _data;
    TileBehaviour _sourceTile;
    bool _isDraging = false;
    Vector3 _originalPosition;
    /// <summary>
    /// Copied from _data.targetPosition: the dragged tile's original slot with its z shift removed.
    /// </summary>
    Vector3 _targetPosition;

	public TileFiveSwitchState()
	{
	}

	public override void InitState()
	{
		base.InitState();

		stateName = StateEnum.TileFiveSwitchState;

	}

	public override void OnEnter(object data)
	{
		_data = data as TileStateData;
		_tileSwapSpeed = tile.configData.tileSwapSpeed;
		_tileSlideDelay = tile.configData.tileSlideDelay;

		SetTilePositions();



		_targetPosition = _data.targetPosition;
		_sourceTile = _data.sourceTile;

        _isDraging = true;
        MoveTile();






	}

    void MoveTile()
    {


        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, _targetPosition, _tileSwapSpeed).setEase(LeanTweenType.linear).setOnComplete(OnMoveComplete);


    }
    void OnMoveComplete()
    {
        OnMoveCompleteAction();
    }
    void OnMoveCompleteAction()
    {

        ScheduledTaskManager.main.WaitFor(_tileSlideDelay).Then(() =>
        {
			// When the source tile has a double-special type set, nothing is done here after the
			// move.
			if (_sourceTile.doubleSpecialType == DoubleSpecialEnum.None)
			{
                if (_sourceTile.tileType == TileTypeEnum.SpiderWeb || _sourceTile.tileType == TileTypeEnum.Item)
                {
                    SlideBack();
                }
                else
                {
                    TileGameManager.Instance.tileMerge.MergeFive(tile, _sourceTile);
                }
			}
        });
    }

    void SetTilePositions()
    {
        // Captured before the tween starts so SlideBack can return the tile here.
        _originalPosition = _transform.position;
    }

    void SlideBack()
    {
        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnSlideComplete);
    }
    void OnSlideComplete()
    {
        tile.GoStationaryState(null);
    }
    public override void OnExit()
	{

        _isDraging = false;



	}
}

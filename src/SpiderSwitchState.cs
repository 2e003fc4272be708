/*
 * Plays the neighbour's side of a swap. On entry, the tile records where it stands and tweens
 * linearly to the target position in the shared state data, which is the dragging tile's start
 * spot. One frame after it arrives, it reads the source tile's match result and type. It then
 * stays by going stationary, or tweens back to its recorded spot and goes stationary there.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class SpiderSwitchState : TileBaseState
{
	private float _tileSwapSpeed = 0.15f;
	private float _tileSlideDelay;

	private TileStateData _data;

	private TileBehaviour _sourceTile;

	private bool _isDraging;

	private Vector3 _originalPosition;
	private Vector3 _targetPosition;

	public SpiderSwitchState()
	{

	}

	public override void InitState()
	{
		base.InitState();
		stateName = StateEnum.SpiderSwitchState;
	}

	public override void OnEnter(object data)
	{
		_data = data as TileStateData;

		_tileSwapSpeed = tile.configData.tileSwapSpeed;
		_tileSlideDelay = tile.configData.tileSlideDelay;

		// The position must be captured before MoveTile starts, or SlideBack would have no start
		// spot to return to.
		SetTilePositions();

		_targetPosition = _data.targetPosition;
		_sourceTile = _data.sourceTile;

		_isDraging = true;

		MoveTile();
	}

	private void MoveTile()
	{
		LeanTween.cancel(tile.gameObject);
		LeanTween.move(tile.gameObject, _targetPosition, _tileSwapSpeed).setEase(LeanTweenType.linear).setOnComplete(OnMoveComplete);
	}

	private void OnMoveComplete()
	{
		OnMoveCompleteAction();
	}

	private void OnMoveCompleteAction()
	{
		// Waiting one frame gives the source tile's match result a chance to be written before it
		// is read here.
		ScheduledTaskManager.main.WaitForFrame(1).Then(delegate() 
		{
			//--> match none
			if (_sourceTile.matchResult == null || _sourceTile.matchResult.matchType == MatchTypeEnum.None)
			{
				SlideBack();
			}
			else
			{
				//--> match anything
				if (_sourceTile.tileType == TileTypeEnum.Item)
				{
					SlideBack();
				}
				else if (_sourceTile.tileType == TileTypeEnum.MatchFive)
				{
					// A MatchFive source keeps the swap only when newlyConverted is set; otherwise
					// this tile returns.
					if (_sourceTile.newlyConverted)
					{
						tile.GoStationaryState(null);
					}
					else
					{
						SlideBack();
					}
				}
				else
				{
					tile.GoStationaryState(null);
				}
			}
		});
	}

	private void SetTilePositions()
	{
		_originalPosition = _transform.position;
	}

	private void SlideBack()
	{
		LeanTween.cancel(tile.gameObject);
		LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnSlideComplete);
	}

	private void OnSlideComplete()
	{
		tile.GoStationaryState(null);
	}

	public override void OnExit()
	{
		_isDraging = false;
	}
}

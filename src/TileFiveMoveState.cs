/*
 * Drives a match-five tile while the player drags it toward a neighbour. InitState subscribes
 * OnDrag to EasyTouch and fixes four edge ray points from the tile's position at that moment.
 * OnEnter shifts the tile by -0.1 in z, marks the game as in a move and, when the gesture picked
 * this tile, records its original and neighbouring slot positions. OnDrag sums the drag delta;
 * once it passes the threshold in a swipe direction, it raycasts for the neighbour, checks the
 * guide mask and the neighbour's container, tweens this tile into the neighbour's slot and sends
 * the neighbour into its switch state with the same TileStateData. When the tween ends,
 * OnMoveCompleteAction chooses a double-special merge, a five merge or a slide back. OnUpdate
 * slides the tile back on timeout, and OnExit undoes the changes OnEnter made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TileFiveMoveState : TileBaseState
{
	/// <summary>
	/// Set in OnEnter to the tile width from GetTileSize; multiplied by _swapDistanceOffset, it
	/// gives the drag distance a swipe must exceed.
	/// </summary>
	float _swapThreshold;

    /// <summary>
    /// Raised to 5 in OnEnter, so with a tile width of 1 the summed drag delta on one axis must
    /// pass 5 before a swap is tried.
    /// </summary>
    float _swapDistanceOffset = 1;

	/// <summary>
	/// Overwritten from tile.configData in OnEnter and used as the duration of both the swap tween
	/// and the slide-back tween.
	/// </summary>
	float _tileSwapSpeed = 0.15f;
	float _dragSpeed = 0.05f;
	/// <summary>
	/// Timeout for the move: InitState sets it to 1, and OnUpdate slides the tile back once
	/// _elapsedTime passes it.
	/// </summary>
	float _restoreTime = 0.2f;
	float _dragIntervalTime;
	float _tileSlideDelay;
	/// <summary>
	/// Zeroed in InitState rather than OnEnter; set to float.MinValue after the timeout fires so it
	/// cannot pass _restoreTime again.
	/// </summary>
	float _elapsedTime = 0f;
	Tile _switchTile;
    TileStateData _data;
	/// <summary>
	/// True while this tile's drag is live; once the timeout or OnExit clears it,
	/// OnMoveCompleteAction ignores a finished swap tween.
	/// </summary>
	bool _isDraging = false;
	/// <summary>
	/// Drag movement summed over every OnDrag call since OnEnter, which resets it to zero.
	/// </summary>
	Vector2 _deltaPosition;
	/// <summary>
	/// Allows one swap attempt per drag: it is set when a direction first passes the threshold,
	/// even if the raycast then finds nothing.
	/// </summary>
	bool _isDirectionSet = false;
	/// <summary>
	/// Tile position after the z shift in OnEnter; the slide back returns here, and the switch tile
	/// is sent here with the shift removed.
	/// </summary>
	Vector3 _originalPosition;
	Vector3 _rightMostPosition;
	Vector3 _leftMostPosition;
	Vector3 _upMostPosition;
	Vector3 _downMostPosition;

	Task _onMoveCompleteRoutine;

    //RayCasting
	Vector3 _rightOffset;
	/// <summary>
	/// Ray origins half a tile out from the centre on each side, computed once in InitState; OnDrag
	/// casts 0.3 from these points.
	/// </summary>
	Vector3 _rightRayCastPoint;
	Vector3 _leftOffset;
	Vector3 _leftRayCastPoint;
	Vector3 _upOffset;
	Vector3 _upRayCastPoint;
	Vector3 _downOffset;
	Vector3 _downRayCastPoint;
	public TileFiveMoveState()
	{
	}

	public override void InitState()
	{
		_elapsedTime = 0f;
		_restoreTime = 1f;
		base.InitState();

		stateName = StateEnum.TileFiveMoveState;

		TileGameManager.Instance.ResetTotalTileDestroyCount();

		// The handler stays subscribed until OnExit removes it; the pickObject check in OnDrag
		// ignores drags on other objects.
		EasyTouch.On_Drag += OnDrag;

		InitRayPosition();
	}

	public override void OnEnter(object data)
	{
        _data = data as TileStateData;
		_tileSwapSpeed = tile.configData.tileSwapSpeed;
		_tileSlideDelay = tile.configData.tileSlideDelay;
        _deltaPosition = Vector3.zero;

		// Shifts the tile by -0.1 in z while it moves; OnExit adds the 0.1 back.
		_transform.position += new Vector3(0, 0, -0.1f);

		// Cleared 0.2 seconds after OnExit by DelayResetMoveState.
		TileGameManager.Instance.inMoveState = true;

        // Only a drag that started on this tile arms the state; for any other gesture, _isDraging
        // is not set here.
        if(_data.gesture.pickObject == tile.selfObject)
        {
            _isDraging = true;
            _swapThreshold = tile.GetTileSize().x;
            SetTilePositions();

            _swapDistanceOffset = 5;

            // The neighbour tweens to this slot; adding 0.1 in z cancels the shift applied above.
            _data.targetPosition = _originalPosition + new Vector3(0, 0, 0.1f); 

            // The switch state reads sourceTile to decide how to merge with this tile.
            _data.sourceTile = tile;

            _isDirectionSet = false;
        }





	}
	void OnDrag(Gesture gesture)
	{
        if (_isDraging && gesture.pickObject == tile.selfObject)
        {
            _deltaPosition += gesture.deltaPosition;
            // Right swipe: the summed x delta must exceed the threshold. The four direction checks
            // run in order, and the first to pass sets _isDirectionSet, which blocks the rest.
            if (gesture.swipe == EasyTouch.SwipeType.Right && _deltaPosition.x > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;

                // Casts 0.3 from the right edge point against _tLayerMask to find the neighbouring
                // tile.
                var hit = _rayCaster.CastRayRight(_rightRayCastPoint, 0.3f, _tLayerMask);

                if (hit.collider)
                {
                    _switchTile = hit.transform.GetComponent<Tile>();

                    // With a guide mask active, the swap goes ahead only if a forward ray from the
                    // neighbour hits nothing on the guide mask.
                    if (ConditionConfig.Instance.hasColliderMask)
                    {
                        var hitGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);



                        if (hitGuideMask.collider == null)
                        {

                            var switchTileContainer = _switchTile.GetCurrentContainer();
                            // A caged or obstacle container keeps its tile in place, so the drag
                            // ends without a swap.
                            if (_switchTile && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                            {
                                tile.moveDirection = MoveDirectionEnum.Horizontal;
                                _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                                // This tile tweens into the neighbour's slot while the neighbour's
                                // switch state moves that tile into this tile's slot.
                                MoveTile(_rightMostPosition);

                                _switchTile.GoSwitchState(_data);

                                if (ConditionConfig.Instance.hasColliderMask)
                                {
                                    // After a swap allowed by the guide mask, the guide waits for
                                    // the match and then advances to its next step.
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }

                            }
                        }
                    }
                    else
                    {

                        var switchTileContainer = _switchTile.GetCurrentContainer();
                        if (_switchTile && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                        {
                            tile.moveDirection = MoveDirectionEnum.Horizontal;
                            _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                            MoveTile(_rightMostPosition);

                            _switchTile.GoSwitchState(_data);
                        }
                    }




                }








            }
            // Left swipe mirrors the right case, using the negative x delta and the left ray.
            if (gesture.swipe == EasyTouch.SwipeType.Left && _deltaPosition.x < -(_swapThreshold * _swapDistanceOffset) && !_isDirectionSet)
            {
                _isDirectionSet = true;

                var hit = _rayCaster.CastRayLeft(_leftRayCastPoint, 0.3f, _tLayerMask);

                if (hit.collider)
                {
                    _switchTile = hit.transform.GetComponent<Tile>();



                    if (ConditionConfig.Instance.hasColliderMask)
                    {

                        var hitGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);

                        if (hitGuideMask.collider == null)
                        {
                            var switchTileContainer = _switchTile.GetCurrentContainer();
                            if (_switchTile && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                            {
                                tile.moveDirection = MoveDirectionEnum.Horizontal;
                                _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                                MoveTile(_leftMostPosition);

                                _switchTile.GoSwitchState(_data);

                                if (ConditionConfig.Instance.hasColliderMask)
                                {
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }
                            }
                        }

                    }
                    else
                    {

                        var switchTileContainer = _switchTile.GetCurrentContainer();
                        if (_switchTile && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                        {
                            tile.moveDirection = MoveDirectionEnum.Horizontal;
                            _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                            MoveTile(_leftMostPosition);

                            _switchTile.GoSwitchState(_data);
                        }
                    }



                }
            }
            // Up swipe also refuses neighbours in Ceiling or Spawner containers, which the other
            // directions do not check.
            if (gesture.swipe == EasyTouch.SwipeType.Up && _deltaPosition.y > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;
                var hit = _rayCaster.CastRayUp(_upRayCastPoint, 0.3f, _tLayerMask);

                if (hit.collider)
                {

                    _switchTile = hit.transform.GetComponent<Tile>();



                    if (_switchTile)
                    {

                        if (ConditionConfig.Instance.hasColliderMask)
                        {

                            RaycastHit2D hitGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);

                            if (hitGuideMask.collider == null)
                            {
                                var switchTileContainer = _switchTile.GetCurrentContainer();
                                if (!switchTileContainer.isCaged
                                    && switchTileContainer.containerType != TileContainerTypeEnum.Ceiling
                                    && switchTileContainer.containerType != TileContainerTypeEnum.Spawner
                                    && !switchTileContainer.isObstacle)
                                {
                                    tile.moveDirection = MoveDirectionEnum.Vertical;
                                    _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                    MoveTile(_upMostPosition);


                                    _switchTile.GoSwitchState(_data);

                                    if (ConditionConfig.Instance.hasColliderMask)
                                    {
                                        GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                    }
                                }
                            }

                        }
                        else
                        {

                            var switchTileContainer = _switchTile.GetCurrentContainer();
                            if (!switchTileContainer.isCaged
                                && switchTileContainer.containerType != TileContainerTypeEnum.Ceiling
                                && switchTileContainer.containerType != TileContainerTypeEnum.Spawner
                                && !switchTileContainer.isObstacle)
                            {
                                tile.moveDirection = MoveDirectionEnum.Vertical;
                                _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                MoveTile(_upMostPosition);


                                _switchTile.GoSwitchState(_data);
                            }
                        }


                    }
                }
            }

            // Down swipe checks that the neighbour's container exists before it tests the cage and
            // obstacle flags.
            if (gesture.swipe == EasyTouch.SwipeType.Down && _deltaPosition.y < -(_swapThreshold * _swapDistanceOffset) && !_isDirectionSet)
            {
                _isDirectionSet = true;
                var hit = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _tLayerMask);

                if (hit.collider)
                {
                    _switchTile = hit.transform.GetComponent<Tile>();



                    if (ConditionConfig.Instance.hasColliderMask)
                    {
                        var hitGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);

                        if (hitGuideMask.collider == null)
                        {

                            var switchTileContainer = _switchTile.GetCurrentContainer();
                            if (switchTileContainer && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                            {
                                tile.moveDirection = MoveDirectionEnum.Vertical;
                                _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                MoveTile(_downMostPosition);


                                _switchTile.GoSwitchState(_data);

                                if (ConditionConfig.Instance.hasColliderMask)
                                {
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }
                            }

                        }

                    }
                    else
                    {
                        var switchTileContainer = _switchTile.GetCurrentContainer();
                        if (switchTileContainer && !switchTileContainer.isCaged && !switchTileContainer.isObstacle)
                        {
                            tile.moveDirection = MoveDirectionEnum.Vertical;
                            _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                            MoveTile(_downMostPosition);


                            _switchTile.GoSwitchState(_data);
                        }
                    }
                }
            }
        }












    }
    /// <summary>
    /// Neighbour slot positions one tileSize away on each axis; with original (2, 3) and tileSize
    /// (1, 1), right is (3, 3) and up is (2, 4), with z unchanged.
    /// </summary>
    void SetTilePositions()
    {
        _originalPosition = _transform.position;
        _rightMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x + tile.tileSize.x);
        _leftMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x - tile.tileSize.x);
        _upMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y + tile.tileSize.y);
        _downMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y - tile.tileSize.y);
    }

    /// <summary>
    /// Uses the position at InitState time, so these points stay where the tile stood when the
    /// state was initialised.
    /// </summary>
    void InitRayPosition()
    {
        _rightOffset = new Vector3(tile.GetTileSize().x * 0.5f, 0, 0);
        _rightRayCastPoint = _transform.position + _rightOffset;
        _leftOffset = new Vector3(-tile.GetTileSize().x * 0.5f, 0, 0);
        _leftRayCastPoint = _transform.position + _leftOffset;
        _upOffset = new Vector3(0, tile.GetTileSize().y * 0.5f, 0);
        _upRayCastPoint = _transform.position + _upOffset;
        _downOffset = new Vector3(0, -tile.GetTileSize().y * 0.5f, 0);
        _downRayCastPoint = _transform.position + _downOffset;


    }
    /// <summary>
    /// Cancels any running tween on the tile first so the swap tween does not compete with it;
    /// OnMoveComplete runs when the target is reached.
    /// </summary>
    void MoveTile(Vector3 targetPos)
    {

        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, targetPos, _tileSwapSpeed).setEase(LeanTweenType.linear).setOnComplete(OnMoveComplete);


    }
	void OnMoveComplete()
	{
		OnMoveCompleteAction();
	}

	void OnMoveCompleteAction()
	{

		// Waits _tileSlideDelay before deciding; the _isDraging check drops the result if the
		// timeout or OnExit ended the drag in the meantime.
		ScheduledTaskManager.main.WaitFor(_tileSlideDelay).Then(() =>
		{
            if (!_isDraging)
            {
                return;
            }

            TileStateData data = new TileStateData();
            // When both tiles are special, one move is counted and the pair goes to
            // DoubleSpecialMerge; CheckDoubleSpecialMatch has already set the manager's
            // isDoubleSpecial flag.
            bool isDoubleSpecial = CheckDoubleSpecialMatch();
            if (isDoubleSpecial)
            {
                data.sourceTile = tile;
                data.switchTile = _switchTile;
                TileGameManager.Instance.IncreaseMoveCount(1);
                TileGameManager.Instance.tileMerge.DoubleSpecialMerge(data);
            }
            else
            {
                // A spider web or item neighbour sends this tile back without counting a move.
                if (_switchTile.tileType == TileTypeEnum.SpiderWeb || _switchTile.tileType == TileTypeEnum.Item)
                {
                    SlideBack();
                }
                else
                {
                    // Any other neighbour counts as one move, and MergeFive handles this tile
                    // together with the neighbour.
                    TileGameManager.Instance.IncreaseMoveCount(1);
                    TileGameManager.Instance.tileMerge.MergeFive(tile, _switchTile);
                }
            }
		});
	}

	/// <summary>
	/// Coroutine form of the same decision that waits with WaitForSeconds; unlike the scheduled
	/// version, it does not check _isDraging.
	/// </summary>
	IEnumerator OnMoveCompleteRoutine()
	{
		yield return new WaitForSeconds(_tileSlideDelay);
        TileStateData data = new TileStateData();
        bool isDoubleSpecial = CheckDoubleSpecialMatch();

		if (isDoubleSpecial)
		{
			data.sourceTile = tile;
			data.switchTile = _switchTile;
            TileGameManager.Instance.IncreaseMoveCount(1);
			TileGameManager.Instance.tileMerge.DoubleSpecialMerge(data);
		}
		else
        {
            if (_switchTile.tileType == TileTypeEnum.SpiderWeb || _switchTile.tileType == TileTypeEnum.Item)
            {
                SlideBack();
            }
            else
            {
                TileGameManager.Instance.IncreaseMoveCount(1);
                TileGameManager.Instance.tileMerge.MergeFive(tile, _switchTile);
            }
		}



	}

	/// <summary>
	/// Returns true when both tiles are one of MatchFive, MatchT, SpecialHorizon, SpecialVertical
	/// or Super, for example MatchFive with SpecialVertical. In that case it also sets
	/// TileGameManager.isDoubleSpecial; a false result leaves that flag untouched.
	/// </summary>
	bool CheckDoubleSpecialMatch()
	{
		bool a = false, b = false, c = false;
        if (tile.tileType == TileTypeEnum.MatchFive
            || tile.tileType == TileTypeEnum.MatchT
            || tile.tileType == TileTypeEnum.SpecialHorizon
            || tile.tileType == TileTypeEnum.SpecialVertical
            || tile.tileType == TileTypeEnum.Super
           )
        {
			b = true;
        }

        if (_switchTile.tileType == TileTypeEnum.MatchFive
            || _switchTile.tileType == TileTypeEnum.MatchT
            || _switchTile.tileType == TileTypeEnum.SpecialHorizon
            || _switchTile.tileType == TileTypeEnum.SpecialVertical
            || _switchTile.tileType == TileTypeEnum.Super
           )
        {
			c = true;
		}

		if (b && c)
		{
			a = true;
			TileGameManager.Instance.isDoubleSpecial = true;
		}
		return a;
	}

	/// <summary>
	/// Marks both tiles by the neighbour's type: a line or T special gives
	/// ConvertSameColorToSpecialMatch, Super or MatchFive gives ClearScreenMatch, and any other
	/// type leaves both tiles unchanged.
	/// </summary>
	void UpdateTileDoubleSpecialMatchType()
	{
		if (_switchTile.tileType == TileTypeEnum.SpecialHorizon 
            || _switchTile.tileType == TileTypeEnum.SpecialVertical 
            || _switchTile.tileType == TileTypeEnum.MatchT)
		{
			tile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
			_switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
		}
		else if (_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
		{
			tile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
			_switchTile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
		}
	}

	/// <summary>
	/// Returns the tile to _originalPosition, z shift included, and hands it to its stationary
	/// state when the tween ends.
	/// </summary>
	void SlideBack()
	{
		LeanTween.cancel(tile.gameObject);
		LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnSlideComplete);
	}

	void OnSlideComplete()
	{
		tile.GoStationaryState(null);
	}

	public override void OnUpdate()
	{
		// Debug rays of length 4 from each edge point, drawn every frame.
		_rayCaster.CastRayRightDebug(_rightRayCastPoint, 4f);
		_rayCaster.CastRayLeftDebug(_leftRayCastPoint, 4f);
		_rayCaster.CastRayUpDebug(_upRayCastPoint, 4f);
		_rayCaster.CastRayDownDebug(_downRayCastPoint, 4f);

		_elapsedTime += Time.deltaTime;

		// Timeout: once more than _restoreTime seconds have passed, the drag is abandoned and the
		// tile slides back.
		if (_elapsedTime > _restoreTime)
		{

			// float.MinValue plus frame times stays far below _restoreTime, so the timeout fires
			// just once.
			_elapsedTime = float.MinValue;
			_isDraging = false;

			SlideBack();
		}


	}

	public override void OnExit()
	{

		// Clearing this first makes any pending OnMoveCompleteAction callback return without
		// merging.
		_isDraging = false;

		DelayResetMoveState();

		// Undoes the -0.1 z shift from OnEnter.
		_transform.position += new Vector3(0, 0, 0.1f);

		// Unsubscribes the handler that InitState added.
		EasyTouch.On_Drag -= OnDrag;

		if (_onMoveCompleteRoutine != null && _onMoveCompleteRoutine.Running)
		{
			_onMoveCompleteRoutine.Stop();
		}
	}

	void DelayResetMoveState()
	{
		ScheduledTaskManager.main.WaitFor(0.2f).Then(() =>
		{
			TileGameManager.Instance.inMoveState = false;
		});
	}
}

/*
 * Runs a tile through a player's swap attempt. On entry it raises the tile slightly in z and
 * records its home cell and the four neighbouring cells. It then adds up EasyTouch drag deltas
 * until one axis passes a threshold in the matching swipe direction. At that point it raycasts for
 * the neighbour, checks the neighbour's container, tweens this tile into the neighbour's cell and
 * sends the neighbour into its switch state with the shared TileStateData. When the tween ends it
 * fetches the neighbour's match result, then either counts a move and settles, or plays a
 * wrong-move response and slides back. A timer in OnUpdate forces the stationary state, and OnExit
 * undoes the z offset and the drag subscription.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class TileItemMoveState : TileBaseState
{
    /// <summary>
    /// Set to the tile width in OnEnter. Multiplied by _swapDistanceOffset, it gives the
    /// accumulated drag the player must exceed on one axis.
    /// </summary>
    private float _swapThreshold;
    /// <summary>
    /// Starts at 1, but OnEnter sets it to 5 whenever the drag starts on this tile, so the
    /// effective threshold is five tile widths.
    /// </summary>
    private float _swapDistanceOffset = 1;
    /// <summary>
    /// Tween duration in seconds for both the swap and the slide back; OnEnter replaces it with the
    /// tile's config value.
    /// </summary>
    private float _tileSwapSpeed = 0.15f;

    private float _dragIntervalTime;

    private float _tileSlideDelay;
    private float _dragSpeed = 0.05f;

    /// <summary>
    /// Seconds spent in this state. It is reset only in InitState and is compared with _restoreTime
    /// in OnUpdate.
    /// </summary>
    float _elapsedTime;
    /// <summary>
    /// InitState overrides this initializer with 1 second.
    /// </summary>
    float _restoreTime = 0.2f;
    /// <summary>
    /// The neighbour found by the directional raycast. OnMoveCompleteAction reads its container,
    /// type and match result after the tween.
    /// </summary>
    Tile _switchTile;

    /// <summary>
    /// Shared with the neighbour's switch state, which reads targetPosition and sourceTile from it.
    /// </summary>
    TileStateData _data;

    /// <summary>
    /// True only when the gesture that started this state picked this tile. OnDrag ignores events
    /// while it is false, and OnExit clears it.
    /// </summary>
    private bool _isDraging;
    private Vector2 _deltaPosition;
    /// <summary>
    /// Latches after the first direction passes its threshold, so each entry makes at most one swap
    /// attempt however many drag events follow.
    /// </summary>
    private bool _isDirectionSet;

    /// <summary>
    /// Captured at drag start after the z offset; the other four positions are one tile size away
    /// along x or y.
    /// </summary>
    private Vector3 _originalPosition;
    private Vector3 _rightMostPosition;
    private Vector3 _leftMostPosition;
    private Vector3 _upMostPosition;
    private Vector3 _downMostPosition;

    private Task _onMoveCompleteRoutine;

    /// <summary>
    /// Ray origins on the tile's four edge midpoints, fixed from the transform position at the time
    /// InitRayPosition is called.
    /// </summary>
    private Vector3 _rightOffset;
    private Vector3 _rightRayCastPoint;
    private Vector3 _leftOffset;
    private Vector3 _leftRayCastPoint;
    private Vector3 _upOffset;
    private Vector3 _upRayCastPoint;
    private Vector3 _downOffset;
    private Vector3 _downRayCastPoint;

    public TileItemMoveState()
        : base()
    {
    }

    /// <summary>
    /// Resets the timer, subscribes OnDrag to EasyTouch.On_Drag and computes the ray origins.
    /// OnExit removes the same handler.
    /// </summary>
    public override void InitState()
    {
        _elapsedTime = 0;
        _restoreTime = 1f;
        base.InitState();
        stateName = StateEnum.TileItemMoveState;
        TileGameManager.Instance.ResetTotalTileDestroyCount();
        EasyTouch.On_Drag += OnDrag;

        InitRayPosition();
    }

    public override void OnEnter(object data)
    {
        _data = data as TileStateData;
        _tileSwapSpeed = this.tile.configData.tileSwapSpeed;
        _tileSlideDelay = this.tile.configData.tileSlideDelay;

        _deltaPosition = Vector3.zero;

        // Shifts z by -0.1 for the life of the state; OnExit adds 0.1 back so the tile returns to
        // its starting depth.
        _transform.position += new Vector3(0, 0, -0.1f);

        // Stays true until 0.2 seconds after OnExit, through DelayResetMoveState.
        TileGameManager.Instance.inMoveState = true;

        // Sets up a drag only when the touched object is this tile; otherwise _isDraging stays
        // false and OnDrag does nothing.
        if (_data.gesture.pickObject == this.tile.selfObject)
        {
            _isDraging = true;
            _swapThreshold = this.tile.GetTileSize().x;

            SetTilePositions();

            // Example: with a tile width of 1, the accumulated drag must exceed 5 along the swipe
            // axis before a swap is tried.
            _swapDistanceOffset = 5f;

            // Adding 0.1 cancels the z offset from OnEnter, so the neighbour moves into this
            // tile's cell at the original depth.
            _data.targetPosition = _originalPosition + new Vector3(0, 0, 0.1f);
            // Lets the neighbour's switch state read this tile's type and match result when it
            // decides whether to stay or slide back.
            _data.sourceTile = this.tile;

            _isDirectionSet = false;
        }
    }

    /// <summary>
    /// Adds each event's delta to the running total, then tests up to four direction blocks that
    /// share one shape. If the raycast hits nothing, the tile goes stationary. In guide mode, a
    /// neighbour covered by the guide mask leaves everything as is, and only the OnUpdate timer
    /// ends the state. A caged or obstacle container sends this tile stationary. Otherwise both
    /// tiles get a move direction, this tile tweens to the neighbour's cell, and the neighbour
    /// enters its switch state.
    /// </summary>
    private void OnDrag(Gesture gesture)
    {
        if (_isDraging && gesture.pickObject == this.tile.selfObject)
        {
            _deltaPosition += gesture.deltaPosition;

            // Example: a Right swipe with threshold 1 and offset 5 fires once _deltaPosition.x
            // exceeds 5 and no direction has latched yet.
            if (gesture.swipe == EasyTouch.SwipeType.Right && _deltaPosition.x > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;
                // A 0.3-long ray from the right edge point on the tile layer finds the
                // neighbouring tile.
                RaycastHit2D hitInfo = _rayCaster.CastRayRight(_rightRayCastPoint, 0.3f, _tLayerMask);
                if (hitInfo.collider)
                {
                    _switchTile = hitInfo.transform.GetComponent<Tile>();
                    // Guide mode: the swap may go ahead only if a forward ray from the neighbour
                    // does not hit the guide mask.
                    if (ConditionConfig.Instance.hasColliderMask == true)
                    {
                        RaycastHit2D checkGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
                        if (checkGuideMask.collider == null)
                        {
                            TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                            if (_switchTile && !groundContainer.isCaged && !groundContainer.isObstacle)
                            {
                                this.tile.moveDirection = MoveDirectionEnum.Horizontal;
                                _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                                MoveTile(_rightMostPosition);
                                _switchTile.GoSwitchState(_data);
                                if (ConditionConfig.Instance.hasColliderMask == true)
                                {
                                    // In guide mode, a successful swap also tells the guide to
                                    // wait for the match before moving to the next step.
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }
                            }
                            else
                            {
                                tile.GoStationaryState();
                            }
                        }
                    }
                    else
                    {
                        TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                        if (_switchTile && !groundContainer.isCaged && !groundContainer.isObstacle)
                        {
                            this.tile.moveDirection = MoveDirectionEnum.Horizontal;
                            _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                            MoveTile(_rightMostPosition);
                            _switchTile.GoSwitchState(_data);
                        }
                        else
                        {
                            tile.GoStationaryState();
                        }
                    }
                }
                else
                {
                    tile.GoStationaryState();
                }
            }

            // Mirror of the Right block, using negative x, the left ray origin and
            // _leftMostPosition.
            if (gesture.swipe == EasyTouch.SwipeType.Left && _deltaPosition.x < -_swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;
                RaycastHit2D hitInfo = _rayCaster.CastRayLeft(_leftRayCastPoint, 0.3f, _tLayerMask);
                if (hitInfo.collider)
                {
                    _switchTile = hitInfo.transform.GetComponent<Tile>();

                    if (ConditionConfig.Instance.hasColliderMask == true)
                    {
                        RaycastHit2D checkGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
                        if (checkGuideMask.collider == null)
                        {
                            TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                            if (_switchTile && !groundContainer.isCaged && !groundContainer.isObstacle)
                            {
                                this.tile.moveDirection = MoveDirectionEnum.Horizontal;
                                _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                                MoveTile(_leftMostPosition);
                                _switchTile.GoSwitchState(_data);
                                if (ConditionConfig.Instance.hasColliderMask == true)
                                {
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }
                            }
                            else
                            {
                                this.tile.GoStationaryState();
                            }
                        }
                    }
                    else
                    {
                        TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                        if (_switchTile && !groundContainer.isCaged && !groundContainer.isObstacle)
                        {
                            this.tile.moveDirection = MoveDirectionEnum.Horizontal;
                            _switchTile.moveDirection = MoveDirectionEnum.Horizontal;
                            MoveTile(_leftMostPosition);
                            _switchTile.GoSwitchState(_data);
                        }
                        else
                        {
                            this.tile.GoStationaryState();
                        }
                    }
                }
                else
                {
                    tile.GoStationaryState();
                }
            }

            // The Up block also refuses Ceiling and Spawner containers and checks that the hit
            // object has a Tile component before reading its container.
            if (gesture.swipe == EasyTouch.SwipeType.Up && _deltaPosition.y > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;
                RaycastHit2D hitInfo = _rayCaster.CastRayUp(_upRayCastPoint, 0.3f, _tLayerMask);
                if (hitInfo.collider)
                {
                    _switchTile = hitInfo.transform.GetComponent<Tile>();
                    if (_switchTile)
                    {
                        if (ConditionConfig.Instance.hasColliderMask == true)
                        {
                            RaycastHit2D checkGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
                            if (checkGuideMask.collider == null)
                            {
                                TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                                if (!groundContainer.isCaged && groundContainer.containerType != TileContainerTypeEnum.Ceiling && groundContainer.containerType != TileContainerTypeEnum.Spawner && !groundContainer.isObstacle)
                                {
                                    this.tile.moveDirection = MoveDirectionEnum.Vertical;
                                    _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                    MoveTile(_upMostPosition);
                                    _switchTile.GoSwitchState(_data);
                                    if (ConditionConfig.Instance.hasColliderMask == true)
                                    {
                                        GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                    }
                                }
                                else
                                {
                                    this.tile.GoStationaryState();
                                }
                            }
                        }
                        else
                        {
                            TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                            if (!groundContainer.isCaged && groundContainer.containerType != TileContainerTypeEnum.Ceiling && groundContainer.containerType != TileContainerTypeEnum.Spawner && !groundContainer.isObstacle)
                            {
                                this.tile.moveDirection = MoveDirectionEnum.Vertical;
                                _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                MoveTile(_upMostPosition);
                                _switchTile.GoSwitchState(_data);
                            }
                            else
                            {
                                this.tile.GoStationaryState();
                            }
                        }
                    }
                    else
                    {
                        this.tile.GoStationaryState();
                    }
                }
                else
                {
                    this.tile.GoStationaryState();
                }
            }

            // The Down block checks that the neighbour's container exists rather than checking the
            // Tile component.
            if (gesture.swipe == EasyTouch.SwipeType.Down && _deltaPosition.y < -_swapThreshold * _swapDistanceOffset && !_isDirectionSet)
            {
                _isDirectionSet = true;
                RaycastHit2D hitInfo = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _tLayerMask);
                if (hitInfo.collider)
                {
                    _switchTile = hitInfo.transform.GetComponent<Tile>();

                    if (ConditionConfig.Instance.hasColliderMask == true)
                    {
                        RaycastHit2D checkGuideMask = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
                        if (checkGuideMask.collider == null)
                        {
                            TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                            if (groundContainer && !groundContainer.isCaged && !groundContainer.isObstacle)
                            {
                                this.tile.moveDirection = MoveDirectionEnum.Vertical;
                                _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                                MoveTile(_downMostPosition);
                                _switchTile.GoSwitchState(_data);
                                if (ConditionConfig.Instance.hasColliderMask == true)
                                {
                                    GuideManager.Instance().WaitForMatchAndGoToNextStep();
                                }
                            }
                            else
                            {
                                this.tile.GoStationaryState();
                            }
                        }
                    }
                    else
                    {
                        TileContainerBase groundContainer = _switchTile.GetCurrentContainer();

                        if (groundContainer && !groundContainer.isCaged && !groundContainer.isObstacle)
                        {
                            this.tile.moveDirection = MoveDirectionEnum.Vertical;
                            _switchTile.moveDirection = MoveDirectionEnum.Vertical;
                            MoveTile(_downMostPosition);
                            _switchTile.GoSwitchState(_data);
                        }
                        else
                        {
                            this.tile.GoStationaryState();
                        }
                    }
                }
                else
                {
                    tile.GoStationaryState();
                }
            }
        }
    }

    /// <summary>
    /// Example: at (2, 3, z) with tileSize (1, 1), right is (3, 3, z), left (1, 3, z), up (2, 4, z)
    /// and down (2, 2, z).
    /// </summary>
    private void SetTilePositions()
    {
        _originalPosition = _transform.position;
        _rightMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x + this.tile.tileSize.x);
        _leftMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x - this.tile.tileSize.x);
        _upMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y + this.tile.tileSize.y);
        _downMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y - this.tile.tileSize.y);
    }

    /// <summary>
    /// Each origin sits half a tile from the centre. For a unit tile, a 0.3 cast reaches from 0.5
    /// to 0.8 from the centre, which lies inside the neighbouring cell.
    /// </summary>
    private void InitRayPosition()
    {
        _rightOffset = new Vector3(this.tile.GetTileSize().x * 0.5f, 0, 0);
        _rightRayCastPoint = this._transform.position + _rightOffset;

        _leftOffset = new Vector3(-this.tile.GetTileSize().x * 0.5f, 0, 0);
        _leftRayCastPoint = this._transform.position + _leftOffset;

        _upOffset = new Vector3(0, this.tile.GetTileSize().y * 0.5f, 0);
        _upRayCastPoint = this._transform.position + _upOffset;

        _downOffset = new Vector3(0, -this.tile.GetTileSize().y * 0.5f, 0);
        _downRayCastPoint = this._transform.position + _downOffset;
    }

    private void MoveTile(Vector3 targetPos)
    {
        // Cancels any running tween on this object first, so a new move never competes with an
        // earlier one.
        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, targetPos, _tileSwapSpeed)
            .setEase(LeanTweenType.linear)
            .setOnComplete(OnMoveComplete);
    }

    private void OnMoveComplete()
    {
        OnMoveCompleteAction();
    }

    /// <summary>
    /// Refreshes the tile's container and waits until the base predicate reports it is ready, so
    /// the match runs against the cells after the swap.
    /// </summary>
    private void OnMoveCompleteAction()
    {
        this.KeepGetCurrentContainer();

        ScheduledTaskManager.main.WaitUntil(waitGetContainerDele).Then(() =>
        {
            TileMatchResult switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());

            // Retries MatchMove while the result is null or None. The loop breaks when i reaches
            // 11, so MatchMove is called at most 12 times counting the first call.
            for (int i = 0; switchMatchResult == null || switchMatchResult.matchType == MatchTypeEnum.None; i++)
            {
                if (i > 10)
                {
                    break;
                }
                switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());
            }

            _switchTile.matchResult = switchMatchResult;

            // Waits one frame, then decides: an Item, SpiderWeb or MatchFive neighbour always
            // slides back; a real match adds one move and settles this tile; anything else slides
            // back.
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                // if switch tile is item, spider web or match five
                if (_switchTile.tileType == TileTypeEnum.Item || _switchTile.tileType == TileTypeEnum.SpiderWeb || _switchTile.tileType == TileTypeEnum.MatchFive)
                {
                    SlideBack();
                }
                else if (switchMatchResult.matchType != MatchTypeEnum.None)
                {
                    TileGameManager.Instance.IncreaseMoveCount(1);
                    this.tile.GoStationaryState();
                }
                else
                {
                    SlideBack();
                }
            });
        });
    }

    /// <summary>
    /// Plays the WrongMove sound, notifies the hamster, and in Battle levels the enemy too. It then
    /// tweens the tile back to its recorded position and goes stationary when the tween ends.
    /// </summary>
    private void SlideBack()
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("WrongMove"));

        NotifyUtil.SendNotifyToHamster("WrongMove", null);
        if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
            NotifyUtil.SendNotifyToEnemy("WrongMove", null);

        LeanTween.cancel(tile.gameObject);
        LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed)
            .setEase(LeanTweenType.easeInOutExpo)
            .setOnComplete(OnSlideComplete);
    }

    private void OnSlideComplete()
    {
        this.tile.GoStationaryState();
    }

    /// <summary>
    /// Draws the four debug rays, 4 units long, every frame.
    /// </summary>
    public override void OnUpdate()
    {
        _rayCaster.CastRayRightDebug(_rightRayCastPoint, 4f);
        _rayCaster.CastRayLeftDebug(_leftRayCastPoint, 4f);
        _rayCaster.CastRayUpDebug(_upRayCastPoint, 4f);
        _rayCaster.CastRayDownDebug(_downRayCastPoint, 4f);

        _elapsedTime += Time.deltaTime;
        // With _restoreTime at 1, the tile is sent stationary once more than one second has passed
        // since InitState, whatever stage the drag has reached.
        if (_elapsedTime > _restoreTime)
        {
            tile.GoStationaryState();
        }
    }

    public override void OnExit()
    {
        _isDraging = false;
        DelayResetMoveState();
        // Reverses the -0.1 z offset from OnEnter.
        _transform.position += new Vector3(0, 0, 0.1f);

        EasyTouch.On_Drag -= OnDrag;
        if (_onMoveCompleteRoutine != null && _onMoveCompleteRoutine.Running)
        {
            _onMoveCompleteRoutine.Stop();
        }
    }

    /// <summary>
    /// Keeps TileGameManager.inMoveState true for 0.2 seconds after this state exits.
    /// </summary>
    void DelayResetMoveState()
    {
        ScheduledTaskManager.main.WaitFor(0.2f).Then(() =>
        {
            TileGameManager.Instance.inMoveState = false;
        });
    }
}

/*
 * Handles a tile the player is dragging. Once the accumulated drag passes a threshold in one swipe
 * direction, it raycasts for the neighbouring tile and checks that the neighbour may be swapped.
 * If so, it tweens this tile into the neighbour's cell and hands the neighbour the shared
 * TileStateData through GoSwitchState. When the tween ends, it either runs a double-special merge
 * or matches both tiles and then merges, counts the move and stops, or slides back. InitState
 * subscribes OnDrag and fixes the ray origins, OnExit unsubscribes and undoes OnEnter's z shift,
 * and a timer in OnUpdate returns the tile to stationary.
 */
using UnityEngine;

[System.Serializable]
public class TileMoveState : TileBaseState
{
	/// <summary>
	/// Set to the tile width when a drag starts; multiplied by _swapDistanceOffset it gives the
	/// accumulated drag needed before a swap is tried.
	/// </summary>
	private float _swapThreshold;
	private float _dragIntervalTime;
	private float _tileSlideDelay;
	/// <summary>
	/// Accumulated in OnUpdate and compared with _restoreTime; it is zeroed in InitState, not in
	/// OnEnter.
	/// </summary>
	private float _elapsedTime;

	// Internal members

	private Tile _switchTile;
	/// <summary>
	/// Passed unchanged to the neighbour through GoSwitchState, so the targetPosition and
	/// sourceTile written in OnEnter reach it.
	/// </summary>
	private TileStateData _data;
	/// <summary>
	/// True only when the entering gesture picked this tile; OnDrag ignores every event otherwise,
	/// and OnExit clears it.
	/// </summary>
	private bool _isDraging;
	private Vector2 _deltaPosition;
	/// <summary>
	/// Latches on the first direction that passes the threshold, so one drag makes at most one swap
	/// attempt.
	/// </summary>
	private bool _isDirectionSet;

	/// <summary>
	/// Captured in SetTilePositions after OnEnter's -0.1 z shift, so the four neighbour targets
	/// below share that shifted z.
	/// </summary>
	private Vector3 _originalPosition;
	private Vector3 _rightMostPosition;
	private Vector3 _leftMostPosition;
	private Vector3 _upMostPosition;
	private Vector3 _downMostPosition;

	
	// Ray position offset
	private Vector3 _rightOffset;
	/// <summary>
	/// Ray origins sit on the middle of each tile edge and are computed once in InitState from the
	/// position at that moment.
	/// </summary>
	private Vector3 _rightRayCastPoint;
	
	private Vector3 _leftOffset;
	private Vector3 _leftRayCastPoint;
	
	private Vector3 _upOffset;
	private Vector3 _upRayCastPoint;
	
	private Vector3 _downOffset;
	private Vector3 _downRayCastPoint;

	// extra info 

	private DoubleSpecialEnum _doubleSpecialType;
	
	/// <summary>
	/// Multiplier on _swapThreshold; it starts at 1 and OnEnter raises it to 5 when this tile was
	/// picked.
	/// </summary>
	private float _swapDistanceOffset = 1f;
	/// <summary>
	/// Used as the LeanTween duration in seconds for both the swap and the slide back; OnEnter
	/// overwrites it from the tile config.
	/// </summary>
	private float _tileSwapSpeed = 0.15f;
	
	private float _dragSpeed = 0.05f;
	/// <summary>
	/// InitState replaces this default with 1.
	/// </summary>
	private float _restoreTime = 0.2f;

	public override void InitState()
	{
		_elapsedTime = 0;
		_restoreTime = 1f;



		base.InitState ();
		
		stateName = StateEnum.MoveState;
		// Starting a move resets the manager's count of destroyed tiles.
		TileGameManager.Instance.ResetTotalTileDestroyCount();
		// OnExit removes this handler again, so drag events reach this tile only between InitState
		// and OnExit.
		EasyTouch.On_Drag += OnDrag;
		InitRayPosition();
	}

	public override void OnEnter(object data)
	{
		_data = data as TileStateData;
		// Swap duration and slide delay are reread from the tile's config on each entry.
		_tileSwapSpeed = tile.configData.tileSwapSpeed;
		_tileSlideDelay = tile.configData.tileSlideDelay;
		_deltaPosition = Vector2.zero;
		// Moves the tile 0.1 toward negative z for the duration of the move; OnExit adds the 0.1
		// back.
		_transform.position += new Vector3(0, 0, -.1f);
		// The manager sees a move in progress from here until 0.2 s after OnExit.
		TileGameManager.Instance.inMoveState = true;

		_gotContainer = false;

		// Only the tile under the gesture arms the drag; for any other pick object the state is
		// entered but OnDrag does nothing.
		if (_data.gesture.pickObject == tile.selfObject)
		{
			_isDraging = true;
			// Example: a tile 0.8 wide gives a trigger distance of 0.8 × 5 = 4 in accumulated
			// gesture delta.
			_swapThreshold = tile.tileSize.x;
			SetTilePositions();
			
			_swapDistanceOffset = 5f;

			// Adding the 0.1 back cancels the z shift, so the target handed to the neighbour is
			// this tile's unshifted position.
			_data.targetPosition = _originalPosition + new Vector3(0, 0, .1f);
			_data.sourceTile = tile;
			_isDirectionSet = false;
		}
	}

	/// <summary>
	/// Each of the four branches needs the swipe type to agree with the sign of the accumulated
	/// delta on that axis, with a size above the threshold. The neighbour is found by a ray of
	/// length 0.3 from that edge's origin against _tLayerMask. No hit, a caged container or an
	/// obstacle sends this tile to stationary.
	/// </summary>
	void OnDrag(Gesture gesture)
	{
		if (_isDraging && gesture.pickObject == tile.selfObject)
		{
			// Deltas add up across drag events, so a slow drag still reaches the threshold.
			_deltaPosition += gesture.deltaPosition;
			
			if (gesture.swipe == EasyTouch.SwipeType.Right && _deltaPosition.x > _swapThreshold*_swapDistanceOffset && _isDirectionSet == false)
			{
				// Latched before the raycast, so a failed attempt also blocks further attempts in
				// this drag.
				_isDirectionSet = true;

				RaycastHit2D hit = _rayCaster.CastRayRight(_rightRayCastPoint, 0.3f, _tLayerMask);

				if (hit.collider)
				{
					_switchTile = hit.transform.GetComponent<Tile>();

					if(ConditionConfig.Instance.hasColliderMask)
					{
						// With hasColliderMask on, the swap proceeds only when the forward ray
						// against the guide mask finds nothing at the neighbour. A hit leaves this
						// tile in move state with the direction latched, until the OnUpdate timer
						// ends it.
						RaycastHit2D colliderMaskHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
						if(colliderMaskHit.collider == null)
						{
							TileContainerBase container = _switchTile.GetCurrentContainer();

							if (_switchTile && !container.isCaged && !container.isObstacle)
							{
								// Both tiles record the axis; then this tile tweens into the
								// neighbour's cell while the neighbour enters its switch state
								// with the same _data.
								tile.moveDirection = MoveDirectionEnum.Horizontal;
								_switchTile.moveDirection = MoveDirectionEnum.Horizontal;
								MoveTile(_rightMostPosition);
								_switchTile.GoSwitchState(_data);

								if(ConditionConfig.Instance.hasColliderMask)
								{
									// In guided play a successful swap tells the guide to advance
									// once the match resolves.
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
						TileContainerBase container = _switchTile.GetCurrentContainer();
						
						if (_switchTile && !container.isCaged && !container.isObstacle)
						{
							tile.moveDirection = MoveDirectionEnum.Horizontal;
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
			
			// Mirrors the right branch, with the accumulated x below the negated threshold.
			if (gesture.swipe == EasyTouch.SwipeType.Left && _deltaPosition.x < -(_swapThreshold*_swapDistanceOffset) && _isDirectionSet == false)
			{
				_isDirectionSet = true;

				RaycastHit2D hit = _rayCaster.CastRayLeft(_leftRayCastPoint, 0.3f, _tLayerMask);

				if (hit.collider)
				{
					_switchTile = hit.transform.GetComponent<Tile>();

					if(ConditionConfig.Instance.hasColliderMask)
					{
						RaycastHit2D colliderMaskHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
						if(colliderMaskHit.collider == null)
						{
							TileContainerBase container = _switchTile.GetCurrentContainer();

							if (_switchTile && !container.isCaged && !container.isObstacle)
							{
								tile.moveDirection = MoveDirectionEnum.Horizontal;
								_switchTile.moveDirection = MoveDirectionEnum.Horizontal;
								MoveTile(_leftMostPosition);
								_switchTile.GoSwitchState(_data);
								if(ConditionConfig.Instance.hasColliderMask)
								{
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
						TileContainerBase container = _switchTile.GetCurrentContainer();
						
						if (_switchTile && !container.isCaged && !container.isObstacle)
						{
							tile.moveDirection = MoveDirectionEnum.Horizontal;
							_switchTile.moveDirection = MoveDirectionEnum.Horizontal;
							MoveTile(_leftMostPosition);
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
			
			// Unlike the others, the up branch checks the Tile component for null and also rejects
			// Ceiling and Spawner containers.
			if (gesture.swipe == EasyTouch.SwipeType.Up && _deltaPosition.y > _swapThreshold*_swapDistanceOffset && _isDirectionSet == false)
			{
				_isDirectionSet = true;

				RaycastHit2D hit = _rayCaster.CastRayUp(_upRayCastPoint, 0.3f, _tLayerMask);

				if (hit.collider)
				{
					_switchTile = hit.transform.GetComponent<Tile>();

					if (_switchTile)
					{
						
						if(ConditionConfig.Instance.hasColliderMask)
						{
							RaycastHit2D colliderMaskHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
							if(colliderMaskHit.collider == null)
							{
								TileContainerBase container = _switchTile.GetCurrentContainer();

								if (!container.isCaged && container.containerType != TileContainerTypeEnum.Ceiling && container.containerType != TileContainerTypeEnum.Spawner && !container.isObstacle)
								{
									tile.moveDirection = MoveDirectionEnum.Vertical;
									_switchTile.moveDirection = MoveDirectionEnum.Vertical;
									MoveTile(_upMostPosition);
									_switchTile.GoSwitchState(_data);
									if(ConditionConfig.Instance.hasColliderMask)
									{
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
							TileContainerBase container = _switchTile.GetCurrentContainer();
							
							if (!container.isCaged && container.containerType != TileContainerTypeEnum.Ceiling && container.containerType != TileContainerTypeEnum.Spawner && !container.isObstacle)
							{
								tile.moveDirection = MoveDirectionEnum.Vertical;
								_switchTile.moveDirection = MoveDirectionEnum.Vertical;
								MoveTile(_upMostPosition);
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
				else
				{
					tile.GoStationaryState();
				}
			}
			
			// The down branch checks the container for null rather than the tile.
			if (gesture.swipe == EasyTouch.SwipeType.Down && _deltaPosition.y < -(_swapThreshold*_swapDistanceOffset) && _isDirectionSet == false)
			{
				_isDirectionSet = true;

				RaycastHit2D hit = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _tLayerMask);

				if (hit.collider)
				{
					_switchTile = hit.transform.GetComponent<Tile>();

					if(ConditionConfig.Instance.hasColliderMask)
					{
						RaycastHit2D colliderMaskHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
						if(colliderMaskHit.collider == null)
						{
							TileContainerBase container = _switchTile.GetCurrentContainer();

							if (container && !container.isCaged && !container.isObstacle)
							{
								tile.moveDirection = MoveDirectionEnum.Vertical;
								_switchTile.moveDirection = MoveDirectionEnum.Vertical;
								MoveTile(_downMostPosition);
								_switchTile.GoSwitchState(_data);
								if(ConditionConfig.Instance.hasColliderMask)
								{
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
						TileContainerBase container = _switchTile.GetCurrentContainer();
						
						if (container && !container.isCaged && !container.isObstacle)
						{
							tile.moveDirection = MoveDirectionEnum.Vertical;
							_switchTile.moveDirection = MoveDirectionEnum.Vertical;
							MoveTile(_downMostPosition);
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
		}
	}

	void SetTilePositions()
	{
		_originalPosition = _transform.position;

		// Each target moves one tile size along a single axis; e.g. from (2, 3, -0.1) with size
		// 0.8 the right target is (2.8, 3, -0.1).
		_rightMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x + tile.tileSize.x);
		_leftMostPosition = Vector3Helper.ModifyX(_originalPosition, _originalPosition.x - tile.tileSize.x);
		_upMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y + tile.tileSize.y);
		_downMostPosition = Vector3Helper.ModifyY(_originalPosition, _originalPosition.y - tile.tileSize.y);
	}

	private void InitRayPosition()
	{
		// Half the tile size puts the origin on the edge; for width 0.8 the right origin sits 0.4
		// right of centre.
		_rightOffset = new Vector3(tile.GetTileSize().x*0.5f, 0, 0);
		_rightRayCastPoint = _transform.position + _rightOffset;
		
		_leftOffset = new Vector3(-tile.GetTileSize().x*0.5f, 0, 0);
		_leftRayCastPoint = _transform.position + _leftOffset;
		
		_upOffset = new Vector3(0, tile.GetTileSize().y*0.5f, 0);
		_upRayCastPoint = _transform.position + _upOffset;
		
		_downOffset = new Vector3(0, -tile.GetTileSize().y*0.5f, 0);
		_downRayCastPoint = _transform.position + _downOffset;
	}

	void MoveTile(Vector3 targetPos)
	{

		SoundManager.PlaySFX(SoundManager.LoadFromGroup("MoveTile"));
     	
		// Cancelling first keeps an earlier tween on this object from running alongside the new
		// one.
		LeanTween.cancel(tile.gameObject);
		// A linear tween lasting _tileSwapSpeed seconds; the swap is resolved in OnMoveComplete
		// when it ends.
		LeanTween.move(tile.gameObject, targetPos, _tileSwapSpeed).setEase(LeanTweenType.linear).setOnComplete(OnMoveComplete);
	}
	
	
	
	void OnMoveComplete()
	{

		OnMoveCompleteAction();
	}
	
	
	
	/// <summary>
	/// If both tiles are specials, builds a fresh TileStateData, counts the move and merges them at
	/// once. Otherwise it waits for the current container, matches both tiles, then waits one more
	/// frame before deciding.
	/// </summary>
	void OnMoveCompleteAction()
	{

		if(CheckDoubleSpecialMatch())
		{
			TileStateData tsd = new TileStateData();
			tsd.sourceTile = tile;
			tsd.switchTile = _switchTile;
			TileGameManager.Instance.IncreaseMoveCount (1);
			TileGameManager.Instance.tileMerge.DoubleSpecialMerge (tsd);
		}
		else
		{
			// Matching needs _currentContainer, so the rest is held by WaitUntil until
			// waitGetContainerDele returns true.
			KeepGetCurrentContainer ();

			ScheduledTaskManager
				.main
				.WaitUntil	(waitGetContainerDele)
				.Then (delegate
				{
					// Just fix the bug that match failed due to current tile is empty, maybe can remove this fix in the future
					TileMatchResult matchResult = null;
					matchResult = TileGameManager.Instance.tileMatch.MatchMove(_currentContainer);

					// Retries while the result is null or None; i runs 0 through 10, so there are
					// up to 11 retries after the first call, 12 calls in all.
					for(int i = 0; (matchResult == null || matchResult.matchType == MatchEnum.None) && i <= 10; i++)
					{
						matchResult = TileGameManager.Instance.tileMatch.MatchMove(_currentContainer);
					}
				
					tile.matchResult = matchResult;
				
					if (matchResult.matchType != MatchEnum.None)
					{
						// A real match marks the tile at convertTileIndex as booked for
						// conversion.
						matchResult.matchedTiles[matchResult.convertTileIndex].isBookedForConvert = true;
					}
				
					TileMatchResult switchMatchResult = null;
					// The neighbour is matched the same way from its own current container, with
					// the same retry bound.
					switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());
				
					for(int i = 0; (switchMatchResult == null || switchMatchResult.matchType == MatchEnum.None) && i <= 10; i++)
					{
						switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());
					}
				
					_switchTile.matchResult = switchMatchResult;

					if (switchMatchResult.matchType != MatchEnum.None)
					{
						switchMatchResult.matchedTiles[switchMatchResult.convertTileIndex].isBookedForConvert = true;
					}

					/******************* I want to think this process is the logic that check if the swap condition fail *******************/
					ScheduledTaskManager
						.main
						.WaitForFrame (1)
						.Then (delegate
						{
							// If this tile is unmatched, a neighbour match or MatchFive neighbour
							// counts the move and stops, and otherwise both slide back with no
							// move counted. If this tile matched, the move always counts; it then
							// stops for a MatchFive neighbour or merges this tile's match
							// otherwise.
							if (matchResult.matchType == MatchEnum.None)
							{
								if (switchMatchResult.matchType != MatchEnum.None || _switchTile.tileType == TileTypeEnum.MatchFive)
								{
									TileGameManager.Instance.IncreaseMoveCount(1);
									tile.GoStationaryState();
								}
								else
								{
									SlideBack();
								}
							}
							else
							{
								TileGameManager.Instance.IncreaseMoveCount(1);

								if (_switchTile.tileType == TileTypeEnum.MatchFive)
								{
									tile.GoStationaryState();
								}
								else
								{
									TileGameManager.Instance.tileMerge.MergeMatch(matchResult);
								}
							}

						});

				});
		}


	}
	
	/// <summary>
	/// Signals the failed swap with a sound and notifications, the enemy one only in battle levels.
	/// It then tweens back to _originalPosition over the same duration with easeInOutExpo.
	/// </summary>
	void SlideBack()
	{
		// play error sound here
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("WrongMove"));

		NotifyUtil.SendNotifyToHamster("WrongMove", null);
		
		if(TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
		{
			NotifyUtil.SendNotifyToEnemy("WrongMove", null);
		}
		
		LeanTween.cancel(tile.gameObject);
		LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnSlideComplete);
	}

	/// <summary>
	/// True only when both tiles are among MatchFive, MatchT, SpecialHorizon, SpecialVertical and
	/// Super, and then it also sets the manager's isDoubleSpecial flag. Every loop pass tests the
	/// same unchanged types, so the result equals a single check.
	/// </summary>
	bool CheckDoubleSpecialMatch()
	{
		bool result = false;
		bool isFirstMatched = false;
		bool isSecondMatched = false;
		
		// let me used the loop here. This is becase if we need we can still used it.
		for (int i = 0; !result && i <= 10; i++)
		{
			if(tile.tileType == TileTypeEnum.MatchFive || 
			   tile.tileType == TileTypeEnum.MatchT || 
			   tile.tileType == TileTypeEnum.SpecialHorizon || 
			   tile.tileType == TileTypeEnum.SpecialVertical || 
			   tile.tileType == TileTypeEnum.Super)
			{
				isFirstMatched = true;
			}
			
			if(_switchTile.tileType == TileTypeEnum.MatchFive || 
			   _switchTile.tileType == TileTypeEnum.MatchT || 
			   _switchTile.tileType == TileTypeEnum.SpecialHorizon || 
			   _switchTile.tileType == TileTypeEnum.SpecialVertical || 
			   _switchTile.tileType == TileTypeEnum.Super)
			{
				isSecondMatched = true;
			}
			
			if(isFirstMatched && isSecondMatched)
			{
				result = true;
				TileGameManager.Instance.isDoubleSpecial = true;
			}


		
		}

		return result;

	}

	/// <summary>
	/// Updates the double special match tile types.
	/// </summary>
	void UpdateTileDoubleSpecialMatchType()
	{
		// Both tiles get the same type. Stripe with stripe gives StripeMatch, stripe with T gives
		// CombinationCrossMatch, and T with T gives DoubleTCrossMatch. Super or MatchFive paired
		// with a stripe or T gives ConvertSameColorToSpecialMatch, and two of Super or MatchFive
		// give ClearScreenMatch. Other pairs leave both unchanged.
		if(tile.tileType == TileTypeEnum.SpecialHorizon || tile.tileType == TileTypeEnum.SpecialVertical)
		{
			if(_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.StripeMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.StripeMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.MatchT)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
			}
		}
		else if(tile.tileType == TileTypeEnum.MatchT)
		{
			if(_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.MatchT)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.DoubleTCrossMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.DoubleTCrossMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
			}
		}
		else if(tile.tileType == TileTypeEnum.Super || tile.tileType == TileTypeEnum.MatchFive)
		{
			if(_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.MatchT)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
			}
			else if(_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
			{
				tile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
				_switchTile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
			}
		}
	}
	
	void OnSlideComplete()
	{
		// Clears this tile's conversion booking before it returns to stationary.
		tile.isBookedForConvert = false;
		tile.GoStationaryState();
	}


	public override void OnUpdate ()
	{
		// Draws debug rays of length 4 from each edge origin every frame.
		_rayCaster.CastRayRightDebug(_rightRayCastPoint, 4);
		_rayCaster.CastRayLeftDebug(_leftRayCastPoint, 4);
		_rayCaster.CastRayUpDebug(_upRayCastPoint, 4);
		_rayCaster.CastRayDownDebug(_downRayCastPoint, 4);

		// Example: with _restoreTime at 1, the tile goes stationary on the first frame after more
		// than 1 s has accumulated.
		_elapsedTime += Time.deltaTime;
		if(_elapsedTime > _restoreTime)
		{
			tile.GoStationaryState();
		}

	}

	public override void OnExit()
	{
		// Stops OnDrag from acting on any drag event still delivered before the unsubscription
		// below.
		_isDraging = false;
		
		DelayResetMoveState();

		// Undoes OnEnter's -0.1 z shift.
		_transform.position += new Vector3(0, 0, .1f);
		EasyTouch.On_Drag -= OnDrag;
	}

	void DelayResetMoveState()
	{
		// Keeps inMoveState true for 0.2 s after the state has exited.
		ScheduledTaskManager.main.WaitFor(.2f).Then (delegate{
			TileGameManager.Instance.inMoveState = false;
		});
	}
}

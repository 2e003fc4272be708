/*
 * A drag-to-swap state for a tile. On entry, if the touch gesture picked this tile, it records the
 * tile's start spot and its four neighbour spots. The drag handler adds up the drag offset. Once
 * the offset passes the threshold in the swipe direction, it raycasts from that edge to find the
 * neighbour. It then checks the neighbour's container, tweens this tile onto the neighbour's spot
 * and sends the neighbour into its switch state with the same TileStateData. When the tween ends,
 * a match is run for the neighbour's container; the tile then either counts a move and goes
 * stationary, or slides back. OnExit unhooks the drag handler and clears the manager's move flag
 * 0.2 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class SpiderMoveState : TileBaseState
{
	/// <summary>
	/// Accumulated drag distance needed before a swap is tried; set to the tile width in OnEnter
	/// and scaled by _swapDistanceOffset.
	/// </summary>
	private float _swapThreshold;
	private float _dragIntervalTime;
	private float _tileSwapSpeed = 0.15f;
	private float _dragSpeed = 0.05f;
	private float _tileSlideDelay;

	/// <summary>
	/// Time spent in this state, compared against _restoreTime in OnUpdate.
	/// </summary>
	private float _elapsedTime;
	private float _restoreTime = 0.2f;

	/// <summary>
	/// The neighbour found by the raycast; OnMoveCompleteAction reads its container, type and match
	/// result.
	/// </summary>
	private Tile _switchTile;

	/// <summary>
	/// Shared with the neighbour's switch state, which reads targetPosition and sourceTile from it.
	/// </summary>
	private TileStateData _data;

	private bool _isDraging;
	private Vector2 _deltaPosition;
	/// <summary>
	/// Latches after the first direction passes the threshold, so one drag attempts at most one
	/// swap.
	/// </summary>
	private bool _isDirectionSet;

	private float _swapDistanceOffset = 1.0f;

	private Vector3 _originalPosition;
	private Vector3 _rightMostPosition;
	private Vector3 _leftMostPosition;
	private Vector3 _upMostPosition;
	private Vector3 _downMostPosition;

	private Task _onMoveCompleteRoutine;

	/// <summary>
	/// Edge points half a tile from the centre, one per direction; rays are cast outward from these
	/// so they start outside this tile.
	/// </summary>
	private Vector3 _rightOffset;
	private Vector3 _rightRayCastPoint;
	private Vector3 _leftOffset;
	private Vector3 _leftRayCastPoint;
	private Vector3 _upOffset;
	private Vector3 _upRayCastPoint;
	private Vector3 _downOffset;
	private Vector3 _downRayCastPoint;

	public SpiderMoveState()
	{
		
	}

	public override void InitState()
	{
		_elapsedTime = 0;
		// With this value, OnUpdate sends the tile back to stationary once it has been in this
		// state for more than one second.
		_restoreTime = 1f;

		base.InitState();
		stateName = StateEnum.SpiderMoveState;

		TileGameManager.Instance.ResetTotalTileDestroyCount();

		//register drag events
		EasyTouch.On_Drag += OnDrag;

		// The ray points are fixed here from the tile's position at init time, not refreshed on
		// each OnEnter.
		InitRayPosition();
	}

	public override void OnEnter(object data)
	{
		_data = data as TileStateData;

		_tileSwapSpeed = tile.configData.tileSwapSpeed;
		_tileSlideDelay = tile.configData.tileSlideDelay;

		_deltaPosition = Vector3.zero;
		// Pulls the tile 0.1 toward the camera while it moves; OnExit adds the 0.1 back.
		_transform.position += new Vector3(0, 0, -0.1f);

		TileGameManager.Instance.inMoveState = true;

		// Only a drag that started on this tile arms the swap; otherwise _isDraging stays false
		// and OnDrag ignores every event.
		if ((_data.gesture.pickObject == tile.selfObject))
		{
			_isDraging = true;

			_swapThreshold = tile.GetTileSize().x;  
			SetTilePositions();

			// The threshold becomes five tile widths, e.g. a width of 1.2 needs an accumulated
			// offset above 6.0 in the swipe direction.
			_swapDistanceOffset = 5.0f;

			// The neighbour moves to this tile's start. _originalPosition was taken after the -0.1
			// z shift, so adding 0.1 gives the tile's normal depth.
			_data.targetPosition = _originalPosition + new Vector3(0f, 0f, 0.1f);
			_data.sourceTile = tile;

			_isDirectionSet = false;
		}
	}

	/// <summary>
	/// lets user drag the tile arround
	/// </summary>
	void OnDrag(Gesture gesture)
	{
		if (_isDraging && (gesture.pickObject == tile.selfObject))
		{
			// Deltas add up over the whole drag, so many small moves can pass the threshold
			// together.
			_deltaPosition += gesture.deltaPosition;

			//--> RIGHT        
			if (gesture.swipe == EasyTouch.SwipeType.Right)
			{
				// Needs both a rightward swipe and a positive x total above the threshold; the
				// left, up and down branches mirror this with their own sign and axis.
				if (_deltaPosition.x > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
				{
					_isDirectionSet = true;

					// Casts 0.3 units right from the right edge on the tile layer; a miss ends the
					// attempt by going stationary.
					RaycastHit2D hit = _rayCaster.CastRayRight(_rightRayCastPoint, 0.3f, _tLayerMask);

					if (hit.collider)
					{
						_switchTile = hit.transform.GetComponent<Tile>();

						// With the guide mask active, the swap goes ahead only when the neighbour
						// is not under the mask (the forward cast hits nothing); if it is under
						// the mask, no branch here changes state.
						if (ConditionConfig.Instance.hasColliderMask)
						{
							RaycastHit2D castHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
							if (castHit.collider == null)
							{
								// A caged neighbour cannot be swapped, so this tile goes
								// stationary instead.
								if (_switchTile && !_switchTile.GetCurrentContainer().isCaged)
								{
									tile.moveDirection = MoveDirectionEnum.Horizontal;
									_switchTile.moveDirection = MoveDirectionEnum.Horizontal;

									// This tile's own tween starts first; the neighbour's switch
									// state then tweens it to _data.targetPosition.
									MoveTile(_rightMostPosition);

									_switchTile.GoSwitchState(_data);

									if (ConditionConfig.Instance.hasColliderMask)
									{
										// In guided play, a finished swap also tells the guide to
										// wait for the match and advance.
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
							if (_switchTile && !_switchTile.GetCurrentContainer().isCaged)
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
			}

			//--> LEFT
			if (gesture.swipe == EasyTouch.SwipeType.Left)
			{
				if (_deltaPosition.x < -(_swapThreshold * _swapDistanceOffset) && !_isDirectionSet)
				{
					_isDirectionSet = true;

					RaycastHit2D hit = _rayCaster.CastRayLeft(_leftRayCastPoint, 0.3f, _tLayerMask);

					if (hit.collider)
					{
						_switchTile = hit.transform.GetComponent<Tile>();

						if (ConditionConfig.Instance.hasColliderMask)
						{
							RaycastHit2D castHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
							if (castHit.collider == null)
							{
								if (_switchTile && !_switchTile.GetCurrentContainer().isCaged)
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
								else
								{
									tile.GoStationaryState(null);
								}
							}
						}
						else
						{
							if (_switchTile && !_switchTile.GetCurrentContainer().isCaged)
							{
								tile.moveDirection = MoveDirectionEnum.Horizontal;
								_switchTile.moveDirection = MoveDirectionEnum.Horizontal;

								MoveTile(_leftMostPosition);

								_switchTile.GoSwitchState(_data);
							}
							else
							{
								tile.GoStationaryState(null);
							}
						}
					}
					else
					{
						tile.GoStationaryState();
					}
				}
			}

			//--> UP
			if (gesture.swipe == EasyTouch.SwipeType.Up)
			{
				if (_deltaPosition.y > _swapThreshold * _swapDistanceOffset && !_isDirectionSet)
				{
					_isDirectionSet = true;

					RaycastHit2D hit = _rayCaster.CastRayUp(_upRayCastPoint, 0.3f, _tLayerMask);

					if (hit.collider)
					{
						_switchTile = hit.transform.GetComponent<Tile>();
						// Unlike the other directions, the up branch checks that the hit object
						// has a Tile before using it.
						if (_switchTile)
						{
							if (ConditionConfig.Instance.hasColliderMask)
							{
								RaycastHit2D castHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
								if (castHit.collider == null)
								{
									TileContainerBase tileContainerBase = _switchTile.GetCurrentContainer();
									// Upward swaps also refuse Ceiling and Spawner containers, not
									// only caged ones.
									if (!tileContainerBase.isCaged && tileContainerBase.containerType != TileContainerTypeEnum.Ceiling && tileContainerBase.containerType != TileContainerTypeEnum.Spawner)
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
									else
									{
										tile.GoStationaryState(null);
									}
								}
							}
							else
							{
								TileContainerBase tileContainerBase = _switchTile.GetCurrentContainer();
								if (!tileContainerBase.isCaged && tileContainerBase.containerType != TileContainerTypeEnum.Ceiling && tileContainerBase.containerType != TileContainerTypeEnum.Spawner)
								{
									tile.moveDirection = MoveDirectionEnum.Vertical;
									_switchTile.moveDirection = MoveDirectionEnum.Vertical;

									MoveTile(_upMostPosition);

									_switchTile.GoSwitchState(_data);
								}
								else
								{
									tile.GoStationaryState(null);
								}
							}
						}
						else
						{
							tile.GoStationaryState(null);
						}
					}
					else
					{
						tile.GoStationaryState(null);
					}
				}
			}

			//--> DOWN
			if (gesture.swipe == EasyTouch.SwipeType.Down)
			{
				if (_deltaPosition.y < -(_swapThreshold * _swapDistanceOffset) && !_isDirectionSet)
				{
					_isDirectionSet = true;

					RaycastHit2D hit = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _tLayerMask);

					if (hit.collider)
					{
						_switchTile = hit.transform.GetComponent<Tile>();

						if (ConditionConfig.Instance.hasColliderMask)
						{
							RaycastHit2D castHit = _switchTile.rayCaster.CastRayForward(GuideManager.Instance().guideMask);
							if (castHit.collider == null)
							{
								TileContainerBase tileContainerBase = _switchTile.GetCurrentContainer();
								// The down branch checks that the container exists before reading
								// isCaged.
								if (tileContainerBase && !tileContainerBase.isCaged)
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
								else
								{
									tile.GoStationaryState(null);
								}
							}
						}
						else
						{
							TileContainerBase tileContainerBase = _switchTile.GetCurrentContainer();
							if (tileContainerBase && !tileContainerBase.isCaged)
							{
								tile.moveDirection = MoveDirectionEnum.Vertical;
								_switchTile.moveDirection = MoveDirectionEnum.Vertical;

								MoveTile(_downMostPosition);

								_switchTile.GoSwitchState(_data);
							}
							else
							{
								tile.GoStationaryState(null);
							}
						}
					}
					else
					{
						tile.GoStationaryState(null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Neighbour spots are one tileSize step from the current position along x or y, e.g. x = 3 and
	/// width 1 gives right 4 and left 2.
	/// </summary>
	private void SetTilePositions()
	{
		_originalPosition = _transform.position;
		_rightMostPosition = _originalPosition.ModifyX(_originalPosition.x + tile.tileSize.x);
		_leftMostPosition = _originalPosition.ModifyX(_originalPosition.x - tile.tileSize.x);
		_upMostPosition = _originalPosition.ModifyY(_originalPosition.y + tile.tileSize.y);
		_downMostPosition = _originalPosition.ModifyY(_originalPosition.y - tile.tileSize.y);
	}

	private void InitRayPosition()
	{
		_rightOffset = new Vector3((tile.GetTileSize().x * 0.5f), 0, 0);
		_rightRayCastPoint = _transform.position + _rightOffset;

		_leftOffset = new Vector3((-tile.GetTileSize().x * 0.5f), 0, 0);
		_leftRayCastPoint = _transform.position + _leftOffset;

		_upOffset = new Vector3(0, (tile.GetTileSize().y * 0.5f), 0);
		_upRayCastPoint = _transform.position + _upOffset;

		_downOffset = new Vector3(0, (-tile.GetTileSize().y * 0.5f), 0);
		_downRayCastPoint = _transform.position + _downOffset;
	}

	private void MoveTile(Vector3 targetPos)
	{
		// Cancels any running tween on the tile so that two moves never drive it at once.
		LeanTween.cancel(tile.gameObject);
		LeanTween.move(tile.gameObject, targetPos, _tileSwapSpeed).setEase(LeanTweenType.linear).setOnComplete(OnMoveComplete);
	}

	private void OnMoveComplete()
	{
		OnMoveCompleteAction();
	}

	private void OnMoveCompleteAction()
	{
		// The match waits until waitGetContainerDele holds, so it runs against the container the
		// neighbour has settled into.
		KeepGetCurrentContainer();
		ScheduledTaskManager.main.WaitUntil(waitGetContainerDele).Then(delegate()
		{
            TileMatchResult switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());
			_switchTile.matchResult = switchMatchResult;

			// The result is read one frame after the match is stored.
			ScheduledTaskManager.main.WaitForFrame(1).Then(delegate () 
			{
				// Item, SpiderWeb and MatchFive neighbours always send the tile back, whatever the
				// match found.
				if (_switchTile.tileType == TileTypeEnum.Item || _switchTile.tileType == TileTypeEnum.SpiderWeb || _switchTile.tileType == TileTypeEnum.MatchFive)
				{
					SlideBack();
				}
				else if (switchMatchResult.matchType != MatchTypeEnum.None)
				{
					// Only a real match costs a move; the tile then stays where it landed.
					TileGameManager.Instance.IncreaseMoveCount(1);
					tile.GoStationaryState();
				}
				else
				{					
					SlideBack();
				}
			});
		});
	}

	/// <summary>
	/// coroutine on move complete.
	/// </summary>
	/// <returns>The move complete coroutine.</returns>
	IEnumerator OnMoveCompleteRoutine()
	{
		_currentContainer = GetCurrentContainer();
        TileMatchResult switchMatchResult = TileGameManager.Instance.tileMatch.MatchMove(_switchTile.GetCurrentContainer());
		_switchTile.matchResult = switchMatchResult;

		yield return new WaitForSeconds(_tileSlideDelay);

		if (_switchTile.tileType == TileTypeEnum.Item || _switchTile.tileType == TileTypeEnum.SpiderWeb || _switchTile.tileType == TileTypeEnum.MatchFive)
		{
			SlideBack();
		}
		else if (switchMatchResult.matchType != MatchTypeEnum.None)
		{
			TileGameManager.Instance.IncreaseMoveCount(1);
			tile.GoStationaryState();
		}
		else
		{
			SlideBack();
		}
	}

	private void SlideBack()
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("WrongMove"));

		// The hamster is always told about the wrong move; the enemy is told only in battle
		// levels.
		NotifyUtil.SendNotifyToHamster("WrongMove", null);
		//If is battle level, tell enemy hamster that a wrong move has be made.
		if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
		{
			NotifyUtil.SendNotifyToEnemy("WrongMove", null);
		}

		LeanTween.cancel(tile.gameObject);
		// Returns to the recorded start with an expo ease, in the same time as the forward swap;
		// stationary follows on completion.
		LeanTween.move(tile.gameObject, _originalPosition, _tileSwapSpeed).setEase(LeanTweenType.easeInOutExpo).setOnComplete(OnSlideComplete);
	}

	private void OnSlideComplete()
	{
		tile.GoStationaryState(null);
	}

	public override void OnUpdate()
	{
		//--> right
		_rayCaster.CastRayRightDebug(_rightRayCastPoint, 4f);

		//-->left
		_rayCaster.CastRayLeftDebug(_leftRayCastPoint, 4f);

		//-->up
		_rayCaster.CastRayUpDebug(_upRayCastPoint, 4f);

		//-->down
		_rayCaster.CastRayDownDebug(_downRayCastPoint, 4f);

		_elapsedTime += Time.deltaTime;
		// This timeout runs regardless of dragging, so a state left idle ends itself.
		if (_elapsedTime > _restoreTime)
		{
			//return to original!
			tile.GoStationaryState();
		}
	}

	public override void OnExit()
	{
		_isDraging = false;

		// inMoveState stays true for 0.2 seconds after exit, so code that reads the flag still
		// sees a move during that window.
		DelayResetMoveState();

		_transform.position += new Vector3(0, 0, 0.1f);

		//un-register drag events
		EasyTouch.On_Drag -= OnDrag;

		// Stops the completion task if one is still running, so it cannot act after the tile has
		// left this state.
		if (_onMoveCompleteRoutine != null && _onMoveCompleteRoutine.Running)
			_onMoveCompleteRoutine.Stop();		
	}

	private void DelayResetMoveState()
	{
		ScheduledTaskManager.main.WaitFor(0.2f).Then(delegate() 
		{
			TileGameManager.Instance.inMoveState = false;
		});
	}
}

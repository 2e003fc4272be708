/*
 * Moves a tile to the target container named in TileStateData, booking that container and
 * releasing the ones the tile held. OnEnter raises the manager's slide count and the ground
 * column's drop count. These are lowered on arrival, or in OnExit if the state ends first. The
 * first late update marks the vacated container unfilled and re-evaluates its column. The update
 * after arrival settles the bookings and returns the tile to stationary.
 */
using UnityEngine;

[System.Serializable]
public class TileSlideState : TileBaseState
{

	TileConfigData _tileConfigData;

	bool _onSlidePosition;
	TileStateData _data;

	Transform _spriteTrans;

	Vector3 _slidePosition;
	float _slideSpeed;
	TileContainerBase _targetContainer;
	float _slidePause;

	TileContainerBase _currentGround;

	bool reachCheckTriggered;

	bool unbookChecked;
	

	/// <summary>
	/// Resting local position of the sprite root, restored in OnExit; the offset below, 0.4 further
	/// toward negative z, is used while sliding.
	/// </summary>
	private Vector3 _spriteRootOldPos = new Vector3(0, -0.64f, -0.3f);
	private Vector3 _spriteRootOffsetPos = new Vector3 (0f, -0.64f, -0.7f);
	bool startDrop = true;

	public override void InitState ()
	{
		base.InitState ();

		stateName = StateEnum.TileSlideState;
		_currentContainer.triggeredToSpawn = false;
		_currentGround = _currentContainer.groundContainer;
		_tileConfigData = tile.GetConfigData();
		// MoveTowards receives this as a distance per update, not scaled by time; e.g.
		// tileDropSpeed 0.05 moves the tile 0.1 per frame.
		_slideSpeed = _tileConfigData.tileDropSpeed * 2;
	}
	
	public override void OnEnter (object data)
	{
		if(null != data)
		{
			_data = new TileStateData();
			_data = data as TileStateData;
		}
		else
		{
			Debug.LogError("slide state need slide target container's info.");
		}

		TileGameManager.Instance.IncreaseSlideCount();
		
		_onSlidePosition = false;
		
		tile.isBookedForSlide = true;

		// The container being left is released only if it is registered to this tile.
		if(_currentContainer.registeredTile != null && _currentContainer.registeredTile == tile)
		{
			_currentContainer.registeredTile = null;
			_currentContainer.isBookedBySlide = false;
		}

		if(tile.targetContainer != null)
		{
			if(tile.targetContainer.registeredTile != null && tile.targetContainer.registeredTile == tile)
			{
				tile.targetContainer.registeredTile = null;
				tile.targetContainer.isBooked = false;
			}

			tile.targetContainer = null;
		}


		_spriteTrans = tile.GetSpriteRoot();

		_spriteTrans.localPosition = _spriteRootOffsetPos;
		

		_currentGround.IncreaseColumnDropCount();
		
		_targetContainer = _data.container;
		tile.targetContainer = _targetContainer;

		_targetContainer.slidingIn = true;
		
		// Book the target container
		_targetContainer.isBookedBySlide = true;
		// registeredTile stays set until arrival or exit, while DelayUnbook clears isBookedBySlide
		// after three frames.
		_targetContainer.registeredTile = tile;

		_slidePosition = _targetContainer.GetPosition();
		reachCheckTriggered = false;
		startDrop = false;
		unbookChecked = false;
		DelayUnbook ();
	}

	void DelayUnbook ()
	{
		ScheduledTaskManager.main.WaitForFrame (3).Then (delegate {
			if (_targetContainer != null && _targetContainer.registeredTile == tile) {
				_targetContainer.isBookedBySlide = false;
				unbookChecked = true;
			}
		});
	}
	
	public override void OnLateUpdate ()
	{
		// Runs once per entry, on the first late update after OnEnter cleared startDrop.
		if(!startDrop)
		{
			startDrop = true;
			
			TriggerToSpawn();
			
			_currentContainer.SetJustDestroiedMarkOn(4);
			_currentContainer.containerState = TileContainerStateEnum.Unfilled;
			_currentContainer.groundContainer.column.changed = true;
			_currentContainer.groundContainer.column.DropEvaluate();
		}
	}
	
	public override void OnUpdate ()
	{
		if (!_onSlidePosition)
		{
			// The exact equality holds because MoveTowards returns the target itself once it is
			// within one step.
			_transform.position = Vector3.MoveTowards(_transform.position, _slidePosition, _slideSpeed);
			
			if (_transform.position == _slidePosition)
			{
				_onSlidePosition = true;
				
				//reset current container
				_currentContainer = tile.GetCurrentContainer();
				
				if(tile.newlySpawned)
				{
					_currentContainer.groundContainer.DecreaseDestroiedColumTileCount();
					tile.newlySpawned = false;
				}
			}
		}
		else
		{
			// Settling runs once, on the update after arrival.
			if(!reachCheckTriggered)
			{
				reachCheckTriggered = true;

				TileGameManager.Instance.DecreaseSlideCount();

				tile.targetContainer = null;
				_targetContainer.containerState = TileContainerStateEnum.Filled;
				
				if(_targetContainer.registeredTile == tile)
				{
					_targetContainer.isBookedBySlide = false;
					_targetContainer.registeredTile = null;
				}
				
				_currentGround.DecreaseColumnDropCount();
				
				tile.isBookedForSlide = false;

				ReachCheck();
			}
		}
	}

	void ReachCheck()
	{
		_currentContainer = GetCurrentContainer ();
		_currentContainer.groundContainer.column.changed = true;
		tile.GoStationaryState ();


		_targetContainer.slidingIn = false;
		
		_currentContainer.groundContainer.column.DropEvaluate();
	}
	

	
	public override void OnExit()
	{
		_spriteTrans.localPosition = _spriteRootOldPos;

		// Only an exit before arrival undoes the slide count, bookings and column drop count here;
		// after arrival the reach check has already done it.
		if(!_onSlidePosition)
		{
			TileGameManager.Instance.DecreaseSlideCount();
			
			if(_targetContainer.registeredTile != null && _targetContainer.registeredTile == tile)
			{
				// Unreserve the target container
				_targetContainer.registeredTile = null;
				_targetContainer.isBookedBySlide = false;
			}
			tile.targetContainer = null;
			_targetContainer.slidingIn = false;
			tile.isBookedForSlide = false;
			
			_currentGround.DecreaseColumnDropCount();
		}
	}
}

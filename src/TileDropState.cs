/*
 * Drops a tile down to a booked target container. InitState caches the container, its ground
 * container and the drop speeds from config. OnEnter frees the current container, books the target
 * from the state data and registers this tile on it. Each OnUpdate follows the target if it
 * changes and moves the tile down, gaining speed with gravity. Arrival is judged at two decimals
 * of y; the tile then unbooks the target, plays a drop sound and goes stationary. OnExit lowers
 * the column's drop count and releases a booking that is still held.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

[System.Serializable]
public class TileDropState : TileBaseState
{
	private TileConfigData _tileConfigData;
	private Vector3 _targetPosition;
	private TileContainerBase _currentGround;
	/// <summary>
	/// The target container whose position was last cached; OnUpdate compares against it to notice
	/// a new target.
	/// </summary>
	private TileContainerBase _oldTargetContainer;

	private bool _drop;
	private float _speed;
	private float _initSpeed;
	private float _maxDropSpeed;
	private float _gravity;
	private float _currentGravity;

	private TileStateData _data;

    public TileDropState()
    {
        
    }

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.DropState;

        if (_currentContainer == null)
            _currentContainer = GetCurrentContainer();

        if (_currentContainer != null)
            _currentGround = _currentContainer.groundContainer;

        _tileConfigData = tile.GetConfigData();
		tile.verticalMatchChecked = false;

		_initSpeed = _tileConfigData.tileDropInitSpeed;
		_speed = _initSpeed;
        _maxDropSpeed = _tileConfigData.tileDropMaxSpeed;
        _gravity = _tileConfigData.tileDropGravity;
        _currentGravity = _gravity;
    }	

    public override void OnEnter(object data)
    {
		if (data != null)
		{
			_data = data as TileStateData;
		}

		if (_currentContainer == null)
            _currentContainer = GetCurrentContainer();

        if (_currentContainer != null)
        {
            _currentContainer.containerState = TileContainerStateEnum.Unfilled;
            _currentContainer.SetJustDestroiedMarkOn(4);

            // A tile whose current container is already its target is marked onSpot.
            if (_currentContainer == tile.targetContainer)
            {
                tile.onSpot = true;
            }
        }

        if (_currentGround == null)
            _currentGround = _currentContainer.groundContainer;

        // Raises the column's drop count here; OnExit lowers it again.
        if (_currentGround != null)
            _currentGround.IncreaseColumnDropCount();



        tile.isDroping = true;

		// The target container comes from the state data.
		tile.targetContainer = _data.targetContainer;
        // Booking and registering let the arrival and exit code release the target only when this
        // tile still owns it.
        tile.targetContainer.isBooked = true;
        tile.targetContainer.registeredTile = tile;



        //搭门班车
        if (tile.newlySpawned)
        {
            _currentContainer.groundContainer.DecreaseDestroiedColumTileCount();
            tile.newlySpawned = false;
        }

        _targetPosition = tile.targetContainer.GetPosition();
        
        _drop = true;
    }

    public override void OnUpdate()
    {
        if (_drop)
        {            
            if (tile.targetContainer != null)
            {
                //--> set new target container position
                if (_oldTargetContainer == null || tile.targetContainer != _oldTargetContainer)
                {
                    _targetPosition = tile.targetContainer.GetPosition();
                    _oldTargetContainer = tile.targetContainer;
                }
            }

            Drop(_targetPosition);

            AudioSource audioSource;

            // Arrival is tested on y rounded to two decimals, e.g. 1.004 and 1.000 both give
            // "1.00".
            string fromYPos = _transform.position.y.ToString("F2");
            string toYPos = _targetPosition.y.ToString("F2");

            if (fromYPos == toYPos)
            {
                if (tile.targetContainer != null)
                {
                    // The booking is released only if this tile is still the registered one, so
                    // another tile's booking is left alone.
                    if (tile.targetContainer.registeredTile == tile)
                    {
                        tile.targetContainer.registeredTile = null;
                        tile.targetContainer.isBooked = false;
                        tile.targetContainer = null;
                    }
                }
                _oldTargetContainer = null;

                DropCheck();

                if (TileGameManager.Instance.tileDropAudioSource != null)
                {
                    // With a queued source, one is dequeued; a new drop sound is played and queued
                    // only if it is non-null and its object is inactive, otherwise it just leaves
                    // the queue. An empty queue always plays and queues a new sound.
                    if (TileGameManager.Instance.tileDropAudioSource.Count >= 1)
                    {
                        audioSource = TileGameManager.Instance.tileDropAudioSource.Dequeue();
                        if (audioSource != null && !audioSource.gameObject.active)
                        {
                            TileGameManager.Instance.tileDropAudioSource.Enqueue(SoundManager.PlaySFX(SoundManager.LoadFromGroup("TileDrop")));
                        }
                    }
                    else
                    {
                        TileGameManager.Instance.tileDropAudioSource.Enqueue(SoundManager.PlaySFX(SoundManager.LoadFromGroup("TileDrop")));
                    }
                }
            
                _drop = false;
            }
        }
    }

	/// <summary>
	/// 确认下落，设为静止状态
	/// </summary>
	private void DropCheck()
	{
        _currentContainer = GetCurrentContainer();
        TileContainerBase neighbourContainer = _currentContainer.neighborDown;
        tile.GoStationaryState();
	}

    private void Drop(Vector3 targetPos)
    {     
        // Speed grows by gravity times frame time while below the max, so it can pass the max by
        // at most one step, e.g. 5 + 20 × 0.02 = 5.4.
        if (_speed < _maxDropSpeed)
        {
            _speed += _currentGravity * Time.deltaTime;
        }

        // MoveTowards never passes the target, so the tile stops exactly on the target's y.
        float nextY = Mathf.MoveTowards(_transform.position.y, targetPos.y, _speed * Time.deltaTime);
        _transform.position = new Vector3(_transform.position.x, nextY, _transform.position.z);
    }

	private void OnGroundContainerReached(TileBaseState inState)
	{
		tile.OnGroundContainerReached(inState);
	}

    public override void OnExit()
    {
        if (_currentGround == null)
            _currentGround = GetCurrentContainer().groundContainer;

        if (_currentGround != null)
            _currentGround.DecreaseColumnDropCount();

        // Releases the last target only if this tile still holds it, which covers leaving the
        // state before arrival.
        if (_oldTargetContainer != null && _oldTargetContainer.registeredTile == tile)
        {
            _oldTargetContainer.registeredTile = null;
            _oldTargetContainer.isBooked = false;
        }

        tile.isDroping = false;
    }
}

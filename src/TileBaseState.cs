/*
 * Base for every tile state. The state machine assigns the tile, calls InitState and then OnEnter
 * on each entry, and forwards Unity update, trigger and collision callbacks to the empty virtual
 * hooks. InitState finds the container under the tile with a forward raycast and caches it in
 * _currentContainer, which all the helpers share. These helpers include upward scans that post
 * one-unit drop moves, spawner triggering for the column, neighbour notification and the pool
 * reset in UnspawnMe. Completion is reported back through OnStateCompleted, which the machine
 * subscribes to when the state is added.
 */
using UnityEngine;

[System.Serializable]
public class TileBaseState {

    public StateEnum stateName;
    public TileStateMachine ownerStateMachine;
    /// <summary>
    /// Read by the machine to decide whether a new sequence or a GoToState call may replace this
    /// state.
    /// </summary>
    public InterruptLevelEnum interrupt;

    public delegate void PetStateEventHandler(object userData);
    /// <summary>
    /// Subscribed by TileStateMachine.AddState; OnStateComplete raises it with this state as the
    /// argument.
    /// </summary>
    public event PetStateEventHandler OnStateCompleted;

    public Tile tile;
    protected TileContainerBase _oldContainer;
    protected TileContainerBase _currentContainer;
    protected RayCaster _rayCaster;
    protected Transform _transform;
    protected int _cLayerMask, _tLayerMask, _bLayerMask;
    protected EffectLibrary effect;
    protected ShowScore showScore;

    private object _dataObject;
    private Vector3 upOffset, upCastPoint;
    protected bool _gotContainer;
    protected UntilTaskPredicate waitGetContainerDele;

    protected void StateComplete(object data) {
        if (OnStateCompleted != null) {
            OnStateCompleted(data);
        }
    }

    public virtual void InitState() {

        _cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
        _tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
        _bLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Blocker);

        showScore = new ShowScore();

        waitGetContainerDele = WaitGetContainer;

        _transform = tile.GetTransform();
        _rayCaster = tile.GetRayCaster();
        // Needs _rayCaster and _cLayerMask, so it must follow the lines above; a null result
        // leaves both _currentContainer and tile.currentContainer null.
        _currentContainer = GetCurrentContainer();
        effect = EffectLibrary.GetInstance();

        tile.currentContainer = _currentContainer;
        UpdateCastPoints();
    }

    /// <summary>
    /// Builds a floating score label with fixed timings; content "50" becomes "+50", placed at the
    /// tile's position.
    /// </summary>
    protected FloatScoreData GetScoreData(string content) {

        FloatScoreData data = new FloatScoreData();
        data.sizeFactor = 0.7f;
        data.floatSpeed = 0.5f;
        data.fadeInTime = 0.15f;
        data.displayTime = 0.7f;
        data.fadeOutTime = 0.25f;

        data.content = "+" + content;
        data.tile = tile;
        data.position = tile.GetPosition();

        return data;
    }

    /// <summary>
    /// Null is ignored, so only ResetState clears a stored object.
    /// </summary>
    public void SetDataObject(object obj) {
        if(obj != null) {
            _dataObject = obj;
        }
    }

    public object GetDataObject() {
        if(_dataObject!= null) {
            return _dataObject;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Called through OnStateComplete whenever the machine leaves this state, so data set for an
    /// earlier run does not carry over.
    /// </summary>
    public void ResetState() {
        _dataObject = null;
    }

    /// <summary>
    /// Resets the tile before handing it back to ObjectPoolManager, so a reused tile starts as
    /// newly spawned with no bookings or special flags.
    /// </summary>
    public void UnspawnMe() {
        ResetMe();
        ObjectPoolManager.Unspawn(tile.gameObject);
    }

    private void ResetMe() {
        tile.Mute(false);
        tile.Show();
        tile.newlySpawned = true;
        tile.newlyConverted = false;
        tile.isBookedForConvert = false;
        tile.isBookedForSlide = false;
        tile.convertedByFive = false;
        tile.doubleSpecialType = DoubleSpecialEnum.None;
        // A tile greyed by an evil eye holds its cell as an obstacle: the cell is freed with it.
        if (tile.isBlocked && tile.GetCurrentContainer() != null) {
            tile.GetCurrentContainer().isObstacle = false;
        }
        tile.isBlocked = false;
        // ColorStar and QuickSand tiles keep their type; every other type goes back to Normal.
        if (tile.tileType == TileTypeEnum.ColorStar || tile.tileType == TileTypeEnum.QuickSand) {

        } else {
            tile.tileType = TileTypeEnum.Normal;
        }

        // Clears the target's registration whatever tile holds it. CleanUpTargetContainer, by
        // contrast, clears it only when it points at this tile, and it always unbooks the
        // container.
        if(tile.targetContainer != null && tile.targetContainer.registeredTile != null) {
            tile.targetContainer.registeredTile = null;
        }
    }

    public void CleanUpTargetContainer() {
        if(tile.targetContainer != null ) {
            if(tile.targetContainer.registeredTile == tile) {
                tile.targetContainer.registeredTile = null;
            }
            tile.targetContainer.isBooked = false;
        }
    }

    public void OnStateComplete() {
        ResetState();
        // Passes this state, which the machine casts back in its own OnStateComplete handler.
        StateComplete(this);
    }

    private void UpdateCastPoints() {
        // The point sits half the tile height above the tile's position, so a tile 1 unit tall
        // gives a start point 0.5 above its transform position for the upward casts.
        upOffset = new Vector3(0, tile.GetTileSize().y * 0.5f, 0);
        upCastPoint = tile.GetTransform().position + upOffset;
    }

    /// <summary>
    /// True as soon as any container above is an obstacle, solid, spidered, caged or sandy; an
    /// empty upward list gives false, which lets spawning go ahead.
    /// </summary>
    public bool HaveCapInColumn() {
        bool capFound = false;
        // Builds the direction lists lazily the first time they are found empty.
        if(_currentContainer.upwardContainers.Length <= 0) {
            _currentContainer.InitContainersAllDirection();
        }
        foreach (var container in _currentContainer.upwardContainers) {
            if (container.isObstacle || container.containerType == TileContainerTypeEnum.Solid 
                || container.isSpidered || container.isCaged || container.hasSand) {
                capFound = true;
                break;
            }
        }
        return capFound;
    }

    /// <summary>
    /// Casts forward on the container layer; returns null when nothing is hit or the ray caster is
    /// missing.
    /// </summary>
    protected TileContainerBase GetCurrentContainer() {
        TileContainerBase container = null;
        if (_rayCaster != null) {
            var ray = _rayCaster.CastRayForward(_cLayerMask);
            if (ray.collider != null) {
                container = ray.collider.GetComponent<TileContainerBase>();
            }
        } else {
            Debug.LogError("ray caster not inited.");
        }
        return container;
    }

    public void UpdateMoveInfoUpwards() {
        UpdateInfoToContainers();
    }

    /// <summary>
    /// Same walk as UpdateInfoToContainers, but it also queues a one-unit drop move on the tile's
    /// own container before walking upward.
    /// </summary>
    public void UpdateSlideMoveInfoUpwards() {
        UpdateCastPoints();
        _currentContainer = GetCurrentContainer();
        if (_currentContainer.isTriggerPoint ||  _currentContainer.isIsolated) {
            _currentContainer.IncreaseSlideCount();
        }
        Move slideMove = new Move();
        slideMove.unit = 1;
        slideMove.sourceTile = tile;
        _currentContainer.AddDropMoveInfo(slideMove);
        // Collects containers within 30 units above the cast point; the loop stops at the first
        // blocking one, so containers beyond it get no move.
        var hits = _rayCaster.CastRayUpAll(upCastPoint, 30f, _cLayerMask);
        if (hits != null && hits.Length > 0) {
            foreach (var hit in hits) {
                TileContainerBase otherContainer = hit.collider.GetComponent<TileContainerBase>();
                if (otherContainer.isObstacle || otherContainer.isCaged || otherContainer.hasSand 
                    || otherContainer.isSpidered  || otherContainer.containerType == TileContainerTypeEnum.Solid) {
                    break;
                }
                // Trigger points and isolated containers also count a slide besides receiving the
                // move.
                if (otherContainer.isTriggerPoint || otherContainer.isIsolated) {
                    otherContainer.IncreaseSlideCount();
                }
                Move move = new Move();
                move.unit = 1;
                move.sourceTile = tile;
                otherContainer.AddDropMoveInfo(move);
            }
        }
        return;
    }

    /// <summary>
    /// Finds the container again and queues a one-unit drop move from this tile into each container
    /// above, up to the first blocker. The tile's own container only has its slide count raised,
    /// and only when it is a trigger point or isolated.
    /// </summary>
    public void UpdateInfoToContainers() {

        UpdateCastPoints();
        _currentContainer = GetCurrentContainer();

        if (_currentContainer.isTriggerPoint || _currentContainer.isIsolated) {
            _currentContainer.IncreaseSlideCount();
        }

        var hits = _rayCaster.CastRayUpAll(upCastPoint, 30f, _cLayerMask);
        if (hits != null && hits.Length > 0) {
            foreach (var hit in hits) {
                
                TileContainerBase otherContainer = hit.collider.GetComponent<TileContainerBase>();

                if (otherContainer.isObstacle || otherContainer.isCaged || otherContainer.hasSand 
                   || otherContainer.isSpidered  || otherContainer.containerType == TileContainerTypeEnum.Solid) {
                    break;
                }
                if (otherContainer.isTriggerPoint || otherContainer.isIsolated) {
                    otherContainer.IncreaseSlideCount();
                }

                Move move = new Move();
                move.unit = 1;
                move.sourceTile = tile;
                otherContainer.AddDropMoveInfo(move);
            }
        }
        return;
    }

    /// <summary>
    /// Walks upward and removes one queued drop move from each isolated container, stopping at the
    /// first obstacle, solid or filled container.
    /// </summary>
    public void PostCheckIsolatedContainers() {
        TileContainerBase[] upwardContainers = _currentContainer.upwardContainers;
        foreach (var uc in upwardContainers) {
            if (uc.isObstacle || uc.containerType == TileContainerTypeEnum.Solid || uc.containerState == TileContainerStateEnum.Filled) {
                return;
            }
            if (uc.isIsolated) {
                if (uc.dropMoveInfo.Count > 0) {
                    uc.dropMoveInfo.Dequeue();
                }
            }
        }
        return;
    }

    /// <summary>
    /// Finds the container lazily, then tells each neighbour that exists, in the order up, right,
    /// down, left; does nothing when no container is found.
    /// </summary>
    public void OnNeighbourDestroied(TileBehaviour destroiedTile) {
        if(_currentContainer == null) {
            _currentContainer = GetCurrentContainer();
        }
        if (_currentContainer != null) {
            if (_currentContainer.neighborUp != null) {
                _currentContainer.neighborUp.OnTileNeighbourDestroied(destroiedTile);
            }
            
            if (_currentContainer.neighborRight != null) {
                _currentContainer.neighborRight.OnTileNeighbourDestroied(destroiedTile);
            }
            
            if (_currentContainer.neighborDown != null) {
                _currentContainer.neighborDown.OnTileNeighbourDestroied(destroiedTile);
            }
            
            if (_currentContainer.neighborLeft != null) {
                _currentContainer.neighborLeft.OnTileNeighbourDestroied(destroiedTile);
            }
        }

    }

    /// <summary>
    /// Notifies the spawner only when nothing above caps the column and the container has not been
    /// triggered yet; the triggeredToSpawn flag keeps repeated calls from notifying twice.
    /// </summary>
    protected void TriggerToSpawn() {
        if(_currentContainer.currentSpawner == null) {
            _currentContainer.InitCurrentSpawner();
        }
        if (_currentContainer.currentSpawner != null) {
            bool capFound = HaveCapInColumn();
            if(!capFound && !_currentContainer.triggeredToSpawn) {
                _currentContainer.currentSpawner.OnContainerTileDestroy(_currentContainer);
                _currentContainer.triggeredToSpawn = true;
            }
        }
    }

    /// <summary>
    /// Does what TriggerToSpawn does, then walks the containers below and triggers their spawners
    /// too.
    /// </summary>
    protected void TriggerToSpawnAll() {
        if (_currentContainer.currentSpawner == null) {
            _currentContainer.InitCurrentSpawner();
        }
        if (_currentContainer.currentSpawner != null) {
            bool capFound = HaveCapInColumn();
            if (!capFound && !_currentContainer.triggeredToSpawn) {
                _currentContainer.currentSpawner.OnContainerTileDestroy(_currentContainer);
                _currentContainer.triggeredToSpawn = true;
                
                var downwardContainers = _currentContainer.downwardContainers;
                if(downwardContainers != null && downwardContainers.Length > 0) {
                    foreach (var downwardContainer in downwardContainers) {
                        // A solid, caged, obstacle or spidered container ends the downward walk;
                        // containers of other non-Normal types are skipped and the walk goes on.
                        if(downwardContainer.containerType == TileContainerTypeEnum.Solid
                            || downwardContainer.isCaged || downwardContainer.isObstacle || downwardContainer.isSpidered) {
                            break;
                        } else if(downwardContainer.containerType == TileContainerTypeEnum.Normal) {
                            if(downwardContainer.containerState == TileContainerStateEnum.Unfilled) {
                                // An empty Normal cell with no tile registered to it and no
                                // earlier trigger gets its own spawner notified.
                                if(downwardContainer.registeredTile == null && !downwardContainer.triggeredToSpawn) {
                                    downwardContainer.currentSpawner.OnContainerTileDestroy(downwardContainer);
                                    downwardContainer.triggeredToSpawn = true;
                                }
                            } else {
                                // A filled cell's spawner is notified under four conditions: the
                                // entry beside the spawner exists, holds a tile, and is not
                                // ColorStar, QuickSand or SpiderWeb, and that tile's
                                // TestDestroyState returns true. The same registration and trigger
                                // checks also apply.
                                var beside = downwardContainer.GetCurrentTileBesideSpawner();
                                if(beside != null && beside.currentTile != null && beside.tileType != TileTypeEnum.ColorStar
                                    && beside.tileType != TileTypeEnum.QuickSand && beside.tileType != TileTypeEnum.SpiderWeb 
                                    && beside.tileType != TileTypeEnum.QuickSand) {
                                    if(beside.currentTile.TestDestroyState()) {
                                        if(downwardContainer.registeredTile == null && !downwardContainer.triggeredToSpawn) {
                                            downwardContainer.currentSpawner.OnContainerTileDestroy(downwardContainer);
                                            downwardContainer.triggeredToSpawn = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame through ScheduledTaskManager until the forward cast finds a container,
    /// then sets _gotContainer; WaitGetContainer serves as the matching wait predicate.
    /// </summary>
    protected void KeepGetCurrentContainer() {
        _currentContainer = null; // reset cause need to re-get the current container
        _currentContainer = GetCurrentContainer();
        if(_currentContainer != null) {
            _gotContainer = true;
        } else {
            ScheduledTaskManager.main.WaitForFrame(1).Then(()=> { KeepGetCurrentContainer(); });
        }
    }

    protected bool WaitGetContainer(float elpased) {
        return _gotContainer;
    }

    #region tile state method

    /// <summary>
    /// Parameterless entry hook used by PushState; the machine's transitions call OnEnter(object)
    /// instead.
    /// </summary>
    public virtual void OnEnter() {
    }

    public virtual void OnEnter(object data) {
    }

	/// <summary>
	/// Called by the machine right after OnLateUpdate each frame.
	/// </summary>
	public virtual void Reason() {
	}

    public virtual void OnUpdate() {
    }

    public virtual void OnFixedUpdate() {
    }

    public virtual void OnLateUpdate() {
    }

    public virtual void DoOnTriggerEnter(Collider other) {
    }

    public virtual void DoOnTriggerStay(Collider other) {
    }

    public virtual void DoOnTriggerExit(Collider other) {
    }

    public virtual void DoOnCollisionEnter(Collision other) {
    }

    public virtual void DoOnCollisionStay(Collision other) {
    }

    public virtual void DoOnCollisionExit(Collision other) {
    }

    public virtual void OnExit() {
    }

    #endregion
}

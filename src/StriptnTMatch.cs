/*
 * Carries out the combined special-tile clear that is counted as MatchSpecialAndT and scored from
 * destroySpecialAndT. The clear covers a band three tiles wide along the tile's row and along its
 * column. DoubleSpecialMerge sets the ray start points and awards the item count and combo score,
 * then DoubleSpecialMergeRoutine destroys the tile itself and casts twelve rays. These run left
 * and right along three rows, and up and down along three columns, and every Normal container they
 * hit is queued. The six horizontal lines are emptied together, roughly one container every two
 * frames. The six vertical lines start only after every horizontal line reports done. The per-line
 * bools feed the wait predicates, which set horizontalDone and verticalDone, and those two gate
 * the final reset of the shared isDoubleSpecial and destroying flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StriptnTMatch : DoubleSpecialMatchBase 
{
	/// <summary>
	/// Taken from the tile in the constructor; it supplies the four directional all-hit casts that
	/// fill the twelve queues.
	/// </summary>
	private RayCaster _raycaster;
	
	/// <summary>
	/// One queue per ray. Left and right use T, M and B for the row above, the tile's own row and
	/// the row below, and up and down use L, M and R for the columns. Each queue holds containers
	/// in the order the raycaster returned their hits. Its Unspawn method consumes it from the
	/// front, and the queue is set to null when its line stops early.
	/// </summary>
	Queue<TileContainerBase> _leftContainersT = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _leftContainersM = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _leftContainersB = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _rightContainersT = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _rightContainersM = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _rightContainersB = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _upwardContainersL = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _upwardContainersM = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _upwardContainersR = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _downwardContainersL = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _downwardContainersM = new Queue<TileContainerBase> ();
	Queue<TileContainerBase> _downwardContainersR = new Queue<TileContainerBase> ();



    /// <summary>
    /// The data passed to DoubleSpecialMerge, handed to every ProcessDestroyByContainer call made
    /// during the sweep.
    /// </summary>
    TileStateData _unspawnData;

    /// <summary>
    /// Start points of the eight side rays, all zero until InitExtraPosition fills them. Each is
    /// one tile away from the matching middle point (_leftRayCastPoint and the others), which this
    /// class reads but does not declare.
    /// </summary>
    Vector3 leftRayCastPointT = new Vector3 (0, 0, 0);
    Vector3 leftRayCastPointB = new Vector3 (0, 0, 0);
    Vector3 rightRayCastPointT = new Vector3 (0, 0, 0);
    Vector3 rightRayCastPointB = new Vector3 (0, 0, 0);
    Vector3 upRayCastPointL = new Vector3 (0, 0, 0);
    Vector3 upRayCastPointR = new Vector3 (0, 0, 0);
    Vector3 downRayCastPointL = new Vector3 (0, 0, 0);
    Vector3 downRayCastPointR = new Vector3 (0, 0, 0);

    /// <summary>
    /// Per-line done flags for the horizontal sweep. A flag turns true either when its queue runs
    /// empty or when its line stops at a container that could not be destroyed.
    /// </summary>
    bool leftM = false;
    bool leftT = false;
    bool leftB = false;
    bool rightT = false;
    bool rightM = false;
    bool rightB = false;
    
    /// <summary>
    /// Done flags for the six vertical lines, read together by WaitVerticalToBeDone.
    /// </summary>
    bool upL = false;
    bool upM = false;
    bool upR = false;
    bool downL = false;
    bool downM = false;
    bool downR = false;

    /// <summary>
    /// Predicates polled by ScheduledTaskManager.main.WaitUntil and assigned in DoubleSpecialMerge.
    /// In this class horizontalDone and verticalDone are written only inside WaitHorizontalToBeDone
    /// and WaitVerticalToBeDone, so each becomes true only while its predicate is being polled.
    /// </summary>
    UntilTaskPredicate _waitHorizontalDele;
    UntilTaskPredicate _waitVerticalDele;
    bool horizontalDone = false;
    bool verticalDone = false;

    /// <summary>
    /// Polls WaitDestroyToBeDone; the routine's final flag reset waits on it.
    /// </summary>
    UntilTaskPredicate _waitDestroyDele;

	/// <summary>
	/// Binds this handler to one tile: it keeps the tile, runs Init, then caches the tile's current
	/// container, its raycaster and the EffectLibrary instance used for the sweep effects.
	/// </summary>
	public StriptnTMatch (Tile tile)
	{
		_tile = tile;
		Init ();
		_currentContainer = _tile.GetCurrentContainer();

		_raycaster = _tile.GetRayCaster ();

        effect = EffectLibrary.GetInstance();
	}


	/// <summary>
	/// Entry point for the combined clear. The order of steps matters: InitExtraPosition offsets
	/// the middle ray points, so it follows InitRayPosition. The three predicates are assigned
	/// before the routine registers waits that use them.
	/// </summary>
	public override void DoubleSpecialMerge (TileStateData data)
	{
        // Kept for the Unspawn methods, which run later from scheduled callbacks and cannot
        // receive data as a parameter.
        _unspawnData = data;

        InitRayPosition();

        InitExtraPosition();

        _waitHorizontalDele = WaitHorizontalToBeDone;

        _waitVerticalDele = WaitVerticalToBeDone;

        _waitDestroyDele = WaitDestroyToBeDone;

        // The item count and the combo score are awarded up front, before any container is
        // touched; the score is destroySpecialAndT passed through GetComboScore.
        TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecialAndT);
        int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.destroySpecialAndT);
        TileGameManager.Instance.IncreaseScoreCount(comboScore);

        DoubleSpecialMergeRoutine(data);
	}

    /// <summary>
    /// Builds the side rays of the three-wide band from the middle points and the tile size. Left
    /// and right points move up and down by the tile height, while up and down points move left and
    /// right by the tile width. For example, with a tile size of (1,1) and _leftRayCastPoint at
    /// (-1,0,0), leftRayCastPointT becomes (-1,1,0) and leftRayCastPointB becomes (-1,-1,0). An
    /// _upRayCastPoint of (0,1,0) gives upRayCastPointL (-1,1,0) and upRayCastPointR (1,1,0).
    /// </summary>
    void InitExtraPosition()
    {
        leftRayCastPointT = _leftRayCastPoint + new Vector3 (0, _tile.GetTileSize ().y, 0);
        leftRayCastPointB = _leftRayCastPoint + new Vector3 (0, -_tile.GetTileSize ().y, 0);
        rightRayCastPointT = _rightRayCastPoint + new Vector3 (0, _tile.GetTileSize ().y, 0);
        rightRayCastPointB = _rightRayCastPoint + new Vector3 (0, -_tile.GetTileSize ().y, 0);
        upRayCastPointL = _upRayCastPoint + new Vector3 (-_tile.GetTileSize ().x, 0, 0);
        upRayCastPointR = _upRayCastPoint + new Vector3 (_tile.GetTileSize ().x, 0, 0);
        downRayCastPointL = _downRayCastPoint + new Vector3 (-_tile.GetTileSize ().x, 0, 0);
        downRayCastPointR = _downRayCastPoint + new Vector3 (_tile.GetTileSize ().x, 0, 0);
    }

    /// <summary>
    /// Destroys the tile itself, collects the containers on all twelve rays, starts the horizontal
    /// sweep and schedules the cleanup that runs once both sweeps are done. It returns after the
    /// first step of each horizontal line; the rest of the sweep runs from ScheduledTaskManager
    /// callbacks.
    /// </summary>
    void DoubleSpecialMergeRoutine(TileStateData data)
    {
        // Set for the whole sweep; it is cleared only by the final continuation below, 0.05
        // seconds after both directions report done.
        TileGameManager.Instance.isDoubleSpecial = true;
        
        _tile.destroying = true;
        
        // The score is set before Destruct, so the tile's own destruction is scored as
        // matchNormal, separately from the combo score already awarded.
        data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
        _tile.Destruct (data);

        // Played again in UnspawnHorizontal, once this routine calls it.
        effect.PlayHorizontalEffect (_tile.GetPosition ());

        // Row above, to the left: the ray is 30 units long and filtered by _cLayerMask. Only
        // containers whose type is Normal are added to the process list, have their column marked
        // changed, and are queued. Other container types are not queued, so the sweep neither
        // touches them nor stops at them.
        _leftContainersT.Clear ();
        RaycastHit2D[] allObjectT = _raycaster.CastRayLeftAll (leftRayCastPointT, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectT)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _leftContainersT.Enqueue(tempContainer);
            }
        }

        

        // Tile's own row, to the left, from the unshifted _leftRayCastPoint; same filtering as the
        // row above.
        _leftContainersM.Clear ();
        RaycastHit2D[] allObjectM = _raycaster.CastRayLeftAll (_leftRayCastPoint, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectM)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _leftContainersM.Enqueue(tempContainer);
            }
        }

        // Row below, to the left.
        _leftContainersB.Clear ();
        RaycastHit2D[] allObjectB = _raycaster.CastRayLeftAll (leftRayCastPointB, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectB)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _leftContainersB.Enqueue(tempContainer);
            }
        }

        // Row above, to the right, from rightRayCastPointT.
        _rightContainersT.Clear ();
        RaycastHit2D[] allObjectT1 = _raycaster.CastRayRightAll (rightRayCastPointT, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectT1)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _rightContainersT.Enqueue(tempContainer);
            }
        }

        // Tile's own row, to the right.
        _rightContainersM.Clear ();
        RaycastHit2D[] allObjectM1 = _raycaster.CastRayRightAll (_rightRayCastPoint, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectM1)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _rightContainersM.Enqueue(tempContainer);
            }
        }

        // Row below, to the right.
        _rightContainersB.Clear ();
        RaycastHit2D[] allObjectB1 = _raycaster.CastRayRightAll (rightRayCastPointB, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectB1)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _rightContainersB.Enqueue(tempContainer);
            }
        }

        // Column on the left, upward, from upRayCastPointL.
        _upwardContainersL.Clear ();
        RaycastHit2D[] allObjectL = _raycaster.CastRayUpAll (upRayCastPointL, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectL)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _upwardContainersL.Enqueue(tempContainer);
            }
        }

        // Tile's own column, upward, from the unshifted _upRayCastPoint.
        _upwardContainersM.Clear ();
        RaycastHit2D[] allObjectU = _raycaster.CastRayUpAll (_upRayCastPoint, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectU)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _upwardContainersM.Enqueue(tempContainer);
            }
        }

        // Column on the right, upward.
        _upwardContainersR.Clear ();
        RaycastHit2D[] allObjectR = _raycaster.CastRayUpAll (upRayCastPointR, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectR)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _upwardContainersR.Enqueue(tempContainer);
            }
        }

        // Column on the left, downward, from downRayCastPointL.
        _downwardContainersL.Clear ();
        RaycastHit2D[] allObjectLD = _raycaster.CastRayDownAll (downRayCastPointL, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectLD)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _downwardContainersL.Enqueue(tempContainer);
            }
        }

        // Tile's own column, downward.
        _downwardContainersM.Clear ();
        RaycastHit2D[] allObjectD = _raycaster.CastRayDownAll (_downRayCastPoint, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectD)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _downwardContainersM.Enqueue(tempContainer);
            }
        }

        // Column on the right, downward.
        _downwardContainersR.Clear ();
        RaycastHit2D[] allObjectMD = _raycaster.CastRayDownAll (downRayCastPointR, 30, _cLayerMask);
        foreach (RaycastHit2D obj in allObjectMD)
        {
            TileContainerBase tempContainer = obj.collider.GetComponent<TileContainerBase> ();
            if (tempContainer.containerType == TileContainerTypeEnum.Normal)
            {
                AddContainterToProcessList(tempContainer);
                tempContainer.groundContainer.column.changed = true;
                _downwardContainersR.Enqueue(tempContainer);
            }
        }

        // Starts the six horizontal lines; the vertical lines are started from inside
        // UnspawnHorizontal once all six finish.
        UnspawnHorizontal ();

        // Registered after UnspawnHorizontal has reset horizontalDone to false, so this wait
        // cannot pass before the horizontal sweep completes. The short delay after both directions
        // finish is what finally clears the two shared flags.
        ScheduledTaskManager.main.WaitUntil(_waitDestroyDele).Then (()=>
        {
            ScheduledTaskManager.main.WaitFor(0.05f).Then (()=>
            {
                TileGameManager.Instance.isDoubleSpecial = false;
                _tile.destroying = false;
            });     
        });
    }

    /// <summary>
    /// Clears the tile's own row to the left, one container per step. A container is skipped at
    /// once when it holds nothing, an Item tile, or a tile already destroying or sliding. It is
    /// destroyed with a two-frame pause when ProcessDestroyByContainer accepts it, and the line
    /// stops when that call refuses it. For example, three destroyable containers in a row take
    /// about six frames before the empty-queue branch sets leftM.
    /// </summary>
    void UnspawnLeftM()
    {
        if (_leftContainersM.Count > 0)
        {
            TileContainerBase tempContainer = _leftContainersM.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            // An empty slot with no blockers is skipped within the same call. If blockers are
            // present, the line tries to destroy them like a tile.
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    // Skips recurse straight away with no wait, so a run of empty slots is passed
                    // over in one frame.
                    UnspawnLeftM();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    // The two-frame pause comes before the container leaves the process list and
                    // the next one is taken, which spaces destructions out along the line.
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnLeftM ();
                    });
                } else
                {
                    // Destruction was refused, so the line ends at this container.
                    // KillTilesLeftMLeftover drops the containers in
                    // _currentContainer.leftContainers from tileMerge's pending set, the queue is
                    // emptied and nulled, and leftM is set so that WaitHorizontalToBeDone can
                    // still pass.
                    RemoveContainerFromProcessList (tempContainer);
                    KillTilesLeftMLeftover ();
                    _leftContainersM.Clear ();
                    _leftContainersM = null;
                    leftM = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                // Item tiles, and tiles already in a destroy or slide state, are left alone and do
                // not stop the line.
                RemoveContainerFromProcessList (tempContainer);

                UnspawnLeftM ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                // Same two-frame pacing as for a blocked empty slot.
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnLeftM ();
                });
            } else
            {
                // A tile that refuses destruction ends the line in the same way as refused
                // blockers.
                RemoveContainerFromProcessList (tempContainer);
                KillTilesLeftMLeftover ();
                _leftContainersM.Clear ();
                _leftContainersM = null;
                leftM = true;
            }
        }
        else
        {
            // Reached when the queue was empty from the start, or when the last continuation finds
            // it emptied; either way the line counts as done.
            leftM = true;
        }
    }

    /// <summary>
    /// Same stepping as UnspawnLeftM, applied to the row above, to the left; it ends by setting
    /// leftT.
    /// </summary>
    void UnspawnLeftT()
    {
        if (_leftContainersT.Count > 0)
        {
            TileContainerBase tempContainer = _leftContainersT.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnLeftT();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnLeftT ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the containers cleared from the pending set come from the upper
                    // neighbour's leftContainers, matching the row this ray covers.
                    KillTilesLeftTLeftover ();
                    _leftContainersT.Clear ();
                    _leftContainersT = null;
                    leftT = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnLeftT ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnLeftT ();
                });
            }
            else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesLeftTLeftover ();
                _leftContainersT.Clear ();
                _leftContainersT = null;
                leftT = true;
            }
        }
        else
        {
            leftT = true;
        }
    }

    /// <summary>
    /// Same stepping for the row below, to the left; it ends by setting leftB.
    /// </summary>
    void UnspawnLeftB()
    {
        if (_leftContainersB.Count > 0)
        {
            TileContainerBase tempContainer = _leftContainersB.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnLeftB();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnLeftB ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the lower neighbour's leftContainers are taken out of the pending
                    // set.
                    KillTilesLeftBLeftover ();
                    _leftContainersB.Clear ();
                    _leftContainersB = null;
                    leftB = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnLeftB ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnLeftB ();
                });
            }
            else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesLeftBLeftover ();
                _leftContainersB.Clear ();
                _leftContainersB = null;
                leftB = true;
            }
        }
        else
        {
            leftB = true;
        }
    }

    /// <summary>
    /// Removes from tileMerge.containersToBeProcessed every container in the upper neighbour's
    /// leftContainers that is still there. Only containers present in the set are removed.
    /// </summary>
    protected void KillTilesLeftTLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborUp.leftContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for _currentContainer.leftContainers, the tile's own row to the
    /// left.
    /// </summary>
    protected void KillTilesLeftMLeftover () {
        foreach (TileContainerBase obj in _currentContainer.leftContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the lower neighbour's leftContainers, the row below to the
    /// left.
    /// </summary>
    protected void KillTilesLeftBLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborDown.leftContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }



    /// <summary>
    /// Right-hand counterpart of UnspawnLeftT, covering the row above; it ends by setting rightT.
    /// </summary>
    void UnspawnRightT()
    {
        if (_rightContainersT.Count > 0)
        {
            TileContainerBase tempContainer = _rightContainersT.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnRightT();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnRightT ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the upper neighbour's rightContainers are taken out of the
                    // pending set.
                    KillTilesRightTLeftover ();
                    _rightContainersT.Clear ();
                    _rightContainersT = null;
                    rightT = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnRightT ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnRightT ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesRightTLeftover ();
                _rightContainersT.Clear ();
                _rightContainersT = null;
                rightT = true;
            }
        }
        else
        {
            rightT = true;
        }
    }

    /// <summary>
    /// Right-hand counterpart of UnspawnLeftM, covering the tile's own row; it ends by setting
    /// rightM.
    /// </summary>
    void UnspawnRightM()
    {
        if (_rightContainersM.Count > 0)
        {
            TileContainerBase tempContainer = _rightContainersM.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnRightM();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnRightM ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, _currentContainer.rightContainers are taken out of the pending
                    // set.
                    KillTilesRightMLeftover ();
                    _rightContainersM.Clear ();
                    _rightContainersM = null;
                    rightM = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnRightM ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnRightM ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesRightMLeftover ();
                _rightContainersM.Clear ();
                _rightContainersM = null;
                rightM = true;
            }
        }
        else
        {
            rightM = true;
        }
    }

    /// <summary>
    /// Right-hand counterpart of UnspawnLeftB, covering the row below; it ends by setting rightB.
    /// </summary>
    void UnspawnRightB()
    {
        if (_rightContainersB.Count > 0)
        {
            TileContainerBase tempContainer = _rightContainersB.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnRightB();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnRightB ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the lower neighbour's rightContainers are taken out of the
                    // pending set.
                    KillTilesRightBLeftover ();
                    _rightContainersB.Clear ();
                    _rightContainersB = null;
                    rightB = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnRightB ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnRightB ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesRightBLeftover ();
                _rightContainersB.Clear ();
                _rightContainersB = null;
                rightB = true;
            }
        }
        else
        {
            rightB = true;
        }
    }

    /// <summary>
    /// Clears the pending entries for the tile's own row to the right.
    /// </summary>
    protected void KillTilesRightMLeftover () {
        foreach (TileContainerBase obj in _currentContainer.rightContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the upper neighbour's row to the right.
    /// </summary>
    protected void KillTilesRightTLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborUp.rightContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the lower neighbour's row to the right.
    /// </summary>
    protected void KillTilesRightBLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborDown.rightContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }


    /// <summary>
    /// Vertical counterpart of the row sweeps, covering the column to the left, upward; it ends by
    /// setting upL. It runs only after UnspawnVertical has started, that is, after the horizontal
    /// sweep.
    /// </summary>
    void UnspawnUpL()
    {
        if (_upwardContainersL.Count > 0)
        {
            TileContainerBase tempContainer = _upwardContainersL.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnUpL();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnUpL ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the left neighbour's upwardContainers are taken out of the
                    // pending set.
                    KillTilesUpLLeftover ();
                    _upwardContainersL.Clear ();
                    _upwardContainersL = null;
                    upL = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnUpL ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnUpL ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesUpLLeftover ();
                _upwardContainersL.Clear ();
                _upwardContainersL = null;
                upL = true;
            }
        }
        else
        {
            upL = true;
        }
    }

    /// <summary>
    /// Sweeps the tile's own column upward and ends by setting upM.
    /// </summary>
    void UnspawnUpM()
    {
        if (_upwardContainersM.Count > 0)
        {
            TileContainerBase tempContainer = _upwardContainersM.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnUpM();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnUpM ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, _currentContainer.upwardContainers are taken out of the pending
                    // set.
                    KillTilesUpMLeftover ();
                    _upwardContainersM.Clear ();
                    _upwardContainersM = null;
                    upM = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnUpM ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnUpM ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesUpMLeftover ();
                _upwardContainersM.Clear ();
                _upwardContainersM = null;
                upM = true;
            }
        }
        else
        {
            upM = true;
        }
    }

    /// <summary>
    /// Sweeps the column to the right, upward, and ends by setting upR.
    /// </summary>
    void UnspawnUpR()
    {
        if (_upwardContainersR.Count > 0)
        {
            TileContainerBase tempContainer = _upwardContainersR.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnUpR();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnUpR ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the right neighbour's upwardContainers are taken out of the
                    // pending set.
                    KillTilesUpRLeftover ();
                    _upwardContainersR.Clear ();
                    _upwardContainersR = null;
                    upR = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnUpR ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnUpR ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesUpRLeftover ();
                _upwardContainersR.Clear ();
                _upwardContainersR = null;
                upR = true;
            }
        }
        else
        {
            upR = true;
        }
    }

    /// <summary>
    /// Clears the pending entries for the left neighbour's upward containers.
    /// </summary>
    protected void KillTilesUpLLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborLeft.upwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the tile's own upward containers.
    /// </summary>
    protected void KillTilesUpMLeftover () {
        foreach (TileContainerBase obj in _currentContainer.upwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the right neighbour's upward containers.
    /// </summary>
    protected void KillTilesUpRLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborRight.upwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }


    /// <summary>
    /// Sweeps the column to the left, downward, and ends by setting downL.
    /// </summary>
    void UnspawnDownL()
    {
        if (_downwardContainersL.Count > 0)
        {
            TileContainerBase tempContainer = _downwardContainersL.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnDownL();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnDownL ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the left neighbour's downwardContainers are taken out of the
                    // pending set.
                    KillTilesDownLLeftover ();
                    _downwardContainersL.Clear ();
                    _downwardContainersL = null;
                    downL = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnDownL ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnDownL ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesDownLLeftover ();
                _downwardContainersL.Clear ();
                _downwardContainersL = null;
                downL = true;
            }
        }
        else
        {
            downL = true;
        }
    }

    /// <summary>
    /// Sweeps the tile's own column downward and ends by setting downM.
    /// </summary>
    void UnspawnDownM()
    {
        if (_downwardContainersM.Count > 0)
        {
            TileContainerBase tempContainer = _downwardContainersM.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnDownM();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnDownM ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, _currentContainer.downwardContainers are taken out of the pending
                    // set.
                    KillTilesDownMLeftover ();
                    _downwardContainersM.Clear ();
                    _downwardContainersM = null;
                    downM = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnDownM ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnDownM ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesDownMLeftover ();
                _downwardContainersM.Clear ();
                _downwardContainersM = null;
                downM = true;
            }
        }
        else
        {
            downM = true;
        }
    }

    /// <summary>
    /// Sweeps the column to the right, downward, and ends by setting downR.
    /// </summary>
    void UnspawnDownR()
    {
        if (_downwardContainersR.Count > 0)
        {
            TileContainerBase tempContainer = _downwardContainersR.Dequeue ();
            Tile tempTile = tempContainer.GetCurrentTile ();
            if(tempTile == null)
            {
                List<Blocker> list = tempContainer.GetCurrentBlockers();
                if(list == null || list.Count <=0)
                {
                    RemoveContainerFromProcessList(tempContainer);
                    UnspawnDownR();
                }
                else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
                {
                    ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                    {
                        RemoveContainerFromProcessList(tempContainer);
                        UnspawnDownR ();
                    });
                } else
                {
                    RemoveContainerFromProcessList (tempContainer);
                    // On a stop, the right neighbour's downwardContainers are taken out of the
                    // pending set.
                    KillTilesDownRLeftover ();
                    _downwardContainersR.Clear ();
                    _downwardContainersR = null;
                    downR = true;
                }
            }
            else if (tempTile.tileType == TileTypeEnum.Item || tempTile.currentTile.TestDestroyState () || tempTile.currentTile.TestSlideState ())
            {
                RemoveContainerFromProcessList (tempContainer);

                UnspawnDownR ();
            } else if (ProcessDestroyByContainer (tempContainer, _unspawnData))
            {
                ScheduledTaskManager.main.WaitForFrame(2).Then(() => 
                {
                    RemoveContainerFromProcessList (tempContainer);
                    UnspawnDownR ();
                });
            } else
            {
                RemoveContainerFromProcessList (tempContainer);
                KillTilesDownRLeftover ();
                _downwardContainersR.Clear ();
                _downwardContainersR = null;
                downR = true;
            }
        }
        else
        {
            downR = true;
        }
    }

    /// <summary>
    /// Clears the pending entries for the left neighbour's downward containers.
    /// </summary>
    protected void KillTilesDownLLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborLeft.downwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the tile's own downward containers.
    /// </summary>
    protected void KillTilesDownMLeftover () {
        foreach (TileContainerBase obj in _currentContainer.downwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }
    /// <summary>
    /// Clears the pending entries for the right neighbour's downward containers.
    /// </summary>
    protected void KillTilesDownRLeftover () {
        foreach (TileContainerBase obj in _currentContainer.neighborRight.downwardContainers) {
            if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains (obj)) {
                TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove (obj);
            }
        }
    }

    /// <summary>
    /// Polled each tick by WaitUntil. It passes only when all six horizontal line flags are true,
    /// and at that moment it records horizontalDone for WaitDestroyToBeDone.
    /// </summary>
    bool WaitHorizontalToBeDone(float elapse)
    {
        if (leftT == true && leftM == true && leftB == true && rightT == true && rightM == true && rightB == true)
        {
            horizontalDone = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Vertical counterpart: it passes once all six column flags are true, and at that moment it
    /// records verticalDone.
    /// </summary>
    bool WaitVerticalToBeDone(float elapse)
    {
        if (upL == true && upM == true && upR == true && downL == true && downM == true && downR == true)
        {
            verticalDone = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets horizontalDone, then starts all six horizontal lines. Each call runs until its first
    /// two-frame wait or until its line ends, so the lines then advance side by side.
    /// </summary>
    void UnspawnHorizontal()
    {
        effect.PlayHorizontalEffect (_tile.GetPosition ());
        horizontalDone = false;
        UnspawnLeftT ();
        UnspawnLeftM ();
        UnspawnLeftB ();
        UnspawnRightT ();
        UnspawnRightM ();
        UnspawnRightB ();

        // The vertical sweep starts only after every horizontal line has finished or stopped.
        ScheduledTaskManager.main.WaitUntil(_waitHorizontalDele).Then (()=>
        {
            UnspawnVertical ();
        });
    }

    /// <summary>
    /// Starts the six column lines in the same way the horizontal sweep started its rows.
    /// </summary>
    void UnspawnVertical()
    {
        effect.PlayVerticalEffect (_tile.GetPosition ());
        verticalDone = false;
        UnspawnUpL ();
        UnspawnUpM ();
        UnspawnUpR ();
        UnspawnDownL ();
        UnspawnDownM ();
        UnspawnDownR ();
         
        // The continuation is empty, but the wait is still needed, because polling
        // WaitVerticalToBeDone is the only place verticalDone becomes true. Without it the final
        // cleanup in DoubleSpecialMergeRoutine would never run.
        ScheduledTaskManager.main.WaitUntil(_waitVerticalDele).Then (()=>
        {
        });
    }

    /// <summary>
    /// Gate for the final cleanup: it is true once both sweep directions have recorded completion.
    /// </summary>
    bool WaitDestroyToBeDone(float elapse)
    {
        if (horizontalDone && verticalDone)
        {
            return true;
        }
        return false;
    }
}

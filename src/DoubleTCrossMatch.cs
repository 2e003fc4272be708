/*
 * Clears board containers along twelve diagonal rays around one tile, then lowers global busy
 * flags once every ray's work has finished. DoubleSpecialMerge computes three cast origins (the
 * tile, and one tile height above and below it), resets twelve completion flags, adds score and
 * hands off to DoubleSpecialMergeRoutine. The routine casts four diagonal rays from each origin,
 * filling one queue per ray with distinct Normal containers, and starts twelve independent chains,
 * one Unspawn method per queue. Each chain drains its queue, pausing two frames after every
 * accepted destruction, and sets its own flag when the queue runs out or a destruction is refused.
 * WaitDestroyToBeDone turns true only when all twelve flags are set, after which a short delay
 * clears TileGameManager.isDoubleSpecial and the tile's destroying flag.
 */
using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// Uses members inherited from DoubleSpecialMatchBase without declaring them: _tile,
/// _currentContainer, effect, _cLayerMask, Init, AddContainterToProcessList,
/// RemoveContainerFromProcessList and ProcessDestroyByContainer. All per-merge state lives in
/// instance fields. Calling DoubleSpecialMerge again while chains from an earlier call are still
/// pending resets the flags and replaces the queues those chains read.
/// </summary>
public class DoubleTCrossMatch : DoubleSpecialMatchBase
{
    /// <summary>
    /// Middle cast origin: the tile's world position, re-read by InitCastPoints at the start of
    /// every merge rather than at construction.
    /// </summary>
    private Vector3 _currentPosition;
    /// <summary>
    /// Origins one tile height above and below _currentPosition. Queues with suffix U are filled
    /// from the upper origin and those with suffix D from the lower one.
    /// </summary>
    private Vector3 _upCastPosition;
    private Vector3 _downCastPosition;
    /// <summary>
    /// Taken from the tile once in the constructor and used for all twelve diagonal casts.
    /// </summary>
    private RayCaster _rayCaster;
    /// <summary>
    /// One queue per ray. The prefix names the cast method that filled it, and the suffix U, M or D
    /// names the origin (_upCastPosition, _currentPosition, _downCastPosition). Each is assigned a
    /// new queue by DoubleSpecialMergeRoutine before its chain runs, and is set to null when its
    /// chain stops early.
    /// </summary>
    private Queue<TileContainerBase> _upLeftContainersU = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _upLeftContainersM = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _upLeftContainersD = new Queue<TileContainerBase>();
 
    /// <summary>
    /// Filled by CastRayRightUpAll from the three origins; drained by UnspawnRightUpU,
    /// UnspawnRightUpM and UnspawnRightUpD.
    /// </summary>
    private Queue<TileContainerBase> _upRightContainersU = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _upRightContainersM = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _upRightContainersD = new Queue<TileContainerBase>();
 
    /// <summary>
    /// Filled by CastRayLeftDownAll from the three origins; drained by the three UnspawnLeftDown
    /// methods.
    /// </summary>
    private Queue<TileContainerBase> _downLeftContainersU = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _downLeftContainersM = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _downLeftContainersD = new Queue<TileContainerBase>();
 
    /// <summary>
    /// Filled by CastRayRightDownAll from the three origins; drained by the three UnspawnRightDown
    /// methods.
    /// </summary>
    private Queue<TileContainerBase> _downRightContainersU = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _downRightContainersM = new Queue<TileContainerBase>();
    private Queue<TileContainerBase> _downRightContainersD = new Queue<TileContainerBase>();
    
    /// <summary>
    /// The TileStateData handed to DoubleSpecialMerge. It is kept so every chain can pass it to
    /// ProcessDestroyByContainer in callbacks that run long after the starting call has returned.
    /// </summary>
    private TileStateData _unspawnData;
    
    /// <summary>
    /// Completion flags, one per queue and named after it (leftUpU for _upLeftContainersU, and so
    /// on). A chain sets its flag when its queue is empty or when ProcessDestroyByContainer returns
    /// false. Within this class only DoubleSpecialMerge sets them back to false.
    /// </summary>
    private bool leftUpU = false;
    private bool leftUpM = false;
    private bool leftUpD = false;
    private bool rightUpU = false;
    private bool rightUpM = false;
    private bool rightUpD = false;
    private bool leftDownU = false;
    private bool leftDownM = false;
    private bool leftDownD = false;
    private bool rightDownU = false;
    private bool rightDownM = false;
    private bool rightDownD = false;
    
    /// <summary>
    /// Wraps WaitDestroyToBeDone for ScheduledTaskManager.WaitUntil and is replaced with a new
    /// instance on each merge.
    /// </summary>
    private UntilTaskPredicate _waitDestroyDele;
    /// <summary>
    /// Caches the tile, the tile's container at construction time, its RayCaster and the shared
    /// EffectLibrary. The effect position in the routine comes from this cached container, while
    /// ray origins come from the tile's transform at merge time.
    /// </summary>
    public DoubleTCrossMatch(Tile tile)
    {
        _tile = tile;
        Init();
        // Captured once here; later merges on this instance reuse the same container for the
        // effect position.
        _currentContainer = _tile.GetCurrentContainer();
        _rayCaster = _tile.GetRayCaster();
        effect = EffectLibrary.GetInstance();
    }
    
    /// <summary>
    /// Entry point for one merge. Cast points must be set before the routine casts from them. The
    /// twelve flags must be false before any chain starts, because a chain with an empty queue sets
    /// its flag at once and WaitDestroyToBeDone would otherwise count flags left over from an
    /// earlier merge as done.
    /// </summary>
    public override void DoubleSpecialMerge(TileStateData data)
    {
        InitCastPoints();
        // The chains read this field, not the parameter.
        _unspawnData = data;
        // A fresh predicate bound to this instance's WaitDestroyToBeDone; the routine's WaitUntil
        // polls it.
        _waitDestroyDele = new UntilTaskPredicate(WaitDestroyToBeDone);
        // Each flag becomes true again only when its chain, started at the end of
        // DoubleSpecialMergeRoutine, finishes.
        leftUpU = false;
        leftUpM = false;
        leftUpD = false;
         
        rightUpU = false;
        rightUpM = false;
        rightUpD = false;
 
        leftDownU = false;
        leftDownM = false;
        leftDownD = false;
 
        rightDownU = false;
        rightDownM = false;
        rightDownD = false;
 
        // Item count and combo score are added once per merge, before any ray is cast, so this
        // reward does not depend on how many containers the rays find.
        TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchTwoT);
        // GetComboScore receives the configured destroyTwoT value and returns the amount that is
        // actually added to the score.
        int score = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.destroyTwoT);
        TileGameManager.Instance.IncreaseScoreCount(score);
        
        // Runs synchronously up to the first step of each chain; the rest continues through
        // ScheduledTaskManager callbacks after this method returns.
        DoubleSpecialMergeRoutine(data);
    }
 
    /// <summary>
    /// Collects containers along twelve diagonal rays, starts one destruction chain per ray, and
    /// schedules the release of the busy flags. The casts and each chain's first step run now;
    /// later steps follow two frames apart in scheduled callbacks.
    /// </summary>
    private void DoubleSpecialMergeRoutine(TileStateData data)
    {
        // Both busy flags go up before any cast and stay up until the final delayed callback
        // clears them, covering every frame in which a chain is still pending.
        TileGameManager.Instance.isDoubleSpecial = true;
        _tile.destroying = true;
        
        //left
        _upLeftContainersU = new Queue<TileContainerBase>();
        // All twelve blocks have the same shape: a cast of length 30 on _cLayerMask from one
        // origin in one diagonal. Every hit whose TileContainerBase is Normal and not already in
        // that block's queue is registered, has its column marked, and is enqueued in hit order.
        RaycastHit2D[] upLeftRayResults = _rayCaster.CastRayLeftUpAll(_upCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upLeftRayResults)
        {
            // Expects every collider on _cLayerMask to carry a TileContainerBase.
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            // Non-Normal containers are left out entirely: they are not registered, not marked and
            // not queued. The Contains test removes duplicates only within this queue, so a
            // container reached by two different rays lands in both queues and is handled by both
            // chains.
            if (containerBase.containerType == TileContainerTypeEnum.Normal 
                && !_upLeftContainersU.Contains(containerBase))
            {
                // Registration and the column mark happen for every accepted container at cast
                // time, before any destruction starts. Each registration is undone later, either
                // per container by RemoveContainerFromProcessList or in bulk by ClearLeftUpU and
                // its siblings.
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                // The chain destroys containers in the order they were enqueued here.
                _upLeftContainersU.Enqueue(containerBase);
            }
        }
        
        // A new queue is needed on every merge because a chain that stops early sets its queue
        // field to null.
        _upLeftContainersM = new Queue<TileContainerBase>();
        // Same left-up cast from the tile itself, giving the middle one of three parallel rays.
        RaycastHit2D[] upLeftRayResults2 = _rayCaster.CastRayLeftUpAll(_currentPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upLeftRayResults2)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal 
                && !_upLeftContainersM.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _upLeftContainersM.Enqueue(containerBase);
            }
        }
        
        _upLeftContainersD = new Queue<TileContainerBase>();
        // Lower origin, one tile height below the tile.
        RaycastHit2D[] upLeftRayResults3 = _rayCaster.CastRayLeftUpAll(_downCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upLeftRayResults3)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_upLeftContainersD.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _upLeftContainersD.Enqueue(containerBase);
            }
        }
       
        // Right-up casts from the three origins, with the same filtering as the left-up blocks.
        _upRightContainersU = new Queue<TileContainerBase>();
        RaycastHit2D[] upRightRayResults = _rayCaster.CastRayRightUpAll(_upCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upRightRayResults)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal 
                && !_upRightContainersU.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _upRightContainersU.Enqueue(containerBase);
            }
        }
        
        // Each queue is replaced just before its own cast, so the duplicate test sees only hits
        // from this one ray.
        _upRightContainersM = new Queue<TileContainerBase>();
        RaycastHit2D[] upRightRayResults2 = _rayCaster.CastRayRightUpAll(_currentPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upRightRayResults2)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal 
                && !_upRightContainersM.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _upRightContainersM.Enqueue(containerBase);
            }
        }
        
        _upRightContainersD = new Queue<TileContainerBase>();
        RaycastHit2D[] upRightRayResults3 = _rayCaster.CastRayRightUpAll(_downCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in upRightRayResults3)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal 
                && !_upRightContainersD.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _upRightContainersD.Enqueue(containerBase);
            }
        }
        
        // Left-down casts from the three origins, again one queue per origin.
        _downLeftContainersU = new Queue<TileContainerBase>();
        RaycastHit2D[] downLeftRayResults = _rayCaster.CastRayLeftDownAll(_upCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downLeftRayResults)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downLeftContainersU.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downLeftContainersU.Enqueue(containerBase);
            }
        }
        
        _downLeftContainersM = new Queue<TileContainerBase>();
        RaycastHit2D[] downLeftRayResults2 = _rayCaster.CastRayLeftDownAll(_currentPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downLeftRayResults2)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downLeftContainersM.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downLeftContainersM.Enqueue(containerBase);
            }
        }
        
        _downLeftContainersD = new Queue<TileContainerBase>();
        RaycastHit2D[] downLeftRayResults3 = _rayCaster.CastRayLeftDownAll(_downCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downLeftRayResults3)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downLeftContainersD.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downLeftContainersD.Enqueue(containerBase);
            }
        }
        
        // Right-down casts, the last three of the twelve.
        _downRightContainersU = new Queue<TileContainerBase>();
        RaycastHit2D[] downRightRayResults = _rayCaster.CastRayRightDownAll(_upCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downRightRayResults)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downRightContainersU.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downRightContainersU.Enqueue(containerBase);
            }
        }
        
        _downRightContainersM = new Queue<TileContainerBase>();
        RaycastHit2D[] downRightRayResults2 = _rayCaster.CastRayRightDownAll(_currentPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downRightRayResults2)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downRightContainersM.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downRightContainersM.Enqueue(containerBase);
            }
        }
        
        _downRightContainersD = new Queue<TileContainerBase>();
        RaycastHit2D[] downRightRayResults3 = _rayCaster.CastRayRightDownAll(_downCastPosition, 30f,_cLayerMask);
        foreach (RaycastHit2D hitResult in downRightRayResults3)
        {
            TileContainerBase containerBase = hitResult.collider.GetComponent<TileContainerBase>();
            if (containerBase.containerType == TileContainerTypeEnum.Normal
                && !_downRightContainersD.Contains(containerBase))
            {
                AddContainterToProcessList(containerBase);
                containerBase.groundContainer.column.changed = true;
                _downRightContainersD.Enqueue(containerBase);
            }
        }
 
        // Overwrites data.score with the configured matchNormal value once, after the casts and
        // before the chains start.
        data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
        // The effect plays once, at the container cached in the constructor, whatever number of
        // containers the rays found.
        effect.PlaySpecialDoubleT(_currentContainer.GetPosition());
 
        // Starts the twelve chains in this order. Each call runs synchronously until its first
        // accepted destruction or until it stops. A chain whose queue is empty, or whose
        // containers are all skipped, finishes inside this call; the others continue in
        // interleaved callbacks two frames apart.
        UnspawnLeftUpU();
        UnspawnLeftUpM();
        UnspawnLeftUpD();
        
        UnspawnRightUpU();
        UnspawnRightUpM();
        UnspawnRightUpD();
        
        UnspawnLeftDownU();
        UnspawnLeftDownM();
        UnspawnLeftDownD();
        
        UnspawnRightDownU();
        UnspawnRightDownM();
        UnspawnRightDownD();
        
        // WaitUntil polls WaitDestroyToBeDone, and the Then block runs once all twelve chains have
        // set their flags.
        ScheduledTaskManager.main.WaitUntil(_waitDestroyDele).Then(delegate
        {
            // A further 0.05 wait separates the last chain finishing from the clearing of the busy
            // flags, so code that checks them still sees the effect as active during that gap.
            ScheduledTaskManager.main.WaitFor(0.05f).Then(delegate
            {
                // The only place in this class where the busy flags go back to false.
                TileGameManager.Instance.isDoubleSpecial = false;
                _tile.destroying = false;
            });
        });
    }
 
    /// <summary>
    /// Drains _upLeftContainersU one container per step. A container is skipped (unregistered, with
    /// the next step run at once) when it has neither tile nor blockers, or when its tile is an
    /// Item or already in a destroy or slide state. Otherwise ProcessDestroyByContainer decides the
    /// outcome: true continues two frames later, and false stops the chain and drops the rest of
    /// the queue. The other eleven Unspawn methods follow these steps on their own queue and flag.
    /// </summary>
    private void UnspawnLeftUpU()
    {
        // The normal way a chain ends: the queue has run out, so the completion flag goes up and
        // no further step is scheduled.
        if (_upLeftContainersU.Count > 0)
        {
            // Dequeued before any check, so this chain never retries a container, even when its
            // destruction is refused.
            TileContainerBase containerBase = _upLeftContainersU.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            // With no tile in the container, a destruction is requested only when the container
            // holds blockers.
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                // A null blocker list and an empty one both mean there is nothing to destroy, so
                // the container is skipped.
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    // Passes the shared _unspawnData. A true result means the chain carries on
                    // with the next container.
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        // The next step waits two frames, and the container stays registered until
                        // then. Example: four containers that all accept destruction are destroyed
                        // at frames 0, 2, 4 and 6, counted from the first; the fifth step, at
                        // frame 8, finds the queue empty and sets leftUpU.
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpU();
                        });
                    }
                    else
                    {
                        // A false result stops this chain. The current container is unregistered
                        // individually, and the ones still queued are unregistered in bulk.
                        RemoveContainerFromProcessList(containerBase);
                        // Must run before the queue is emptied, because ClearLeftUpU works from
                        // the queue's remaining entries; emptying first would leave them in
                        // containersToBeProcessed.
                        ClearLeftUpU();
                        _upLeftContainersU.Clear();
                        // Nulled here; the next DoubleSpecialMergeRoutine assigns a new queue
                        // before UnspawnLeftUpU is called again.
                        _upLeftContainersU = null;
                        leftUpU = true;
                    }
                }
                else
                {
                    // Skipping recurses in the same frame, so a run of skippable containers costs
                    // no frames. The call depth grows by one for each skipped container in a row.
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpU();
                }
            }
            else
            {
                // Item tiles, and tiles already in a destroy or slide state, are left alone and
                // the chain moves straight on.
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpU();
                }
                else
                {
                    // Same destroy, wait, continue or stop handling as in the empty-cell branch.
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftUpU();
                        _upLeftContainersU.Clear();
                        _upLeftContainersU = null;
                        // The flag is set on this stop path as well, so WaitDestroyToBeDone does
                        // not wait on a chain that has given up.
                        leftUpU = true;
                    }
                }
            }
        }
        else
        {
            leftUpU = true;
        }
    }  
    
    /// <summary>
    /// Same steps as UnspawnLeftUpU, applied to _upLeftContainersM (the left-up ray from the tile's
    /// own position) and finishing with leftUpM.
    /// </summary>
    private void UnspawnLeftUpM()
    {
        if (_upLeftContainersM.Count > 0)
        {
            TileContainerBase containerBase = _upLeftContainersM.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        // This chain's callbacks and those of the other chains are scheduled from
                        // the same starting frame, so several rays can be destroying containers in
                        // the same frame.
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpM();
                        });
                    }
                    else
                    {
                        // Stopping here leaves the other eleven chains running; only leftUpM is
                        // affected.
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftUpM();
                        _upLeftContainersM.Clear();
                        _upLeftContainersM = null;
                        leftUpM = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpM();
                }
            }
            else
            {
                // TestDestroyState and TestSlideState are called on tile.currentTile, so any
                // non-null tile reaching this check is expected to have a currentTile.
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpM();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftUpM();
                        _upLeftContainersM.Clear();
                        _upLeftContainersM = null;
                        leftUpM = true;
                    }
                }
            }
        }
        else
        {
            leftUpM = true;
        }
    }
    
    /// <summary>
    /// Same steps on _upLeftContainersD, the left-up ray from the lower origin, finishing with
    /// leftUpD.
    /// </summary>
    private void UnspawnLeftUpD()
    {
        if (_upLeftContainersD.Count > 0)
        {
            TileContainerBase containerBase = _upLeftContainersD.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftUpD();
                        _upLeftContainersD.Clear();
                        _upLeftContainersD = null;
                        leftUpD = true;
                    }
                }
                else
                {
                    // A cell with neither tile nor blockers is unregistered and passed over
                    // without any frame wait.
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpD();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftUpD();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftUpD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftUpD();
                        _upLeftContainersD.Clear();
                        _upLeftContainersD = null;
                        leftUpD = true;
                    }
                }
            }
        }
        else
        {
            leftUpD = true;
        }
    }  
    
    //right
    
    private void UnspawnRightUpU()
    {
        // Right-up ray from the upper origin; same steps as UnspawnLeftUpU, finishing with
        // rightUpU.
        if (_upRightContainersU.Count > 0)
        {
            TileContainerBase containerBase = _upRightContainersU.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightUpU();
                        _upRightContainersU.Clear();
                        _upRightContainersU = null;
                        rightUpU = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpU();
                }
            }
            else
            {
                // The tileType test comes first, so Item tiles are skipped without their
                // currentTile state being checked.
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpU();
                }
                else
                {
                    // Every chain passes the same _unspawnData, so all twelve rays share one
                    // TileStateData.
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpU();
                        });
                    }
                    else
                    {
                        // The container that refused is unregistered individually; ClearRightUpU
                        // then handles everything still queued behind it.
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightUpU();
                        _upRightContainersU.Clear();
                        _upRightContainersU = null;
                        rightUpU = true;
                    }
                }
            }
        }
        else
        {
            rightUpU = true;
        }
    } 
    
    /// <summary>
    /// Right-up ray from the tile's own position; same steps, finishing with rightUpM.
    /// </summary>
    private void UnspawnRightUpM()
    {
        if (_upRightContainersM.Count > 0)
        {
            TileContainerBase containerBase = _upRightContainersM.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightUpM();
                        _upRightContainersM.Clear();
                        _upRightContainersM = null;
                        rightUpM = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpM();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    // Skipped containers do not touch the completion flag; only an empty queue or
                    // a refused destruction sets rightUpM.
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpM();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightUpM();
                        _upRightContainersM.Clear();
                        _upRightContainersM = null;
                        rightUpM = true;
                    }
                }
            }
        }
        else
        {
            rightUpM = true;
        }
    }
    
    /// <summary>
    /// Right-up ray from the lower origin; same steps, finishing with rightUpD.
    /// </summary>
    private void UnspawnRightUpD()
    {
        if (_upRightContainersD.Count > 0)
        {
            TileContainerBase containerBase = _upRightContainersD.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        // ClearRightUpD sees only what is still queued, because the refused
                        // container has already been dequeued.
                        ClearRightUpD();
                        _upRightContainersD.Clear();
                        _upRightContainersD = null;
                        rightUpD = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpD();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightUpD();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightUpD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightUpD();
                        _upRightContainersD.Clear();
                        _upRightContainersD = null;
                        rightUpD = true;
                    }
                }
            }
        }
        else
        {
            rightUpD = true;
        }
    }
    
    //lefdown
    
    private void UnspawnLeftDownU()
    {
        // Left-down ray from the upper origin; same steps as UnspawnLeftUpU, finishing with
        // leftDownU.
        if (_downLeftContainersU.Count > 0)
        {
            TileContainerBase containerBase = _downLeftContainersU.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        // The closure captures this call's own containerBase, so the delayed
                        // unregister targets the container just destroyed, not whichever one the
                        // chain dequeues next.
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftDownU();
                        _downLeftContainersU.Clear();
                        _downLeftContainersU = null;
                        leftDownU = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownU();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownU();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftDownU();
                        _downLeftContainersU.Clear();
                        _downLeftContainersU = null;
                        leftDownU = true;
                    }
                }
            }
        }
        else
        {
            leftDownU = true;
        }
    }
    
    /// <summary>
    /// Left-down ray from the tile's own position; same steps, finishing with leftDownM.
    /// </summary>
    private void UnspawnLeftDownM()
    {
        if (_downLeftContainersM.Count > 0)
        {
            TileContainerBase containerBase = _downLeftContainersM.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        // Order here: bulk unregister, empty the queue, drop the reference, then
                        // set leftDownM. The flag therefore rises only once nothing from this
                        // chain remains queued or scheduled.
                        ClearLeftDownM();
                        _downLeftContainersM.Clear();
                        _downLeftContainersM = null;
                        leftDownM = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownM();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownM();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftDownM();
                        _downLeftContainersM.Clear();
                        _downLeftContainersM = null;
                        leftDownM = true;
                    }
                }
            }
        }
        else
        {
            leftDownM = true;
        }
    } 
    
    /// <summary>
    /// Left-down ray from the lower origin; same steps, finishing with leftDownD.
    /// </summary>
    private void UnspawnLeftDownD()
    {
        if (_downLeftContainersD.Count > 0)
        {
            TileContainerBase containerBase = _downLeftContainersD.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftDownD();
                        _downLeftContainersD.Clear();
                        _downLeftContainersD = null;
                        // Setting leftDownD here lets WaitDestroyToBeDone release the busy flags
                        // even though this ray's queue was not fully processed.
                        leftDownD = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownD();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnLeftDownD();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnLeftDownD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearLeftDownD();
                        _downLeftContainersD.Clear();
                        _downLeftContainersD = null;
                        leftDownD = true;
                    }
                }
            }
        }
        else
        {
            leftDownD = true;
        }
    }
    //rightDown
    
    private void UnspawnRightDownU()
    {
        // Right-down ray from the upper origin; same steps as UnspawnLeftUpU, finishing with
        // rightDownU.
        if (_downRightContainersU.Count > 0)
        {
            // The first container dequeued is the first one enqueued from CastRayRightDownAll's
            // results for the upper origin.
            TileContainerBase containerBase = _downRightContainersU.Dequeue();
            Tile tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                List<Blocker> containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownU();
                        _downRightContainersU.Clear();
                        _downRightContainersU = null;
                        rightDownU = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownU();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownU();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownU();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownU();
                        _downRightContainersU.Clear();
                        _downRightContainersU = null;
                        rightDownU = true;
                    }
                }
            }
        }
        else
        {
            rightDownU = true;
        }
    }
    
    /// <summary>
    /// Right-down ray from the tile's own position; same steps, finishing with rightDownM.
    /// </summary>
    private void UnspawnRightDownM()
    {
        if (_downRightContainersM.Count > 0)
        {
            TileContainerBase containerBase = _downRightContainersM.Dequeue();
            var tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                var containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownM();
                        _downRightContainersM.Clear();
                        _downRightContainersM = null;
                        rightDownM = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownM();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownM();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownM();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownM();
                        _downRightContainersM.Clear();
                        _downRightContainersM = null;
                        rightDownM = true;
                    }
                }
            }
        }
        else
        {
            rightDownM = true;
        }
    }
    
    /// <summary>
    /// Right-down ray from the lower origin and the last chain the routine starts. Its first step
    /// runs after the first steps of the other eleven chains, within the same routine call.
    /// </summary>
    private void UnspawnRightDownD()
    {
        if (_downRightContainersD.Count > 0)
        {
            TileContainerBase containerBase = _downRightContainersD.Dequeue();
            var tile = containerBase.GetCurrentTile();
            if (tile == null)
            {
                var containerBlockers = containerBase.GetCurrentBlockers();
                if (containerBlockers != null && containerBlockers.Count > 0)
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownD();
                        _downRightContainersD.Clear();
                        _downRightContainersD = null;
                        rightDownD = true;
                    }
                }
                else
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownD();
                }
            }
            else
            {
                if (tile.tileType == TileTypeEnum.Item || tile.currentTile.TestDestroyState() ||
                    tile.currentTile.TestSlideState())
                {
                    RemoveContainerFromProcessList(containerBase);
                    UnspawnRightDownD();
                }
                else
                {
                    if (ProcessDestroyByContainer(containerBase, _unspawnData))
                    {
                        ScheduledTaskManager.main.WaitForFrame(2).Then(delegate
                        {
                            RemoveContainerFromProcessList(containerBase);
                            UnspawnRightDownD();
                        });
                    }
                    else
                    {
                        RemoveContainerFromProcessList(containerBase);
                        ClearRightDownD();
                        _downRightContainersD.Clear();
                        _downRightContainersD = null;
                        rightDownD = true;
                    }
                }
            }
        }
        else
        {
            // When the ray found no Normal containers, the very first call lands here and sets
            // rightDownD before the routine reaches its WaitUntil.
            rightDownD = true;
        }
    }
    
    /// <summary>
    /// Unregisters the containers still waiting in _upLeftContainersU by removing each one from
    /// tileMerge.containersToBeProcessed, after checking membership. The queue itself is left
    /// untouched; UnspawnLeftUpU empties it and sets it to null right afterwards.
    /// </summary>
    private void ClearLeftUpU()
    {
        // With nothing left in the queue there is nothing to unregister.
        if (_upLeftContainersU.Count > 0)
        {
            foreach (var containers in _upLeftContainersU)
            {
                // Containers that are no longer in the collection are passed over.
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Same bulk unregister for the remaining entries of _upLeftContainersM; it is called only from
    /// UnspawnLeftUpM when that chain stops early.
    /// </summary>
    private void ClearLeftUpM()
    {
        if (_upLeftContainersM.Count > 0)
        {
            foreach (var containers in _upLeftContainersM)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _upLeftContainersD; called only from UnspawnLeftUpD's
    /// stop paths.
    /// </summary>
    private void ClearLeftUpD()
    {
        if (_upLeftContainersD.Count > 0)
        {
            foreach (var containers in _upLeftContainersD)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    }
    
    /// <summary>
    /// Bulk unregister for what remains in _upRightContainersU; called only from UnspawnRightUpU's
    /// stop paths.
    /// </summary>
    private void ClearRightUpU()
    {
        if (_upRightContainersU.Count > 0)
        {
            foreach (var containers in _upRightContainersU)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _upRightContainersM; called only from UnspawnRightUpM's
    /// stop paths.
    /// </summary>
    private void ClearRightUpM()
    {
        if (_upRightContainersM.Count > 0)
        {
            foreach (var containers in _upRightContainersM)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _upRightContainersD; called only from UnspawnRightUpD's
    /// stop paths.
    /// </summary>
    private void ClearRightUpD()
    {
        if (_upRightContainersD.Count > 0)
        {
            foreach (var containers in _upRightContainersD)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downLeftContainersU; called only from
    /// UnspawnLeftDownU's stop paths.
    /// </summary>
    private void ClearLeftDownU()
    {
        if (_downLeftContainersU.Count > 0)
        {
            foreach (var containers in _downLeftContainersU)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downLeftContainersM; called only from
    /// UnspawnLeftDownM's stop paths.
    /// </summary>
    private void ClearLeftDownM()
    {
        if (_downLeftContainersM.Count > 0)
        {
            foreach (var containers in _downLeftContainersM)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downLeftContainersD; called only from
    /// UnspawnLeftDownD's stop paths.
    /// </summary>
    private void ClearLeftDownD()
    {
        if (_downLeftContainersD.Count > 0)
        {
            foreach (var containers in _downLeftContainersD)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downRightContainersU; called only from
    /// UnspawnRightDownU's stop paths.
    /// </summary>
    private void ClearRightDownU()
    {
        if (_downRightContainersU.Count > 0)
        {
            foreach (var containers in _downRightContainersU)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downRightContainersM; called only from
    /// UnspawnRightDownM's stop paths.
    /// </summary>
    private void ClearRightDownM()
    {
        if (_downRightContainersM.Count > 0)
        {
            foreach (var containers in _downRightContainersM)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    } 
    
    /// <summary>
    /// Bulk unregister for what remains in _downRightContainersD; called only from
    /// UnspawnRightDownD's stop paths.
    /// </summary>
    private void ClearRightDownD()
    {
        if (_downRightContainersD.Count > 0)
        {
            foreach (var containers in _downRightContainersD)
            {
                if (TileGameManager.Instance.tileMerge.containersToBeProcessed.Contains(containers))
                {
                    TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(containers);
                }
            }
        }
    }
    
    /// <summary>
    /// Completion predicate polled through _waitDestroyDele. It is true only when all twelve chain
    /// flags are true, so a single chain still between two-frame waits holds back the release of
    /// the busy flags.
    /// </summary>
    private bool WaitDestroyToBeDone(float elapse)
    {
        // Example: if eleven chains have finished and the rightDownD chain is still waiting on a
        // frame delay, this is false. It becomes true on the first poll after UnspawnRightDownD
        // finds its queue empty or stops.
        if (leftUpU == true && leftUpM == true && leftUpD == true
                        && rightUpU == true && rightUpM == true && rightUpD == true
                        && leftDownU == true && leftDownM == true && leftDownD == true
                        && rightDownU == true && rightDownM == true && rightDownD == true)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Computes the three ray origins from the tile's current transform and size. Example: a tile
    /// at (2, 3, 0) with a size y of 1 gives origins (2, 4, 0), (2, 3, 0) and (2, 2, 0), so the
    /// three rays in each direction start one tile height apart.
    /// </summary>
    private void InitCastPoints()
    {
        _currentPosition = _tile.GetTransform().position;
        // Only the y component is offset; x and z stay those of the tile.
        Vector3 upOffset = new Vector3(0f, _tile.GetTileSize().y, 0f);
        Vector3 downOffset = new Vector3(0f, -_tile.GetTileSize().y, 0f);
        _upCastPosition = _currentPosition + upOffset;
        _downCastPosition = _currentPosition + downOffset;
    }
}

/*
 * Runs the combined blast of two T-shaped specials around the owning tile, destroying an inner
 * ring of cells and then, a few frames later, an outer ring. DoubleSpecialMerge scores the move,
 * then ray casts in eight directions collect containers into two queues. The first hit of each ray
 * goes to the inner queue and the second to the outer one; diagonal rays also add two neighbours
 * of their first hit to the outer queue. The inner ring is processed at once and the outer ring
 * after a five-frame delay. A polled predicate waits for both rings, then 0.05 seconds later
 * clears the global double-special flag and the tile's destroying flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DoubleTMatch : DoubleSpecialMatchBase
{
	/// <summary>
	/// Taken from the owning tile in the constructor; every directional cast in the merge routine
	/// goes through it with a range of 30 and the base class layer mask.
	/// </summary>
	private RayCaster _rayCaster;
	/// <summary>
	/// Containers destroyed first, in the order they were queued. Contains checks keep each
	/// container in the queue at most once.
	/// </summary>
	private Queue<TileContainerBase> _innRing = new Queue<TileContainerBase>();
	/// <summary>
	/// Containers destroyed by UnspawnExtRing, which runs five frames after the inner ring has been
	/// processed.
	/// </summary>
	private Queue<TileContainerBase> _extRing = new Queue<TileContainerBase>();
	/// <summary>
	/// Holds the data passed to DoubleSpecialMerge so the delayed outer ring can hand the same
	/// object to ProcessDestroyByContainer as the inner ring did.
	/// </summary>
	private TileStateData _unspawnData;
	/// <summary>
	/// Each flag is set only when its ring's loop has emptied its queue; WaitDestroyToBeDone needs
	/// both to be true.
	/// </summary>
	private bool innRingDone, extRingDone;
	/// <summary>
	/// Kept as a field so the same delegate instance is handed to WaitUntil for this merge.
	/// </summary>
	private UntilTaskPredicate _waitDestroyDele;
	
	/// <summary>
	/// Init and InitRayPosition run before the container, ray caster and effect library are read.
	/// </summary>
	public DoubleTMatch (Tile tile)
	{
		_tile = tile;
		Init ();
		InitRayPosition ();
		_currentContainer = _tile.GetCurrentContainer ();
		_rayCaster = _tile.GetRayCaster ();
		effect = EffectLibrary.GetInstance ();
	}
	
	/// <summary>
	/// Entry point for the double T merge: it records the data, resets the ring flags, scores the
	/// move and starts the routine.
	/// </summary>
	public override void DoubleSpecialMerge (TileStateData data)
	{
		_unspawnData = data;
		
		_waitDestroyDele = new UntilTaskPredicate (WaitDestroyToBeDone);
		
		// Both flags are reset before any work so that true values left over from an earlier merge
		// cannot satisfy the wait predicate straight away.
		innRingDone = false;
		extRingDone = false;
		
		TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchTwoT);
		// The configured destroyTwoT value passes through GetComboScore before it is added, so the
		// points can depend on the current combo.
		int point = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroyTwoT);
		TileGameManager.Instance.IncreaseScoreCount (point);
		DoubleSpecialMergeRoutine (data);
	}
	
	/// <summary>
	/// Gathers the rings, plays the effect, destroys the inner ring and schedules the cleanup; the
	/// outer ring is started from UnspawnInnRing.
	/// </summary>
	private void DoubleSpecialMergeRoutine (TileStateData data)
	{
		// Both flags stay set until the delayed cleanup at the end of this method runs, which is
		// after both rings are done.
		TileGameManager.Instance.isDoubleSpecial = true;
		_tile.destroying = true;
		// The queues are emptied before any cast so that only this merge's containers are
		// processed.
		_innRing.Clear();
		_extRing.Clear();
		
		// Only the first two hits of each ray are used. Example: a ray returning four hits handles
		// index 0 (inner ring) and index 1 (outer ring), then stops at index 2.
		RaycastHit2D[] hits = _rayCaster.CastRayUpAll (_upRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {//innner ring
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					// Only Normal containers are queued. A queued container is also added to the
					// process list and its column is marked changed.
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
				if (i == 1) {//extra ring
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_extRing.Contains (tileContainer)) {
							_extRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
			}
		}
		
		// The down, left and right casts follow the same rule: index 0 goes to the inner queue and
		// index 1 to the outer queue.
		hits = _rayCaster.CastRayDownAll (_downRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_extRing.Contains (tileContainer)) {
							_extRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
			}
		}
		
		hits = _rayCaster.CastRayLeftAll (_leftRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_extRing.Contains (tileContainer)) {
							_extRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
			}
		}
		
		hits = _rayCaster.CastRayRightAll (_rightRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_extRing.Contains (tileContainer)) {
							_extRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
					}
				}
			}
		}
		
		// Diagonal casts also widen the outer ring. The first hit's upper and left neighbours are
		// queued as outer cells next to the inner ring's corner.
		hits = _rayCaster.CastRayLeftUpAll (_leftUpRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
						// These neighbour containers are queued when they are non-null and not
						// already in the outer queue, with no container-type check. Their column
						// is not marked changed.
						if (tileContainer.neighborUp != null && !_extRing.Contains (tileContainer.neighborUp)) {
							_extRing.Enqueue (tileContainer.neighborUp);
							AddContainterToProcessList(tileContainer.neighborUp);
						}
						if (tileContainer.neighborLeft != null && !_extRing.Contains (tileContainer.neighborLeft)) {
							_extRing.Enqueue (tileContainer.neighborLeft);
							AddContainterToProcessList(tileContainer.neighborLeft);
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					// On diagonals the Normal-type test and the duplicate test are combined into
					// one condition; the effect is the same as the nested form used in the
					// straight rays.
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal && !_extRing.Contains (tileContainer)) {
						_extRing.Enqueue (tileContainer);
						AddContainterToProcessList(tileContainer);
						tileContainer.groundContainer.column.changed = true;
					}
				}
			}
		}
		
		// The up-right, down-right and down-left casts mirror up-left, each adding the two
		// neighbours of its first hit that lie on its own sides.
		hits = _rayCaster.CastRayRightUpAll (_rightUpRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
						if (tileContainer.neighborUp != null && !_extRing.Contains (tileContainer.neighborUp)) {
							_extRing.Enqueue (tileContainer.neighborUp);
							AddContainterToProcessList(tileContainer.neighborUp);
						}
						if (tileContainer.neighborRight != null && !_extRing.Contains (tileContainer.neighborRight)) {
							_extRing.Enqueue (tileContainer.neighborRight);
							AddContainterToProcessList(tileContainer.neighborRight);
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal && !_extRing.Contains (tileContainer)) {
						_extRing.Enqueue (tileContainer);
						AddContainterToProcessList(tileContainer);
						tileContainer.groundContainer.column.changed = true;
					}
				}
			}
		}
		
		hits = _rayCaster.CastRayRightDownAll (_rightDownRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
						if (tileContainer.neighborDown != null && !_extRing.Contains (tileContainer.neighborDown)) {
							_extRing.Enqueue (tileContainer.neighborDown);
							AddContainterToProcessList(tileContainer.neighborDown);
						}
						if (tileContainer.neighborRight != null && !_extRing.Contains (tileContainer.neighborRight)) {
							_extRing.Enqueue (tileContainer.neighborRight);
							AddContainterToProcessList(tileContainer.neighborRight);
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal && !_extRing.Contains (tileContainer)) {
						_extRing.Enqueue (tileContainer);
						AddContainterToProcessList(tileContainer);
						tileContainer.groundContainer.column.changed = true;
					}
				}
			}
		}
		
		hits = _rayCaster.CastRayLeftDownAll (_leftDownRayCastPoint, 30, _cLayerMask);
		for (int i = 0; i < hits.Length; ++i) {
			if (hits != null && hits.Length > 0 && hits [i].collider != null) {
				if (i > 1)
					break;
				if (i == 0) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal) {
						if (!_innRing.Contains (tileContainer)) {
							_innRing.Enqueue (tileContainer);
							AddContainterToProcessList(tileContainer);
							tileContainer.groundContainer.column.changed = true;
						}
						if (tileContainer.neighborDown != null && !_extRing.Contains (tileContainer.neighborDown)) {
							_extRing.Enqueue (tileContainer.neighborDown);
							AddContainterToProcessList(tileContainer.neighborDown);
						}
						if (tileContainer.neighborLeft != null && !_extRing.Contains (tileContainer.neighborLeft)) {
							_extRing.Enqueue (tileContainer.neighborLeft);
							AddContainterToProcessList(tileContainer.neighborLeft);
						}
					}
				}
				if (i == 1) {
					TileContainerBase tileContainer = hits [i].collider.GetComponent<TileContainerBase> ();
					if (tileContainer != null && tileContainer.containerType == TileContainerTypeEnum.Normal && !_extRing.Contains (tileContainer)) {
						_extRing.Enqueue (tileContainer);
						AddContainterToProcessList(tileContainer);
						tileContainer.groundContainer.column.changed = true;
					}
				}
			}
		}
		
		// The score is set on the shared data before any container is processed, so every
		// ProcessDestroyByContainer call in both rings receives the matchNormal value.
		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
		effect.PlaySpecialDoubleT (_currentContainer.GetPosition ());
		
		// Starts the inner ring now. The outer ring follows from inside UnspawnInnRing after five
		// frames.
		UnspawnInnRing ();
		// WaitUntil polls WaitDestroyToBeDone. Once both rings are done, a further 0.05 second
		// wait passes before the global and tile flags are cleared and both queues are released.
		ScheduledTaskManager.main.WaitUntil (_waitDestroyDele).Then (delegate() {
			ScheduledTaskManager.main.WaitFor (0.05f).Then (delegate() {
				TileGameManager.Instance.isDoubleSpecial = false;
				_tile.destroying = false;
				_innRing.Clear();
				_innRing = null;
				_extRing.Clear();
				_extRing = null;
			});
		});
	}
	
	/// <summary>
	/// Destroys the owning tile, then drains the inner queue. Each dequeued container is taken off
	/// the process list whether or not anything in it was destroyed.
	/// </summary>
	void UnspawnInnRing ()
	{
		_tile.Destruct();
		while (_innRing.Count > 0) {
			TileContainerBase container = _innRing.Dequeue ();
			Tile tileGO = container.GetCurrentTile ();
			// An empty container is still processed when it holds blockers, so blockers in the
			// ring are hit even with no tile present.
			if (tileGO == null) {
				List<Blocker> blockers = container.GetCurrentBlockers();
				if(blockers == null || blockers.Count <= 0)
				{
					RemoveContainerFromProcessList(container);//there is no tile in a container, there are no blockers, either
					continue;
				}
				ProcessDestroyByContainer (container, _unspawnData);
				RemoveContainerFromProcessList(container);
				continue;
			}
			// Item tiles and tiles already destroying or sliding are skipped, so no tile is
			// destroyed twice.
			if (tileGO.tileType == TileTypeEnum.Item
				|| tileGO.currentTile.TestDestroyState ()
				|| tileGO.currentTile.TestSlideState ()
				) {
				RemoveContainerFromProcessList(container);
				continue;
			}
			ProcessDestroyByContainer (container, _unspawnData);
			RemoveContainerFromProcessList(container);
		}
		// The flag is set before the delay, so the wait predicate still blocks until
		// UnspawnExtRing also finishes.
		innRingDone = true;
		ScheduledTaskManager.main.WaitForFrame (5).Then (delegate() {
			UnspawnExtRing ();
		});
	}
	
	/// <summary>
	/// Drains the outer queue with the same rules as the inner ring: blockers in empty cells are
	/// processed, and item, destroying or sliding tiles are skipped.
	/// </summary>
	void UnspawnExtRing ()
	{
		while (_extRing.Count > 0) {
			TileContainerBase container = _extRing.Dequeue ();
			Tile tileGO = container.GetCurrentTile ();
			if (tileGO == null) {
				List<Blocker> blockers = container.GetCurrentBlockers();
				if(blockers == null || blockers.Count <= 0)
				{
					RemoveContainerFromProcessList(container);
					continue;
				}
				ProcessDestroyByContainer (container, _unspawnData);
				RemoveContainerFromProcessList(container);
				continue;
			}
			if (tileGO.tileType == TileTypeEnum.Item
				|| tileGO.currentTile.TestDestroyState ()
				|| tileGO.currentTile.TestSlideState ()
				) {
				RemoveContainerFromProcessList(container);
				continue;
			}
			ProcessDestroyByContainer (container, _unspawnData);
			RemoveContainerFromProcessList(container);
		}
		extRingDone = true;
	}
	
	/// <summary>
	/// Polled by the scheduled task; it returns true only after both ring loops have completed.
	/// </summary>
	bool WaitDestroyToBeDone (float elapse)
	{
		if (extRingDone && innRingDone)
			return true;
		return false;
	}
}

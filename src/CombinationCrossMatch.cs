/*
 * Destroys tiles along eight rays from the merged tile: left, right, up, down and the four
 * diagonals. The routine destructs the source tile and plays its effects. It then casts each ray
 * 30 units against the container layer, keeps only Normal containers, adds each to the process
 * list, marks its column changed and queues it. Eight independent walkers then drain those queues.
 * Each walker pops a container, destroys what it holds, waits two frames and recurses, setting its
 * direction flag when its queue runs out or a destruction fails. WaitDestroyToBeDone reports done
 * only when all eight flags are set; 0.05 seconds later the busy flags are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinationCrossMatch : DoubleSpecialMatchBase {
	private RayCaster _raycaster;
	private TileStateData _unspawnData;

	/// <summary>
	/// One queue per straight direction, holding that ray's Normal containers in hit order. The
	/// routine rebuilds them on each run, and a walker nulls its own queue when it stops early.
	/// </summary>
	private Queue<TileContainerBase> _leftContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _rightContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _upwardContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _downwardContainers = new Queue<TileContainerBase>();

	/// <summary>
	/// Same as the straight queues, for the four diagonal rays.
	/// </summary>
	private Queue<TileContainerBase> _upLeftContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _upRightContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _downLeftContainers = new Queue<TileContainerBase>();
	private Queue<TileContainerBase> _downRightContainers = new Queue<TileContainerBase>();

	/// <summary>
	/// One completion flag per direction, set by that direction's walker and read together by
	/// WaitDestroyToBeDone.
	/// </summary>
	private bool left = false;
	private bool right = false;
	private bool up = false;
	private bool down = false;
	private bool leftUp = false;
	private bool rightUp = false;
	private bool leftDown = false;
	private bool rightDown = false;

	/// <summary>
	/// Cached predicate handed to WaitUntil so all eight flags are checked on each poll.
	/// </summary>
	private UntilTaskPredicate _waitDestroyDele;

	/// <summary>
	/// Captures the tile's container and ray caster at construction. Effects later play at this
	/// container's position, even if the tile has moved since.
	/// </summary>
	public CombinationCrossMatch (Tile tile)
	{
		this._tile = tile;
		this.Init ();

		this._currentContainer = this._tile.GetCurrentContainer ();
		this._raycaster = this._tile.GetRayCaster ();

		this.effect = EffectLibrary.GetInstance ();
	}

	/// <summary>
	/// Stores data for the walkers, prepares ray start points, resets state, scores the combo and
	/// starts the routine.
	/// </summary>
	public override void DoubleSpecialMerge (TileStateData data)
	{
		this._unspawnData = data;
		// Must run before the routine, whose casts read the per-direction ray start points.
		this.InitRayPosition ();

		this._waitDestroyDele = this.WaitDestroyToBeDone;
		// Resets all eight flags. Without this, a second merge on the same object would see the
		// flags still true from the last run and finish at once.
		left = false;
		right = false;
		up = false;
		down = false;
		leftUp = false;
		rightUp = false;
		leftDown = false;
		rightDown = false;

		// Counts this combination as one item use and adds the configured combo score.
		TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchSpecialAndT);
		int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroySpecialAndT);
		TileGameManager.Instance.IncreaseScoreCount (points);

		this.DoubleSpecialMergeRoutine (data);
	}

	private void DoubleSpecialMergeRoutine (TileStateData data)
	{
		// Both flags stay set until every walker has finished, plus a further 0.05 seconds.
		TileGameManager.Instance.isDoubleSpecial = true;
		this._tile.destroying = true;

		// The score on data is replaced with the normal match score before the source tile is
		// destructed with it.
		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
		this._tile.Destruct (data);
		this.effect.PlaySpecialDoubleT (this._currentContainer.GetPosition());
		this.effect.PlayTileDestroy (this._currentContainer.GetPosition());

		// A fresh queue is needed because a walker that stopped early set its queue to null.
		this._leftContainers = new Queue<TileContainerBase> ();
		// Cast 30 units left. Only Normal containers are taken; each is added to the process list
		// and its column flagged changed. The walker later removes it from the process list
		// whether it destroys or skips it.
		RaycastHit2D[] leftContainerHits = this._raycaster.CastRayLeftAll (this._leftRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in leftContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._leftContainers.Enqueue (containerBase);
			}
		}

		this._rightContainers = new Queue<TileContainerBase> ();
		// Same filtering for the right ray.
		RaycastHit2D[] rightContainerHits = this._raycaster.CastRayRightAll (this._rightRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in rightContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._rightContainers.Enqueue (containerBase);
			}
		}

		this._upwardContainers = new Queue<TileContainerBase> ();
		// Same filtering for the upward ray.
		RaycastHit2D[] upContainerHits = this._raycaster.CastRayUpAll (this._upRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in upContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._upwardContainers.Enqueue (containerBase);
			}
		}

		this._downwardContainers = new Queue<TileContainerBase> ();
		// Same filtering for the downward ray.
		RaycastHit2D[] downContainerHits = this._raycaster.CastRayDownAll (this._downRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in downContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._downwardContainers.Enqueue (containerBase);
			}
		}

		this._upLeftContainers = new Queue<TileContainerBase> ();
		// Same filtering for the up-left diagonal.
		RaycastHit2D[] upLeftContainerHits = this._raycaster.CastRayLeftUpAll (this._leftUpRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in upLeftContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._upLeftContainers.Enqueue (containerBase);
			}
		}

		this._upRightContainers = new Queue<TileContainerBase> ();
		// Same filtering for the up-right diagonal.
		RaycastHit2D[] upRightContainerHits = this._raycaster.CastRayRightUpAll (this._rightUpRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in upRightContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._upRightContainers.Enqueue (containerBase);
			}
		}

		this._downLeftContainers = new Queue<TileContainerBase> ();
		// Same filtering for the down-left diagonal.
		RaycastHit2D[] downLeftContainerHits = this._raycaster.CastRayLeftDownAll (this._leftDownRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in downLeftContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._downLeftContainers.Enqueue (containerBase);
			}
		}

		this._downRightContainers = new Queue<TileContainerBase> ();
		// Same filtering for the down-right diagonal.
		RaycastHit2D[] downRightContainerHits = this._raycaster.CastRayRightDownAll (this._rightDownRayCastPoint, 30f, _cLayerMask);
		foreach (var rh in downRightContainerHits) {
			TileContainerBase containerBase = rh.collider.GetComponent<TileContainerBase> ();
			if (containerBase.containerType == TileContainerTypeEnum.Normal) {
				this.AddContainterToProcessList (containerBase);
				containerBase.groundContainer.column.changed = true;
				this._downRightContainers.Enqueue (containerBase);
			}
		}

		// All eight walkers start in this frame. Each handles its first containers synchronously,
		// then continues on its own two-frame delays, so directions advance in parallel. A
		// direction with no containers sets its flag here and now.
		this.UnspawnUp ();
		this.UnspawnDown ();
		this.UnspawnLeft ();
		this.UnspawnRight ();
		this.UnspawnRightUp ();
		this.UnspawnLeftUp ();
		this.UnspawnRightDown ();
		this.UnspawnLeftDown ();

		// Polls until all eight flags are set, then waits 0.05 seconds more before clearing the
		// busy flags.
		ScheduledTaskManager.main.WaitUntil (_waitDestroyDele).Then (() => {
			ScheduledTaskManager.main.WaitFor(0.05f).Then(()=>{
				TileGameManager.Instance.isDoubleSpecial = false;
				this._tile.destroying = false;
			});
		});
	}

	/// <summary>
	/// Walker for the left queue. An empty container with no blockers, an item tile, or a tile
	/// already destroying or sliding is skipped by immediate recursion in the same frame. Anything
	/// else goes to ProcessDestroyByContainer. On success it waits two frames, then removes the
	/// container from the process list and continues. On failure it stops the whole direction.
	/// Example: for queue [empty, tile, tile], the first is skipped at once, the second is
	/// destroyed now, and the third is handled two frames later.
	/// </summary>
	private void UnspawnLeft ()
	{
		if (this._leftContainers.Count > 0) {
			TileContainerBase container = this._leftContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();

			// No tile here, but blockers may still need destroying through the same container
			// call.
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnLeft ();
					return;
				}

				// Destroys the blockers in a container that holds no tile.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						// The container stays in the process list until its two-frame wait ends,
						// and only then is the next one taken.
						RemoveContainerFromProcessList (container);
						this.UnspawnLeft ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					// The leftover handler runs while the queue still holds the unreached
					// containers; the queue is cleared and nulled only afterwards.
					this.KillTilesLeftLeftover ();
					this._leftContainers.Clear ();
					// Calling UnspawnLeft again before the routine rebuilds the queue would throw
					// on the null queue.
					this._leftContainers = null;
					left = true;
				}
				return;
			}

			// These tiles are left untouched, but their container is still taken out of the
			// process list.
			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnLeft ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnLeft ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesLeftLeftover ();
				this._leftContainers.Clear ();
				this._leftContainers = null;
				left = true;
			}
		} else {
			// Empty queue: the direction is finished.
			left = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the right queue; it ends through KillTilesRightLeftover and
	/// the right flag.
	/// </summary>
	private void UnspawnRight ()
	{
		if (this._rightContainers.Count > 0) {
			TileContainerBase container = this._rightContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnRight ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnRight ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesRightLeftover ();
					this._rightContainers.Clear ();
					this._rightContainers = null;
					right = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnRight ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnRight ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesRightLeftover ();
				this._rightContainers.Clear ();
				this._rightContainers = null;
				right = true;
			}
		} else {
			right = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the upward queue; it ends through KillTilesUpLeftover and
	/// the up flag.
	/// </summary>
	private void UnspawnUp ()
	{
		if (this._upwardContainers.Count > 0) {
			TileContainerBase container = this._upwardContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnUp ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnUp ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesUpLeftover ();
					this._upwardContainers.Clear ();
					this._upwardContainers = null;
					up = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnUp ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnUp ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesUpLeftover ();
				this._upwardContainers.Clear ();
				this._upwardContainers = null;
				up = true;
			}
		} else {
			up = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the downward queue; it ends through KillTilesDownLeftover
	/// and the down flag.
	/// </summary>
	private void UnspawnDown ()
	{
		if (this._downwardContainers.Count > 0) {
			TileContainerBase container = this._downwardContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnDown ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnDown ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesDownLeftover ();
					this._downwardContainers.Clear ();
					this._downwardContainers = null;
					down = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnDown ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnDown ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesDownLeftover ();
				this._downwardContainers.Clear ();
				this._downwardContainers = null;
				down = true;
			}
		} else {
			down = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the up-left queue; it ends through KillTilesLeftUpLeftover
	/// and the leftUp flag.
	/// </summary>
	private void UnspawnLeftUp ()
	{
		if (this._upLeftContainers.Count > 0) {
			TileContainerBase container = this._upLeftContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();

			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnLeftUp ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnLeftUp ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesLeftUpLeftover ();
					this._upLeftContainers.Clear ();
					this._upLeftContainers = null;
					leftUp = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnLeftUp ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnLeftUp ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesLeftUpLeftover ();
				this._upLeftContainers.Clear ();
				this._upLeftContainers = null;
				leftUp = true;
			}
		} else {
			leftUp = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the up-right queue; it ends through KillTilesRighUpLeftover
	/// and the rightUp flag.
	/// </summary>
	private void UnspawnRightUp ()
	{
		if (this._upRightContainers.Count > 0) {
			TileContainerBase container = this._upRightContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnRightUp ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnRightUp ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesRighUpLeftover ();
					this._upRightContainers.Clear ();
					this._upRightContainers = null;
					rightUp = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnRightUp ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnRightUp ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesRighUpLeftover ();
				this._upRightContainers.Clear ();
				this._upRightContainers = null;
				rightUp = true;
			}
		} else {
			rightUp = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the down-left queue; it ends through
	/// KillTilesLeftDownLeftover and the leftDown flag.
	/// </summary>
	private void UnspawnLeftDown ()
	{
		if (this._downLeftContainers.Count > 0) {
			TileContainerBase container = this._downLeftContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();

			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnLeftDown ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnLeftDown ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesLeftDownLeftover ();
					this._downLeftContainers.Clear ();
					this._downLeftContainers = null;
					leftDown = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnLeftDown ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnLeftDown ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesLeftDownLeftover ();
				this._downLeftContainers.Clear ();
				this._downLeftContainers = null;
				leftDown = true;
			}
		} else {
			leftDown = true;
		}
	}

	/// <summary>
	/// Same walker as UnspawnLeft over the down-right queue; it ends through
	/// KillTilesRightDownLeftover and the rightDown flag.
	/// </summary>
	private void UnspawnRightDown ()
	{
		if (this._downRightContainers.Count > 0) {
			TileContainerBase container = this._downRightContainers.Dequeue ();
			Tile t = container.GetCurrentTile ();
			if (t == null) {
				List<Blocker> blockers = container.GetCurrentBlockers ();
				if (blockers == null || blockers.Count == 0) {
					RemoveContainerFromProcessList (container);
					this.UnspawnRightDown ();
					return;
				}

				// Blocker-only container, handled as in UnspawnLeft.
				bool s = this.ProcessDestroyByContainer (container, this._unspawnData);
				if (s) {
					ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
						RemoveContainerFromProcessList (container);
						this.UnspawnRightDown ();
					});
				} else {
					RemoveContainerFromProcessList (container);
					this.KillTilesRightDownLeftover ();
					this._downRightContainers.Clear ();
					this._downRightContainers = null;
					rightDown = true;
				}
				return;
			}

			if (t.tileType == TileTypeEnum.Item || 
				t.currentTile.TestDestroyState () || t.currentTile.TestSlideState ()) {
				RemoveContainerFromProcessList (container);
				this.UnspawnRightDown ();
				return;
			}

			bool successUnspawn = this.ProcessDestroyByContainer (container, this._unspawnData);
			if (successUnspawn) {
				ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
					RemoveContainerFromProcessList (container);
					this.UnspawnRightDown ();
				});
			} else {
				RemoveContainerFromProcessList (container);
				this.KillTilesRightDownLeftover ();
				this._downRightContainers.Clear ();
				this._downRightContainers = null;
				rightDown = true;
			}
		} else {
			rightDown = true;
		}
	}

	/// <summary>
	/// Ignores elapse. It returns true only once all eight walkers have set their flags, whether
	/// they drained their queues or stopped early.
	/// </summary>
	private bool WaitDestroyToBeDone (float elapse)
	{
		if (left && right && up && down && leftUp && rightUp && leftDown && rightDown) {
			return true;
		}
		return false;
	}
}

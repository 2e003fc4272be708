using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stripe swapped with stripe: clears the whole row and the whole column through the tile. Four
/// lanes (left, right, up, down) walk outward one container every 2 frames, like the other
/// combos, and the board is held (isDoubleSpecial and _tile.destroying) until all four are done.
/// </summary>
public class StripeMatch : DoubleSpecialMatchBase
{
	private RayCaster _raycaster;
	private TileStateData _unspawnData;
	private List<Queue<TileContainerBase>> _lanes = new List<Queue<TileContainerBase>>();
	private bool[] _laneDone = new bool[4];
	private UntilTaskPredicate _waitDestroyDele;

	public StripeMatch(Tile tile)
	{
		_tile = tile;
		Init();
		_currentContainer = _tile.GetCurrentContainer();
		_raycaster = _tile.GetRayCaster();
	}

	/// <summary>
	/// The combo is counted and scored once, before any lane runs.
	/// </summary>
	public override void DoubleSpecialMerge(TileStateData data)
	{
		_unspawnData = data;
		InitRayPosition();
		_waitDestroyDele = WaitDestroyToBeDone;

		TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
		int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.destroyTwoSpecial);
		TileGameManager.Instance.IncreaseScoreCount(comboScore);

		DoubleSpecialMergeRoutine(data);
	}

	private void DoubleSpecialMergeRoutine(TileStateData data)
	{
		TileGameManager.Instance.isDoubleSpecial = true;
		_tile.destroying = true;

		// Every lane tile is cleared with the normal match score.
		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
		_tile.Destruct(data);

		effect.PlayHorizontalEffect(_tile.GetPosition());
		effect.PlayVerticalEffect(_tile.GetPosition());

		_lanes.Clear();
		_lanes.Add(GetLane(_raycaster.CastRayLeftAll(_leftRayCastPoint, 30f, _cLayerMask)));
		_lanes.Add(GetLane(_raycaster.CastRayRightAll(_rightRayCastPoint, 30f, _cLayerMask)));
		_lanes.Add(GetLane(_raycaster.CastRayUpAll(_upRayCastPoint, 30f, _cLayerMask)));
		_lanes.Add(GetLane(_raycaster.CastRayDownAll(_downRayCastPoint, 30f, _cLayerMask)));

		for (int i = 0; i < _lanes.Count; i++)
		{
			_laneDone[i] = false;
		}
		for (int i = 0; i < _lanes.Count; i++)
		{
			UnspawnLane(i);
		}

		ScheduledTaskManager.main.WaitUntil(_waitDestroyDele).Then(() =>
		{
			ScheduledTaskManager.main.WaitFor(0.05f).Then(() =>
			{
				TileGameManager.Instance.isDoubleSpecial = false;
				_tile.destroying = false;
			});
		});
	}

	/// <summary>
	/// Only Normal containers are queued, in hit order (nearest first); each joins the process list
	/// and marks its column changed.
	/// </summary>
	private Queue<TileContainerBase> GetLane(RaycastHit2D[] hits)
	{
		Queue<TileContainerBase> lane = new Queue<TileContainerBase>();
		if (hits == null)
		{
			return lane;
		}
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider == null)
			{
				continue;
			}
			TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
			if (container != null && container.containerType == TileContainerTypeEnum.Normal && !lane.Contains(container))
			{
				AddContainterToProcessList(container);
				if (container.groundContainer != null && container.groundContainer.column != null)
				{
					container.groundContainer.column.changed = true;
				}
				lane.Enqueue(container);
			}
		}
		return lane;
	}

	/// <summary>
	/// Same stepping rules as the other combos: empty cells without blockers, items and tiles already
	/// clearing or sliding are passed over at once; a cleared cell waits 2 frames before the next;
	/// a cell the blast cannot hit ends the lane and drops the rest of it from the process list.
	/// </summary>
	private void UnspawnLane(int index)
	{
		Queue<TileContainerBase> lane = _lanes[index];
		if (lane.Count <= 0)
		{
			_laneDone[index] = true;
			return;
		}
		TileContainerBase container = lane.Dequeue();
		Tile t = container.GetCurrentTile();
		if (t == null)
		{
			List<Blocker> blockers = container.GetCurrentBlockers();
			if (blockers == null || blockers.Count <= 0)
			{
				RemoveContainerFromProcessList(container);
				UnspawnLane(index);
				return;
			}
		}
		else if (t.tileType == TileTypeEnum.Item || t.currentTile.TestDestroyState() || t.currentTile.TestSlideState())
		{
			RemoveContainerFromProcessList(container);
			UnspawnLane(index);
			return;
		}

		if (ProcessDestroyByContainer(container, _unspawnData))
		{
			ScheduledTaskManager.main.WaitForFrame(2).Then(() =>
			{
				RemoveContainerFromProcessList(container);
				UnspawnLane(index);
			});
		}
		else
		{
			RemoveContainerFromProcessList(container);
			foreach (TileContainerBase rest in lane)
			{
				RemoveContainerFromProcessList(rest);
			}
			lane.Clear();
			_laneDone[index] = true;
		}
	}

	private bool WaitDestroyToBeDone(float elapse)
	{
		foreach (bool done in _laneDone)
		{
			if (!done)
			{
				return false;
			}
		}
		return true;
	}
}

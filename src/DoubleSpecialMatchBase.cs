using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the combos made by swapping two specials. It keeps the source tile and its container,
/// the ray points just outside the tile's edges and corners, and the shared list of containers
/// still to be processed (TileMerge waits until that list is empty before the columns drop).
/// </summary>
public abstract class DoubleSpecialMatchBase
{
	protected Tile _tile;
	protected TileContainerBase _currentContainer;
	protected EffectLibrary effect;
	protected int _cLayerMask;
	protected int _tLayerMask;

	// Half a tile plus 0.05 out from the centre, so each ray starts in the neighbouring cell.
	protected Vector3 _upRayCastPoint;
	protected Vector3 _downRayCastPoint;
	protected Vector3 _leftRayCastPoint;
	protected Vector3 _rightRayCastPoint;
	protected Vector3 _leftUpRayCastPoint;
	protected Vector3 _rightUpRayCastPoint;
	protected Vector3 _leftDownRayCastPoint;
	protected Vector3 _rightDownRayCastPoint;

	protected Tile tile
	{
		get { return _tile; }
	}

	public virtual void DoubleSpecialMerge(TileStateData data)
	{
	}

	protected void Init()
	{
		_cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
		_tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
		effect = EffectLibrary.GetInstance();
	}

	/// <summary>
	/// Taken from the tile's position when called.
	/// </summary>
	protected void InitRayPosition()
	{
		Vector3 pos = _tile.GetPosition();
		float ex = _tile.GetTileSize().x * 0.5f + 0.05f;
		float ey = _tile.GetTileSize().y * 0.5f + 0.05f;
		_upRayCastPoint = pos + new Vector3(0, ey, 0);
		_downRayCastPoint = pos + new Vector3(0, -ey, 0);
		_leftRayCastPoint = pos + new Vector3(-ex, 0, 0);
		_rightRayCastPoint = pos + new Vector3(ex, 0, 0);
		_leftUpRayCastPoint = pos + new Vector3(-ex, ey, 0);
		_rightUpRayCastPoint = pos + new Vector3(ex, ey, 0);
		_leftDownRayCastPoint = pos + new Vector3(-ex, -ey, 0);
		_rightDownRayCastPoint = pos + new Vector3(ex, -ey, 0);
	}

	protected void AddContainterToProcessList(TileContainerBase container)
	{
		List<TileContainerBase> list = TileGameManager.Instance.tileMerge.containersToBeProcessed;
		if (container != null && !list.Contains(container))
		{
			list.Add(container);
		}
	}

	protected void RemoveContainerFromProcessList(TileContainerBase container)
	{
		TileGameManager.Instance.tileMerge.containersToBeProcessed.Remove(container);
	}

	/// <summary>
	/// Hits what is in the container: a caged tile breaks its cage (as the hammer does), a free tile
	/// is cleared with its own copy of the data, an empty cell's blockers are destroyed. False only
	/// when there is nothing the blast can hit, which ends that lane.
	/// </summary>
	protected bool ProcessDestroyByContainer(TileContainerBase container, TileStateData data)
	{
		if (container == null || container.containerType == TileContainerTypeEnum.Solid)
		{
			return false;
		}
		Tile t = container.GetCurrentTileBesideSpawner();
		if (t != null)
		{
			if (t == _tile || t.currentTile == null || t.tileType == TileTypeEnum.Item || t.currentTile.TestDestroyState())
			{
				return true;
			}
			if (container.isCaged)
			{
				container.OnTileDestroied(t);
				return true;
			}
			TileStateData copy = new TileStateData();
			if (data != null)
			{
				copy.sourceTile = data.sourceTile;
				copy.switchTile = data.switchTile;
				copy.score = data.score;
			}
			t.speciallyDestroied = true;
			t.Destruct(copy);
			return true;
		}
		bool hit = false;
		List<Blocker> blockers = container.GetCurrentBlockers();
		if (blockers != null)
		{
			foreach (Blocker blocker in blockers)
			{
				if (blocker != null && blocker._currentBlocker != null)
				{
					blocker.Destruct();
					hit = true;
				}
			}
		}
		return hit;
	}

	/// <summary>
	/// The KillTiles*Leftover methods drop every container of one direction from the process list
	/// once a lane in that direction has stopped early.
	/// </summary>
	protected void KillTilesUpLeftover()
	{
		RemoveFromProcessList(_currentContainer.upwardContainers);
	}

	protected void KillTilesDownLeftover()
	{
		RemoveFromProcessList(_currentContainer.downwardContainers);
	}

	protected void KillTilesLeftLeftover()
	{
		RemoveFromProcessList(_currentContainer.leftContainers);
	}

	protected void KillTilesRightLeftover()
	{
		RemoveFromProcessList(_currentContainer.rightContainers);
	}

	protected void KillTilesLeftUpLeftover()
	{
		RemoveFromProcessList(_currentContainer.leftUpContainers);
	}

	protected void KillTilesRighUpLeftover()
	{
		RemoveFromProcessList(_currentContainer.rightUpContainers);
	}

	protected void KillTilesLeftDownLeftover()
	{
		RemoveFromProcessList(_currentContainer.leftDownContainers);
	}

	protected void KillTilesRightDownLeftover()
	{
		RemoveFromProcessList(_currentContainer.rightDownContainers);
	}

	private void RemoveFromProcessList(IEnumerable<TileContainerBase> containers)
	{
		if (containers == null)
		{
			return;
		}
		foreach (TileContainerBase container in containers)
		{
			if (container != null)
			{
				RemoveContainerFromProcessList(container);
			}
		}
	}
}

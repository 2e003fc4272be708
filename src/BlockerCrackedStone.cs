/*
 * Fills the owner's container with a stone: the container is marked Filled and as an obstacle, so
 * the spawn walks stop there. The stone breaks when a neighbouring tile is destroyed. Destroy does
 * the scoring and bookkeeping at once. The cell is freed, the column refilled and the object
 * returned to the pool in the owner's next LateUpdate.
 */
using UnityEngine;

public class BlockerCrackedStone : BlockerBase
{
    Task _destroyRoutine;
    float _destroyPause;
    bool _destroyedDone = false;
	public BlockerCrackedStone(Blocker blocker)
	{
		ownerBlocker = blocker;
		_stateMachine = blocker.stateMachine;
        InitBlocker();
	}
	void InitBlocker()
	{
		if (!TileGameManager.Instance.obstacleContainers.Contains(ownerBlocker.currentContainer))
		{
			TileGameManager.Instance.obstacleContainers.Add(ownerBlocker.currentContainer);
		}
        // Starts true so OnLateUpdate stays idle until Destroy clears it.
        _destroyedDone = true;
		ownerBlocker.LateUpdateEvent += OnLateUpdate;
		ownerBlocker.OnTileNeighbourDestroiedEvent += OnTileNeighbourDestroied;
		ownerBlocker.currentContainer.isObstacle = true;
		ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Filled;
		effect = EffectLibrary.GetInstance();
		DressMe();
        InitDurability();
	}
	void DressMe()
	{
		ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.CrackedStone.ToString());
	}
	
	/// <summary>
	/// Any destroyed neighbour breaks the stone, unless the tile is QuickSand, an item converted
	/// it, or the stone was converted this frame.
	/// </summary>
	void OnTileNeighbourDestroied(TileBehaviour destroiedTile)
	{
		if(destroiedTile != null)
		{
		if (destroiedTile.tileType != TileTypeEnum.QuickSand)
		{
			if (!ownerBlocker.newlyConverted)
			{
				if(destroiedTile.destroiedByFive && !destroiedTile.convertedByItem)
				{
					_destroyPause = TileGameManager.Instance.configData.destroyPause;
					Destroy();
				}
				else
                if(!destroiedTile.convertedByItem)
                {
					_destroyPause = TileGameManager.Instance.configData.destroyPause;
                    Destroy();
                }
			}
		}
		}
	}
    public override void InitDurability()
    {
    }
    public override void Hit()
    {
    }
	/// <summary>
	/// Unhooks the neighbour event at once, so further neighbour destructions in the same frame
	/// can't break the stone again; the container itself is freed in OnLateUpdate.
	/// </summary>
	public override void Destroy()
	{
        _destroyPause = TileGameManager.Instance.configData.destroyPause;
		
		ownerBlocker.currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
		ownerBlocker.Mute(true);
        TileGameManager.Instance.obstacleContainers.Remove(ownerBlocker.currentContainer);
        ownerBlocker.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
		tm = ownerBlocker.GetCurrentContainer();
		
		effect.CrackStone(tm.transform.position);
		
		int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
		TileGameManager.Instance.IncreaseScoreCount(comboScore);
		TileGameManager.Instance.IncreaseStoneCount(1);
		tm.OnTileDestroied(null);
		ownerBlocker.currentContainer.groundContainer.column.changed = true;
		_destroyedDone = false;
	}
	
	/// <summary>
	/// Refills while the container is still flagged as an obstacle, then frees the cell; unhooking
	/// and returning the object to the pool come last.
	/// </summary>
	void OnLateUpdate()
    {
        if (!_destroyedDone)
        {
            _destroyedDone = true;
            TriggerToSpawnAll();
			ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Unfilled;
			ownerBlocker.currentContainer.isObstacle = false;
			ownerBlocker.currentContainer.SetJustDestroiedMarkOn(4);
			ownerBlocker.LateUpdateEvent -= OnLateUpdate;
			ObjectPoolManager.Unspawn(ownerBlocker.gameObject);
			
        }
    }
}

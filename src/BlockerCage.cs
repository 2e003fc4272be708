/*
 * Cages the tile in the owner's container, marking the container caged and listing it among the
 * obstacle containers. When a tile in that container is destroyed, unless an item converted it,
 * the cage scores, plays its effect and schedules its own removal. The removal runs in the owner's
 * next LateUpdate: the container is uncaged, the cells below are refilled, the cage unhooks itself
 * and returns to the object pool.
 */
using UnityEngine;

public class BlockerCage : BlockerBase
{
    Task _destroyRoutine;
    float _destroyPause;
    bool _destroyedDone = false;
	
	public BlockerCage(Blocker blocker)
	{
        Init();
		effect = EffectLibrary.GetInstance();
		ownerBlocker = blocker;
		_stateMachine = blocker.stateMachine;
		InitBlocker();
	}
    void InitBlocker()
    {
		// Starts true so OnLateUpdate stays idle until DestroyMe clears it.
		_destroyedDone = true;
		ownerBlocker.OnTileDestriedEvent += OnTileDestroied;
		ownerBlocker.LateUpdateEvent += OnLateUpdate;
		ownerBlocker.currentContainer.isCaged = true;
		if (!TileGameManager.Instance.obstacleContainers.Contains(ownerBlocker.currentContainer))
		{
			TileGameManager.Instance.obstacleContainers.Add(ownerBlocker.currentContainer);
		}
		DressMe();
        InitDurability();
    }

	void DressMe()
	{
		ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.Cage.ToString());
	}
	
	void OnTileDestroied(TileBehaviour destroiedTile)
	{
		// The score appears as a popup when the tile was specially destroyed, and that flag is
		// cleared. Otherwise the score is attached to the tile as extraScore.
		if(destroiedTile != null && !destroiedTile.convertedByItem)
		{
			comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
			TileGameManager.Instance.IncreaseScoreCount(comboScore);
            	if (destroiedTile.speciallyDestroied)
            	{
                	destroiedTile.speciallyDestroied = false;
                	FloatScoreData scoreData = GetScoreData(comboScore.ToString());
                	showScore.Show(scoreData);
            	}
				else
				{
					destroiedTile.extraScore = comboScore;
				}
			
			effect.Cage(ownerBlocker.GetTransform().position);
			DestroyMe();
		}
	}

    public override void Hit()
    {
    }
    public override void InitDurability()
    {
        durability = 1;
    }
	
	public override void Destroy()
	{
		// The destroied flag makes repeated calls score only once.
		if (!destroied)
		{
           
			destroied = true;
			int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
            TileGameManager.Instance.IncreaseScoreCount(comboScore);
            FloatScoreData scoreData = GetScoreData(comboScore.ToString());
            showScore.Show(scoreData);
			DestroyMe();
		}
	}
	void DestroyMe()
    {
		_destroyPause = TileGameManager.Instance.configData.destroyPause;
		_destroyedDone = false;
    }
	
	/// <summary>
	/// Runs once after the frame's updates. It uncages the container, drops it from the obstacle
	/// list and refills the cells below. It then unhooks both events, flags the column as changed,
	/// marks the cell Unfilled if it holds no tile, and finally returns the object to the pool.
	/// </summary>
	void OnLateUpdate()
    {
        if (!_destroyedDone)
        {
            _destroyedDone = true;
			ownerBlocker.currentContainer.isCaged = false;
			TileGameManager.Instance.obstacleContainers.Remove(ownerBlocker.currentContainer);
            CageTriggerToSpawnAll();
            ownerBlocker.OnTileDestriedEvent -= OnTileDestroied;
            ownerBlocker.LateUpdateEvent -= OnLateUpdate;
			ownerBlocker.currentContainer.groundContainer.column.changed = true;
			Tile quickCheckTile = ownerBlocker.currentContainer.GetCurrentTile();
			if(quickCheckTile)
			{
			}
			else
			{
				ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Unfilled;	
			}
            ObjectPoolManager.Unspawn(ownerBlocker.gameObject);
        }
    }
}

using UnityEngine;

// 岩石
/// <summary>
/// Rock: an obstacle whose durability is set on the blocker. Each hit (a qualifying neighbour clear,
/// at most one per frame, or Destroy) takes one point off and counts one stone; at zero it is
/// removed like a cracked stone.
/// </summary>
public class BlockerSpecialStone : BlockerBase
{
    private bool _destroyedDone = true;

    public BlockerSpecialStone(Blocker blocker)
    {
        Init();
        ownerBlocker = blocker;
        _stateMachine = blocker.stateMachine;
        InitBlocker();
    }

    private void InitBlocker()
    {
        if (!TileGameManager.Instance.obstacleContainers.Contains(ownerBlocker.currentContainer))
        {
            TileGameManager.Instance.obstacleContainers.Add(ownerBlocker.currentContainer);
        }
        _destroyedDone = true;
        ownerBlocker.LateUpdateEvent += OnLateUpdate;
        ownerBlocker.OnTileNeighbourDestroiedEvent += OnTileNeighbourDestroied;
        ownerBlocker.currentContainer.isObstacle = true;
        ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Filled;
        effect = EffectLibrary.GetInstance();
        DressMe();
        InitDurability();
    }

    private void DressMe()
    {
        ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.SpecialStone.ToString());
    }

    private void OnTileNeighbourDestroied(TileBehaviour destroiedTile)
    {
        if (destroiedTile != null && destroiedTile.tileType != TileTypeEnum.QuickSand
            && !ownerBlocker.newlyConverted && !destroiedTile.convertedByItem)
        {
            Hit();
        }
    }

    /// <summary>
    /// A durability of 0 or less on the blocker still needs one hit.
    /// </summary>
    public override void InitDurability()
    {
        durability = ownerBlocker.durability > 0 ? ownerBlocker.durability : 1;
    }

    /// <summary>
    /// The newly-converted mark lets several neighbour clears of one match count as one hit.
    /// </summary>
    public override void Hit()
    {
        if (destroied)
        {
            return;
        }
        comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
        TileGameManager.Instance.IncreaseScoreCount(comboScore);
        durability--;
        ownerBlocker.durability = durability;
        TileGameManager.Instance.IncreaseStoneCount(1);
        ownerBlocker.SetNewlyConvert();
        TileContainerBase temp = ownerBlocker.GetCurrentContainer();
        if (temp != null)
        {
            effect.CrackStone(temp.GetPosition());
        }
        if (durability <= 0)
        {
            RemoveMe();
        }
    }

    public override void Destroy()
    {
        if (destroied)
        {
            return;
        }
        FloatScoreData data = GetScoreData(TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType)).ToString());
        showScore.Show(data);
        Hit();
    }

    /// <summary>
    /// Same teardown as the cracked stone: the refill and the container flags wait for LateUpdate.
    /// </summary>
    private void RemoveMe()
    {
        destroied = true;
        ownerBlocker.currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
        ownerBlocker.Mute(true);
        TileGameManager.Instance.obstacleContainers.Remove(ownerBlocker.currentContainer);
        ownerBlocker.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
        tm = ownerBlocker.GetCurrentContainer();
        tm.OnTileDestroied(null);
        ownerBlocker.currentContainer.groundContainer.column.changed = true;
        _destroyedDone = false;
    }

    private void OnLateUpdate()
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

using UnityEngine;

// 石块
/// <summary>
/// Stone: an obstacle that takes two hits. A hit is a qualifying neighbour clear or Destroy. The
/// first hit counts one stone and cracks it into a cracked stone, which takes the second hit and
/// counts the other one.
/// </summary>
public class BlockerStone : BlockerBase
{
    public BlockerStone(Blocker blocker)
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
        ownerBlocker.OnTileNeighbourDestroiedEvent += OnTileNeighbourDestroied;
        ownerBlocker.currentContainer.isObstacle = true;
        ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Filled;
        effect = EffectLibrary.GetInstance();
        DressMe();
        InitDurability();
    }

    private void DressMe()
    {
        ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.Stone.ToString());
    }

    /// <summary>
    /// Same filter as the cracked stone: quicksand neighbours and item conversions do not hit it.
    /// </summary>
    private void OnTileNeighbourDestroied(TileBehaviour destroiedTile)
    {
        if (destroiedTile != null && destroiedTile.tileType != TileTypeEnum.QuickSand
            && !ownerBlocker.newlyConverted && !destroiedTile.convertedByItem)
        {
            comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
            TileGameManager.Instance.IncreaseScoreCount(comboScore);
            DestroyMe();
        }
    }

    public override void InitDurability()
    {
        durability = 2;
    }

    public override void Hit()
    {
    }

    public override void Destroy()
    {
        if (destroied)
        {
            return;
        }
        comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
        TileGameManager.Instance.IncreaseScoreCount(comboScore);
        FloatScoreData data = GetScoreData(comboScore.ToString());
        showScore.Show(data);
        DestroyMe();
    }

    /// <summary>
    /// The newly-converted mark keeps the cracked stone from taking a hit from the same clear.
    /// </summary>
    private void DestroyMe()
    {
        if (destroied)
        {
            return;
        }
        destroied = true;
        durability--;
        ownerBlocker.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
        TileContainerBase temp = ownerBlocker.GetCurrentContainer();
        if (temp != null)
        {
            effect.CrackStone(temp.GetPosition());
        }
        TileGameManager.Instance.IncreaseStoneCount(1);
        ownerBlocker.SetNewlyConvert();
        ownerBlocker.blockerType = BlockerTypeEnum.CrackedStone;
    }
}

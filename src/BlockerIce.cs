using UnityEngine;

// 冰封
/// <summary>
/// Ice under a tile: one hit breaks it. The hit is the clearing of the tile in its container (not
/// while caged), or Destroy from a hammer or a sweep. Each break counts one ice.
/// </summary>
public class BlockerIce : BlockerBase
{
    public BlockerIce(Blocker blocker)
    {
        Init();
        ownerBlocker = blocker;
        _stateMachine = blocker.stateMachine;
        InitBlocker();
    }

    private void InitBlocker()
    {
        ownerBlocker.OnTileDestriedEvent += OnTileDestroied;
        DressMe();
        InitDurability();
        effect = EffectLibrary.GetInstance();
    }

    private void DressMe()
    {
        ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.Ice.ToString());
    }

    /// <summary>
    /// The score rides on the cleared tile as extra score, like heavy ice. A blocker converted from
    /// heavy ice this frame ignores the same clearing.
    /// </summary>
    private void OnTileDestroied(TileBehaviour destroiedTile)
    {
        if (!ownerBlocker.currentContainer.isCaged && destroiedTile != null && !ownerBlocker.newlyConverted)
        {
            comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
            TileGameManager.Instance.IncreaseScoreCount(comboScore);
            destroiedTile.extraScore = comboScore;
            DestroyMe();
        }
    }

    public override void InitDurability()
    {
        durability = 1;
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

    private void DestroyMe()
    {
        if (destroied)
        {
            return;
        }
        destroied = true;
        durability = 0;
        ownerBlocker.OnTileDestriedEvent -= OnTileDestroied;
        TileContainerBase temp = ownerBlocker.GetCurrentContainer();
        if (temp != null)
        {
            effect.CrackIce(temp.GetPosition());
        }
        TileGameManager.Instance.IncreaseIceCount(1);
        ObjectPoolManager.Unspawn(ownerBlocker.gameObject);
    }
}

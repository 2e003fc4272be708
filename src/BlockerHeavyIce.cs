/*
 * Implements a two-hit ice blocker that turns into ordinary ice. It listens to its owner's
 * tile-destroyed event: when a tile there is destroyed and the container is not caged, it adds a
 * combo score, attaches that score to the tile and steps down. Destroy takes the same step but
 * shows a floating score instead. Durability is set to 2 and is lowered only in the first branch
 * of DestroyMe, so unless other code raises it, the first step converts the owner to Ice, raises
 * the ice count and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

// 重型冰封
public class BlockerHeavyIce : BlockerBase
{
    public BlockerHeavyIce(Blocker blocker)
    {
        // Init runs before ownerBlocker and _stateMachine are assigned, so it cannot rely on
        // either of them.
        Init();
        ownerBlocker = blocker;
        _stateMachine = blocker.stateMachine;
        InitBlocker();
    }

    private void InitBlocker()
    {
        ownerBlocker.OnTileDestriedEvent += OnTileDestroied;
        DressMe();
        InitCurrentContainer();
        InitDurability();
        effect = EffectLibrary.GetInstance();
    }
    private void OnTileDestroied(TileBehaviour destroiedTile)
    {
        // A caged container ignores tile destruction entirely, and a null tile gives no score and
        // no step.
        if (!ownerBlocker.currentContainer.isCaged && destroiedTile != null)
        {
            comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
            TileGameManager.Instance.IncreaseScoreCount(comboScore);
            destroiedTile.extraScore = comboScore;
            DestroyMe();
        }
    }

    private void DressMe()
    {
        ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.HeavyIce.ToString());
    }
    private void InitCurrentContainer()
    {
        List<Blocker> list = ownerBlocker.currentContainer.GetCurrentBlockers();
        Tile currentTile = ownerBlocker.currentContainer.GetCurrentTile();
        if (currentTile)
        {
        }
    }
    public override void InitDurability()
    {
        durability = 2;
    }
    public override void Hit()
    {
        Debug.Log("heavy ice is hit.");
    }

    public override void Destroy()
    {
        comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByBlockerType(ownerBlocker.blockerType));
        TileGameManager.Instance.IncreaseScoreCount(comboScore);
        FloatScoreData data = GetScoreData(comboScore.ToString());
        showScore.Show(data);
        DestroyMe();
    }

    public void DestroyMe()
    {
        // Above 2 the ice only cracks and loses one durability; at 2 or below it converts on this
        // call.
        if (durability > 2)
        {
            Debug.Log("?????: " + durability);
            TileContainerBase temp = ownerBlocker.GetCurrentContainer();
            effect.CrackIce(temp.GetPosition());
            ownerBlocker.SetNewlyConvert();
            durability--;
        }
        else
        {
            ownerBlocker.blockerType = BlockerTypeEnum.Ice;
            TileContainerBase temp = ownerBlocker.GetCurrentContainer();
            effect.CrackIce(temp.GetPosition());
            TileGameManager.Instance.IncreaseIceCount(1);
            ownerBlocker.SetNewlyConvert();
            // After the type switch to Ice, unsubscribing stops later tile destructions from
            // reaching this heavy-ice handler.
            ownerBlocker.OnTileDestriedEvent -= OnTileDestroied;
        }
    }
}

/*
 * Removes an item tile that has been collected. OnEnter clears the tile's receiver flag, frees its
 * container, drops the tile from the active tiles and arms the one-time work for the next
 * OnLateUpdate. That update lowers the on-screen item count, triggers a spawn, marks the column
 * changed, adds item counts and the combo score, shows the floating score, and unspawns the tile
 * at once. One frame later, the column re-evaluates drops, a merge post-check runs and, while the
 * enemy has blood left, the item is sent to its animation.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileItemDestroyState : TileBaseState
{

    private bool _spawnTriggered;
    public TileItemDestroyState()
    {

    }
    public override void InitState()
    {

        base.InitState();

        // Uses the same state name as the general destroy state.
        stateName = StateEnum.TileDestroyState;
    }

    public override void OnEnter(object data)
    {
        tile.inItemReciever = false;

        _currentContainer.haveStockTile = false;
        _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();


        CleanUpTargetContainer();

        tile.Mute(true);



        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }



        _spawnTriggered = false;
    }


    public override void OnLateUpdate()
    {
        if (!_spawnTriggered)
        {
            _spawnTriggered = true;

            // Floored at zero so the count does not go negative.
            if (TileGameManager.Instance.currentItemInScreen > 0)
            {
                TileGameManager.Instance.currentItemInScreen--;
            }

            TriggerToSpawn();

            _currentContainer.containerState = TileContainerStateEnum.Unfilled;
            _currentContainer.SetJustDestroiedMarkOn(4);
            _currentContainer.groundContainer.column.changed = true;
            // Snapshot of the item type, used by the kill check below.
            ItemTypeEnum oriItemType = tile.itemType;
            // Deferred by one frame, so the drop evaluation and merge check run after this frame's
            // container changes.
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {

                _currentContainer.groundContainer.column.DropEvaluate();
                TileGameManager.Instance.MergePostCheck();


				if (TileGameManager.Instance.enemyBlood > 0)
				{
					TileGameManager.Instance.SentItemToAnimation(tile.itemType);
				}

            });
            TileGameManager.totalTileDestroyCount++;


            TileGameManager.Instance.IncreaseItemCount(tile.itemType);



            if (TileGameManager.Instance.enemyBlood > 0)
            {

                float damage = ConfigContext.Instance.configFiles.scorePoint.GetAttackScoreByItemType(tile.itemType);

                // Except for Heart, Apple and Carrot, an item whose attack damage takes the
                // enemy's blood to zero or below flags the enemy as dying; with blood 10 and
                // damage 12, 10 - 12 = -2 sets both flags.
                if (oriItemType != ItemTypeEnum.Heart && oriItemType != ItemTypeEnum.Apple && oriItemType != ItemTypeEnum.Carrot && TileGameManager.Instance.enemyBlood - damage <= 0)
                {
                    TileGameManager.Instance.enemyWillDie = true;
                    TileGameManager.Instance.enemyDying = true;
                }
            }
            // The base score comes from the item-type table in config, then passes through the
            // combo calculation.
            int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.GetDestroyScoreByItemType(tile.itemType));
            TileGameManager.Instance.IncreaseScoreCount(comboScore);

            FloatScoreData data = GetScoreData(comboScore.ToString());

            showScore.Show(data);
            UnspawnMe();
        }



    }
    public override void OnExit()
    {

    }

}

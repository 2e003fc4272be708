/*
 * Applies in-game item effects through static handlers, each taking an ItemStateDate whose
 * tileContainerBase is the chosen board cell. Life items add energy and refresh UI labels. The
 * step and resurrection items change ConditionManager and then clear its inUsingItem flag. The
 * hammer, magic sticks and swapping change tiles through TileGameManager and report the use with
 * OnUsedGameItem. The hammer defers its board work by 1.3 seconds and brackets it with a
 * destroyingCount increment and decrement. The static _conditionConfig and _tileElementTypeCount
 * cache data between hammer uses, and Clear drops only the cached config.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemFunction {
    #region Item Function
    private static float swappSpeed = 7f;

    // Life
    public static void FiveMoreLifeFunction(ItemStateDate target) {
        // Adds one energy unit, then asks the UI to refresh the lives label and this item's
        // backpack entry.
        GameManager.Instance().EnergySystem.AddEnergy(1);
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel);
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, ItemType.FiveMoreLife);
    }

    public static void TwityNineMoreLifeFunction(ItemStateDate target) {
        // Adds five energy units, followed by the same two UI refreshes as the handler above.
        GameManager.Instance().EnergySystem.AddEnergy(5);
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel);
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, ItemType.TwityNineMoreLife);
    }

    // Step
    public static void FiveMoreStepsFunction(ItemStateDate target) {
        // Adds five moves to the level condition. The item-in-use flag is cleared only after the
        // moves are added.
        int moreSteps = 5;
        ConditionManager.Instance.AddMovesInCondition(moreSteps);
        ConditionManager.Instance.inUsingItem = false;
    }

    // Hammer
    public static void HammerFunction(ItemStateDate target) {

        // Keeps the cell's x and y but sets z to -1 for the effect.
        Vector3 effectPosition = target.tileContainerBase.GetPosition();
        effectPosition = new Vector3(effectPosition.x, effectPosition.y, -1f);
        EffectLibrary.GetInstance().Hammer(effectPosition);
        // Board changes wait 1.3 seconds so the hammer effect plays first. Everything below runs
        // later inside this callback, which captures target.
        ScheduledTaskManager.main.WaitFor(1.3f).Then(() => {
            ItemUseStatic itemStatic = new ItemUseStatic();
            itemStatic.itemType = ItemType.Hammer;
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);

            TileGameManager.Instance.ResetComboCount();
            TileGameManager.Instance.ResetHintCountDownTime();

            // Marks a destruction in progress until the matching decrement at the end of this
            // callback.
            TileGameManager.Instance.destroyingCount++;

            Tile currentTile = target.tileContainerBase.GetCurrentTile();
            if (currentTile != null) {
                // A caged cell hands destruction to its container. Otherwise the tile is flagged
                // and queued in tilesToBeDestroied, and the Contains check keeps it from being
                // queued twice.
                if (target.tileContainerBase.isCaged) {
                    target.tileContainerBase.OnTileDestroied(currentTile);
                } else {
                    currentTile.speciallyDestroied = true;
                    if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(currentTile)) {
                        TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(currentTile);
                    }
                    TileStateData tileStateData = new TileStateData();
                    tileStateData.score = 0;
                    // Destructs only when TestDestroyState is false.
                    if (!currentTile.currentTile.TestDestroyState()) {
                        if (currentTile.tileType == TileTypeEnum.MatchFive) {
                            // A MatchFive tile is given a random element type before it is
                            // destroyed. The type count is tileElementCount + 1; values below 4
                            // become 7, and the rest are capped at 7. For example,
                            // tileElementCount 4 gives 5, 2 gives 3 and then 7, and 9 gives 10 and
                            // then 7.
                            _conditionConfig = GameObjectUtil.FindObjectByType<ConditionConfig>();
                            if (_conditionConfig != null) {
                                int tileElementTypeMax = 7;
                                int tileElementTypeCountFinal = 0;
                                tileElementTypeCountFinal = _conditionConfig.tileElementCount + 1;

                                if (tileElementTypeCountFinal < 4) {
                                    tileElementTypeCountFinal = tileElementTypeMax;
                                }
                                else {
                                    tileElementTypeCountFinal = ((tileElementTypeMax > tileElementTypeCountFinal) ? tileElementTypeCountFinal : tileElementTypeMax);
                                }

                                _tileElementTypeCount = tileElementTypeCountFinal;

                            }

                            TileElementEnum tileElementTypeRandom = TileElementEnum.None;
                            // The integer Random.Range excludes its upper bound, so a count of 5
                            // yields a value from 1 to 4. When no ConditionConfig is found, the
                            // count cached by an earlier call is used; its initial value is 0.
                            int tileElementTypeRandomInt = UnityEngine.Random.Range(1, _tileElementTypeCount);
                            tileElementTypeRandom = (TileElementEnum)tileElementTypeRandomInt;
                            currentTile.tileElementType = tileElementTypeRandom;
                            currentTile.isDestroiedByHammer = true;
                            tileStateData.sourceTile = currentTile;
                            currentTile.Destruct(tileStateData);
                        } else {
                            // Only these four tile types add the combo score for a normal match.
                            // Other types are destroyed without scoring.
                            if (currentTile.tileType == TileTypeEnum.Normal ||
                                currentTile.tileType == TileTypeEnum.DiscolourTile ||
                                currentTile.tileType == TileTypeEnum.TimeBomb ||
                                currentTile.tileType == TileTypeEnum.TimeBonus) {
                                int score = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.matchNormal);
                                TileGameManager.Instance.IncreaseScoreCount(score);
                            }
                            currentTile.isDestroiedByHammer = true;
                            currentTile.Destruct(tileStateData);
                        }
                    }
                }


            } else {
                // On an empty cell, at most one blocker is destroyed. The first cage, eye or stone
                // blocker takes priority, and an ice blocker is destroyed only when none of those
                // is present.
                List<Blocker> currentBlockers = target.tileContainerBase.GetCurrentBlockers();
                if (currentBlockers != null) {
                    bool hasCageThings = false;
                    foreach (Blocker blocker in currentBlockers) {
                        if (blocker.blockerType == BlockerTypeEnum.Cage ||
                            blocker.blockerType == BlockerTypeEnum.EvilEye ||
                            blocker.blockerType == BlockerTypeEnum.CrackedStone ||
                            blocker.blockerType == BlockerTypeEnum.SpecialStone ||
                            blocker.blockerType == BlockerTypeEnum.Stone) {
                            hasCageThings = true;
                            blocker.isDestroiedByHammer = true;
                            blocker.Destruct();
                            break;
                        }
                    }
                    // destroy normal ice if there is no cage things
                    if (!hasCageThings) {
                        foreach (Blocker blocker in currentBlockers) {
                            if (blocker.blockerType == BlockerTypeEnum.HeavyIce ||
                                blocker.blockerType == BlockerTypeEnum.Ice) {
                                blocker.isDestroiedByHammer = true;
                                blocker.Destruct();
                                break;
                            }
                        }
                    }
                }
            }

            // Runs after either branch: first the move judgement, then the drop check, and finally
            // the destroyingCount decrement.
            TileGameManager.Instance.AfterMoveJudge();
            TileGameManager.Instance.tileMerge.CheckDrop();

            TileGameManager.Instance.destroyingCount--;
        });


    }

    // HorizontalMagicStick
    public static void HorizontalMagicStickFunction(ItemStateDate target) {

        // Magic sticks act on the tile beside a spawner. When there is none, the handler returns
        // with no effect and no notification.
        var tile = target.tileContainerBase.GetCurrentTileBesideSpawner();
        if (tile == null) {
            return;
        }
        tile.convertedByItem = true;

        ItemUseStatic itemStatic = new ItemUseStatic();

        // isHorizatolWhenUseItem chooses horizontal or vertical conversion. Both branches report
        // the HorizontalMagicStick item type.
        if (TileGameManager.Instance.isHorizatolWhenUseItem) {
            tile.ConvertToSpecialHorizon();
            itemStatic.itemType = ItemType.HorizontalMagicStick;
        } else {
            tile.ConvertToSpecialVertical();
            itemStatic.itemType = ItemType.HorizontalMagicStick;
        }

        Vector3 effectPosition = tile.GetPosition();
        EffectLibrary.GetInstance().MagicStick(effectPosition);

        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);

        // After conversion, matching is tested at the chosen container, and a merge happens only
        // when a match is found.
        TileMatchResult result = TileGameManager.Instance.tileMatch.MatchMove(target.tileContainerBase);
        if (result.matchType != TileMatchTypeEnum.NoMatch) {
            TileGameManager.Instance.tileMerge.MergeMatch(result);
        }
    }

    // VerticalMagicStick
    public static void VerticalMagicStickFunction(ItemStateDate target) {

        var tile = target.tileContainerBase.GetCurrentTileBesideSpawner();
        if (tile == null) {
            return;
        }
        tile.convertedByItem = true;

        // Same flow as the horizontal stick, but always converts to a vertical special tile.
        tile.ConvertToSpecialVertical();

        Vector3 effectPosition = tile.GetPosition();
        EffectLibrary.GetInstance().MagicStick(effectPosition);

        ItemUseStatic itemStatic = new ItemUseStatic();
        itemStatic.itemType = ItemType.VerticalMagicStick;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);

        TileMatchResult result = TileGameManager.Instance.tileMatch.MatchMove(target.tileContainerBase);
        if (result.matchType != TileMatchTypeEnum.NoMatch) {
                TileGameManager.Instance.tileMerge.MergeMatch(result);
        }
    }

    // CrossMagicStick
    public static void CrossMagicStickFunction(ItemStateDate target) {

        var tile = target.tileContainerBase.GetCurrentTileBesideSpawner();
        if (tile == null) {
            return;
        }
        tile.convertedByItem = true;

        // Same flow as the other sticks, but converts the tile with ConvertToT.
        tile.ConvertToT();

        Vector3 effectPosition = tile.GetPosition();
        EffectLibrary.GetInstance().MagicStick(effectPosition);

        ItemUseStatic itemStatic = new ItemUseStatic();
        itemStatic.itemType = ItemType.CrossMagicStick;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);

        TileMatchResult result = TileGameManager.Instance.tileMatch.MatchMove(target.tileContainerBase);
        if (result.matchType != TileMatchTypeEnum.NoMatch) {
            TileGameManager.Instance.tileMerge.MergeMatch(result);
        }
    }

    // Swapping
    public static void SwappingItemFunction(ItemStateDate target) {

        // Needs exactly two selected containers, and otherwise does nothing. Both containers are
        // expected to hold a tile, because their tiles are used directly.
        List<TileContainerBase> selectedContainers = TileGameManager.Instance.twoSwappingContainers;
        if (selectedContainers == null || selectedContainers.Count != 2) {
            return;
        }
        Tile ctile01 = selectedContainers[0].GetCurrentTile();
        Tile ctile02 = selectedContainers[1].GetCurrentTile();

        Vector3 currentPositionOfTile01 = ctile01.GetPosition();
        Vector3 currentPositionOfTile02 = ctile02.GetPosition();
        EffectLibrary.GetInstance().SwappingItem(currentPositionOfTile01, currentPositionOfTile02);

        // The transform positions are swapped instantly, after the effect is started between the
        // old positions.
        ctile01.transform.position = currentPositionOfTile02;
        ctile02.transform.position = currentPositionOfTile01;

        ItemUseStatic itemStatic = new ItemUseStatic();
        itemStatic.itemType = ItemType.SwappingItem;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);
        TileGameManager.Instance.ResetComboCount();
        TileGameManager.Instance.MergePostCheck();
        // Passes the SwappingCheckDrop enumerator to a Task with the flag true. The local dropTask
        // is not kept after this method returns.
        Task dropTask = new Task(TileGameManager.Instance.tileMerge.SwappingCheckDrop(), true);
        TileGameManager.Instance.ResetHintCountDownTime();
    }

    /// <summary>
    /// Expects a Hashtable holding Transforms under the keys "tile01" and "tile02". It moves both
    /// transforms by +1 on z, then runs the same post-swap steps as SwappingItemFunction.
    /// </summary>
    private static void OnMoveComplete(object hash) {
        Hashtable parameter = hash as Hashtable;
        Transform t01 = parameter["tile01"] as Transform;
        Transform t02 = parameter["tile02"] as Transform;
        t01.position += new Vector3(0f, 0f, 1f);
        t02.position += new Vector3(0f, 0f, 1f);
        
        ItemUseStatic itemStatic = new ItemUseStatic();
        itemStatic.itemType = ItemType.SwappingItem;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, itemStatic);
        TileGameManager.Instance.ResetComboCount();
        TileGameManager.Instance.MergePostCheck();
        Task dropTask = new Task(TileGameManager.Instance.tileMerge.SwappingCheckDrop(), true);
    }


    /// <summary>
    /// Set by the hammer's MatchFive branch and reset to null by Clear.
    /// </summary>
    private static ConditionConfig _conditionConfig;
    /// <summary>
    /// Element type count from the last successful config lookup. It starts at 0 and is not reset
    /// by Clear.
    /// </summary>
    private static int _tileElementTypeCount = 0;

    // EnergyBallFiveDestroyer
    public static void EnergyBallFiveDestroyerFunction(ItemStateDate target) {
        // Copies the active tiles and keeps only Normal ones. The i-- after RemoveAt rechecks the
        // slot the next element shifts into, so in [Normal, Bomb, Bomb, Normal] both Bombs are
        // removed. One random survivor becomes a five tile, which needs at least one Normal tile.
        List<Tile> activeTilesCopy = new List<Tile>();
        activeTilesCopy = new List<Tile>(TileGameManager.Instance.activeTiles);
        for (int i = 0; i < activeTilesCopy.Count; i++) {
            if (activeTilesCopy[i].tileType != TileTypeEnum.Normal) {
                activeTilesCopy.RemoveAt(i);
                i--;
                continue;
            }
        }
        int indexTile = UnityEngine.Random.Range(0, activeTilesCopy.Count);
        activeTilesCopy[indexTile].convertedByItem = true;
        activeTilesCopy[indexTile].ConvertToFive();
    }

    // RandomDestroyer
    public static void RandomDestroyerFunction(ItemStateDate target) {
        List<Tile> activeTilesCopy = new List<Tile>();
        activeTilesCopy = new List<Tile>(TileGameManager.Instance.activeTiles);
        for (int i = 0; i < activeTilesCopy.Count; i++) {
            if (activeTilesCopy[i].tileType != TileTypeEnum.Normal) {
                activeTilesCopy.RemoveAt(i);
                i--;
                continue;
            }
        }

        // The tile turned into a T is removed from the pool, so the second conversion lands on a
        // different tile; this needs at least two Normal tiles. Range(0, 2) chooses index 0 or 1,
        // so the second tile becomes horizontal or vertical.
        int indexTileT = UnityEngine.Random.Range(0, activeTilesCopy.Count);
        TileConvertByEnum(activeTilesCopy[indexTileT], TileTypeEnum.MatchT);
        activeTilesCopy.RemoveAt(indexTileT);

        List<TileTypeEnum> specialTileTypes = new List<TileTypeEnum>();
        specialTileTypes.Add(TileTypeEnum.SpecialHorizon);
        specialTileTypes.Add(TileTypeEnum.SpecialVertical);

        int indexTileSpecialType = UnityEngine.Random.Range(0, specialTileTypes.Count);
        int indexTileSpecial = UnityEngine.Random.Range(0, activeTilesCopy.Count);
        TileConvertByEnum(activeTilesCopy[indexTileSpecial], specialTileTypes[indexTileSpecialType]);
    }

    /// <summary>
    /// Always sets convertedByItem. Enum values other than these three only set the flag.
    /// </summary>
    private static void TileConvertByEnum(Tile _tile, TileTypeEnum _enum) {
        _tile.convertedByItem = true;
        if (_enum == TileTypeEnum.MatchT) {
            _tile.ConvertToT();
        } else if (_enum == TileTypeEnum.SpecialHorizon) {
            _tile.ConvertToSpecialHorizon();
        } else if (_enum == TileTypeEnum.SpecialVertical) {
            _tile.ConvertToSpecialVertical();
        }
    }

    // RaiseTenPerDestroyer
    public static void RaiseTenPerDestroyerFunction(ItemStateDate target) {
        ConditionManager.Instance.RaiseScoreInCondition();
    }

    // ResurrectionInGame
    public static void ResurrectionInGameFunction(ItemStateDate target) {
        // Sends "Resurrection" to the Hamster channel and adds blood to the condition, then clears
        // the item-in-use flag.
        NotifyUtil.SendNotifyToHamster("Resurrection", null);
        ConditionManager.Instance.AddBloodInCondition();
        ConditionManager.Instance.inUsingItem = false;
    }

    /// <summary>
    /// Resets only the cached config, so a later hammer that finds no config reuses the last
    /// element count.
    /// </summary>
    public static void Clear () {
        _conditionConfig = null;
    }

    #endregion Item Function
}

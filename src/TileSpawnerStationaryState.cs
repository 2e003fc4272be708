/*
 * Turns a tile into a spawner that refills the column below it. InitState collects the spawner's
 * own container and its upward containers and works out how many element colours are in play. It
 * subscribes OnSpawnTileDestroy to destroy events from this tile and from the tiles held in the
 * Normal containers below. Each such event runs one pass of SpawnTileRoutine, which claims the
 * first free unfilled container and fills it with a configured item or a random coloured tile
 * taken from the object pool. OnExit removes the subscriptions made on this tile, the drop-check
 * event and the ground container.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

[Serializable]
public class TileSpawnerStationaryState : TileBaseState
{
    private TileStateData _data;

    private TileContainerBase _containerBelow;

    private TileContainerBase _ground;

    private Task _delaySpawnRoutine;

    private Vector3 _centerDownRayCastPoint;
    private Vector3 _centerDownOffset;

    private float _spawnPause;
    /// <summary>
    /// Exclusive upper bound for Random.Range in the Auto mode of SpawnRandomTile; InitSpawner sets
    /// it to a value from 4 to 7.
    /// </summary>
    private int _tileElementTypeCount;

    private List<TileContainerBase> _containersUpwards; //current container & container blow it.

    private float _first;
    private float _last;

    private Task _spawnItemRoutine;
    private Task _spawnRoutine;
    private Task _spawnRandomItem;

    #region 状态

    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.TileSpawnerStationaryState;
        // The spawner's own container starts Unfilled so the first spawn pass can claim it.
        _currentContainer.containerState = TileContainerStateEnum.Unfilled;

        _first = ConditionConfig.Instance.firstProbablityKey;
        _last = ConditionConfig.Instance.lastProbablityKey;

        // _containersUpwards is built before the destroy subscriptions below, so SpawnTileRoutine
        // never runs with it unset.
        InitRayPosition();
        InitSpawner();
        InitContainersUpwards();
        tile.OnContainerTileDestroyEvent += OnSpawnTileDestroy;
        TileGameManager.Instance.OnDropCheckEvent += OnDropCheck;
    }

    public override void OnEnter(object data)
    {
        _spawnPause = TileGameManager.Instance.configData.spawnPause;
    }

    #endregion





    #region container method

    private void OnGroundStillChanged(TileContainerBase ground)
    {
        foreach (var c in _containersUpwards)
        {
        }
    }

    /// <summary> get current containers to be spawn </summary>
    private void InitContainersUpwards()
    {
        // The spawner's own container goes first, so SpawnTileRoutine fills it before any
        // container above it; upward containers keep their order, and duplicates are dropped.
        _containersUpwards = new List<TileContainerBase>();
        _containersUpwards.Add(_currentContainer);

        foreach (var container in _currentContainer.upwardContainers)
        {
            if (!_containersUpwards.Contains(container))
            {
                _containersUpwards.Add(container);
            }
        }
    }

    #endregion


    #region 生成

    private void SpawnTileRoutine()
    {
        // If no container qualifies, nothing is spawned on this pass.
        var pos = Vector3.zero;
        var found = false;
        // Takes the first container that is Unfilled and has no tile beside the spawner. It is
        // marked Filled at once, so the next pass moves on to the following container instead of
        // spawning into the same spot twice.
        foreach (var container in _containersUpwards)
        {
            if (container.containerState != TileContainerStateEnum.Unfilled)
                continue;
            if (container.GetCurrentTileBesideSpawner() != null)
                continue;

            pos = container.GetPosition();
            container.containerState = TileContainerStateEnum.Filled;
            found = true;
            break;
        }

        if (!found)
            return;

        #region 道具计数

        TileStateData stateData = new TileStateData();
        stateData.targetPosition = pos;

        // Items are considered only while fewer than DropItemCount have been handed out. Below
        // itemCountBase items on screen, the drop waits for canDropItem. At or above the base, a
        // drop needs fewer than itemCountMax items on screen and at least itemDropBySteps steps.
        // Example: with base 2, max 4, steps 5 and 3 items shown, stepsCount 5 drops an item,
        // while stepsCount 4 spawns a plain tile.
        if (ConditionConfig.Instance.ItemIndex < ConditionConfig.Instance.DropItemCount)
        {
            if (TileGameManager.Instance.currentItemInScreen < ConditionConfig.Instance.itemCountBase)
            {
                // Raised even when canDropItem is false, and stays set until an item drop here
                // clears it.
                TileGameManager.Instance.readyToDropItem = true;
                if (TileGameManager.Instance.canDropItem)
                {
                    ConditionConfig.Instance.ItemSpawn();

                    TileGameManager.Instance.canDropItem = false;
                    TileGameManager.Instance.readyToDropItem = false;
                    stateData.itemType = ConditionConfig.Instance.CurrentDropItem[0];
                    if (stateData.itemType != ItemTypeEnum.None)
                    {
                        SpawnItemByTypeEnum(stateData);
                        TileGameManager.Instance.currentItemInScreen++;
                        TileGameManager.Instance.stepsCount = 0;
                        // Only a drawn item ends the pass; None falls through to a plain tile.
                        return;
                    }
                }
            }
            else
            {
                if (TileGameManager.Instance.currentItemInScreen < ConditionConfig.Instance.itemCountMax
                    && TileGameManager.Instance.stepsCount >= ConditionConfig.Instance.itemDropBySteps)
                {
                    ConditionConfig.Instance.ItemSpawn();

                    stateData.itemType = ConditionConfig.Instance.CurrentDropItem[0];
                    if (stateData.itemType != ItemTypeEnum.None)
                    {
                        SpawnItemByTypeEnum(stateData);
                        TileGameManager.Instance.currentItemInScreen++;
                        TileGameManager.Instance.stepsCount = 0;
                        return;
                    }
                }
            }
        }

        SpawnRandomTile(stateData);

        if (tile.moveInfo.Count > 0)
        {
        }

        #endregion
    }

    public void SpawnItemByTypeEnum(TileStateData data)
    {
        var position = data.targetPosition;
        Transform prefab = AssetLibrary.Instance.GetItemPrefab();
        GameObject tileObject =
            ObjectPoolManager.Spawn(prefab, position, Quaternion.identity);
        SpawnItem(tileObject, data);
    }

    private void SpawnItem(GameObject obj, TileStateData data)
    {
        var spawnedTile = obj.GetComponent<Tile>();
        // Pooled objects can come back already initialized, so InitTile runs only once. The flags
        // below are reset so a reused object carries no marks from an earlier use.
        if (!spawnedTile.initialized)
        {
            spawnedTile.InitTile();
        }

        spawnedTile.newlySpawned = true;

        spawnedTile.newlyConverted = false;
        spawnedTile.doubleSpecialType = DoubleSpecialEnum.None;
        spawnedTile.matchResult.matchType = TileMatchType.NoMatch;

        spawnedTile.speciallyDestroied = false;
        spawnedTile.destroiedByFive = false;
        spawnedTile.manuallyMerged = false;
        spawnedTile.convertedByItem = false;
        spawnedTile.isDestroiedByHammer = false;

        spawnedTile.isBookedForConvert = false;
        spawnedTile.isBookedForSlide = false;
        spawnedTile.isBlocked = false;
        spawnedTile.extraScore = 0;

        spawnedTile.Mute(false);

        // The int overload of Random.Range excludes its upper bound, so names run from Item_0 to
        // Item_999 and can repeat.
        spawnedTile.name = "Item_" + Random.Range(0, 1000);
        spawnedTile.GetTransform().parent = TileGameManager.Instance.tileGroupTransform;
        TileGameManager.Instance.activeTiles.Add(spawnedTile);
        spawnedTile.SetInitSpawn(TileTypeEnum.Item, TileElementEnum.None, data.itemType);

        // SetInitSpawn fixes the type, element and item before the tile enters its stationary
        // state.
        spawnedTile.GoStationaryState();
    }


    public void SpawnRandomTile(TileStateData data)
    {
        TileElementEnum tileElementType = TileElementEnum.None;
        if (ConditionConfig.Instance.spawnProbablityMethod == TileSpawnMethodEnum.Auto)
        {
            // The int overload excludes the maximum, so this yields 1 to _tileElementTypeCount - 1
            // and skips element 0. Example: a tileElementCount of 5 gives a bound of 6 and
            // elements 1 to 5; a count of 2 falls below the minimum, so the bound becomes 7 and
            // elements 1 to 6.
            var index = Random.Range(1, _tileElementTypeCount); // maxInclusive = MAX-1
            tileElementType = (TileElementEnum)index;
        }
        else
        {
            // Manual mode walks the sorted probabilities as a running sum and picks the first key
            // whose sum passes the draw. Example: weights 0.5, 0.3 and 0.2 with a draw of 0.65
            // give sums of 0.5 and then 0.8, so the second key wins. If the sum never exceeds the
            // draw, the element stays None.
            var probKey = Random.Range(0f, 1f);
            var probSum = 0F;

            foreach (var kvp in ConditionConfig.Instance.sortedElementProbablityDic)
            {
                probSum += kvp.Value;
                if (probKey < probSum)
                {
                    tileElementType = kvp.Key;
                    break;
                }
            }
        }

        var tileType = ConditionConfig.Instance.GetSpawnTileByTileColor(tileElementType);
        // Once the game is over, TimeBonus tiles are replaced with Normal ones.
        if (ConditionManager.Instance.isGameOver && tileType == TileTypeEnum.TimeBonus)
        {
            tileType = TileTypeEnum.Normal;
        }

        var position = data.targetPosition;

        Transform prefab = AssetLibrary.Instance.GetTilePrefab(tileType);
        GameObject tileObject =
            ObjectPoolManager.Spawn(prefab, position, Quaternion.identity);
        SpawnRoutine(tileObject, tileType, tileElementType, data);
    }

    private void SpawnRoutine(GameObject obj, TileTypeEnum tileType, TileElementEnum tileElementType, TileStateData data)
    {
        var spawnedTile = obj.GetComponent<Tile>();
        if (!spawnedTile.initialized)
        {
            spawnedTile.InitTile();
        }
        spawnedTile.newlySpawned = true;
        spawnedTile.doubleSpecialType = DoubleSpecialEnum.None;
        spawnedTile.matchResult.matchType = TileMatchType.NoMatch;

        spawnedTile.speciallyDestroied = false;
        spawnedTile.destroiedByFive = false;
        spawnedTile.manuallyMerged = false;
        spawnedTile.convertedByItem = false;
        spawnedTile.isDestroiedByHammer = false;
        spawnedTile.newlyConverted = false;
        spawnedTile.isBookedForConvert = false;
        spawnedTile.isBookedForSlide = false;

        spawnedTile.isBlocked = false;
        spawnedTile.extraScore = 0;

        spawnedTile.Mute(false);

        spawnedTile.name = Random.Range(0, 1000).ToString();
        spawnedTile.GetTransform().parent = TileGameManager.Instance.tileGroupTransform;

        // Guarded so a pooled tile that is already in activeTiles is not listed twice.
        if (!TileGameManager.Instance.activeTiles.Contains(spawnedTile))
        {
            TileGameManager.Instance.activeTiles.Add(spawnedTile);
        }

        spawnedTile.SetInitSpawn(tileType, tileElementType, ItemTypeEnum.None);

        spawnedTile.GoStationaryState();
    }

    public void SpawnRandomItem(TileStateData data)
    {
        var position = data.targetPosition;
        Transform prefab = AssetLibrary.Instance.GetItemPrefab();
        GameObject tileObject =
            ObjectPoolManager.Spawn(prefab, position, Quaternion.identity);
        SpawnItemRoutine(tileObject, data);
    }

    private void SpawnItemRoutine(GameObject obj, TileStateData data)
    {
        var maxExclusive = 10;
        // The range is 3 to 10 inclusive, because maxExclusive + 1 makes 11 the excluded bound.
        var randomItemType = Random.Range(3, maxExclusive + 1);
        var itemType = (ItemTypeEnum)randomItemType;
        var spawnedTile = obj.GetComponent<Tile>();
        spawnedTile.newlySpawned = true;

        spawnedTile.newlyConverted = false;
        spawnedTile.isBlocked = false;

        spawnedTile.doubleSpecialType = DoubleSpecialEnum.None;

        spawnedTile.Mute(false);

        spawnedTile.name = "Item_" + Random.Range(0, 1000);
        spawnedTile.GetTransform().parent = TileGameManager.Instance.tileGroupTransform;
        TileGameManager.Instance.activeTiles.Add(spawnedTile);
        // Unlike SpawnItem, this sets the item state without calling InitTile or
        // GoStationaryState.
        spawnedTile.SetInitSpawn(TileTypeEnum.Item, TileElementEnum.None, itemType);
    }

    #endregion


    private void OnSpawnTileDestroy(TileContainerBase c)
    {
        // The ground container is looked up and subscribed on the first destroy event only; OnExit
        // removes that subscription if it was made.
        if (_ground == null)
        {
            _ground = GetCurrentContainer().groundContainer;
            _ground.OnGroundStillEvent += OnGroundStillChanged;
        }

        SpawnTileRoutine();
    }

    private int GetVacanyContainersDownward()
    {
        _currentContainer.UpdateGroundContainer();

        int num = 0;
        // Casts 20 units down from just below the spawner. The scan stops at the first Normal
        // container that is obstacle, caged, spidered or filled, or at a Solid or Ground
        // container.
        RaycastHit2D[] hits = _rayCaster.CastRayDownAll(_centerDownRayCastPoint, 20f, _cLayerMask);
        if (hits != null && hits.Length > 0)
        {
            foreach (var hit in hits)
            {
                var c = hit.collider.GetComponent<TileContainerBase>();
                if (c.containerType == TileContainerTypeEnum.Normal)
                {
                    if (c.isObstacle || c.isCaged || c.containerState == TileContainerStateEnum.Filled || c.isSpidered)
                    {
                        break;
                    }
                }
                else if (c.containerType == TileContainerTypeEnum.Solid || c.containerType == TileContainerTypeEnum.Ground)
                {
                    break;
                }
            }
        }

        return num;
    }

    private void InitSpawner()
    {
        var max = 7;
        var tileElementTypeCount = 0;
        // One more than the configured element count, then forced into the range 4 to 7: below 4
        // becomes 7, and above 7 is capped at 7. Example: 9 elements give 10, which is capped to
        // 7.
        tileElementTypeCount = tile.conditionConfig.tileElementCount + 1;
        if (tileElementTypeCount < 4) tileElementTypeCount = max;
        else tileElementTypeCount = max > tileElementTypeCount ? tileElementTypeCount : max; //最多7种tileElement

        _tileElementTypeCount = tileElementTypeCount;

        // Builds the neighbour arrays on demand while the downward list is still empty.
        if (_currentContainer.downwardContainers.Length <= 0)
            _currentContainer.InitContainersAllDirection();
        foreach (var container in _currentContainer.downwardContainers)
        {
            if (container.containerType == TileContainerTypeEnum.Normal)
            {
                var placeHolderInside = container.GetCurrentTile();
                // Destroying a tile below also triggers a spawn pass, except for QuickSand and
                // SpiderWeb tiles.
                if (placeHolderInside != null && placeHolderInside.tileType != TileTypeEnum.QuickSand &&
                    placeHolderInside.tileType != TileTypeEnum.SpiderWeb)
                    placeHolderInside.OnContainerTileDestroyEvent += OnSpawnTileDestroy;
            }
        }
    }

    private void OnDropCheck()
    {
    }


    private void InitRayPosition()
    {
        // The ray starts half a tile plus 0.2 units below the spawner's centre. Example: a tile
        // height of 1 gives an offset of -0.7 on y.
        _centerDownOffset = new Vector3(0, -(tile.GetTileSize().y * 0.5f + 0.2f), 0);
        _centerDownRayCastPoint = _transform.position + _centerDownOffset;
    }

    public override void OnExit()
    {
        TileGameManager.Instance.OnDropCheckEvent -= OnDropCheck;
        tile.OnContainerTileDestroyEvent -= OnSpawnTileDestroy;
        if (_ground != null)
            _ground.OnGroundStillEvent -= OnGroundStillChanged;
    }
}

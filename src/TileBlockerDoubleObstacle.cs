/*
 * Turns a normal tile into a two-layer obstacle around a randomly chosen inner element. Each
 * destroy call peels one layer. The first call swaps the outer sprite from its "Two" variant to
 * its "One" variant, and the next call turns the tile back into a normal tile of the inner
 * element. Hits arrive through the container's neighbour-destroyed event, which Update subscribes
 * to. The conversion spawns a pooled normal tile at the same position, resets it in a coroutine,
 * makes it active and runs a match check so that it can clear at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TileBlockerDoubleObstacle : TileNormal
{
    /// <summary>
    /// Counts down from 3. At 3 the tile is untouched, the first hit brings it to 2, and reaching 1
    /// triggers the conversion. Lower values fall to the default case and do nothing.
    /// </summary>
    private int lifeTimes = 3;
    private bool isNormalTile = false;

    private TileElementEnum insideElementType;
    private tk2dSprite spriteToChange;

    private string obstacleOneSpriteName;
    private string elementTypeName;

    private Tile tileToKill;

    private Task triggerDropTask;
    private Task _spawnRoutine;

    public TileBlockerDoubleObstacle(Tile tile) : base(tile)
    {
        // Maps the inner element to the colour suffix used in the outer sprite names. Any other
        // value logs an error and leaves the suffix unset.
        insideElementType = RandomInsideElementType();
        switch (insideElementType)
        {
            case TileElementEnum.TileFire:
                elementTypeName = "Red";
                break;
            case TileElementEnum.TileSun:
                elementTypeName = "Yellow";
                break;
            case TileElementEnum.TileFlower:
                elementTypeName = "Purple";
                break;
            case TileElementEnum.TileWater:
                elementTypeName = "Blue";
                break;
            case TileElementEnum.TileMashroom:
                elementTypeName = "Orange";
                break;
            case TileElementEnum.TileTree:
                elementTypeName = "Green";
                break;
            default:
                Debug.LogError("Double Obstacle inside element type is NONE!");
                break;
        }
        obstacleOneSpriteName = "DoubleObstacleOne" + elementTypeName;
    }

    public void SetInsideElementType(TileElementEnum elementType)
    {
        // Only changes the inner element. The colour suffix and obstacleOneSpriteName keep the
        // values set in the constructor.
        insideElementType = elementType;
    }

    private TileElementEnum RandomInsideElementType()
    {
        TileElementEnum targetElementType = TileElementEnum.None;
        int enumLength = ConditionConfig.Instance.tileElementCount;
        // The lower bound of 1 keeps the draw off enum value 0.
        int randomInt = UnityEngine.Random.Range(1, enumLength);
        targetElementType = (TileElementEnum)randomInt;
        return targetElementType;
    }

    protected override void InitTile()
    {
        base.InitTile();
    }

    public override void Update()
    {
        // Sprite1 is found by child path once and then cached. GoDestroyState uses it, so Update
        // must run before the first hit.
        if (spriteToChange == null)
        {
            spriteToChange = _tile.GetTransform().FindChild("SpriteRoot").FindChild("Sprite1").GetComponent<tk2dSprite>();
        }

        // Only the untouched state forces the "Two" sprite, so later updates do not undo the "One"
        // sprite set by the first hit.
        if (lifeTimes == 3)
            spriteToChange.SetSprite("DoubleObstacleTwo" + elementTypeName);
        _tile.GetTransform().FindChild("SpriteRoot").FindChild("Sprite0").GetComponent<tk2dSprite>().SetSprite(insideElementType.ToString());
        // This runs on every update; the registration check inside the helper keeps the handler
        // from being added twice.
        TryToAddNeighbourDestroiedEvent();
    }

    protected override void InitStates()
    {
        base.InitStates();
    }

    public void OnContainerNeighbourDestroied(TileBehaviour destroiedTile)
    {
        // Ignores clears of other double obstacles and of tiles destroyed specially.
        if (destroiedTile.tileType != TileTypeEnum.DoubleObstacle && !destroiedTile.speciallyDestroied && destroiedTile != null)
        {
            GoDestroyState(null);
        }
    }

    private void SetIsNormalTile()
    {
        isNormalTile = true;
        // Once the tile is normal, its container stops counting as an obstacle. The handler is
        // unhooked so that later neighbour clears no longer reach this object.
        if (TileGameManager.Instance.obstacleContainers.Contains(_tile.GetCurrentContainer()))
        {
            TileGameManager.Instance.obstacleContainers.Remove(_tile.GetCurrentContainer());
        }
        TryToRemoveNeighbourDestroiedEvent();
        tileToKill = _tile;
        ConvertToNormalTile();
    }

    public override void GoStationaryState(object data)
    {
        if (stateMachine.currentState != tileStationaryState)
        {

            TryToAddNeighbourDestroiedEvent();
            stateMachine.GoToState(tileStationaryState, data);
        }

    }

    private void TryToAddNeighbourDestroiedEvent()
    {
        if (!_tile.GetCurrentContainer().IsOnTileNeighbourDestroiedEventRegistered(
          new TileContainerBase.tileDestroiedHandler(OnContainerNeighbourDestroied)))
        {
            _tile.GetCurrentContainer()
          .OnTileNeighbourDestroiedEvent += OnContainerNeighbourDestroied;
        }
    }

    private void TryToRemoveNeighbourDestroiedEvent()
    {
        if (_tile.GetCurrentContainer().IsOnTileNeighbourDestroiedEventRegistered(
          new TileContainerBase.tileDestroiedHandler(OnContainerNeighbourDestroied)))
        {
            _tile.GetCurrentContainer()
          .OnTileNeighbourDestroiedEvent -= OnContainerNeighbourDestroied;
        }
    }

    public override void GoKillState(object data)
    {
        if (stateMachine.currentState != killState)
        {
            stateMachine.GoToState(killState, data);
        }
    }

    public override void GoDestroyState(object data)
    {
        lifeTimes--;
        // Example: the first hit goes from 3 to 2 and shows the "One" sprite. The second hit goes
        // from 2 to 1, starts the conversion and kills this tile through base.GoKillState, which
        // skips this class's override.
        switch (lifeTimes)
        {
            case 2:
                spriteToChange.SetSprite(obstacleOneSpriteName);
                break;
            case 1:
                SetIsNormalTile();
                base.GoKillState(data);
                break;
            default:

                break;
        }
    }

    private void ConvertToNormalTile()
    {
        Vector3 position = _tile.GetPosition();
        Transform normalTilePrefab = AssetLibrary.Instance.GetTilePrefab();
        // Spawns a pooled normal-tile prefab at this tile's position; SpawnRoutine sets it up.
        GameObject go = ObjectPoolManager.Spawn(normalTilePrefab, position, Quaternion.identity);

        _spawnRoutine = new Task(SpawnRoutine(go), true);
    }

    private IEnumerator SpawnRoutine(GameObject obj)
    {
        // The element is captured before the one-frame wait, and the spawned Tile is read and
        // reset after it.
        TileElementEnum tileType = insideElementType;
        yield return null;
        Tile t = obj.GetComponent<Tile>();
        // Clears the flags a pooled tile may still carry, then gives it the inner element and the
        // matching item type.
        t.newlySpawned = false;
        t.doubleSpecialType = DoubleSpecialEnum.None;
        t.matchResult.matchType = TileMatchType.NoMatch;

        t.speciallyDestroied = false;
        t.manuallyMerged = false;
        t.convertedByItem = false;
        t.newlyConverted = false;
        t.isBookedForConvert = false;
        t.isBookedForSlide = false;
        t.isBlocked = false;
        t.tileType = TileTypeEnum.Normal;
        t.tileElementType = tileType;
        t.SetNormalTileItemType(tileType);
        t.Mute(false);
        t.name = UnityEngine.Random.Range(0, 1000).ToString();

        t.GetTransform().parent = TileGameManager.Instance.tileGroupTransform;

        // The new tile is made active and stationary before its container is checked for a match.
        TileGameManager.Instance.activeTiles.Add(t);

        t.GoStationaryState();

        CheckMatchAfterBecomesNormalTile(t);

        yield return null;
    }

    private void CheckMatchAfterBecomesNormalTile(Tile targetTile)
    {
        TileContainerBase targetTileContainerBase = targetTile.GetCurrentContainer();
        TileMatchResult matchResult = TileGameManager.Instance.tileMatch.MatchMove(targetTileContainerBase);
        if (matchResult.matchType != TileMatchType.NoMatch)
        {
            // A match found on the new tile's container is merged straight away.
            TileGameManager.Instance.tileMerge.MergeMatch(matchResult);
        }
    }


}

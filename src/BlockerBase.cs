/*
 * Shared base for blocker behaviours. A subclass is built with its owning Blocker and implements
 * durability setup, hits and destruction. The base keeps a template for floating score popups,
 * which Init creates and GetScoreData clones. It also holds the spawn logic a behaviour runs after
 * it is removed: if nothing caps the column above, the spawners are asked to refill the freed cell
 * and the cells below it down to the first blocking container.
 */
using UnityEngine;

public abstract class BlockerBase
{
    public Blocker ownerBlocker;
	/// <summary>
	/// The cage behaviour checks and sets this so its Destroy scores only once.
	/// </summary>
	public bool destroied = false;

    private RayCaster _rayCaster;
    protected tk2dSprite _blockerSprite;
    protected Transform _transform;
    protected TileStateMachine _stateMachine;
    /// <summary>
    /// Container found by the latest raycast; the trigger methods set it before HaveCapInColumn
    /// reads it.
    /// </summary>
    protected TileContainerBase tm;
    protected int containerLayerMask;
    protected EffectLibrary effect;
    protected int comboScore;
    protected ShowScore showScore;
    protected FloatScoreData _templateScoreData;
	/// <summary>
	/// Defaults to 10 until a subclass's InitDurability changes it.
	/// </summary>
	public int durability = 10;
    public int blockerZ = 0;

    public abstract void InitDurability();
    public abstract void Hit();
    public abstract void Destroy();
    public delegate void BlockerHitHandler();
    public event BlockerHitHandler OnBlockerHit;
    public event BlockerHitHandler OnBlockerDestroyed;

    /// <summary>
    /// Builds the popup template; it must run before GetScoreData, which clones it.
    /// </summary>
    public void Init()
    {
        showScore = new ShowScore();
        _templateScoreData = new FloatScoreData();
        _templateScoreData.sizeFactor = 0.8f;
        _templateScoreData.floatSpeed = 0.5f;
        _templateScoreData.fadeInTime = 0.15f;
        _templateScoreData.displayTime = 0.7f;
        _templateScoreData.fadeOutTime = 0.25f;
    }

    /// <summary>
    /// Clones the template and fills in the values for one popup. For example, content "35" becomes
    /// "+35", placed at the container currently under the owner. The FloatScoreData created first
    /// is replaced at once by the clone.
    /// </summary>
    protected FloatScoreData GetScoreData(string content)
    {
        FloatScoreData scoreData = new FloatScoreData();
        scoreData = _templateScoreData.Clone();
        scoreData.content = "+" + content;
        scoreData.blocker = ownerBlocker;
        scoreData.position = GetCurrentContainer().GetPosition();
        return scoreData;
		
    }

    /// <summary>
    /// Looks up the ray caster and the layer mask on every call instead of caching them, then casts
    /// forward. Returns null when no container is hit or the ray caster is missing.
    /// </summary>
    protected TileContainerBase GetCurrentContainer()
    {
        _rayCaster = ownerBlocker.transform.GetComponentInChildren<RayCaster>();
        containerLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
        TileContainerBase currentContainer = null;
        if (_rayCaster != null)
        {
            RaycastHit2D raycastHit = _rayCaster.CastRayForward(containerLayerMask);
            if (raycastHit.collider != null)
            {
                currentContainer = raycastHit.collider.GetComponent<TileContainerBase>();
            }
        }
        else
        {
            Debug.LogError("ray caster not inited.");
        }

        return currentContainer;
    }

    /// <summary>
    /// True when any container in tm.upwardContainers is an obstacle, solid, spidered or caged; an
    /// empty array gives false. tm must already be set.
    /// </summary>
    public bool HaveCapInColumn()
    {
        bool toggle = false;
        TileContainerBase[] downwardContainers = tm.upwardContainers;
        foreach (TileContainerBase tileContainer in downwardContainers)
        {
            if (tileContainer.isObstacle || tileContainer.containerType == TileContainerTypeEnum.Solid || tileContainer.isSpidered || tileContainer.isCaged)
            {
                toggle = true;
                break;
            }
        }

        return toggle;
    }

    /// <summary>
    /// The spawner is created lazily; nothing happens if there is still none or if the column above
    /// is capped.
    /// </summary>
    protected void TriggerToSpawnAll()
    {
        tm = GetCurrentContainer();
        if (tm.currentSpawner == null)
        {
            tm.InitCurrentSpawner();
        }

        if (tm.currentSpawner != null)
        {
            bool haveCap = HaveCapInColumn();
            if (!haveCap)
            {
                // Requests a tile for this container and marks it, so no second request is made
                // for it.
                tm.currentSpawner.OnContainerTileDestroy(tm);
                tm.triggeredToSpawn = true;

                TileContainerBase[] downwardContainers = tm.downwardContainers;
                if (downwardContainers != null && downwardContainers.Length > 0)
                {
                    // Walks the downward containers in order and stops at the first solid, caged
                    // or obstacle container; non-Normal containers are passed over without ending
                    // the walk.
                    foreach (TileContainerBase tileContainer in downwardContainers)
                    {
                        if (tileContainer.containerType == TileContainerTypeEnum.Solid || tileContainer.isCaged || tileContainer.isObstacle)
                        {
                            break;
                        }
                        if (tileContainer.containerType == TileContainerTypeEnum.Normal)
                        {
                            // An empty cell gets a request unless a tile is already registered for
                            // it or a request is already pending.
                            if (tileContainer.containerState == TileContainerStateEnum.Unfilled)
                            {
                                if ((tileContainer.registeredTile == null) &&
                                    (tileContainer.triggeredToSpawn == false))
                                {
                                    tileContainer.currentSpawner.OnContainerTileDestroy(tileContainer);
                                    tileContainer.triggeredToSpawn = true;
                                }
                            }
                            else
                            {
                                // A filled cell gets a request only when its tile already passes
                                // TestDestroyState and isn't a ColorStar, QuickSand or SpiderWeb
                                // tile, with the same registered and pending checks.
                                Tile currentTile = tileContainer.GetCurrentTileBesideSpawner();
                                if (currentTile != null &&
                                    currentTile.currentTile != null &&
                                    currentTile.tileType != TileTypeEnum.ColorStar &&
                                    currentTile.tileType != TileTypeEnum.QuickSand &&
                                    currentTile.tileType != TileTypeEnum.SpiderWeb &&
                                    currentTile.tileType != TileTypeEnum.QuickSand &&
                                    currentTile.currentTile.TestDestroyState() &&
                                    (tileContainer.registeredTile == null) &&
                                    (tileContainer.triggeredToSpawn == false))
                                {
                                    tileContainer.currentSpawner.OnContainerTileDestroy(tileContainer);
                                    tileContainer.triggeredToSpawn = true;
                                }
                            }
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Same walk as TriggerToSpawnAll, except that no spawn is requested for the cage's own
    /// container and that container isn't marked triggered; only the cells below are refilled.
    /// </summary>
    protected void CageTriggerToSpawnAll()
    {
        tm = GetCurrentContainer();
        if (tm.currentSpawner == null)
        {
            tm.InitCurrentSpawner();
        }

        if (tm.currentSpawner != null)
        {
            bool haveCap = HaveCapInColumn();
            if (!haveCap)
            {
                TileContainerBase[] downwardContainers = tm.downwardContainers;
                if (downwardContainers != null && downwardContainers.Length > 0)
                {
                    foreach (TileContainerBase tileContainer in downwardContainers)
                    {
                        if (tileContainer.containerType == TileContainerTypeEnum.Solid || tileContainer.isCaged || tileContainer.isObstacle)
                        {
                            break;
                        }
                        if (tileContainer.containerType == TileContainerTypeEnum.Normal)
                        {
                            if (tileContainer.containerState == TileContainerStateEnum.Unfilled)
                            {
                                if ((tileContainer.registeredTile == null) &&
                                    (tileContainer.triggeredToSpawn == false))
                                {
                                    tileContainer.currentSpawner.OnContainerTileDestroy(tileContainer);
                                    tileContainer.triggeredToSpawn = true;
                                }
                            }
                            else
                            {
                                Tile currentTile = tileContainer.GetCurrentTileBesideSpawner();
                                if (currentTile != null &&
                                    currentTile.currentTile != null &&
                                    currentTile.tileType != TileTypeEnum.ColorStar &&
                                    currentTile.tileType != TileTypeEnum.QuickSand &&
                                    currentTile.tileType != TileTypeEnum.SpiderWeb &&
                                    currentTile.tileType != TileTypeEnum.QuickSand &&
                                    currentTile.currentTile.TestDestroyState() &&
                                    (tileContainer.registeredTile == null) &&
                                    (tileContainer.triggeredToSpawn == false))
                                {
                                    tileContainer.currentSpawner.OnContainerTileDestroy(tileContainer);
                                    tileContainer.triggeredToSpawn = true;
                                }
                            }
                        }
                    }
                }

            }
        }
    }
}

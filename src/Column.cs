/*
 * Drives tile dropping for one vertical column of tile containers, and lives on the same
 * GameObject as the column's bottom container. A call to DropEvaluate makes Update run
 * MatchAndTriggerDrop on two frames in a row. Each run finds the first open normal container,
 * raycasts upward from it, and pairs free containers with tiles above them: it books the container
 * and puts the tile into its drop state. Every drop pass then arms a delayed post check. That
 * check waits until the game manager reports no busy state and the column holds no booked tiles,
 * then asks each still-empty normal container to spawn and evaluate again. Container bookings
 * (isBooked, registeredTile) are the state shared by the drop passes, the stillness test and the
 * post check.
 */
using UnityEngine;
using System.Collections.Generic;

// A group of tile container, these container belongs to same x coordinate
public class Column : MonoBehaviour {

    // 此tile的列的所有tile list, 次顺序为列container的顺序, 有空的container那tiles对应的就会空一项
    private List<Tile> _columnTilesList;    
    private Transform _transform;
    /// <summary>
    /// Raycast mask for tile colliders only. Containers use _cLayerMask, so tile hits and container
    /// hits come from separate casts.
    /// </summary>
    private int _tLayerMask;

    /* public variables */
    public bool changed = false;
    private int _columnContainersCount; //container的数量
    private TileContainerBase[] _columnContainersArray; //container的array
    private TileContainerBase _groundContainer;    //最下方的container
    private int _cLayerMask;
    private bool checking = false;
    public bool isColumnStill = true;

    /* for drop evaluagte post check */
    private bool needDropEvaluatePostCheck = false;
    /// <summary>
    /// Stays negative while waiting: Update adds Time.deltaTime until it reaches zero. A value of
    /// -0.3 therefore gives about 0.3 seconds before the next post-check attempt, and -0.1 about
    /// 0.1 seconds.
    /// </summary>
    private float accPostCheckDelay = 0f;

    /* flag */
    private bool startMatchAndTriggerDrop = false;
    private bool startDropEvaluatePostCheck = false;

    private List<Tile> _columnTiles = new List<Tile>();
    /// <summary>
    /// Number of extra frames MatchAndTriggerDrop keeps running after a DropEvaluate request. With
    /// 1 it runs on two consecutive frames, as traced in Update.
    /// </summary>
    private int matchCountDownFrame = 1;
    #region Monobehaviour API region
    /// <summary>
    /// Awake runs before Start, so _groundContainer is already set when Start reads its
    /// upwardContainers.
    /// </summary>
    private void Awake() {
        InitManager();
    }

    // Use this for initialization
    private void Start() {
        _transform = transform;

        _tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);;  //Tile、Collider的Layer分离以后添加
        _cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
        _columnContainersArray = _groundContainer.upwardContainers;
        _columnContainersCount = _columnContainersArray.Length;
    }

    // 初始化
    private void InitManager() {
        _columnTilesList = new List<Tile>();
        // Needs a TileContainerBase on this same GameObject; the back reference lets that
        // container reach this column.
        _groundContainer = GetComponent<TileContainerBase>();
		_groundContainer.column = this;
    }

    public void OnTileDestroied(TileBehaviour Tile) {}

	/// <summary>
	/// Only raises flags and the work happens in Update. Several calls in one frame therefore
	/// collapse into one request and reset the frame countdown.
	/// </summary>
	public void DropEvaluate()
	{
		matchCountDownFrame = 1;
		startMatchAndTriggerDrop = true;
	}
	
    // 新掉落
    private void TriggerAboveTileToDrop(TileContainerBase container) {
        // Both casts start at the empty container and go 30 units upward, one against tile
        // colliders and one against container colliders.
        RaycastHit2D[] tileHitResults = Physics2D.RaycastAll(container.GetPosition(), Vector2.up, 30, _tLayerMask);
        RaycastHit2D[] containerHitResults = Physics2D.RaycastAll(container.GetPosition(), Vector2.up, 30, _cLayerMask);

        List<Tile> validTiles = new List<Tile>();
        List<TileContainerBase> orderedContainer = new List<TileContainerBase>();

        foreach(RaycastHit2D rh2d in tileHitResults) {
            Tile t = rh2d.collider.GetComponent<Tile>();
            // Only tiles that are idle, uncaged and not ColorStar, SpiderWeb or QuickSand may
            // fall. isDroping is cleared so every listed tile can be assigned again in this pass.
            if (
                t != null
                && !t.currentTile.TestSlideState()
                && !t.currentTile.TestDestroyState()
                && !t.isCaged
                && t.tileType != TileTypeEnum.ColorStar
                && t.tileType != TileTypeEnum.SpiderWeb
                && t.tileType != TileTypeEnum.QuickSand
                && !validTiles.Contains(t)
                ) {
                validTiles.Add(t);
                t.isDroping = false;
            }
        }

        foreach(RaycastHit2D rh2c in containerHitResults) {
            TileContainerBase c = rh2c.collider.GetComponent<TileContainerBase>();
            if (c != null) {
                if (!orderedContainer.Contains(c))
                    orderedContainer.Add(c);
                // Bookings of every container on the ray are released before reassignment, so
                // tiles and containers from an earlier pass can be paired anew.
                c.isBooked = false;
            }
        }

        // Containers and tiles are paired in the order the casts returned them. Each free
        // container takes the first listed tile that has no blocking container in between and is
        // not already dropping, then stops looking.
        foreach(TileContainerBase container2 in orderedContainer) {
            bool obstacleMark = false;
            if (
                !container2.isCaged
                && !container2.isObstacle
                && !container2.isSpidered
                && !container2.slidingIn
                && container2.containerType == TileContainerTypeEnum.Normal
                ) {
                foreach(Tile t in validTiles) {
                    obstacleMark = TestObstacleInBetween(container2, t);
                    if (!obstacleMark) {
                        if (
                            !t.isDroping
                            && !t.currentTile.TestSlideState()
                           ) {
                            container2.registeredTile = t;
                            container2.isBooked = true;
                            // Marking the tile here keeps later containers in this loop from
                            // claiming the same tile.
                            t.isDroping = true;

                            t.targetContainer = container2;
                            TileStateData data = new TileStateData();
                            data.targetContainer = container2;
                            t.GoDropState(data);
                            break;
                        }
                    }
                }
            }
        }

        // Consumed by the next Update, which schedules the delayed post check.
        startDropEvaluatePostCheck = true;
    }

    private void MatchAndTriggerDrop() {
        // Only the first container in array order that is normal, unblocked and unfilled starts a
        // drop pass; the method returns right after it.
        foreach(TileContainerBase container in _columnContainersArray) {
            if (container.containerType == TileContainerTypeEnum.Normal
                && !container.isCaged
                && !container.isSpidered
                && !container.isObstacle
                && container.containerState == TileContainerStateEnum.Unfilled) {
                TriggerAboveTileToDrop(container);
                return;
            }
        }
    }

    /*
     新的下落逻辑
     */
    private List<Tile> GetVerticalTiles() {
        List<Tile> validTiles = new List<Tile>();
        // Casts from this column's own transform, i.e. the ground container, rather than from an
        // empty container. Tiles in destroy or slide state are skipped.
        RaycastHit2D[] tileHitResults = Physics2D.RaycastAll(_transform.position, Vector2.up, 30, _tLayerMask);
        foreach(RaycastHit2D rh2d in tileHitResults) {
            Tile t = rh2d.collider.GetComponent<Tile>();
            if (t != null && !t.currentTile.TestDestroyState() && !t.currentTile.TestSlideState()) {
                validTiles.Add(t);
            }
        }
        return validTiles;
    }

    /// <summary>
    /// Two-pass variant: first gathers one eligible tile per container in array order, then hands
    /// those tiles to the open containers in that same order.
    /// </summary>
    private void Match_AndTriggerDrop() {
        _columnTilesList.Clear();

        // 先计算出底部不能触发下落的container，把他和上方这个预定填充他的tile释放出来，不能释放的是底部container预定的
        foreach(TileContainerBase container in _columnContainersArray) {
            // Bookings made by a slide are kept; all others are released so this pass can rebuild
            // them.
            if (!container.isBookedBySlide) {
                container.isBooked = false;
                container.registeredTile = null;
            }
            List<Tile> tiles = container.GetCurrentTiles();
            if (tiles != null && tiles.Count > 0) {
                // A container holding several tiles keeps only its last one. The others are
                // removed from its list and faded out over 0.1 seconds.
                while(tiles.Count > 1) {
                    Tile leftOverTile = tiles[0]; tiles.RemoveAt(0);
                    leftOverTile.FadeOutTile(0.1f);
                }
                Tile t = tiles[0];
                if (t!= null
                    && t.currentTile != null
                    && t.tileType != TileTypeEnum.ColorStar
                    && t.tileType != TileTypeEnum.QuickSand
                    && t.tileType != TileTypeEnum.SpiderWeb
                    && !t.isBookedForSlide
                    && !container.isCaged
                    && !container.isSpidered
                    && !t.currentTile.TestDestroyState()
                    && !t.currentTile.TestSlideState()
                    && !container.isObstacle
                    ) {

                    _columnTilesList.Add(t);
                }
            }
        }

        // 计算
        foreach(TileContainerBase container in _columnContainersArray) {
            if (container.containerType == TileContainerTypeEnum.Normal
                || container.containerType == TileContainerTypeEnum.Spawner
                ) {
                if (
                    !container.isCaged
                    && !container.isObstacle
                    && !container.isSpidered
                    ) {
                    // A filled container keeps its own tile, so that tile is taken out of the
                    // candidates instead of being moved.
                    if (container.containerState == TileContainerStateEnum.Filled) {
                        Tile t = container.GetCurrentTileBesideSpawner();
                        if (t != null && _columnTilesList.Contains(t)) {
                            _columnTilesList.Remove(t);
                        }
                    } else if(_columnTilesList.Count > 0) {
                        Tile t = _columnTilesList[0];
                        bool obstacleMark = TestObstacleInBetween(container, t);
                        if (!obstacleMark) {
                            _columnTilesList.RemoveAt(0);
                            container.registeredTile = t;
                            container.isBooked = true;

                            t.targetContainer = container;
                            TileStateData data = new TileStateData();
                            data.targetContainer = container;
                            t.GoDropState(data);
                        }
                    }
                }
            }
        }
        startDropEvaluatePostCheck = true;
    }

    private void DropEvaluatePostCheck() {
        // Calling this again before the check runs restarts the 0.3 second wait.
        needDropEvaluatePostCheck = true;
        accPostCheckDelay = -0.3f;
    }

    private bool DoDropEvaluatePostCheck() {
        // Any global busy state, or a column that still has booked tiles, postpones the check;
        // Update then retries about 0.1 seconds later.
        if (
            TileGameManager.Instance.destroying
            || !isColumnStill
            || TileGameManager.Instance.isDroping
            || TileGameManager.Instance.isSliding
            || TileGameManager.Instance.inMoveState
            || TileGameManager.Instance.leftOverMerging
            || TileGameManager.Instance.isDoubleSpecial
            || TileGameManager.Instance.quickSandInfecting
            ) {
            return false;
        }

        PostCheckEmptyContainer();

        return true;
    }

    private void PostCheckEmptyContainer() {
        foreach(TileContainerBase container in _columnContainersArray) {
            // A container qualifies only if it is empty and normal, not booked and awaiting no
            // tile, not being slid into, not isolated and not marked as just destroyed.
            if (
                container.containerState == TileContainerStateEnum.Unfilled
                && container.containerType == TileContainerTypeEnum.Normal
                && !container.isBooked
                && container.registeredTile == null
                && !container.slidingIn
                && !container.isIsolated
                && !container.tileJustDestroiedMark
                && container.GetCurrentTileBesideSpawner() == null
                ) {
                container.TriggerSpawnAndDropEvaluate();
            }
        }
    }
    #endregion


    /// <summary>
    /// Tests the obstacle in beteen.
    /// </summary>
    /// <returns><c>true</c>, if an obstacle lies in between, <c>false</c> otherwise.</returns>
    /// <param name="testContainer">Test container.</param>
    /// <param name="testTile">Test tile.</param>
    private bool TestObstacleInBetween(TileContainerBase testContainer, Tile testTile) {
        bool result = false;
        Vector3 pos1 = testContainer.GetPosition();
        Vector3 pos2 = testTile.GetPosition();

        TileContainerBase testTileContainer = testTile.GetCurrentContainer();
        // Linecast between the container and the tile, on the container layer only.
        RaycastHit2D[] hitResults = Physics2D.LinecastAll(pos1, pos2, _cLayerMask);
        if (hitResults != null && hitResults.Length > 0) {
            foreach(RaycastHit2D rh2c in hitResults) {
                TileContainerBase c = rh2c.collider.GetComponent<TileContainerBase>();
                // The target container and the tile's own container are ignored. Any other solid,
                // ground, caged, spidered or obstacle container on the line blocks the drop, and
                // no hits at all means no obstacle.
                if (c != testContainer && c != testTileContainer) {
                    if (c.containerType == TileContainerTypeEnum.Solid
                        || c.containerType == TileContainerTypeEnum.Ground
                        || c.isCaged
                        || c.isSpidered
                        || c.isObstacle
                        ) {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }

    private void UpdateColmunStill() {
        // The column counts as still unless the game manager is busy or a container in it still
        // holds a registeredTile from a drop booking.
        isColumnStill = true;

        if (
            TileGameManager.Instance.destroying
            || TileGameManager.Instance.inMoveState
            || TileGameManager.Instance.leftOverMerging
            || TileGameManager.Instance.isDoubleSpecial
            || TileGameManager.Instance.quickSandInfecting
            ){
            isColumnStill = false;
            return;
        }

        for(int i=0; i<_columnContainersCount; i++) {
            if (_columnContainersArray[i].registeredTile != null) {
                isColumnStill = false;
                return;
            }
        }
    }

    private void Update() {
        UpdateColmunStill();
        /* 后检测 */
        if (accPostCheckDelay < 0) {
            accPostCheckDelay += Time.deltaTime;
        }
        // On failure the delay becomes -0.1, so the check is retried after roughly 0.1 seconds
        // instead of on every frame.
        if (needDropEvaluatePostCheck && accPostCheckDelay >= 0f) {
            if (DoDropEvaluatePostCheck())
                needDropEvaluatePostCheck = false;
            else
                accPostCheckDelay = -0.1f;
        }
        // Handled before the drop pass below, so a post check requested by this frame's pass is
        // scheduled on the next frame.
        if (startDropEvaluatePostCheck) {
            DropEvaluatePostCheck();
            startDropEvaluatePostCheck = false;
        }


        // With matchCountDownFrame at 1, the first frame runs the pass and decrements the count to
        // 0. The second frame runs the pass again and clears the flag.
        if (startMatchAndTriggerDrop) {
            MatchAndTriggerDrop();
            if (matchCountDownFrame <= 0)
                startMatchAndTriggerDrop = false;
            else
                matchCountDownFrame--;
        }
    }
}

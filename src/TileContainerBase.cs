/*
 * Represents one cell of a 2D tile board as a MonoBehaviour. It finds its neighbours and whole
 * lines of cells in eight directions with Physics2D raycasts on the container layer, and it finds
 * the tiles, blockers and spawner sitting on it with forward raycasts. Other cells read its flags
 * (filled, booked, caged, spidered, obstacle, isolated) to decide where tiles may go. When a tile
 * leaves, TriggerToSpawn asks the column's spawner tile for a new one, and the ground container's
 * column is told to evaluate drops. Cells that block a column switch on a slide-entry check:
 * LateUpdate picks an open Normal cell below, CanSlideNow and HasAvailableSocketBelow test it, and
 * CheckSliderRoutine sends a tile in diagonally from above-left or above-right one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileContainerBase : MonoBehaviour 
{
	/// <summary>
	/// Raised through ContainerStateChanged whenever the containerState setter sees a new value.
	/// Empty containers subscribe to the cell below in InitEmptyContainer so they can copy its
	/// state. OnGroundStillEvent is raised from the columnDropCount setter, and only for Ground,
	/// Solid, obstacle or caged containers.
	/// </summary>
	public delegate void containerStateChangedHandler(TileContainerBase container);
	public event containerStateChangedHandler OnContainerStateChangedEvent;
	public event containerStateChangedHandler OnGroundStillEvent;

	/// <summary>
	/// OnTileDestroied and OnTileNeighbourDestroied only forward their argument to these events.
	/// IsOnTileNeighbourDestroiedEventRegistered lets a caller check first, so the same handler is
	/// not added twice.
	/// </summary>
	public delegate void tileDestroiedHandler(TileBehaviour destroiedTile);
    public event tileDestroiedHandler OnTileDestriedEvent;
    public event tileDestroiedHandler OnTileNeighbourDestroiedEvent;

	public delegate void blockerDestroiedHandler(Blocker destroiedBlocker);
    public event blockerDestroiedHandler OnBlockerDestriedEvent;

    public List<Move> moveInfo = new List<Move>();
    /// <summary>
    /// FIFO of moves for tiles dropping into this cell. AddDropMoveInfo enqueues, GetDropMoveInfo
    /// dequeues and ClearDropMoveInfo empties it.
    /// </summary>
    private Queue<Move> _dropMoveInfo = new Queue<Move>();

	[SerializeField] private TileContainerTypeEnum _containerType;
	/// <summary>
	/// Assigning the type also runs SetContainerType, which writes the state field directly.
	/// Ground, Solid and Empty become Filled, Ceiling and Spawner become Unfilled, and Normal and
	/// None keep their state. Because the field is written directly, a type change never raises
	/// OnContainerStateChangedEvent.
	/// </summary>
	public TileContainerTypeEnum containerType
	{
		get{return _containerType;}
		set{
			_containerType = value;
			SetContainerType(_containerType);
		}
	}

    [SerializeField] private TileContainerStateEnum _containerState;
    /// <summary>
    /// The setter raises OnContainerStateChangedEvent only when the value actually changes.
    /// SetStateOnly and SetContainerType write the field without any event.
    /// </summary>
    public TileContainerStateEnum containerState
    {
        get { return _containerState; }
        set 
        {
            if (_containerState != value) 
            {
                _containerState = value;
                
				ContainerStateChanged();
			}
        }
    }

    [SerializeField] private bool _isObstacle;
    /// <summary>
    /// Only a real change toggles the slide-entry check. Becoming an obstacle starts the per-frame
    /// search for a cell below that can be filled diagonally; clearing the flag stops the search
    /// and drops the chosen cell.
    /// </summary>
    public bool isObstacle 
    {
        get { return _isObstacle; }
        set 
        {
            if (_isObstacle != value) 
            {
                _isObstacle = value;
				if (_isObstacle)
				{                    
					ToggleSlideEntryCheck(true);
                }else{                    
                    ToggleSlideEntryCheck(false);
                }
            }
        }
    }
	public bool isItemReciever;
    public bool isEvaluating;
    public bool proletariatContainer;
    public bool haveStockTile;
    public Tile registeredTile;

    public bool markToDrop;
    public bool triggeredToSpawn;
    public bool slidingIn;
    public bool _tileJustDestroiedMark = false;
    /// <summary>
    /// Read-only view of the mark that SetJustDestroiedMarkOn raises and later clears.
    /// </summary>
    public bool tileJustDestroiedMark
    {
        get { return _tileJustDestroiedMark; }
    }

    private bool _evaluateTriggered;
    private Task _resetJustDestroiedMarkRoutine;
    private Task _checkSlideRoutine;
    private Task _idleRoutine;
    

    public bool _isCaged;
    /// <summary>
    /// Unlike isObstacle, this setter runs its side effects on every assignment, even of the same
    /// value. It copies the flag onto the tile found over the cell, when there is one, and toggles
    /// the slide-entry check the same way.
    /// </summary>
    public bool isCaged 
    {
        get { return _isCaged; }
        set 
        {
            _isCaged = value;
            if (_isCaged) {
                Tile currentTile = GetCurrentTile();
                if (currentTile != null) {
                    currentTile.isCaged = true;
                }
                ToggleSlideEntryCheck(true);
            } else {
                Tile currentTile = GetCurrentTile();
                if (currentTile != null) {
                    currentTile.isCaged = false;
                }
                ToggleSlideEntryCheck(false);
            }
        }
    }

    public bool _isSpidered = false;
    /// <summary>
    /// Every assignment toggles the slide-entry check, on for true and off for false, whether or
    /// not the value changed.
    /// </summary>
    public bool isSpidered 
    {
        get { return _isSpidered; }
        set 
        {
            _isSpidered = value;
            if (_isSpidered) {
                ToggleSlideEntryCheck(true);
            } else {
                ToggleSlideEntryCheck(false);
            }
            
        }
    }

	public bool _hasSand;
	public bool hasSand
	{
		get{return _hasSand;}
		set{_hasSand = value;}
	}
    public bool isBookedByEye = false;

    public bool _destinationMark;
    public bool destinationMark 
    {
        get { return _destinationMark; }
        set 
        {
            _destinationMark = value;
        }
    }

	/// <summary>
	/// Recomputed every frame in Update for Normal containers. Cells below read it through
	/// LeftUpRightUpBlockCheck and CheckUpwardContainerTriggerPoint, so one isolated cell can make
	/// its lower diagonal neighbours isolated too.
	/// </summary>
	public bool isIsolated;

	private int _slideCount;
	public int slideCount{
		get{return _slideCount;}
		set{_slideCount = value;}
	}

    [SerializeField] private bool _isSliderTriggerPoint;
    public bool isSliderTriggerPoint 
    {
        get { return _isSliderTriggerPoint; }
        set { _isSliderTriggerPoint = value; }
    }

    private Task _columnDropCountRoutine;
    [SerializeField] private int _columnDropCount = 0;
    /// <summary>
    /// Only a crossing of the isColumnStill state does anything. A count going from 0 to 1 sets it
    /// false, and a count returning to 0 or below sets it true. For Ground, Solid, obstacle or
    /// caged cells, that crossing is copied up and down the column and OnGroundStillEvent fires, on
    /// both transitions. Example: 0→1 fires, 1→2 and 2→1 do nothing, and 1→0 fires again.
    /// </summary>
    public int columnDropCount 
    {
        get { return _columnDropCount; }
        set 
        {

            _columnDropCount = value;
            if (_columnDropCount > 0) 
            {
                if (isColumnStill) 
                {
                    isColumnStill = false;
                    if (_containerType == TileContainerTypeEnum.Ground || _containerType == TileContainerTypeEnum.Solid || _isObstacle || _isCaged) {
                        UpdateColumnStillInfoVertically();
                        if (OnGroundStillEvent != null) {
                            OnGroundStillEvent(this);
                        }
                    }
                }
            }else if (_columnDropCount <= 0 && !isColumnStill) {
                isColumnStill = true;
                
                if (_containerType == TileContainerTypeEnum.Ground || _containerType == TileContainerTypeEnum.Solid || _isObstacle || _isCaged) {
                    UpdateColumnStillInfoVertically();
                    if (OnGroundStillEvent != null) {
                        OnGroundStillEvent(this);
                    }
                }
            }
               
        }
    }

    private Transform _transform;

	private Vector3 _position;

	[SerializeField] private bool _isBooked;
	public bool isBooked
	{
		get{return _isBooked;}
		set{_isBooked = value;}
	}

    [SerializeField] private bool _isbookedBySlide;
    /// <summary>
    /// Every assignment, true or false, resets slideCheckCount to 60. While the cell is booked,
    /// Update decrements the counter each frame and clears the booking on the frame it reaches 0. A
    /// slide booking therefore lapses after 60 Update calls unless it is set again.
    /// </summary>
    public bool isBookedBySlide
    {
        get { return _isbookedBySlide; }
        set { 
            slideCheckCount = 60;
            _isbookedBySlide = value;
        }
    }

	

	[SerializeField] public Transform rightFrame;
	[SerializeField] public Transform leftFrame;
	[SerializeField] public Transform upperLeftFrame;
	[SerializeField] public Transform upperRightFrame;
	[SerializeField] public Transform lowerLeftFrame;
	[SerializeField] public Transform lowerRightFrame;

    /// <summary>
    /// The four direct neighbours are found once by CacheNeighbors in Awake. A neighbour stays null
    /// on any side whose isBoundary flag is true.
    /// </summary>
    private TileContainerBase _neighborUp;
    public TileContainerBase neighborUp
    {
        get { return _neighborUp; }
        set { _neighborUp = value; }
    }
    private TileContainerBase _neighborLeft;
    public TileContainerBase neighborLeft
    {
        get { return _neighborLeft; }
        set { _neighborLeft = value; }
    }
    private TileContainerBase _neighborRight;
    public TileContainerBase neighborRight
    {
        get { return _neighborRight; }
        set { _neighborRight = value; }
    }
    private TileContainerBase _neighborDown;
    public TileContainerBase neighborDown
    {
        get { return _neighborDown; }
        set { _neighborDown = value; }
    }

    public Column column;

    private tk2dSprite _containerSprite;

    private RayCaster _rayCaster;
    private int _containerLayerMask;

    private Tile _currentSpawner;
    public Tile currentSpawner
    {
        get { return _currentSpawner; }
        set { _currentSpawner = value; }
    }

	/// <summary>
	/// Set by a Ground container's InitGroundContainer on the cells above it, or found by searching
	/// down in InitNormalContainer, InitSolidContainer and UpdateGroundContainer. TriggerToSpawn,
	/// LateUpdate and HasAvailableSocketBelow read its column, so it has to be set before they run.
	/// </summary>
	private TileContainerBase _groundContainer = null;
	public TileContainerBase groundContainer 
    {
        get { return _groundContainer; }
        set { _groundContainer = value;}
    }
    
    /// <summary>
    /// Cells straight below, filled by InitContainersAllDirection in the order Physics2D.RaycastAll
    /// returns hits, nearest first. Loops that walk this array and stop at the first Solid, Ground
    /// or blocked cell rely on that order to look only at the stretch directly under this cell.
    /// </summary>
    private TileContainerBase[] _downwardContainers;
    public TileContainerBase[] downwardContainers 
    {
        get { return _downwardContainers; }
        set { _downwardContainers = value; }
    }
    private List<TileContainerBase> _downwardContainersIncludeMe;
    private List<TileContainerBase> _downwardContainersIncludeMeReversed;

    /// <summary>
    /// Cells straight above, nearest first. Unlike the downward array it keeps Ceiling and Spawner
    /// cells, so loops over it must stop at those themselves where that matters.
    /// </summary>
    private TileContainerBase[] _upwardContainers;
    public TileContainerBase[] upwardContainers 
    {
        get { return _upwardContainers; }
        set { _upwardContainers = value; }
    }

    private List<TileContainerBase> _leftContainers;
    public List<TileContainerBase> leftContainers 
    {
        get { return _leftContainers; }
        set { _leftContainers = value; }
    }
    private List<TileContainerBase> _rightContainers;
    public List<TileContainerBase> rightContainers 
    {
        get { return _rightContainers; }
        set { _rightContainers = value; }
    }
    private List<TileContainerBase> _leftUpContainers;
    public List<TileContainerBase> leftUpContainers 
    {
        get { return _leftUpContainers; }
    }
    private List<TileContainerBase> _rightUpContainers;
    public List<TileContainerBase> rightUpContainers 
    {
        get { return _rightUpContainers; }
    }
    private List<TileContainerBase> _leftDownContainers;
    public List<TileContainerBase> leftDownContainers 
    {
        get { return _leftDownContainers; }
    }
    private List<TileContainerBase> _rightDownContainers;
    public List<TileContainerBase> rightDownContainers 
    {
        get { return _rightDownContainers; }
    }
    /// <summary>
    /// The one cell touching each upper corner, found with a 0.3-unit ray from that corner.
    /// CanSlideNow, HasOrPotentiallyHasTileIn and LeftUpRightUpBlockCheck test these to see whether
    /// a tile could slide down into this cell diagonally.
    /// </summary>
    private TileContainerBase _leftUpContainer;
    private TileContainerBase _rightUpContainer;
    public TileContainerBase endPointEmptyContainer;
    
    private int _spaceUnit;
    public int spaceUnit {
        get { return _spaceUnit; }
    }
    [SerializeField] private int _destroiedColumTileCount;
    public int destroiedColumTileCount 
    {
        get { return _destroiedColumTileCount; }
    }

    private GFRectGrid _grid;
    public GFRectGrid grid {
        get { return _grid; }
        set { _grid = value; }
    }

    private Vector3 _gridCoordinate;
    public Vector3 gridCoordinate 
    {
        get { return _gridCoordinate; }
        set { _gridCoordinate = value; }
    }

    private int _tileElementCount;
    private TileGroup _tileGroup;
    private Transform _tileGroupTransform;
    private Transform _tilePrefab;
    private Tile _currentTile;
    public Tile currentTile 
    {
        get { return _currentTile; }
        set { _currentTile = value; }
    }

    private int _tLayerMask;
    private int _bLayerMask;
    private int _spawnerLayerMask;

    private Vector3 _rightOffset;
    private Vector3 _rightRayCastPoint;
    private Vector3 _leftOffset;
    private Vector3 _leftRayCastPoint;
    private Vector3 _upOffset;
    private Vector3 _upRayCastPoint;
    private Vector3 _downOffset;
    private Vector3 _downRayCastPoint;
    private Vector3 _leftDownRayCastPoint;
    private Vector3 _rightDownRayCastPoint;
    private Vector3 _leftUpRayCastPoint;
    private Vector3 _rightUpRayCastPoint;

    private ConditionConfig _conditionConfig;

    private bool _leftSlide;
    private bool _rightSlide;

    private TileContainerBase _oldSlideEntryContainer;
    private Task _slideEntryCheckRoutine;

    /// <summary>
    /// Set on the cell chosen as testContainer by a blocking cell above, and cleared on the other
    /// cells of that downward stretch. CheckUpwardContainerTriggerPoint looks for it above a cell,
    /// so an open slide target keeps the cells beneath it from counting as isolated.
    /// </summary>
    public bool _isTriggerPoint;
    public bool isTriggerPoint 
    {
        get { return _isTriggerPoint; }
        set { _isTriggerPoint = value; }
    }
    private bool _lastSlideChecked;
    private bool _slideTriggered;
    /// <summary>
    /// The open cell below this one that the slide-entry check is currently working on. It is
    /// chosen by UpdateTestContainer and evaluated in LateUpdate.
    /// </summary>
    private TileContainerBase testContainer;
    /// <summary>
    /// Turned on through ToggleSlideEntryCheck(true) by obstacle, caged, spidered and Solid cells.
    /// While it is on and the ground column is still, LateUpdate re-picks testContainer every
    /// frame.
    /// </summary>
    private bool _slideEntryCheck;
    private bool _hasEntry;

    /// <summary>
    /// Written by CanSlideNow and read a frame later by CheckSliderRoutine to choose which diagonal
    /// tile to pull in.
    /// </summary>
    public bool hasRightUpPoint;
    public bool hasLeftUpPoint;

    /// <summary>
    /// Result of the last HasAvailableSocketBelow call. ResetDownwardsContainers clears it on the
    /// other cells of a stretch.
    /// </summary>
    public bool hasAvailableSocket;

    public TileContainerBase capContainer;

    /// <summary>
    /// Cached once in Awake so EnterSlidePointCheckRoutine hands the same predicate to WaitUntil
    /// instead of building a new delegate each call.
    /// </summary>
    private UntilTaskPredicate CheckSlideProceedConditionDele;

    public bool inPostSlideCheck = false;
    private Task _enterPostSlideCheckRoutine;
    public bool hasVerticalMatch;

    /// <summary>
    /// True from EnterSlidePointCheckRoutine until the delayed callback in CheckSliderRoutine runs
    /// one frame later.
    /// </summary>
    private bool isCheckingSlidingRoutine;

    public bool isGrounded;

    private bool bookedBySlideCheck;
    private int slideCheckCount;


    /// <summary>
    /// Subscribes to the manager's drop-complete event, so TileGameManager.Instance must exist when
    /// the cell is enabled. UnegisterEvent removes the handler on disable and destroy.
    /// </summary>
    private void OnEnable()
    {
        TileGameManager.Instance.OnTileDropCompleteEvent += new TileGameManager.TileDropHandler(OnDropComplete);
    }
    /// <summary>
    /// Order matters here. _rayCaster is fetched first because InitGroundContainer casts through
    /// it. The direction lists are created before InitContainer because InitContainersAllDirection
    /// clears them. The layer masks and container size are set before CacheNeighbors and
    /// InitContainer cast rays. A Ground cell runs InitGroundContainer twice: once at the top, and
    /// again from InitContainer after those values are set.
    /// </summary>
    private void Awake() {
        _transform = this.transform;
        _rayCaster = _transform.GetComponentInChildren<RayCaster>();

        CheckSlideProceedConditionDele = new UntilTaskPredicate(CheckSlideProcessCondition);
        if (_containerType == TileContainerTypeEnum.Ground) { InitGroundContainer(); }

        _conditionConfig = GameObjectUtil.FindObjectByType<ConditionConfig>();

        _grid = _transform.root.GetComponentInChildren<GFRectGrid>();

        _downwardContainersIncludeMe = new List<TileContainerBase>();
        _downwardContainersIncludeMeReversed = new List<TileContainerBase>();
        _leftContainers = new List<TileContainerBase>();
        _rightContainers = new List<TileContainerBase>();
        _leftUpContainers = new List<TileContainerBase>();
        _rightUpContainers = new List<TileContainerBase>();
        _leftDownContainers = new List<TileContainerBase>();
        _rightDownContainers = new List<TileContainerBase>();
        _containerLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
        _containerSprite = _transform.GetComponentInChildren<tk2dSprite>();

        // Each cell is 1.28 world units square, and every ray start in this class is derived from
        // that size. For example, edge probes begin half a cell plus 0.05, which is 0.69 units,
        // from the centre. Until this line runs, GetContainerSize returns zero.
        _containerSize = new Vector2(1.28f, 1.28f);

        _tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
        _bLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Blocker);
        _spawnerLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Spawner);
        CacheNeighbors();
        
        InitContainer();
    }

    /// <summary>
    /// Start runs after the Awake of the objects loaded with this one, so the upward cells already
    /// have their transform and spawner mask when InitCurrentSpawner queries them. The tile prefab
    /// and group parent cached here are required by SpawnRandomTile.
    /// </summary>
    private void Start()
    {
        InitRayPosition();
        _tileGroupTransform = TileGameManager.Instance.tileGroupTransform;
        _tilePrefab = AssetLibrary.Instance.GetTilePrefab();
        InitCurrentSpawner();
    }

    /// <summary>
    /// Probes each side with a 0.1-unit ray. Vertical probes start half a cell plus 0.05 past the
    /// top or bottom edge, which is 0.69 from the centre. Horizontal probes start a full cell width
    /// plus 0.05 away (1.33), inside the span of a neighbour placed 1.28 away. A miss marks that
    /// side as a board boundary and leaves the neighbour null.
    /// </summary>
    private void CacheNeighbors()
    {
        Vector3 _castPos = new Vector3(base.transform.position.x, base.transform.position.y - GetContainerSize().y * 0.5f - 0.05f, 0);
        RaycastHit2D _hitDown = Physics2D.Raycast(_castPos, - Vector3.up, 0.1f, _containerLayerMask);
        if (_hitDown.collider)
        {
            _neighborDown = _hitDown.transform.GetComponent<TileContainerBase>();
            isBoundaryDown = false;
        }
        else
        {
            isBoundaryDown = true;
        }

        _castPos = new Vector3(base.transform.position.x, base.transform.position.y + GetContainerSize().y * 0.5f + 0.05f, 0);
        RaycastHit2D _hitUp = Physics2D.Raycast(_castPos, Vector3.up, 0.1f, _containerLayerMask);
        if (_hitUp.collider)
        {
            _neighborUp = _hitUp.transform.GetComponent<TileContainerBase>();
            isBoundaryUp = false;
        }
        else
        {
            isBoundaryUp = true;
        }

        _castPos = new Vector3(base.transform.position.x - GetContainerSize().x - 0.05f, base.transform.position.y, 0);
        RaycastHit2D _hitLeft = Physics2D.Raycast(_castPos, Vector3.left, 0.1f, _containerLayerMask);
        if (_hitLeft.collider)
        {
            _neighborLeft = _hitLeft.transform.GetComponent<TileContainerBase>();
            isBoundaryLeft = false;
        }
        else
        {
            isBoundaryLeft = true;
        }

        _castPos = new Vector3(base.transform.position.x + GetContainerSize().x + 0.05f, base.transform.position.y, 0);
        RaycastHit2D _hitRight = Physics2D.Raycast(_castPos, Vector3.right, 0.1f, _containerLayerMask);
        if (_hitRight.collider)
        {
            _neighborRight = _hitRight.transform.GetComponent<TileContainerBase>();
            isBoundaryRight = false;
        }
        else
        {
            isBoundaryRight = true;
        }
    }

    private Vector2 _containerSize = Vector2.zero;
    /// <summary>
    /// Ceiling and Spawner cells share the Normal setup. None of the type-specific setups fill
    /// _downwardContainers, so the direction lists are always built here on the first Awake.
    /// </summary>
    private void InitContainer()
    {
        switch (_containerType)
        {
            case TileContainerTypeEnum.Normal:
                InitNormalContainer();
                break;

            case TileContainerTypeEnum.Ceiling:
            case TileContainerTypeEnum.Spawner:                
                InitNormalContainer();
                break;
            case TileContainerTypeEnum.Empty:
                InitEmptyContainer();
                break;
            case TileContainerTypeEnum.Ground:
                InitGroundContainer();
                break;
            case TileContainerTypeEnum.Solid:
                InitSolidContainer();
                break;

            default:
                break;
        }

        if (_downwardContainers == null || _downwardContainers.Length <= 0)
        {
            InitContainersAllDirection();
        }
    }

    /// <summary>
    /// Raises the just-destroyed mark and queues a callback that clears it after
    /// WaitForFrame(frame). While the mark is set, CanSlideNow refuses this cell and
    /// CheckSlideProcessCondition returns false. Calls do not extend each other: the first pending
    /// callback to run clears the mark, even if a later call asked for more frames.
    /// </summary>
    public void SetJustDestroiedMarkOn(int frame) 
    {
        _tileJustDestroiedMark = true;
        ScheduledTaskManager.main.WaitForFrame(frame).Then(()=>{
            _tileJustDestroiedMark = false;
        });
    }

    /// <summary>
    /// A cell with no tile over it at startup is flagged as proletariatContainer. The Ground search
    /// casts 30 units down from the cell centre and keeps the first Ground cell hit, so with two
    /// Ground cells below, the nearer one wins.
    /// </summary>
    private void InitNormalContainer()
    {
        List<Blocker> currentBlocker = GetCurrentBlockers();
        if (GetCurrentTile() == null)
        {
            proletariatContainer = true;
        }

        RaycastHit2D[] _rayHits = Physics2D.RaycastAll(base.transform.position, Vector3.down, 30f, _containerLayerMask);
        if (_rayHits != null && _rayHits.Length > 0)
        {
            foreach (RaycastHit2D _hit in _rayHits)
            {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (_container.containerType == TileContainerTypeEnum.Ground)
                {
                    _groundContainer = _container;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks every cell above and keeps the last one whose spawner-layer tile is of Spawner type.
    /// Because the upward array runs nearest first, the farthest such spawner up the column ends up
    /// as currentSpawner. If none is found, the field keeps its earlier value.
    /// </summary>
    public void InitCurrentSpawner() {
        if (_upwardContainers.Length <= 0) {
            InitContainersAllDirection();
        }
        foreach (TileContainerBase upwardContainer in _upwardContainers) {

            Tile spawner = upwardContainer.GetCurrentSpawner();
            if (spawner != null) {
                if (spawner.tileType == TileTypeEnum.Spawner) {                    
                    _currentSpawner = spawner;
                }
            }            
        }
    }

    /// <summary>
    /// Rebuilds every directional list from 30-unit RaycastAll casts that start 0.05 outside the
    /// matching edge or corner of this cell. The single diagonal neighbours come from separate
    /// 0.3-unit casts from the upper corners.
    /// </summary>
    public void InitContainersAllDirection()
    {
        Vector2 _castPos = new Vector2(base.transform.position.x, base.transform.position.y - GetContainerSize().y * 0.5f - 0.05f);
        RaycastHit2D[] _rayHits = Physics2D.RaycastAll(_castPos, -Vector2.up, 30, _containerLayerMask);

        // The array is sized to the hit count. Ceiling and Spawner hits are skipped, and the
        // empty slots they leave are removed after the scan.
        _downwardContainers = new TileContainerBase[_rayHits.Length];
        if (_rayHits != null && _rayHits.Length > 0)
        {
            for (int i = 0; i < _rayHits.Length; i++)
            {
                TileContainerBase _container = _rayHits[i].collider.GetComponent<TileContainerBase>();
                if (!_downwardContainers.Contains(_container))
                {
                    if (_container.containerType == TileContainerTypeEnum.Ceiling || _container.containerType == TileContainerTypeEnum.Spawner) {
                        continue;
                    }
                    // Index i follows the hit index, so a container that is hit a second time, for
                    // example through a second collider, also leaves its later slot null.
                    _downwardContainers[i] = _container;
                }
            }
        }
        // Where keeps the hit order, so after compaction index 0 is still the nearest cell below.
        _downwardContainers = _downwardContainers.Where(c => c != null).ToArray();

        _castPos = new Vector2(base.transform.position.x, base.transform.position.y + GetContainerSize().y * 0.5f + 0.05f);
        RaycastHit2D[] _rayHitsUp = Physics2D.RaycastAll(_castPos, Vector2.up, 30, _containerLayerMask);

        // This array is not compacted. Ceiling and Spawner cells stay in it, and a repeated hit
        // leaves a null slot.
        _upwardContainers = new TileContainerBase[_rayHitsUp.Length];
        if (_rayHitsUp != null && _rayHitsUp.Length > 0)
        {
            for (int i = 0; i < _rayHitsUp.Length; i++)
            {
                TileContainerBase _container = _rayHitsUp[i].collider.GetComponent<TileContainerBase>();
                if (!_upwardContainers.Contains(_container))
                {
                    _upwardContainers[i] = _container;
                }
            }
        }

        _castPos = new Vector2(base.transform.position.x - GetContainerSize().x * 0.5f - 0.05f, base.transform.position.y);
        RaycastHit2D[] _rayHitsLeft = Physics2D.RaycastAll(_castPos, - Vector2.right, 30, _containerLayerMask);
        if (_rayHitsLeft != null && _rayHitsLeft.Length > 0)
        {
            // This list and the ones after it are cleared only when their ray hits something. When
            // a later rebuild finds no hits, the previous entries remain.
            _leftContainers.Clear();
            foreach (RaycastHit2D _hit in _rayHitsLeft)
            {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_leftContainers.Contains(_container))
                {
                    _leftContainers.Add(_container);
                }
            }
        }
        _castPos = new Vector2(base.transform.position.x + GetContainerSize().x * 0.5f + 0.05f, base.transform.position.y);
        RaycastHit2D[] _rayHitsRight = Physics2D.RaycastAll(_castPos, Vector2.right, 30, _containerLayerMask);
        if (_rayHitsRight != null && _rayHitsRight.Length > 0)
        {
            _rightContainers.Clear();
            foreach (RaycastHit2D _hit in _rayHitsRight)
            {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_rightContainers.Contains(_container))
                {
                    _rightContainers.Add(_container);
                }
            }
        }

        _castPos = new Vector2(base.transform.position.x - GetContainerSize().x * 0.5f - 0.05f, base.transform.position.y + GetContainerSize().y * 0.5f + 0.05f);
        RaycastHit2D[] _raysLeftUp = Physics2D.RaycastAll(_castPos, new Vector2(-1, 1), 30, _containerLayerMask);
        if (_raysLeftUp != null && _raysLeftUp.Length > 0) {
            _leftUpContainers.Clear();
            foreach (RaycastHit2D _hit in _raysLeftUp) {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_leftUpContainers.Contains(_container)) {
                    _leftUpContainers.Add(_container);
                }
            }
        }
        // A second, 0.3-unit cast from the same corner picks out only the nearest diagonal cell
        // for the slide checks. With no hit, the field keeps its previous value.
        RaycastHit2D _hits = Physics2D.Raycast(_castPos, new Vector2(-1, 1), 0.3f, _containerLayerMask);
        if (_hits) {
            _leftUpContainer = _hits.collider.GetComponent<TileContainerBase>();
        }



        _castPos = new Vector2(base.transform.position.x + GetContainerSize().x * 0.5f + 0.05f, base.transform.position.y + GetContainerSize().y * 0.5f + 0.05f);
        RaycastHit2D[] _raysRightUp = Physics2D.RaycastAll(_castPos, new Vector2(1, 1), 30, _containerLayerMask);
        if (_raysRightUp != null && _raysRightUp.Length > 0) {
            _rightUpContainers.Clear();
            foreach (RaycastHit2D _hit in _raysRightUp) {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_rightUpContainers.Contains(_container)) {
                    _rightUpContainers.Add(_container);
                }
            }
        }
        RaycastHit2D _hitsUp = Physics2D.Raycast(_castPos, new Vector2(1, 1), 0.3f, _containerLayerMask);
        if (_hitsUp) {
            _rightUpContainer = _hitsUp.collider.GetComponent<TileContainerBase>();
        }


        // down left
        _castPos = new Vector2(base.transform.position.x - GetContainerSize().x * 0.5f - 0.05f, base.transform.position.y - GetContainerSize().y * 0.5f - 0.05f);
        RaycastHit2D[] _rayLeftDown = Physics2D.RaycastAll(_castPos, new Vector2(-1, -1), 30, _containerLayerMask);
        if (_rayLeftDown != null && _rayLeftDown.Length > 0) {
            _leftDownContainers.Clear();
            foreach (RaycastHit2D _hit in _rayLeftDown) {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_leftDownContainers.Contains(_container)) {
                    _leftDownContainers.Add(_container);
                }
            }
        }

        _castPos = new Vector2(base.transform.position.x + GetContainerSize().x * 0.5f + 0.05f, base.transform.position.y - GetContainerSize().y * 0.5f - 0.05f);
        RaycastHit2D[] _rayRightDown = Physics2D.RaycastAll(_castPos, new Vector2(1, -1), 30, _containerLayerMask);
        if (_rayRightDown != null && _rayRightDown.Length > 0) {
            _rightDownContainers.Clear();
            foreach (RaycastHit2D _hit in _rayRightDown) {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (!_rightDownContainers.Contains(_container)) {
                    _rightDownContainers.Add(_container);
                }
            }
        }
    }

    /// <summary>
    /// Renderer.material returns a per-renderer instance that Unity creates on first access, so
    /// changes to the returned material affect only this tile. Returns null when no tile is over
    /// the cell.
    /// </summary>
    public Material GetCurrentTilesMaterial() 
    {
        Material result = null;
        Tile currentTile = GetCurrentTile();
        if (currentTile) {
            result = currentTile.GetComponentInChildren<Renderer>().material;
        }

        return result;
    }
    /// <summary>
    /// Walks up from the nearest cell and stops at the first cell that is null, not Normal, or
    /// caged, an obstacle or spidered. Empty Normal cells are passed over. At the first tile found,
    /// haveStockTile becomes true unless the tile is SpiderWeb, ColorStar or QuickSand, or its
    /// currentTile passes TestDestroyState. Example: an empty Normal cell then a Normal cell with
    /// an ordinary tile gives true; an empty Normal cell then a Ceiling gives false.
    /// </summary>
    public void UpdateStockState()
	{
        haveStockTile = false;
		foreach(TileContainerBase container in _upwardContainers){
            if (container != null) {
                if (container.containerType == TileContainerTypeEnum.Normal) {

                    if (container.isCaged == false && container.isObstacle == false && container.isSpidered == false &&
                        container.containerType != TileContainerTypeEnum.Spawner && container.containerType != TileContainerTypeEnum.Ceiling) {
                        Tile tile = container.GetCurrentTile();
                        if (tile != null) {

                            if (tile.tileType == TileTypeEnum.SpiderWeb ||
                                tile.tileType == TileTypeEnum.ColorStar ||
                                tile.tileType == TileTypeEnum.QuickSand ||
                                tile.currentTile.TestDestroyState()
                                ) {
                                break;
                            } else {
                                haveStockTile = true;
                                break;
                            }
                        }
                    }else {
                        break;
                    }
                } else {
                    break;
                }
            } else {
                break;
            }
        }
	}

    /// <summary>
    /// Builds the direction lists if needed, then takes the nearest Ground cell below. If there is
    /// none, the previous groundContainer stays.
    /// </summary>
    public void UpdateGroundContainer()
    {
        if (_downwardContainers == null || _downwardContainers.Length <= 0) {
            InitContainersAllDirection();
        }
        foreach(TileContainerBase bellow in _downwardContainers) {
            if (bellow.containerType == TileContainerTypeEnum.Ground) {
                _groundContainer = bellow;
                break;
            }
        }
    }

    /// <summary>
    /// Both methods go through the columnDropCount setter, so crossings between zero and one
    /// trigger the still/moving updates. Decreasing past zero gives negative counts, which the
    /// setter treats as still.
    /// </summary>
    public void IncreaseColumnDropCount() {
        columnDropCount++;
    }
    public void DecreaseColumnDropCount() {
        columnDropCount--;
    }

    public void IncreaseSlideCount() {
        _slideCount++;
    }

    public Queue<Move> dropMoveInfo
    { get { return _dropMoveInfo; } }

    /// <summary>
    /// Default to true and are overwritten by CacheNeighbors in Awake. A true flag means no cell
    /// was found on that side, and the matching neighbour field is null.
    /// </summary>
    public bool isBoundaryRight = true;
    public bool isBoundaryLeft = true;
    public bool isBoundaryUp = true;
    public bool isBoundaryDown = true;
    public bool isColumnStill = true;
    private void InitCeilingContainer()
    {
        _containerState = TileContainerStateEnum.Unfilled;
    }

    /// <summary>
    /// Marks the cell grounded and claims every container the child RayCaster finds within 20 units
    /// above, making this cell their groundContainer. When two Ground cells share a column, the
    /// cells above both get whichever cell ran this last.
    /// </summary>
    private void InitGroundContainer()
    {
        isGrounded = true;
        RaycastHit2D[] _ray = _rayCaster.CastRayUpAll(base.transform.position + new Vector3(0, GetContainerSize().y * 0.5f + 0.05f, 0), 20, _containerLayerMask);
        foreach (RaycastHit2D hit in _ray) 
        {
            TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();

            if(container != null)
            {
                container.groundContainer = this;
            }
        }
    }

    /// <summary>
    /// Copies this cell's isColumnStill to the cells above, up to the first Ceiling or Spawner. It
    /// also copies it to the cells below, up to but not including the first Ground cell.
    /// </summary>
    private void UpdateColumnStillInfoVertically() 
    {
        foreach (TileContainerBase upward in _upwardContainers) {
            if (upward.containerType == TileContainerTypeEnum.Ceiling || upward.containerType == TileContainerTypeEnum.Spawner) {
                break;
            }
            upward.isColumnStill = isColumnStill;
        }
        foreach (TileContainerBase downward in _downwardContainers) {
            if (downward.containerType == TileContainerTypeEnum.Ground) {
                break;
            }
            downward.isColumnStill = isColumnStill;
        }   

    }

    /// <summary>
    /// Delegate.Equals compares the target object and the method, so a new delegate built for the
    /// same method on the same object counts as registered. The result is true if any entry in the
    /// invocation list matches.
    /// </summary>
    public bool IsOnTileNeighbourDestroiedEventRegistered(tileDestroiedHandler testFunction) {
        Boolean _hasRegistered = false;
        if (OnTileNeighbourDestroiedEvent != null) {
            foreach (System.Delegate action in OnTileNeighbourDestroiedEvent.GetInvocationList()) {
                if (action.Equals(testFunction)) {
                    _hasRegistered = true;
                }
            }
        }
        return _hasRegistered;
    }
    /// <summary>
    /// Subscribes OnContainerChanged to the cell directly below, found with a 0.3-unit ray, so this
    /// Empty cell mirrors that cell's state from then on. UnegisterEvent repeats the same probe to
    /// unsubscribe. The method also turns on the renderer of a TileBlocker child, which it expects
    /// to exist.
    /// </summary>
    private void InitEmptyContainer()
    {
        Vector3 _container2downOffset = new Vector3(base.transform.position.x, base.transform.position.y - GetContainerSize().y * 0.5f - 0.05f, 0);
        RaycastHit2D _hits = Physics2D.Raycast(_container2downOffset, - Vector3.up, 0.3f, _containerLayerMask);
        if(_hits.collider)
        {
            TileContainerBase _container = _hits.collider.GetComponent<TileContainerBase>();
            if(_container)
            {
                _container.OnContainerStateChangedEvent += OnContainerChanged;
            }else {
                Debug.LogError("empty container init couldn't find downward container!");
            }
        }

        TileBlocker _blocker = GetComponentInChildren<TileBlocker>();
        _blocker.GetComponent<Renderer>().enabled = true;
        
        
    }

    /// <summary>
    /// Registers the cell in the manager's obstacleContainers and finds the nearest Ground cell
    /// below, as InitNormalContainer does. It then switches the slide-entry check on, so the open
    /// cell beneath can be fed diagonally.
    /// </summary>
    private void InitSolidContainer() {
        TileGameManager.Instance.obstacleContainers.Add(this);

        RaycastHit2D[] _rayHits = Physics2D.RaycastAll(base.transform.position, Vector3.down, 30f, _containerLayerMask);
        if (_rayHits != null && _rayHits.Length > 0)
        {
            foreach (RaycastHit2D _hit in _rayHits)
            {
                TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
                if (_container.containerType == TileContainerTypeEnum.Ground)
                {
                    _groundContainer = _container;
                    break;
                }
            }
        }

        ToggleSlideEntryCheck(true);
    }

    /// <summary>
    /// Only Empty cells copy the state. Assigning through the setter raises this cell's own event
    /// when the value changes, so a stack of Empty cells follows the bottom cell in turn.
    /// </summary>
    private void OnContainerChanged(TileContainerBase container)
    {
        if(containerType == TileContainerTypeEnum.Empty)
        {
            containerState = container.containerState;
        }
    }

    public void OnTileDestroied(TileBehaviour destroiedTile) 
    {
        if (OnTileDestriedEvent != null) 
        {
            OnTileDestriedEvent(destroiedTile);
        }

    }

    /// <summary>
    /// Scans the whole upward array without stopping, so a Solid, obstacle, spidered or caged cell
    /// anywhere above, even past a Ceiling, counts as a cap. Example: two empty Normal cells and
    /// then a caged cell above gives true.
    /// </summary>
    public bool HaveCapInColumn() {
        bool result = false;
        if (_upwardContainers.Length <= 0) {
            InitContainersAllDirection();
        }

        TileContainerBase[] containers = _upwardContainers;
        foreach (TileContainerBase container in containers) {
            if (container.isObstacle || container.containerType == TileContainerTypeEnum.Solid || container.isSpidered || container.isCaged) {
                result = true;
            }
        }

        return result;
    }
    /// <summary>
    /// Resolves the spawner lazily and does nothing without one. With no cap in the column, it asks
    /// the spawner for a tile for this cell, marks the cell triggeredToSpawn, and sets the column's
    /// changed flag. While that flag is set, HasAvailableSocketBelow ignores free cells in the
    /// column. This method does not check triggeredToSpawn first, so repeated calls ask again.
    /// </summary>
    private void TriggerToSpawn() {
        if (_currentSpawner == null) {            
            InitCurrentSpawner();
        }

        if (_currentSpawner != null) {
            //for mud and spider web, this column can't be filled!
            bool hasCap = HaveCapInColumn();
            if (hasCap == false) {
                _currentSpawner.OnContainerTileDestroy(this);
                this.triggeredToSpawn = true;

                _groundContainer.column.changed = true;

            }

        }
    }

    /// <summary>
    /// Requests a tile for this cell once, then walks the cells below until the first Solid, caged,
    /// obstacle or spidered one. Each unfilled Normal cell with no registered tile and no earlier
    /// request gets a tile from its own spawner. A filled Normal cell also gets one when it holds a
    /// tile other than ColorStar, QuickSand or SpiderWeb whose currentTile passes TestDestroyState.
    /// </summary>
    public void TriggerToSpawnAll() {
        if (_currentSpawner != null) {

            //for mud and spider web, this column can't be filled!
            bool hasCap = HaveCapInColumn();
            if (hasCap == false && triggeredToSpawn == false) {
                _currentSpawner.OnContainerTileDestroy(this);
                this.triggeredToSpawn = true;

                //check all other containers unfilled in this column
                TileContainerBase[] downwardContainers = this.downwardContainers;
                if (downwardContainers != null && downwardContainers.Length > 0) {
                    foreach (TileContainerBase downwardContainer in downwardContainers) {
                        if (downwardContainer.containerType == TileContainerTypeEnum.Solid ||
                            downwardContainer.isCaged ||
                            downwardContainer.isObstacle ||
                            downwardContainer.isSpidered) {
                            break;
                        }

                        if (downwardContainer.containerType == TileContainerTypeEnum.Normal) {
                            if (downwardContainer.containerState == TileContainerStateEnum.Unfilled) {
                                if (downwardContainer.registeredTile == null && downwardContainer.triggeredToSpawn == false) {
                                    downwardContainer.currentSpawner.OnContainerTileDestroy(downwardContainer);
                                    downwardContainer.triggeredToSpawn = true;
                                }
                            } else {
                                Tile tile = downwardContainer.GetCurrentTileBesideSpawner();

                                if (tile != null) {
                                    if (tile.currentTile != null) {
                                        if (tile.tileType != TileTypeEnum.ColorStar &&
                                            tile.tileType != TileTypeEnum.QuickSand &&
                                            tile.tileType != TileTypeEnum.SpiderWeb &&
                                            tile.tileType != TileTypeEnum.QuickSand &&
                                            tile.currentTile.TestDestroyState()
                                            ) {
                                            if (downwardContainer.registeredTile == null && downwardContainer.triggeredToSpawn == false) {
                                                downwardContainer.currentSpawner.OnContainerTileDestroy(downwardContainer);
                                                downwardContainer.triggeredToSpawn = true;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame, then starts TriggerDrop.
    /// </summary>
    private IEnumerator TriggerAboveTilesToDropRoutine() {
        yield return null;

        TriggerDrop();
    }

    /// <summary>
    /// Makes the spawn request first, then starts a coroutine that makes the column re-evaluate
    /// drops. Unity only runs that coroutine while this GameObject is active.
    /// </summary>
    public void TriggerSpawnAndDropEvaluate() {

        TriggerToSpawn();

        StartCoroutine(TriggerTilesAboveToDropRoutine());
    }

    /// <summary>
    /// Finds the ground container if it is missing. It then waits 0.8 seconds while the manager
    /// reports isDoubleSpecial, or a single frame otherwise, before calling DropEvaluate on the
    /// ground container's column.
    /// </summary>
    public IEnumerator TriggerTilesAboveToDropRoutine() {
        if(_groundContainer == null)
        {
            UpdateGroundContainer();
        }

        if (TileGameManager.Instance.isDoubleSpecial) {
            yield return new WaitForSeconds(0.8f);
        } else {
            yield return null;            
        }
        _groundContainer.column.DropEvaluate();
    }

    /// <summary>
    /// Runs TriggerDropRoutine through a Task. The handle is not kept, so nothing here can stop the
    /// routine.
    /// </summary>
    private void TriggerDrop() {
        Task _triggerDropTask = new Task(TriggerDropRoutine(), true);
    }

    /// <summary>
    /// For 10 consecutive frames, walks up from the nearest cell until the first obstacle, caged,
    /// sandy, spidered or Solid cell. Every non-spawner tile whose state machine is not in its
    /// slide state is put into drop state. Repeating over frames reaches tiles that arrive in these
    /// cells after the first pass.
    /// </summary>
    private IEnumerator TriggerDropRoutine() {
        int counter = 0;
        while (counter < 10) {
            foreach (TileContainerBase container in _upwardContainers) {
                if (container.isObstacle ||
                    container.isCaged ||
                    container.hasSand ||
                    container.isSpidered || 
                    container.containerType == TileContainerTypeEnum.Solid
                    )
                    {
                    break;
                }
                Tile tile = container.GetCurrentTileBesideSpawner();

                if (tile != null) {
                    if (tile.currentTile != null && tile.currentTile.stateMachine.currentState != tile.currentTile.slideState) {
                        tile.GoDropState();
                    }
                }



            }
            counter++;

            yield return null;
        }

    }

    public void OnBlockerDestroied(Blocker destroiedBlocker) {
        if (OnBlockerDestriedEvent != null) {
            OnBlockerDestriedEvent(destroiedBlocker);
        }
    }

    public void OnTileNeighbourDestroied(TileBehaviour destroiedTile)
    {
        if (OnTileNeighbourDestroiedEvent != null) 
        {
            OnTileNeighbourDestroiedEvent(destroiedTile);
        }        
    }






    public void AddDropMoveInfo(Move info)
    {
        _dropMoveInfo.Enqueue(info);
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException on an empty queue, so a move must have been
    /// added first.
    /// </summary>
    public Move GetDropMoveInfo()
    {
        Move info = _dropMoveInfo.Dequeue();
        return info;
    }

    public void ClearDropMoveInfo()
    {
        _dropMoveInfo.Clear();
    }

    /// <summary>
    /// Returns false at once unless the cell below is an unfilled, unbooked Normal cell; with no
    /// cell below it also returns false. At the left edge, a Solid, Empty or obstacle right
    /// neighbour makes the result false, and likewise at the right edge with the left neighbour. If
    /// neither side is open, the answer also requires the cell below to pass the same check,
    /// recursively. Example: a middle cell with Solid on both sides and a free cell below returns
    /// whatever that lower cell returns.
    /// </summary>
    public bool CheckPotentialSlide()
    {
        bool result = false;
		bool hasBorder = true;
		bool hasBorder2 = true;
		if(this.neighborDown != null)
		{
            if (this.neighborDown.containerType == TileContainerTypeEnum.Normal && this.neighborDown.containerState == TileContainerStateEnum.Unfilled && this.neighborDown.isBooked == false)
            {
                result = true;
            }else {
                return result;
            }
            if (this.isBoundaryLeft) {
                if (this.neighborRight.containerType == TileContainerTypeEnum.Solid ||
                     this.neighborRight.containerType == TileContainerTypeEnum.Empty ||
                this.neighborRight.isObstacle) 
                {
                    result = false;
                }
                hasBorder = false;
            }
            else if (this.neighborLeft.containerType == TileContainerTypeEnum.Solid || 
                this.neighborLeft.containerType == TileContainerTypeEnum.Empty ||
                this.neighborLeft.isObstacle) 
            {
                hasBorder = false;
            }
            if (isBoundaryRight) {
                if (this.neighborLeft.containerType == TileContainerTypeEnum.Solid ||
                this.neighborLeft.containerType == TileContainerTypeEnum.Empty ||
                this.neighborLeft.isObstacle) {
                    result = false;
                }
                hasBorder2 = false;
            }
            else if (this.neighborRight.containerType == TileContainerTypeEnum.Solid ||
                this.neighborRight.containerType == TileContainerTypeEnum.Empty ||
                this.neighborRight.isObstacle)
            {
                hasBorder2 = false;
            }
            if (!hasBorder && !hasBorder2 && !this.neighborDown.CheckPotentialSlide())
            {
                result = false;
            }
		}
        return result;
    }

    /// <summary>
    /// Random.Range(0, 101) uses the int overload and gives 0 to 100. Values 51 to 100 (50 of 101)
    /// try the upper-left tile first; the rest try upper-right first. The other side is tried only
    /// if the first attempt fails. The result reads the _leftSlide and _rightSlide fields set by
    /// the trigger methods.
    /// </summary>
    public bool CheckSlide()
    {
        bool result = false;
        float _random = UnityEngine.Random.Range(0, 101);
        bool _randomSwitch =_random > 50f ? true : false ;
        if (_randomSwitch) {
            if (!TriggerLeftUpSlide()) {
                TriggerRightUpSlide();
            }
        } else {
            if (!TriggerRightUpSlide()) {
                TriggerLeftUpSlide();
            }
        }
        if (_leftSlide || _rightSlide) {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Works only when this cell is an unfilled Normal cell. It reaches the diagonal through
    /// _neighborUp.neighborLeft, so a cell above is needed. A filled, unblocked Normal diagonal
    /// holding a stationary tile is sent into slide state with this cell as its target, and
    /// _leftSlide records the success. Each call also writes a Debug.Log line.
    /// </summary>
    private bool TriggerLeftUpSlide()
    {
        if (_containerType == TileContainerTypeEnum.Normal && _containerState == TileContainerStateEnum.Unfilled)
        {
            _leftSlide = false;
            Debug.Log(base.name + " ========================================== check left");
                TileContainerBase _upLeftContainer = _neighborUp.neighborLeft;
                if (_upLeftContainer != null && _upLeftContainer.containerType == TileContainerTypeEnum.Normal &&
                    _upLeftContainer.isObstacle == false &&
                    _upLeftContainer.isSpidered == false &&
                    _upLeftContainer.isCaged == false &&
                    _upLeftContainer.containerState == TileContainerStateEnum.Filled)
                {
                    Tile _tile = _upLeftContainer.GetCurrentTile();
                    if (_tile && _tile.currentTile.TestStationaryState())
                    {
                        _leftSlide = true;
                        TileStateData _upLeftData = new TileStateData();
                        _upLeftData.container = this;
                        _tile.GoSlideState(_upLeftData);
                    }
                }
        }
        return _leftSlide;
    }

    /// <summary>
    /// Mirror of TriggerLeftUpSlide for the upper-right cell, reached through
    /// _neighborUp.neighborRight, recording success in _rightSlide.
    /// </summary>
    private bool TriggerRightUpSlide()
    {
        if (_containerType == TileContainerTypeEnum.Normal && _containerState == TileContainerStateEnum.Unfilled)
        {
            Debug.Log(base.name + " ========================================== check right");
            _rightSlide = false;
                TileContainerBase _upRightContainer = _neighborUp.neighborRight;
                if (_upRightContainer != null && _upRightContainer.containerType == TileContainerTypeEnum.Normal && 
                    _upRightContainer.isObstacle == false &&
                    _upRightContainer.isSpidered == false &&
                    _upRightContainer.isCaged == false &&
                    _upRightContainer.containerState == TileContainerStateEnum.Filled)
                {
                    Tile _tile = _upRightContainer.GetCurrentTile();
                    if (_tile && _tile.currentTile.TestStationaryState())
                    {
                        _rightSlide = true;
                        TileStateData _data = new TileStateData();
                        _data.container = this;
                        _tile.GoSlideState(_data);
                    }
                }
        }
        return _rightSlide;
    }

    /// <summary>
    /// Caches probe points around the cell. Edge points sit 0.05 beyond the middle of each edge;
    /// corner points sit exactly on the corners. Example: a cell at (2, 3) gets a right point at
    /// (2.69, 3) and an upper-right corner at (2.64, 3.64). The points are fixed at Start and do
    /// not follow the cell if it moves. UnegisterEvent uses the down point.
    /// </summary>
    private void InitRayPosition()
    {
        _rightOffset = new Vector3(GetContainerSize().x * 0.5f + 0.05f, 0, 0);
        _rightRayCastPoint = transform.position + _rightOffset;

        _leftOffset = new Vector3(-GetContainerSize().x * 0.5f - 0.05f, 0, 0);
        _leftRayCastPoint = transform.position + _leftOffset;

        _upOffset = new Vector3(0, GetContainerSize().y * 0.5f + 0.05f, 0);
        _upRayCastPoint = transform.position + _upOffset;

        _downOffset = new Vector3(0, -GetContainerSize().y * 0.5f - 0.05f, 0);
        _downRayCastPoint = transform.position + _downOffset;


        Vector3 _leftDownOffset = new Vector3(-GetContainerSize().x * 0.5f, -GetContainerSize().y * 0.5f, 0);
        _leftDownRayCastPoint = transform.position + _leftDownOffset;

        Vector3 _rightDownOffset = new Vector3(GetContainerSize().x * 0.5f, -GetContainerSize().y * 0.5f, 0);
        _rightDownRayCastPoint = transform.position + _rightDownOffset;

        Vector3 _leftUpOffset = new Vector3(-GetContainerSize().x * 0.5f, GetContainerSize().y * 0.5f, 0);
        _leftUpRayCastPoint = transform.position + _leftUpOffset;

        Vector3 _rightUpOffset = new Vector3(GetContainerSize().x * 0.5f, GetContainerSize().y * 0.5f, 0);
        _rightUpRayCastPoint = transform.position + _rightUpOffset;
    }
    
    private void ContainerStateChanged()
    {
        if(OnContainerStateChangedEvent != null)
        {
            OnContainerStateChangedEvent(this);
        }
    }

    public void SetContainerType(TileContainerTypeEnum containerType)
    {
        switch (containerType)
        {
            case TileContainerTypeEnum.Ground:
                _containerState = TileContainerStateEnum.Filled;
                break;
            case TileContainerTypeEnum.Normal:
                break;
            case TileContainerTypeEnum.Solid:
                _containerState = TileContainerStateEnum.Filled;
                break;
            case TileContainerTypeEnum.Empty:
                _containerState = TileContainerStateEnum.Filled;
                break;
            case TileContainerTypeEnum.Ceiling:
            case TileContainerTypeEnum.Spawner:
                _containerState = TileContainerStateEnum.Unfilled;
                break;
            case TileContainerTypeEnum.None:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A single forward probe through the child RayCaster on the tile layer. It returns whatever
    /// tile is hit first, which can be a spawner tile sharing the cell; GetCurrentTileBesideSpawner
    /// is the variant that skips spawner tiles.
    /// </summary>
    public Tile GetCurrentTile()
    {
        Tile result = null;
        RaycastHit2D _hit = _rayCaster.CastRayForward(_tLayerMask);
        if (_hit.collider)
		{
			result = _hit.collider.GetComponent<Tile>();
		}
        return result;
	}

    /// <summary>
    /// Casts 5 units from the cell position along transform.forward, on the spawner layer only, and
    /// returns the first hit's Tile. The result is null if nothing is hit.
    /// </summary>
    public Tile GetCurrentSpawner()
    {
        Tile result = null;
        RaycastHit2D _hit = Physics2D.Raycast(_transform.position, _transform.forward, 5f, _spawnerLayerMask);
        if (_hit.collider != null) {
            result = _hit.collider.GetComponent<Tile>();
            if(result != null)
            {
                return result;
            }
        }
        return result;
   }

    /// <summary>
    /// Returns the first tile over the cell whose type is one of the listed matchable kinds,
    /// SpiderWeb included. Returns null if no tile matches.
    /// </summary>
    public Tile GetCurrentMatchableTile() {
        Tile result = null;
        RaycastHit2D[] _rayHits = _rayCaster.CastRayForwardAll(_tLayerMask);
        if (_rayHits != null && _rayHits.Length > 0) {
            foreach (RaycastHit2D _hit in _rayHits) {
                Tile _tile = _hit.collider.GetComponent<Tile>();
                if (_tile != null) {
                    if (_tile.tileType == TileTypeEnum.MatchFive || 
                        _tile.tileType == TileTypeEnum.Normal || 
                        _tile.tileType == TileTypeEnum.DiscolourTile ||
                        _tile.tileType == TileTypeEnum.TimeBomb ||
                        _tile.tileType == TileTypeEnum.TimeBonus ||
                        _tile.tileType == TileTypeEnum.MatchT ||
                        _tile.tileType == TileTypeEnum.SpecialHorizon ||
                        _tile.tileType == TileTypeEnum.SpecialVertical ||
                        _tile.tileType == TileTypeEnum.Super ||
                       _tile.tileType == TileTypeEnum.SpiderWeb) {
                        result = _tile;
                        break;
                    }

                }

            }
        }
        return result;
    }
    /// <summary>
    /// Spawner tiles sit on the tile layer too, so this method skips them and returns the first
    /// other tile hit. The spawn, drop and diagonal-slide checks use it.
    /// </summary>
    public Tile GetCurrentTileBesideSpawner()
    {
        Tile result = null;
        RaycastHit2D[] _rayHits = _rayCaster.CastRayForwardAll(_tLayerMask);
        if (_rayHits != null && _rayHits.Length > 0)
        {
            foreach (RaycastHit2D _hit in _rayHits)
            {
                Tile _tile = _hit.collider.GetComponent<Tile>();
                if (_tile != null)
                {
                    if (_tile.tileType != TileTypeEnum.Spawner) {
                        result = _tile;
                        break;
                    }
                    
                }
            }
        }
        return result;
    }

    
    /// <summary>
    /// Collects each distinct tile over the cell except Spawner, ColorStar, QuickSand and SpiderWeb
    /// tiles. It reads tileType without a null check, so every collider hit on the tile layer is
    /// expected to carry a Tile.
    /// </summary>
    public List<Tile> GetCurrentTiles()
    {
        List<Tile> result = new List<Tile>();
        RaycastHit2D[] _rayHits = _rayCaster.CastRayForwardAll(_tLayerMask);
        if (_rayHits != null && _rayHits.Length > 0)
        {
            foreach (RaycastHit2D _hit in _rayHits)
            {
                if (_hit.collider) 
                {
                    Tile _tile = _hit.collider.GetComponent<Tile>();
                    if (_tile.tileType == TileTypeEnum.Spawner ||
                        _tile.tileType == TileTypeEnum.ColorStar ||
                        _tile.tileType == TileTypeEnum.QuickSand ||
                        _tile.tileType == TileTypeEnum.SpiderWeb)
                    {
                    } else {
                       if (!result.Contains(_tile)) {
                            result.Add(_tile);
                        }
                    }  
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns each distinct blocker over the cell. The list is empty, never null, when nothing is
    /// hit, and CanSlideNow's Count check relies on that.
    /// </summary>
    public List<Blocker> GetCurrentBlockers()
    {
        RaycastHit2D[] _rayHits = _rayCaster.CastRayForwardAll(_bLayerMask);
        List<Blocker> _blockers = new List<Blocker>();
        if (_rayHits != null && _rayHits.Length > 0)
        {
            foreach (RaycastHit2D _hit in _rayHits)
            {
                Blocker _blocker = _hit.collider.GetComponent<Blocker>();
                if (!_blockers.Contains(_blocker))
                {
                    _blockers.Add(_blocker);
                }
            }
        }
        return _blockers;
    }
    /// <summary>
    /// The editor variants compute their own layer mask and cast from the transform with infinite
    /// length instead of using the RayCaster. They therefore depend on nothing that Awake sets up.
    /// </summary>
    public List<Blocker> GetCurrentBlockersEditor() {
        int _bLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Blocker);
        RaycastHit2D[] _rayHits = Physics2D.RaycastAll(base.transform.position, base.transform.forward, float.PositiveInfinity, _bLayerMask);
        List<Blocker> _blockers = new List<Blocker>();
        if (_rayHits != null && _rayHits.Length > 0) {
            foreach (RaycastHit2D _hit in _rayHits) {
                Blocker _blocker = _hit.collider.GetComponent<Blocker>();
                if (!_blockers.Contains(_blocker)) {
                    _blockers.Add(_blocker);
                }
            }
        }
        return _blockers;
    }

	public List<Tile> GetCurrentTilesEditor()
	{
        int _tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
        RaycastHit2D[] _rayHits = Physics2D.RaycastAll(base.transform.position, base.transform.forward, float.PositiveInfinity, _tLayerMask); 

		List<Tile> _tiles = new List<Tile>();
		if (_rayHits != null && _rayHits.Length > 0) 
		{
			foreach (RaycastHit2D _hit in _rayHits) 
			{
				Tile _tile = _hit.collider.GetComponent<Tile>();
                if (!_tiles.Contains(_tile)) {
                    _tiles.Add(_tile);
                }
			}
		}
		return _tiles;
	}

    private void UpdateObstacleState(bool on) {
    }

    /// <summary>
    /// Makes sure the downward array exists, since LateUpdate's scan indexes it. Turning the check
    /// on clears the evaluate guard, so the next LateUpdate can evaluate at once. Turning it off
    /// clears this cell's hasAvailableSocket and calls CanSlideNow on the current test cell, which
    /// refreshes that cell's hasLeftUpPoint and hasRightUpPoint. It then drops the test cell.
    /// </summary>
    public void ToggleSlideEntryCheck(bool toggle) {
        _oldSlideEntryContainer = null;
        if (_downwardContainers == null || _downwardContainers.Length <= 0) {
            InitContainersAllDirection();
        }
        if (toggle) {
            _evaluateTriggered = false;
            _slideEntryCheck = true;
        } else {
            _slideEntryCheck = false;
            if (testContainer != null) {
                hasAvailableSocket = false;
                testContainer.CanSlideNow();
                testContainer = null;
            }
        }
    }

    /// <summary>
    /// Runs after every Update of the frame, so isolation flags recomputed in Update are current.
    /// While the check is on and the ground column is still, the test cell is re-picked; otherwise
    /// a previous test cell, if any, is evaluated again. The guard allows one evaluation at a time
    /// and is released by a callback one frame later.
    /// </summary>
    private void LateUpdate() {
        if (_slideEntryCheck && _groundContainer.column.isColumnStill) {
            UpdateTestContainer();
        }
        if (testContainer != null && _evaluateTriggered == false) {
            bool hasEntry = false;
            _evaluateTriggered = true;
            hasEntry = testContainer.CanSlideNow();

            // On success the test cell is marked as a slider trigger point and starts its slide
            // routine. This needs three things: the test cell accepts a diagonal tile, it has a
            // free socket below, and this cell's own isCheckingSlidingRoutine is false.
            if (hasEntry && testContainer.HasAvailableSocketBelow() && isCheckingSlidingRoutine == false) {
                testContainer.isSliderTriggerPoint = true;
                testContainer.EnterSlidePointCheckRoutine();
                hasEntry = false;
            }
            ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
                _evaluateTriggered = false;
            });
        }  

    }

    /// <summary>
    /// Decides whether a tile may slide diagonally into this cell right now, and records each open
    /// side in hasLeftUpPoint and hasRightUpPoint for CheckSliderRoutine. Non-Normal cells always
    /// return false. The method returns false before either side is examined if any of these hold:
    /// the manager is busy, the cell is filled or booked, it carries a just-destroyed mark or a
    /// slide booking, or a diagonal tile is already booked for a slide.
    /// </summary>
    public bool CanSlideNow() {
        bool result = false;
        hasRightUpPoint = false;
        hasLeftUpPoint = false;
  
        if (_containerType == TileContainerTypeEnum.Normal) {         
            if (TileGameManager.Instance.destroying || TileGameManager.Instance.inMoveState || TileGameManager.Instance.leftOverMerging || TileGameManager.Instance.isDoubleSpecial || TileGameManager.Instance.quickSandInfecting || isBooked || containerState == TileContainerStateEnum.Filled || tileJustDestroiedMark || isBookedBySlide) {
                return result;
            }
            Tile upperLeftTile = null;
            if (_leftUpContainer != null) {
                upperLeftTile = _leftUpContainer.GetCurrentTileBesideSpawner();
                if (upperLeftTile != null && upperLeftTile.isBookedForSlide) {
                    return result;
                }
            }
            Tile upperRightTile = null;
            if (_rightUpContainer != null) {
                upperRightTile = _rightUpContainer.GetCurrentTileBesideSpawner();
                if (upperRightTile != null && upperRightTile.isBookedForSlide) {
                    return result;
                }
            }
            // The right side counts only when this cell is not on the right edge and the
            // upper-right cell exists and is open. A Solid right neighbour, or a filled Empty one,
            // opens the side at once. Otherwise the right neighbour must be filled, with no
            // registered tile and no just-destroyed mark, and must hold either a stationary tile
            // or a blocker. The upper-right Normal or Spawner cell must then hold a tile or be
            // booked.
            if (!isBoundaryRight &&
                _rightUpContainer != null &&
                _rightUpContainer.isObstacle == false && 
                _rightUpContainer.isCaged == false &&
                _rightUpContainer.isSpidered == false &&
                _rightUpContainer.containerType != TileContainerTypeEnum.Solid &&
                _rightUpContainer.containerType != TileContainerTypeEnum.Empty)
            {
                //neibour solid then free to go
                if (_neighborRight.containerType == TileContainerTypeEnum.Solid) {
                    hasRightUpPoint = true;
                }else if (_neighborRight.containerType == TileContainerTypeEnum.Empty) {
                    if (_neighborRight.containerState == TileContainerStateEnum.Filled)
                        hasRightUpPoint = true;
                 }else if (_neighborRight.containerState == TileContainerStateEnum.Filled) {

                    if (_neighborRight.registeredTile == null && 
                            _neighborRight.tileJustDestroiedMark == false) {
                            if (_neighborRight.containerState == TileContainerStateEnum.Filled || _neighborRight.isObstacle || 
                                _neighborRight.isSpidered || 
                                _neighborRight.isCaged) {
                            Tile _neighborRightTile = _neighborRight.GetCurrentTileBesideSpawner();
                            if (_neighborRightTile != null && _neighborRightTile.currentTile.TestStationaryState()) {
                                if (_rightUpContainer.containerType == TileContainerTypeEnum.Normal||_rightUpContainer.containerType == TileContainerTypeEnum.Spawner) {
                                    if (upperRightTile != null || _rightUpContainer.isBooked) {
                                        if (_rightUpContainer.isCaged == false && _rightUpContainer.isSpidered == false && _rightUpContainer.isObstacle == false) {
                                            hasRightUpPoint = true;
                                        }
                                    }
                                }
                            } else {
                                List<Blocker> blockers = _neighborRight.GetCurrentBlockers();
                                if (blockers != null && blockers.Count > 0) {
                                    if (_rightUpContainer.containerType == TileContainerTypeEnum.Normal||_rightUpContainer.containerType == TileContainerTypeEnum.Spawner) {
                                        Tile _rightUpTile = _rightUpContainer.GetCurrentTileBesideSpawner();
                                        if (_rightUpTile != null || _rightUpContainer.isBooked) {
                                            if (_rightUpContainer.isCaged == false && _rightUpContainer.isSpidered == false && _rightUpContainer.isObstacle == false) {
                                                hasRightUpPoint = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Mirror for the left side. Here the neighbour tests use "not Unfilled" where the
            // right side uses "Filled".
            if (!isBoundaryLeft &&
                _leftUpContainer != null && 
                _leftUpContainer.isObstacle == false &&
                _leftUpContainer.isCaged == false &&
                _leftUpContainer.isSpidered == false  &&
                _leftUpContainer.containerType != TileContainerTypeEnum.Solid &&
                _leftUpContainer.containerType != TileContainerTypeEnum.Empty)
            {
                //neibour solid then free to go
                if (_neighborLeft.containerType == TileContainerTypeEnum.Solid) {
                    hasLeftUpPoint = true;
                } else if (_neighborLeft.containerType == TileContainerTypeEnum.Empty) {
                   if (_neighborLeft.containerState == TileContainerStateEnum.Filled)
                        hasLeftUpPoint = true;
                }else if (_neighborLeft.containerState != TileContainerStateEnum.Unfilled) {
                    if (_neighborLeft.registeredTile == null &&
                            _neighborLeft.tileJustDestroiedMark == false) {
                            if (_neighborLeft.containerState != TileContainerStateEnum.Unfilled || _neighborLeft.isObstacle || 
                                _neighborLeft.isSpidered || 
                            _neighborLeft.isCaged) {
                            Tile _neighborLeftTile = _neighborLeft.GetCurrentTileBesideSpawner();

                            if (_neighborLeftTile != null && _neighborLeftTile.currentTile.TestStationaryState()) {
                                if (_leftUpContainer.containerType == TileContainerTypeEnum.Normal||_leftUpContainer.containerType == TileContainerTypeEnum.Spawner) {
                                    if (upperLeftTile != null || _leftUpContainer.isBooked) {
                                        if (_leftUpContainer.isCaged == false && _leftUpContainer.isObstacle == false && _leftUpContainer.isSpidered == false) {
                                            hasLeftUpPoint = true;
                                        }
                                    }
                                }
                            } else {
                                List<Blocker> blockers = _neighborLeft.GetCurrentBlockers();
                                if (blockers != null && blockers.Count > 0) {
                                    if (_leftUpContainer.containerType == TileContainerTypeEnum.Normal||_leftUpContainer.containerType == TileContainerTypeEnum.Spawner) {
                                        Tile _leftUpTile = _leftUpContainer.GetCurrentTileBesideSpawner();
                                        if (_leftUpTile != null || _leftUpContainer.isBooked) {
                                            if (_leftUpContainer.isCaged == false && _leftUpContainer.isObstacle == false && _leftUpContainer.isSpidered == false) {
                                                hasLeftUpPoint = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (hasLeftUpPoint || hasRightUpPoint) {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Walks down until the first Solid, Ground, caged, obstacle or spidered cell. It succeeds at
    /// the first unfilled, unbooked Normal cell with no registered tile, but only while this cell's
    /// ground column is not marked changed. Failing that, this cell itself succeeds when it is
    /// unfilled, not sliding in, not booked and has no registered tile, unless
    /// IsTilesAndContainerCountMatch says the tiles already cover the free cells. The result is
    /// also kept in hasAvailableSocket.
    /// </summary>
    public bool HasAvailableSocketBelow()
    {
        hasAvailableSocket = false;
        foreach (TileContainerBase bc in this.downwardContainers)
        {
            if(bc.containerType == TileContainerTypeEnum.Solid ||        
               bc.containerType == TileContainerTypeEnum.Ground ||        
               bc.isCaged ||
               bc.isObstacle ||
               bc.isSpidered)
            {
                break;
            }
            if(bc.containerState == TileContainerStateEnum.Unfilled && 
                bc.containerType == TileContainerTypeEnum.Normal &&
               bc.registeredTile == null && 
               bc.isBooked == false &&
               groundContainer.column.changed == false)
            {
                hasAvailableSocket = true;
                break;
            }
        }
        if(hasAvailableSocket == false)
        {
            if(this.containerState == TileContainerStateEnum.Filled)
            {
                hasAvailableSocket = false;
            }else if(this.slidingIn == false && this.isBooked == false && this.registeredTile == null && this.containerState != TileContainerStateEnum.Filled)
            {
				if (IsTilesAndContainerCountMatch())
				{
					hasAvailableSocket = false;
				}else 
                {
                    hasAvailableSocket = true;
                }
            }
        }
        return hasAvailableSocket;
    }

	/// <summary>
	/// Counts, from downward RaycastAll casts from the cell centre, the distinct free Normal cells
	/// and the distinct uncaged tiles of ordinary kinds. A free cell here is unbooked, has no
	/// registered tile, is not sliding in, and is not caged, an obstacle or spidered. The method
	/// returns true when the tiles are at least as many as the free cells. Example: 3 free cells
	/// and 2 tiles gives false, so HasAvailableSocketBelow reports a socket; 3 and 3 gives true.
	/// </summary>
	private bool IsTilesAndContainerCountMatch()
	{
		//only will be used for tiles that can be dropped, so won't care empty and obstacle containers
        RaycastHit2D[] _containerRayHits = Physics2D.RaycastAll(_transform.position, - Vector2.up, _containerLayerMask);
        RaycastHit2D[] _tilesRayHits = Physics2D.RaycastAll(_transform.position, - Vector2.up, _tLayerMask);

		List<TileContainerBase> _result = new List<TileContainerBase>();
		foreach (RaycastHit2D _hit in _containerRayHits) 
		{
			TileContainerBase _container = _hit.collider.GetComponent<TileContainerBase>();
            if (_container != null &&
                _container.containerType == TileContainerTypeEnum.Normal && 
                _container.isBooked == false &&
                _container.registeredTile == null &&
                _container.slidingIn == false && 
                _container.isObstacle == false &&
                _container.isCaged == false &&
                _container.isSpidered == false && 
				!_result.Contains(_container))
			{
				_result.Add(_container);
			}
		}

		List<Tile> _tiles = new List<Tile>();
		foreach (RaycastHit2D _hit in _tilesRayHits) 
		{
			Tile _tile = _hit.collider.GetComponent<Tile>();
            if (_tile != null)
			{
				if (_tile.tileType == TileTypeEnum.Normal || 
					_tile.tileType == TileTypeEnum.DiscolourTile || 
                    _tile.tileType == TileTypeEnum.TimeBomb || 
                    _tile.tileType == TileTypeEnum.TimeBonus ||
                    _tile.tileType == TileTypeEnum.Item||
                    _tile.tileType == TileTypeEnum.MatchFive || 
                    _tile.tileType == TileTypeEnum.MatchT ||
                    _tile.tileType == TileTypeEnum.SpecialHorizon ||
                    _tile.tileType == TileTypeEnum.SpecialVertical ||
                    _tile.tileType == TileTypeEnum.Super)
				{
                    if (!_tile.isCaged && !_tiles.Contains(_tile))
                    {
                        _tiles.Add(_tile);
                    }
				}
			}
		}

		if(_tiles.Count >= _result.Count)
		{
            return true;
        }
		return false;
	}

    /// <summary>
    /// Starts with no test cell and walks down. At the first Solid, Ground, caged, obstacle or
    /// spidered cell, it clears that cell's trigger and socket flags and stops; other non-Normal
    /// cells are passed over. The first Normal cell that is not isolated, or is isolated but
    /// HasOrPotentiallyHasTileIn, becomes the test cell and trigger point. If the walk ends without
    /// one, testContainer stays null and earlier flags remain.
    /// </summary>
    private void UpdateTestContainer() {
        testContainer = null;
        for (int i = 0; i < _downwardContainers.Length; i++) {
            if (_downwardContainers[i].containerType == TileContainerTypeEnum.Solid ||
                _downwardContainers[i].containerType == TileContainerTypeEnum.Ground ||
                _downwardContainers[i].isCaged ||
                _downwardContainers[i].isObstacle ||
                _downwardContainers[i].isSpidered) {
                _downwardContainers[i].isTriggerPoint = false;
                _downwardContainers[i].isSliderTriggerPoint = false;
                _downwardContainers[i].hasAvailableSocket = false;
                break;
            } else if (_downwardContainers[i].containerType == TileContainerTypeEnum.Normal) {
                if (_downwardContainers[i].isIsolated) {
                    if (_downwardContainers[i].HasOrPotentiallyHasTileIn() == true) {
                        testContainer = _downwardContainers[i];
                        testContainer.isTriggerPoint = true;
                        ResetDownwardsContainers();
                        break;
                    }
                } else {
					testContainer = _downwardContainers[i];
					testContainer.isTriggerPoint = true;
                    ResetDownwardsContainers();
					break;
				}
            }
        }
    }
    
    /// <summary>
    /// Clears isTriggerPoint and hasAvailableSocket on every downward cell except the test cell,
    /// including cells past a blocker. It leaves isSliderTriggerPoint unchanged.
    /// </summary>
    private void ResetDownwardsContainers() 
    {
        for (int i = 0; i < _downwardContainers.Length; i++) 
        {
            if (_downwardContainers[i] != testContainer) 
            {
                _downwardContainers[i].isTriggerPoint = false;
                _downwardContainers[i].hasAvailableSocket = false;
            }
        }
    }

    /// <summary>
    /// Uses the same selection as UpdateTestContainer, but also stops at a cell booked by a slide.
    /// It evaluates the chosen cell in a callback after WaitForFrame(5), reading testContainer as
    /// it is at that moment rather than as chosen.
    /// </summary>
    private void LaterUpdate() {

        if (_slideEntryCheck == true) {
            bool hasEntry = false;
            testContainer = null;
            foreach (TileContainerBase container in _downwardContainers) {

                if (container.containerType == TileContainerTypeEnum.Solid ||
                   container.containerType == TileContainerTypeEnum.Ground ||
                    container.isCaged ||
                    container.isBookedBySlide ||
                    container.isObstacle ||
                    container.isSpidered) {
                    container.isTriggerPoint = false;
                    container.isSliderTriggerPoint = false;
                    container.hasAvailableSocket = false;
                    break;
                } else if (container.containerType == TileContainerTypeEnum.Normal) {
                    if (container.isIsolated) {
                        if (container.HasOrPotentiallyHasTileIn() == true) {
                            testContainer = container;
                            testContainer.isTriggerPoint = true;
                            foreach (TileContainerBase c in _downwardContainers) {
                                if (c != testContainer) {
                                    c.isTriggerPoint = false;
                                    c.hasAvailableSocket = false;
                                }
                            }
                            break;
                        }
                    } else {
                        testContainer = container;
                        testContainer.isTriggerPoint = true;
                        foreach (TileContainerBase c in _downwardContainers) {
                            if (c != testContainer) {
                                c.isTriggerPoint = false;
                                c.hasAvailableSocket = false;
                            }
                        }
                        break;
                    }
                }

            }

            if (testContainer != null && _evaluateTriggered == false) 
            {
                _evaluateTriggered = true;
                ScheduledTaskManager.main.WaitForFrame(5).Then(()=>{
                    _evaluateTriggered = false;
                    if (testContainer != null) {
                        hasEntry = testContainer.CanSlideNow();
                        if (hasEntry && testContainer.HasAvailableSocketBelow() && isCheckingSlidingRoutine == false) {
                            testContainer.isSliderTriggerPoint = true;
                            testContainer.EnterSlidePointCheckRoutine();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// True when the upper-left or upper-right cell is an open Normal or Spawner cell that is
    /// filled, booked, or has a registered tile, so a tile is there or on its way to slide in. A
    /// diagonal that is missing, on the edge side, or blocked contributes nothing.
    /// </summary>
    private bool HasOrPotentiallyHasTileIn()
    {
        bool result = false;
        bool hasLeftSocket = false;
        bool hasRightSocket = false;
        if(this.isBoundaryRight == false && this._rightUpContainer != null)
        {            
            if (_rightUpContainer.containerType == TileContainerTypeEnum.Solid ||
                _rightUpContainer.containerType == TileContainerTypeEnum.Empty ||
                _rightUpContainer.isCaged ||
                _rightUpContainer.isSpidered ||
                _rightUpContainer.isObstacle) {

                hasRightSocket = false;
            } else if (_rightUpContainer.containerType == TileContainerTypeEnum.Normal || _rightUpContainer.containerType == TileContainerTypeEnum.Spawner)
            {
                if(_rightUpContainer.containerState == TileContainerStateEnum.Filled)
                {
                    hasRightSocket = true;
                }else if(_rightUpContainer.isBooked || _rightUpContainer.registeredTile != null)
                {
                    hasRightSocket = true;
                }
            }
        }
        
        if(this.isBoundaryLeft == false && this._leftUpContainer != null)
        {            
            if (_leftUpContainer.containerType == TileContainerTypeEnum.Solid ||
                _leftUpContainer.containerType == TileContainerTypeEnum.Empty ||
                _leftUpContainer.isCaged ||
                _leftUpContainer.isSpidered ||
                _leftUpContainer.isObstacle)
            {
                hasLeftSocket = false;
            }else if(_leftUpContainer.containerType == TileContainerTypeEnum.Normal || _leftUpContainer.containerType == TileContainerTypeEnum.Spawner)
            {
                if (_leftUpContainer.containerState == TileContainerStateEnum.Filled)
                {
                    hasLeftSocket = true;
                }else if (_leftUpContainer.isBooked || _leftUpContainer.registeredTile != null)
                {
                    hasLeftSocket = true;
                }
            }
        }
        if(hasLeftSocket || hasRightSocket)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Collects this cell when it is free, then every cell below, filled or not, until the first
    /// Solid, Ground, caged, obstacle or booked cell.
    /// </summary>
    private List<TileContainerBase> GetNormalContainerDownwards()
    {
        List<TileContainerBase> result = new List<TileContainerBase>();
        if(this.isBooked == false && this.containerState != TileContainerStateEnum.Filled)
        {
            result.Add(this);
        }
        foreach (TileContainerBase bc in this.downwardContainers)
        {
            if(bc.containerType == TileContainerTypeEnum.Solid ||
               bc.containerType == TileContainerTypeEnum.Ground ||
               bc.isCaged ||                 
               bc.isObstacle || 
               bc.isBooked)
            {
                break;
            }
            result.Add(bc);
        }

        return result;
    }

    /// <summary>
    /// Returns the tiles themselves, and a caller can take Count. For each given cell it adds the
    /// non-spawner tile, stopping at the first Solid, Ground, caged, obstacle or booked cell.
    /// </summary>
    private List<Tile> GetTileCountDownwards(List<TileContainerBase> containers) {
        List<Tile> result = new List<Tile>();
        if (containers != null && containers.Count > 0) {
            foreach (TileContainerBase container in containers) {

                if (container.containerType == TileContainerTypeEnum.Solid ||
               container.containerType == TileContainerTypeEnum.Ground ||
               container.isCaged ||
               container.isObstacle ||
               container.isBooked) {
                    break;
                }

                Tile containerTile = container.GetCurrentTileBesideSpawner();
                if (containerTile != null) {
                    result.Add(containerTile);
                }
            }
        }


        return result;
    }

    /// <summary>
    /// Acts only on a cell marked as a slider trigger point. CheckSliderRoutine does the slide a
    /// frame later. The WaitUntil registered after it has an empty continuation, so the slide's
    /// timing does not depend on CheckSlideProcessCondition.
    /// </summary>
    public void EnterSlidePointCheckRoutine() {
        if (this.isSliderTriggerPoint == true) {
            isCheckingSlidingRoutine = true;
            CheckSliderRoutine();
            ScheduledTaskManager.main.WaitUntil(CheckSlideProceedConditionDele).Then(() => {
            });
        }
    }

    /// <summary>
    /// The elapsed-time argument is ignored. The predicate holds once the just-destroyed mark and
    /// the slide booking are both clear.
    /// </summary>
    private bool CheckSlideProcessCondition(float elapse) {
        if (!this.tileJustDestroiedMark && this.isBookedBySlide == false)
            return true;
        return false;
    }

    /// <summary>
    /// Random.Range(0, 100) gives 0 to 99 here, so values 51 to 99 (49 of 100) try the upper-left
    /// side first. The preferred side is tried only if CanSlideNow marked it open. The other side
    /// is the fallback when it was also marked open and the first attempt failed. The flags used
    /// are those left by the latest CanSlideNow call on this cell.
    /// </summary>
    private void CheckSliderRoutine() {
        ScheduledTaskManager.main.WaitForFrame(1).Then(()=>{
            bool hasEntry = true;
            isCheckingSlidingRoutine = false;
            float _random = UnityEngine.Random.Range(0, 100);
            bool _randomSwitch = _random > 50f ? true : false;
            if (_randomSwitch) {
                if (hasLeftUpPoint == true) {
                    hasEntry = TriggerLeftUpSideSlide();
                    if (!hasEntry && hasRightUpPoint == true) {
                        hasEntry = TriggerRightUpSideSlide();
                    }
                }else if (hasRightUpPoint == true) {
                    hasEntry = TriggerRightUpSideSlide();
                }
            } else {
                if (hasRightUpPoint == true) {
                    hasEntry = TriggerRightUpSideSlide();
                    if (!hasEntry && hasLeftUpPoint == true) {
                        hasEntry = TriggerLeftUpSideSlide();
                    }
                }else if (hasLeftUpPoint == true) {
                    hasEntry = TriggerLeftUpSideSlide();
                }                 
            }

        });
    }

    /// <summary>
    /// Reaches the upper-left cell through _neighborLeft.neighborUp and pulls in its non-spawner
    /// tile. This needs the cell to be neither caged nor an obstacle, the tile to be of an ordinary
    /// kind (Item included) and not already sliding, and this cell not to be booked by a slide yet.
    /// On success it books this cell and the tile, starts the tile's slide towards this cell, and
    /// clears the trigger-point mark. Because the booking is checked first, another call after a
    /// success does nothing.
    /// </summary>
    private bool TriggerLeftUpSideSlide()
    {
        bool hasEntry = false;
        TileContainerBase _upLeftContainer = null;
        if (isBoundaryLeft == false) {
            _upLeftContainer = _neighborLeft.neighborUp;
        }
        if (_upLeftContainer != null && 
            _upLeftContainer.isCaged == false &&
            _upLeftContainer.isObstacle == false
            && isBookedBySlide == false) {
            Tile _tile = _upLeftContainer.GetCurrentTileBesideSpawner();
                    if (_tile)
                    {
                            if (_tile.tileType == TileTypeEnum.Normal ||
                                _tile.tileType == TileTypeEnum.DiscolourTile ||
                                _tile.tileType == TileTypeEnum.TimeBomb ||
                                _tile.tileType == TileTypeEnum.TimeBonus ||
								_tile.tileType == TileTypeEnum.MatchFive ||
								_tile.tileType == TileTypeEnum.MatchT ||
								_tile.tileType == TileTypeEnum.SpecialHorizon ||
								_tile.tileType == TileTypeEnum.SpecialVertical ||
								_tile.tileType == TileTypeEnum.Super  ||
								_tile.tileType == TileTypeEnum.Item){
                                if (_tile.currentTile.TestSlideState() == false)
                                {                                        
                                        TileStateData _upLeftData = new TileStateData();
                                        slidingIn = true;
                                        isBookedBySlide = true;
                                        _upLeftData.container = this;
                                        _tile.isBookedForSlide = true;
                                        _tile.GoSlideState(_upLeftData);
                                        isSliderTriggerPoint = false;                                          
                                hasEntry = true;                    
                                }
                            }
                    }
                }

        return hasEntry;
    }

    /// <summary>
    /// Mirror of TriggerLeftUpSideSlide for the upper-right cell, reached through
    /// _neighborRight.neighborUp.
    /// </summary>
    private bool TriggerRightUpSideSlide()
    {
        bool hasEntry = false;

        TileContainerBase _upRightContainer = null;
        if (isBoundaryRight == false) {
            _upRightContainer = _neighborRight.neighborUp;
        }

        if (_upRightContainer != null && 
            _upRightContainer.isCaged == false && 
            _upRightContainer.isObstacle == false
            && isBookedBySlide == false) {
            Tile _tile = _upRightContainer.GetCurrentTileBesideSpawner();
            if (_tile)
            {
                if (_tile.tileType == TileTypeEnum.Normal ||
                    _tile.tileType == TileTypeEnum.DiscolourTile ||
                    _tile.tileType == TileTypeEnum.TimeBomb ||
                    _tile.tileType == TileTypeEnum.TimeBonus ||
                    _tile.tileType == TileTypeEnum.MatchFive ||
                    _tile.tileType == TileTypeEnum.MatchT ||
                    _tile.tileType == TileTypeEnum.SpecialHorizon ||
                    _tile.tileType == TileTypeEnum.SpecialVertical ||
                    _tile.tileType == TileTypeEnum.Super  ||
                        _tile.tileType == TileTypeEnum.Item){
                    if (_tile.currentTile.TestSlideState() == false)
                    {
                        TileStateData _upRightData = new TileStateData();
                        _upRightData.container = this;
                        slidingIn = true;
                        isBookedBySlide = true;
                        _tile.isBookedForSlide = true;
                        _tile.GoSlideState(_upRightData);
                        isSliderTriggerPoint = false;
                        hasEntry = true;
                    }
                }
            }
        }

        return hasEntry;
    }

    /// <summary>
    /// True only when there is a cell below and a tile is over it, so the bottom row always gets
    /// false.
    /// </summary>
    private bool UpdateContainerGrounded()
    {
        bool _result = false;
        if(_neighborDown != null)
        {
            if(_neighborDown.GetCurrentTile() ==null)
            {
                _result = false;
            }else
            {
                _result = true;
            }
        }

        return _result;
    }

    /// <summary>
    /// Normal cells recompute isolation every frame. Then the slide-booking countdown runs: while
    /// the cell is booked and the counter is not negative, the counter drops by one. On the frame
    /// it hits 0, the booking is cleared in this same Update through bookedBySlideCheck. Example: a
    /// booking set at 60 is cleared on the 60th Update after it.
    /// </summary>
    private void Update() {
        if (containerType == TileContainerTypeEnum.Normal) {
            UpdateIsolatedState();
        }

        if (_isbookedBySlide && slideCheckCount >= 0) {
            slideCheckCount--;
            if (slideCheckCount == 0) {
                bookedBySlideCheck = true;
            }
        }
        if (bookedBySlideCheck) {
            _isbookedBySlide = false;
            bookedBySlideCheck = false;
        }

    }

    public bool hasCap;
    public bool rightUpBlocked;
    public bool leftUpBlocked;

    /// <summary>
    /// Whatever the state, the final value is isolated only when something caps the column above
    /// and both upper diagonals are blocked. The cap result is also stored in hasCap.
    /// </summary>
    private void UpdateIsolatedState() {

        if (_containerState == TileContainerStateEnum.Unfilled) {
        } else {
            isIsolated = false;
        }
        hasCap = HaveCapInColumn();
        bool _diagonalBlocked = LeftUpRightUpBlockCheck();
        if (hasCap && _diagonalBlocked) {
            isIsolated = true;
        } else {
            isIsolated = false;
        }
    }

    /// <summary>
    /// If a trigger point lies in the open stretch above, both sides stay unblocked and the cell
    /// cannot be isolated. Otherwise a side is blocked at the board edge, or when its diagonal cell
    /// is isolated, an obstacle, caged, spidered, Solid or Empty. Example: a cell on the left edge
    /// with an isolated upper-right cell gives true.
    /// </summary>
    public bool LeftUpRightUpBlockCheck() {
        bool result = false;
        rightUpBlocked = false;
        leftUpBlocked = false;
        if (!CheckUpwardContainerTriggerPoint()) {//if upward has tirgger point but not filled remain unisolated and can slide
            if (!isBoundaryRight) {
                if (_rightUpContainer.isIsolated || _rightUpContainer.isObstacle || _rightUpContainer.isCaged || _rightUpContainer.isSpidered) {
                    rightUpBlocked = true;
                } else if (_rightUpContainer.containerType == TileContainerTypeEnum.Solid || _rightUpContainer.containerType == TileContainerTypeEnum.Empty) {
                    rightUpBlocked = true;
                }
            } else {
                rightUpBlocked = true;
            }
            if (!isBoundaryLeft) {
                if (_leftUpContainer.isIsolated || _leftUpContainer.isObstacle || _leftUpContainer.isCaged || _leftUpContainer.isSpidered) {
                    leftUpBlocked = true;
                } else if (_leftUpContainer.containerType == TileContainerTypeEnum.Solid || _leftUpContainer.containerType == TileContainerTypeEnum.Empty) {
                    leftUpBlocked = true;
                }
            } else {
                leftUpBlocked = true;
            }
        }
        if (leftUpBlocked && rightUpBlocked) {
            result = true;
        }

        return result;
    }

    public bool hasUpwardTriggerPoint;
    /// <summary>
    /// Walks up until the first obstacle, Solid, caged, isolated, spidered or sandy cell, and
    /// reports whether a trigger point comes before it. The result is also kept in
    /// hasUpwardTriggerPoint.
    /// </summary>
    private bool CheckUpwardContainerTriggerPoint() {
        hasUpwardTriggerPoint = false;
        foreach (TileContainerBase upwardContainer in _upwardContainers) {
            if (upwardContainer.isObstacle || 
                upwardContainer.containerType == TileContainerTypeEnum.Solid || 
                upwardContainer.isCaged || 
                upwardContainer.isIsolated || 
                upwardContainer.isSpidered || 
                upwardContainer.hasSand) 
            {
                break;
            } else if (upwardContainer.isTriggerPoint == true) {
                hasUpwardTriggerPoint = true;
                break;
            }
        }

        return hasUpwardTriggerPoint;
    }

    /// <summary>
    /// Writes the state without raising OnContainerStateChangedEvent, so Empty cells mirroring this
    /// one do not follow the change.
    /// </summary>
    public void SetStateOnly(TileContainerStateEnum state) 
    {
        _containerState = state;
    }

    /// <summary>
    /// Changes containerType, not containerState, after delayTime seconds. Going through the
    /// property also runs SetContainerType, which may set the state.
    /// </summary>
    public void SetContainerStateDelay(float delayTime, TileContainerTypeEnum state)
    {
        StartCoroutine(SetContainerStateRoutine(delayTime, state));
    }

    public Vector3 GetPosition()
    {
        return _transform.position;
    }

    public void OnDropComplete() {

    }

    public void IncreaseDestroiedColumTileCount() 
    {
        _destroiedColumTileCount++;
    }
    /// <summary>
    /// Decrease clamps at zero, while AddDestroiedColumTileCount adds any value unchecked, so a
    /// negative argument can take the count below zero.
    /// </summary>
    public void DecreaseDestroiedColumTileCount() {
        _destroiedColumTileCount--;
        if (_destroiedColumTileCount < 0) {
            _destroiedColumTileCount = 0;
        }
    }

    public void AddDestroiedColumTileCount(int count) {
        _destroiedColumTileCount += count;
    }
    public void ResetDestroiedColumCount() {
        if (_destroiedColumTileCount != 0) {
            _destroiedColumTileCount = 0;
        }
    }

    /// <summary>
    /// Clamps at zero and logs an error when the count would go negative.
    /// </summary>
    public void DecreaseSpaceUnitCount()
    {
        _spaceUnit -= 1;
        if(_spaceUnit < 0)
        {
            _spaceUnit = 0;
            Debug.LogError("space count go negative!");
        }        
    }

    /// <summary>
    /// Converts the cell's world position to grid coordinates with the GFRectGrid found under the
    /// root object in Awake.
    /// </summary>
    public Vector3 GetContainerCoordinate()
    {
        Vector3 _result = Vector3.zero;
        _result = _grid.WorldToGrid(_transform.position);
        return _result;
    }

    public Vector2 GetContainerSize() 
    {
        return _containerSize;
    }
    /// <summary>
    /// Returns the same 1.28 square as Awake sets, without needing Awake to have run.
    /// </summary>
    public Vector2 GetContainerSizeEditor() {
        return new Vector2(1.28f, 1.28f);
    }

    private IEnumerator SpawInitRandomTileRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        SpawnRandomTile();
    }

    /// <summary>
    /// The element count is the config's tileElementCount plus one; it becomes 7 when below 4 and
    /// is capped at 7. Random.Range with ints excludes the upper bound, so elements 1 to count-1
    /// are drawn. Example: tileElementCount 5 gives 6, so 1 to 5; tileElementCount 2 gives 3, which
    /// becomes 7, so 1 to 6. Without a config, the last computed count is reused.
    /// </summary>
    public void SpawnRandomTile()
    {
        if (_conditionConfig != null)
        {
            int _maxTileElementCount = 7;
            int _elementCount = 0;
            _elementCount = _conditionConfig.tileElementCount + 1;
            if (_elementCount < 4)
            {
                _elementCount = _maxTileElementCount;
            }
            else
            {
                _elementCount = _maxTileElementCount > _elementCount ? _elementCount : _maxTileElementCount;
            }
            _tileElementCount = _elementCount;            
        }

        int _random = UnityEngine.Random.Range(1, _tileElementCount);
        TileElementEnum _type = (TileElementEnum)_random;
        _currentTile = SpawnRandomTile(_type);

    }

    /// <summary>
    /// Takes a tile from the object pool at this cell, parents it under the tile group, and gives
    /// it the manager's config and the requested element. The tile enters stationary state one
    /// frame later. Start must have run first, since it supplies the prefab and the parent.
    /// </summary>
    public Tile SpawnRandomTile(TileElementEnum tileType) {

        _position = base.transform.position;
        GameObject _obj = ObjectPoolManager.Spawn(_tilePrefab, _position, Quaternion.identity);
        _obj.transform.parent = _tileGroupTransform;
        Tile _result = _obj.GetComponent<Tile>();
        _result.configData = TileGameManager.Instance.configData;
        _result.tileElementType = tileType;

        StartCoroutine(GoStationaryStateRoutine(_result)); 
        return _result;
    }

    /// <summary>
    /// Puts the spawned tile into stationary state on the frame after it was spawned, not during
    /// the spawn call.
    /// </summary>
    private IEnumerator GoStationaryStateRoutine(Tile tile)
    {
        yield return null;
        tile.GoStationaryState();
    }

    private IEnumerator SetContainerStateRoutine(float delayTime, TileContainerTypeEnum state)
    {
        yield return new WaitForSeconds(delayTime);
        containerType = state;
    }

    /// <summary>
    /// OnDisable and OnDestroy both unregister. Removing a C# event handler that is not subscribed
    /// has no effect, so the second run changes nothing.
    /// </summary>
    private void OnDisable()
    {
        UnegisterEvent();
    }

    private void OnDestroy()
    {
        UnegisterEvent();
    }

    /// <summary>
    /// Mirrors OnEnable and InitEmptyContainer: it removes the drop handler. For an Empty cell it
    /// also probes 0.3 units down from the point cached in Start to find the cell it subscribed to,
    /// and unsubscribes from it.
    /// </summary>
    private void UnegisterEvent()
    {
        TileGameManager.Instance.OnTileDropCompleteEvent -= this.OnDropComplete;
        if (this.containerType == TileContainerTypeEnum.Empty)
        {
            RaycastHit2D _hits = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _containerLayerMask);
            if (_hits.collider)
            {
                TileContainerBase _container = _hits.collider.GetComponent<TileContainerBase>();
                if (_container)
                {
                    _container.OnContainerStateChangedEvent -= OnContainerChanged;
                }
                else {
                    Debug.LogError("empty container!");
                }
            }
        }
    }
}

/*
 * Runs one tile-matching level as a scene-surviving singleton. On level load it resets its
 * counters, raycasts the board into a column-by-row container array, and caches tiles, blockers,
 * rows and ground containers. It then starts the hint coroutine and schedules delayed role
 * spawning and tile reshuffles. During play, callers push move, score, ice, stone and item changes
 * in through public methods, and those changes go out through the events declared below. After
 * each move, MergePostCheck waits for the board to settle, scans rows for matches, passes each
 * match to TileMerge and counts combos; ReleaseMoveLock then applies battle damage, clears
 * moveLock and raises OnMoveFinishedEvent. At level end, ToCheckSpecial fires leftover special
 * tiles and converts remaining moves before raising OnWinScoreCheckOverEvent.
 */
using UnityEngine;
using System.Collections;
using System.Runtime;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the board state shared with tiles, containers and TileMerge. Many public flags here
/// (moveLock, destroying, isSliding, isDroping, isTileMoveing, isInMergePostCheckRoutine) are
/// polled by this class's coroutines, so whoever sets one must also clear it, or those coroutines
/// wait forever.
/// </summary>
public class TileGameManager : MonoBehaviour
{
    public delegate void TileDropHandler();

    public event TileDropHandler OnTileDropCompleteEvent;

    /// <summary>
    /// Raised by UpdateCondition with the shared _con object holding the current moves and scores.
    /// </summary>
    public delegate void ConditionChangeHandler(WinConditionData condition);

    /// <summary>
    /// Listeners receive the same WinConditionData instance every time, and it is mutated on the
    /// next update, so they must copy any value they want to keep.
    /// </summary>
    public event ConditionChangeHandler OnConditionChangeEvent;

    public delegate void ConditionAfterMoveChangeHandler(WinConditionData condition);

    /// <summary>
    /// Raised from UpdateConditionAfterMergeOver. Unlike OnConditionChangeEvent, it also refreshes
    /// timeRemain before firing.
    /// </summary>
    public event ConditionAfterMoveChangeHandler OnConditionAfterMoveChangeEvent;

    public delegate void CollectionChangeHandler(List<ItemCollectModel> collectList);

    /// <summary>
    /// Raised by IncreaseItemCount with the whole itemList, not just the entry that changed.
    /// </summary>
    public event CollectionChangeHandler OnCollectionChangeEvent;

    public delegate void IceChangeHandler(int count);

    /// <summary>
    /// Receives the running ice total kept in _ice, not the amount just added.
    /// </summary>
    public event IceChangeHandler OnIceChangeEvent;

    public delegate void StoneChangeHandler(int count);

    /// <summary>
    /// Receives the running stone total kept in _stone.
    /// </summary>
    public event StoneChangeHandler OnStoneChangeEvent;

    public delegate void TimeChangedHandler(int time);

    /// <summary>
    /// Raised by TimeCountUp once per whole elapsed second while a timed level's clock runs.
    /// </summary>
    public event TimeChangedHandler OnTimeChangedEvent;

    public delegate void WinScoreCheckOverHandler();

    /// <summary>
    /// Raised at the end of ChangeMovesLeft when no leftover moves remain, otherwise at the end of
    /// FinalyLeftOverCheckRoutine.
    /// </summary>
    public event WinScoreCheckOverHandler OnWinScoreCheckOverEvent;

    public delegate void OnDropCheckHandler();

    public event OnDropCheckHandler OnDropCheckEvent;

    public delegate void OnGameInitFinished();

    /// <summary>
    /// Raised near the end of InitGameManager, after the board is cached and tiles initialised, but
    /// before shader warm-up and the unfilled-container spawn check.
    /// </summary>
    public event OnGameInitFinished OnGameInitFinishedEvent;

    public delegate void ShowNoMatchedHandler();

    /// <summary>
    /// Raised by WaitToCheck when the settled board has no potential match and the game is not
    /// over.
    /// </summary>
    public event ShowNoMatchedHandler OnShowNoMatchedEvent;

    public delegate void NoMatchedCompleteHandler();

    /// <summary>
    /// Raised by SwitchAllTilesMatched once the board has a potential move and no ready-made
    /// matches.
    /// </summary>
    public event NoMatchedCompleteHandler OnNoMatchedCompleteEvent;

    public delegate void ShowAwardTimeHandler();

    /// <summary>
    /// Raised by SpecialCheckRoutine once the board is idle, before the 1.5 second pause and the
    /// leftover-special firing.
    /// </summary>
    public event ShowAwardTimeHandler OnShowAwardTimeEvent;

    public delegate void MoveFinishedHandler(int move);

    /// <summary>
    /// Awake subscribes OnMoveFinished to this event; the hasQuickSand setter adds or removes
    /// OnMoveCompleteQuickSand. ReleaseMoveLock raises it with the current _move.
    /// </summary>
    public event MoveFinishedHandler OnMoveFinishedEvent;

    public delegate void LeftCountHardler(int count);

    /// <summary>
    /// Raised by DecreaeLeftOverMoveCount with the new leftover count.
    /// </summary>
    public event LeftCountHardler OnLeftCountEvent;

    public delegate void CheckComboHandler(int combo);

    /// <summary>
    /// Raised from MergePostCheckRoutine only when _combo reaches exactly 2 or exactly 4.
    /// </summary>
    public event CheckComboHandler OnCheckComboEvent;
  

    /// <summary>
    /// Grows by the count passed to IncreaseMoveCount and is zeroed by ResetMe. DecreaseMoveCount
    /// leaves it unchanged.
    /// </summary>
    public int currentMoveTimes;

    public int playTimes;


    /// <summary>
    /// Set in Awake, so the last instance to wake is the one Instance returns.
    /// </summary>
    static TileGameManager        _instance;

    /// <summary>
    /// Static, so one value is shared by all instances and survives scene loads.
    /// </summary>
    public static int tasksCount = 0;


    /// <summary>
    /// Holds one entry per collected ItemTypeEnum, each with its running count; IncreaseItemCount
    /// appends a new entry the first time a type is seen.
    /// </summary>
    private List<ItemCollectModel> itemList = new List<ItemCollectModel>();

    public bool hasPotentialMatch = true;

    /// <summary>
    /// Counts matches found during one post-move check while canCombo is true. ReleaseMoveLock,
    /// ResetComboCount and ResetMe set it back to 0.
    /// </summary>
    private int _combo;

    /// <summary>
    /// Starts true; none of the methods here reads or writes it.
    /// </summary>
    private bool _dropEventTriggered = true;

    /// <summary>
    /// Cleared only by the StartUseItem setter; while it is true, ReleaseMoveLock does not raise
    /// OnMoveFinishedEvent.
    /// </summary>
    public bool gameJustStarted = true;

    /// <summary>
    /// Raised by code outside this class and consumed in steps of 7 and 21 by
    /// CheckPrincessAndWitchCollection; ResetMe zeroes it.
    /// </summary>
    public int princessCollectionCount;

    public int witchCollectionCount;

    /// <summary>
    /// Cleared by ToCheckSpecial for the end-of-level sequence and set again by ResetMe and
    /// ReinitLevelByStartRoutine. It gates combo counting and the follow-up work in OnMoveFinished.
    /// </summary>
    private bool canCombo = true;

    internal static TileGameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public int combo
    {
        get { return _combo; }
    }

    /// <summary>
    /// Moves made in the current level. IncreaseMoveCount adds to it and DecreaseMoveCount
    /// subtracts; both then publish it through UpdateCondition.
    /// </summary>
    private int _move;

    /// <summary>
    /// Whole seconds elapsed on a timed level, derived from deltaTime in Update and zeroed by
    /// ResetCountTime.
    /// </summary>
    private int _time;

    private int _score;

    private int _ice;

    private int _stone;

    /// <summary>
    /// Invoked at the end of each Update, after isDroping and destroying have been refreshed for
    /// that frame.
    /// </summary>
    public event Action OnUpdate;

   

    private Task _quickSandInspectorRoutine;

    /// <summary>
    /// Mirrors _totalTileDestroyCount; Update copies the value whenever the two differ.
    /// </summary>
    private int _oldCount;

    public delegate void LateUpdateDelegate();

    /// <summary>
    /// Raised every LateUpdate before tileMerge.OnLateUpdate runs.
    /// </summary>
    public event LateUpdateDelegate lateUpdateEvent;

    public bool overallSliding = false;

    /// <summary>
    /// Backing field for hasQuickSand; write it through the property so that the move-finished
    /// subscription stays in step with it.
    /// </summary>
    private bool _hasQuickSand = false;

    private Transform _tileGameRoot;

    private Transform _tileGroupTransform;

    private Transform _blockerGroupTransform;

    private Transform _containerGroupTransform;

    private TileConfigData _configData;

    /// <summary>
    /// Non-Spawner tiles found under the tile group when the board is cached; most board checks
    /// here iterate this list.
    /// </summary>
    private List<Tile> _activeTiles;

    private List<Blocker> _activeBlockers;

    /// <summary>
    /// Maintained by AddQuickSand and RemoveQuickSand, which keep it free of duplicates.
    /// </summary>
    private List<Tile> _quickSandTiles;

    private List<TileContainerBase> _obstacleContainers;

    private List<TileContainerBase> _groundContainers;

    /// <summary>
    /// Board containers in row-list order; filled by CacheCurrentContainers and walked by the spawn
    /// and cleanup passes.
    /// </summary>
    private List<TileContainerBase> _currentContainers;

    /// <summary>
    /// Created in Awake and cleared by Clear, but no method here adds to it.
    /// </summary>
    private List<Tile> _tileDropList;

    private List<Tile> _tileBlockers;

    /// <summary>
    /// Static and shared across instances; ResetMe and ResetTotalTileDestroyCount zero it.
    /// </summary>
    private static int _totalTileDestroyCount;

    /// <summary>
    /// Indexed [column, row] and sized with one more row than gridCoordinate.y; InitContainerArray
    /// fills it by raycasting each cell.
    /// </summary>
    private TileContainerBase[,] _containerArray;

    /// <summary>
    /// One ContainerRow per board row, ordered from the highest array row index down to row 0, with
    /// rowId counting up from 1.
    /// </summary>
    private List<ContainerRow> _containerRowList;

    /// <summary>
    /// Copied from the layout: x is the number of columns and y the number of rows that go into the
    /// row list.
    /// </summary>
    private Vector2 _gridCoordinate;

    private RayCaster _rayCaster;

    public bool stillTiles;

    private bool overallChecked;

    private bool _lockingArea;

    private bool _isNewStart;

    private bool _isBackFromGame;

    private int _levelCount;

    private bool _loadFromConfig;

    /// <summary>
    /// Update turns any value above zero into destroying = true on the next frame.
    /// </summary>
    private int _destroyingCount;

    public bool destroying;

    private GameStateEnum _gameStateEnum;

    /// <summary>
    /// Seconds at which the timed-level clock stops, read from the level's Timed condition.
    /// IncreaseCountTime pushes it later.
    /// </summary>
    private int targetTime;

    /// <summary>
    /// Unrounded seconds accumulated while the clock runs; _time is its truncation.
    /// </summary>
    private float deltaTime;

    private bool _canCountingDown;

    private bool _sentToMap;

    private bool _hasDailyGiftToGet;

    private bool _hasGettedGift;

    private bool _openedDailyPanel;

    private bool _hasClickedMapButton;

    private bool _hasClickedPlayerButton;

    private bool _isHorizatolWhenUseItem;

    private bool _inClosingShop;

    private bool _canGetPermissions;

    private bool _startUseItem;

    /// <summary>
    /// The last move count handled by OnMoveCompleteQuickSand, used to skip a repeated notification
    /// for the same move.
    /// </summary>
    private int _lastMoveCount;

    private bool showGuiInfo;

    private Task _hintRoutine;

    /// <summary>
    /// Passed to SetGameBackGround when a level starts.
    /// </summary>
    private string _currentID = "001";

    private int _idCount = 95;

    private int _addVirtualLevel = 12;

    private List<ItemData> _itemDataList = new List<ItemData>();

    private string _curGiftLevelId = string.Empty;

    private List<string> _giftLevelIds = new List<string>();

    private List<ItemProperty> _levelgiftList = new List<ItemProperty>();

    /// <summary>
    /// A single instance reused by both condition events; see OnConditionChangeEvent.
    /// </summary>
    private WinConditionData _con = new WinConditionData();

    /// <summary>
    /// Window of consecutive still rows that MergePostCheckRoutine hands to TileMatch; it is
    /// cleared at the start of each pass.
    /// </summary>
    private List<ContainerRow> rowsToBeTested = new List<ContainerRow>();

    /// <summary>
    /// Tiles that make up one potential move, filled by CheckAllTileHasMatched and animated by
    /// HintRoutine when the player is idle.
    /// </summary>
    private List<Tile> hintTiles = new List<Tile>();

    public int slideCount
    {
        get { return _slideCount; }
    }

    public Transform tileGameRoot
    {
        get { return _tileGameRoot; }
    }

    public Transform tileGroupTransform
    {
        get { return _tileGroupTransform; }
    }

    public Transform blockerGroupTransform
    {
        get { return _blockerGroupTransform; }
    }

    public Transform containerGroupTransform
    {
        get { return _containerGroupTransform; }
    }

    public TileConfigData configData
    {
        get { return _configData; }
        set { _configData = value; }
    }

    public List<Tile> activeTiles
    {
        get { return _activeTiles; }
        set { _activeTiles = value; }
    }

    public List<Blocker> activeBlockers
    {
        get { return _activeBlockers; }
        set { _activeBlockers = value; }
    }

    public List<Tile> quickSandTiles
    {
        get { return _quickSandTiles; }
    }

    public List<TileContainerBase> obstacleContainers
    {
        get { return _obstacleContainers; }
        set { _obstacleContainers = value; }
    }

    public List<TileContainerBase> groundContainers
    {
        get { return _groundContainers; }
        set { _groundContainers = value; }
    }

    public List<TileContainerBase> currentContainers
    {
        get { return _currentContainers; }
        set { _currentContainers = value; }
    }

    public List<Tile> tileDropList
    {
        get { return _tileDropList; }
        set { _tileDropList = value; }
    }

    public List<Tile> tileBlockers
    {
        get { return _tileBlockers; }
        set { _tileBlockers = value; }
    }

    public static int totalTileDestroyCount
    {
        get { return _totalTileDestroyCount; }
        set { _totalTileDestroyCount = value; }
    }

    public List<ContainerRow> containerRowList
    {
        get { return _containerRowList; }
    }

    public Vector2 gridCoordinate
    {
        get { return _gridCoordinate; }
    }

    public string currentID
    {
        get { return _currentID; }
        set { _currentID = value; }
    }

    public int idCount
    {
        get { return _idCount; }
        set { _idCount = value; }
    }

    public int addVirtualLevel
    {
        get { return _addVirtualLevel; }
        set { _addVirtualLevel = value; }
    }

    public bool lockingArea
    {
        get { return _lockingArea; }
        set { _lockingArea = value; }
    }

    public List<ItemData> itemDataList
    {
        get { return _itemDataList; }
        set { _itemDataList = value; }
    }

    public bool isNewStart
    {
        get { return _isNewStart; }
        set { _isNewStart = value; }
    }

    public bool isBackFromGame
    {
        get { return _isBackFromGame; }
        set { _isBackFromGame = value; }
    }

    public int levelCount
    {
        get { return _levelCount; }
        set { _levelCount = value; }
    }

    public bool loadFromConfig
    {
        get { return _loadFromConfig; }
        set { _loadFromConfig = value; }
    }

    public int destroyingCount
    {
        get { return _destroyingCount; }
        set { _destroyingCount = value; }
    }

    public GameStateEnum gameStateEnum
    {
        get { return _gameStateEnum; }
        set { _gameStateEnum = value; }
    }

    public bool canCountingDown
    {
        get { return _canCountingDown; }
        set { _canCountingDown = value; }
    }

    public string curGiftLevelId
    {
        get { return _curGiftLevelId; }
        set { _curGiftLevelId = value; }
    }

    public bool sentToMap
    {
        get { return _sentToMap; }
        set { _sentToMap = value; }
    }

    public List<string> giftLevelIds
    {
        get { return _giftLevelIds; }
        set { _giftLevelIds = value; }
    }

    public List<ItemProperty> levelgiftList
    {
        get { return _levelgiftList; }
        set { _levelgiftList = value; }
    }

    public bool hasDailyGiftToGet
    {
        get { return _hasDailyGiftToGet; }
        set { _hasDailyGiftToGet = value; }
    }

    public bool hasGettedGift
    {
        get { return _hasGettedGift; }
        set { _hasGettedGift = value; }
    }

    public bool openedDailyPanel
    {
        get { return _openedDailyPanel; }
        set { _openedDailyPanel = value; }
    }

    public bool hasClickedMapButton
    {
        get { return _hasClickedMapButton; }
        set { _hasClickedMapButton = value; }
    }

    public bool hasClickedPlayerButton
    {
        get { return _hasClickedPlayerButton; }
        set { _hasClickedPlayerButton = value; }
    }

    public bool isHorizatolWhenUseItem
    {
        get { return _isHorizatolWhenUseItem; }
        set { _isHorizatolWhenUseItem = value; }
    }

    public bool inClosingShop
    {
        get { return _inClosingShop; }
        set { _inClosingShop = value; }
    }

    public bool CanGetPermissions
    {
        get { return _canGetPermissions; }
        set { _canGetPermissions = value; }
    }

    /// <summary>
    /// Setting true also ends gameJustStarted and, on a timed level, starts the clock. Setting
    /// false only stores the value.
    /// </summary>
    public bool StartUseItem
    {
        get { return _startUseItem; }
        set
        {
            _startUseItem = value;

            if (!_startUseItem)
            {
                return;
            }

            if (gameJustStarted)
            {
                gameJustStarted = false;
            }

            if (levelInfoData.countType == CountEnum.Times && !canCountingDown)
            {
                canCountingDown = true;
            }
        }
    }


    /// <summary>
    /// Runs before Start, so every list below exists before any level is initialised.
    /// dropAfterMoves takes whatever itemDropAfterMoves holds at wake time.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        // The object survives scene changes, so per-level state must be reset through ResetMe and
        // InitGameManager on each load rather than by recreating the object.
        DontDestroyOnLoad(gameObject);

        // Removed again in OnDisable, as is the OnMoveFinished subscription made below.
        Loader.OnLevelLoadingCompleteEvent += OnLevelLoadingComplete;

        OnMoveFinishedEvent += OnMoveFinished;

        // The predicate is cached once, so UnfilledContainerCheckRoutine passes the same delegate
        // instance to WaitUntil every time.
        _canTileMoveDele = CanTileMove;

        ConfigContext.GetInstance();

        tileMatch = new TileMatch();

        tileMerge = new TileMerge();

        _activeTiles = new List<Tile>();

        _activeBlockers = new List<Blocker>();

        _currentContainers = new List<TileContainerBase>();

        _containerRowList = new List<ContainerRow>();

        _obstacleContainers = new List<TileContainerBase>();

        _groundContainers = new List<TileContainerBase>();

        _tileDropList = new List<Tile>();

        _tileBlockers = new List<Tile>();

        _quickSandTiles = new List<Tile>();

        _configData = GetComponent<TileConfigData>();

        _rayCaster = GetComponentInChildren<RayCaster>();

        // The layer mask limits InitContainerArray's raycasts to container colliders.
        _cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);

        dropAfterMoves = itemDropAfterMoves;

        tileDropAudioSource = new Queue<AudioSource>();
    }

    /// <summary>
    /// Only sets the frame-rate cap and runs the start path; that path does nothing outside desktop
    /// players and editors.
    /// </summary>
    private void Start()
    {
        

        // initial tile game

        Application.targetFrameRate = 60;

        ReinitLevelByStartRoutine();
        
    }

    /// <summary>
    /// Empties each cached list without replacing it, so references obtained earlier through the
    /// list properties still point to the now-empty lists. It also drops the root transforms,
    /// layout and grid. Counters and flags are left untouched; ResetMe is the method that zeroes
    /// those.
    /// </summary>
    public void Clear()
    {
        Debug.Log("################### ###TileGameManager CLear ######################");

        if (activeTiles != null)
        {
            activeTiles.Clear();
        }
        if (_activeBlockers != null)
        {
            _activeBlockers.Clear();
        }
        if (_currentContainers != null)
        {
            _currentContainers.Clear();
        }
        if (_containerRowList != null)
        {
            _containerRowList.Clear();
        }
        if (_obstacleContainers != null)
        {
            _obstacleContainers.Clear();
        }
        if (_groundContainers != null)
        {
            _groundContainers.Clear();
        }
        if (_tileDropList != null)
        {
            _tileDropList.Clear();
        }
        if (_tileBlockers != null)
        {
            _tileBlockers.Clear();
        }
        if (_quickSandTiles != null)
        {
            _quickSandTiles.Clear();
        }
        if (leftMovesContainer != null)
        {
            leftMovesContainer.Clear();
        }
        if (twoSwappingContainers != null)
        {
            twoSwappingContainers.Clear();
        }
        if (hintTiles != null)
        {
            hintTiles.Clear();
        }
        if (rowsToBeTested != null)
        {
            rowsToBeTested.Clear();
        }
        if (itemList != null)
        {
            itemList.Clear();
        }

        _tileGameRoot = null;
        _tileGroupTransform = null;
        _blockerGroupTransform = null;
        _containerGroupTransform = null;
        _layOut = null;
        _grid = null;
    }

    /// <summary>
    /// Duplicates are ignored. The first tile added turns hasQuickSand on, which subscribes the
    /// sand-spreading handler.
    /// </summary>
    public void AddQuickSand(Tile quickSandTile)
    {
        if (!_quickSandTiles.Contains(quickSandTile))
        {
            _quickSandTiles.Add(quickSandTile);
        }

        if (_quickSandTiles != null && _quickSandTiles.Count > 0)
        {
            hasQuickSand = true;
        }
        else
        {
            hasQuickSand = false;
        }
    }

    /// <summary>
    /// When the last sand tile is removed, hasQuickSand turns off and the sand-spreading handler is
    /// unsubscribed.
    /// </summary>
    public void RemoveQuickSand(Tile quickSandTile)
    {
        if (_quickSandTiles.Contains(quickSandTile))
        {
            _quickSandTiles.Remove(quickSandTile);
        }

        if (_quickSandTiles != null && _quickSandTiles.Count > 0)
        {
            hasQuickSand = true;
        }
        else
        {
            hasQuickSand = false;
        }
    }

    /// <summary>
    /// Spreads quick sand by at most one step per move. A repeated move count returns at once. If
    /// no sand was destroyed during the move, sand tiles are tried in random order and the first
    /// one that infects a neighbour ends the search. If sandDestroied was set, nothing spreads and
    /// the flag is cleared for the next move.
    /// </summary>
    private void OnMoveCompleteQuickSand(int moveCount)
    {
        if (_lastMoveCount == moveCount)
        {
            return;
        }

        _lastMoveCount = moveCount;

        if (!sandDestroied)
        {
            // Randomising the order keeps the spread from always starting at the same tile.
            List<Tile> randomizedSand = RandomizeListTool.RandomizeTileList(_quickSandTiles);

            foreach (Tile sandTile in randomizedSand)
            {
                bool infected = sandTile.InfectNeighboursToQuickSand();

                if (infected)
                {
                    return;
                }
            }
        }

        sandDestroied = false;
    }

    /// <summary>
    /// The event is raised only while the clock runs, the game is not over, _time has not passed
    /// targetTime, and someone is listening.
    /// </summary>
    private void TimeCountUp()
    {
        if (!ConditionManager.Instance.isGameOver && canCountingDown && _time <= targetTime && OnTimeChangedEvent != null)
        {
            OnTimeChangedEvent(_time);
        }
    }

    /// <summary>
    /// Each frame: advances the clock, mirrors the drop and destroy counters into their flags,
    /// raises OnUpdate, and prints a debug dump when the 1 key is released.
    /// </summary>
    private void Update()
    {
        if (levelInfoData.countType == CountEnum.Times && !ConditionManager.Instance.isGameOver && canCountingDown)
        {
            deltaTime += Time.deltaTime;

            // The event fires only when the whole-second value changes. For example, deltaTime
            // going from 2.98 to 3.01 gives seconds 3 and one notification.
            int seconds = (int)Math.Truncate((double)deltaTime);

            if (_time != seconds)
            {
                _time = seconds;

                TimeCountUp();

                // The clock stops on reaching targetTime. A later IncreaseCountTime needs
                // canCountingDown set true again before counting resumes.
                if (_time == targetTime)
                {
                    canCountingDown = false;
                }
            }
        }

        if (_oldCount != _totalTileDestroyCount)
        {
            _oldCount = _totalTileDestroyCount;
        }

        // isDroping is rewritten from _tileDroppedCount every frame, so setting it directly only
        // lasts until the next Update.
        if (_tileDroppedCount > 0)
        {
            isDroping = true;
        }
        else
        {
            isDroping = false;
        }

        // The same applies to destroying, which follows destroyingCount.
        if (destroyingCount > 0)
        {
            destroying = true;
        }
        else
        {
            destroying = false;
        }

        if (OnUpdate != null)
        {
            OnUpdate();
        }

        // Debug dump of destroy states, pending merge containers, the post-check layer counters
        // and the board-motion checks.
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            foreach (Tile tile in _activeTiles)
            {
                if (tile.currentTile.TestDestroyState())
                {
                    Debug.Log(tile.name + " is in destroy state!");
                }
            }

            Debug.Log("tile merge: to be processed container count: " + tileMerge.containersToBeProcessed.Count);

            foreach (TileContainerBase container in tileMerge.containersToBeProcessed)
            {
                Debug.Log(container.name);
            }

            Debug.Log("layer one count: " + _layerOne);
            Debug.Log("layer two count: " + _layerTwo);
            Debug.Log("layer three count: " + _layerThree);
            Debug.Log("layer four count: " + _layerFour);
            Debug.Log("is check state: " + isInMergePostCheckRoutine);
            Debug.Log("all tile still?: " + CheckIfTilesStill());
            Debug.Log("all tile slide?: " + CheckTilesSliding());
            Debug.Log("all tile drop?: " + CheckTilsDropping());

            foreach (TileContainerBase container in tileMerge.containersToBeProcessed)
            {
                Debug.Log("remained tile: " + container.name);
            }

            foreach (Tile sandTile in quickSandTiles)
            {
                // Reads the first blocker on each sand tile's container, so every quick-sand
                // container is expected to hold at least one blocker here.
                Debug.Log("quick sand: " + sandTile.name + "  " + sandTile.GetCurrentContainer().GetCurrentBlockers()[0].name + " dur: " + sandTile.GetCurrentContainer().GetCurrentBlockers()[0]._currentBlocker.durability);
            }
        }
    }

    /// <summary>
    /// The single post-move check coroutine; MergePostCheck starts a new one only when this one is
    /// absent or finished.
    /// </summary>
    private Task mergePostCheckRoutine;



    private bool printAble;

    /// <summary>
    /// Acts only when the value changes, and checks the invocation list first, so
    /// OnMoveCompleteQuickSand is never subscribed twice.
    /// </summary>
    public bool hasQuickSand
    {
        get
        {
            return _hasQuickSand;
        }
        set
        {
            if( _hasQuickSand != value )
            {
                _hasQuickSand = value;

                if( _hasQuickSand)
                {
                    if( !IsOnMoveCompletedEventRegistered(OnMoveCompleteQuickSand))
                    {
                        OnMoveFinishedEvent += OnMoveCompleteQuickSand;
                    }
                }
                else
                {
                    if (IsOnMoveCompletedEventRegistered(OnMoveCompleteQuickSand))
                    {
                        OnMoveFinishedEvent -= OnMoveCompleteQuickSand;
                    }
                }
            }
        } 
    }

    public bool readyToDropItem
    {
        get { return _readyToDropItem; }
        set { _readyToDropItem = value; }
    }

    public bool canDropItem
    {
        get { return _canDropItem; }
        set { _canDropItem = value; }
    }

    /// <summary>
    /// Configured number of moves between item drops; dropAfterMoves is the countdown reloaded from
    /// it.
    /// </summary>
    private int _itemDropAfterMoves;

    private int dropAfterMoves;

    private bool _readyToDropItem;

    private bool _canDropItem;

    public int itemDropAfterMoves
    {
        get { return _itemDropAfterMoves; }
        set { _itemDropAfterMoves = value; }
    }

    private int _currentItemInScreen;

    public int currentItemInScreen
    {
        get { return _currentItemInScreen; }
        set { _currentItemInScreen = value; }
    }

    private int _stepsCount;

    public int stepsCount
    {
        get { return _stepsCount; }
        set { _stepsCount = value; }
    }

    /// <summary>
    /// Held true from the start of MergePostCheckRoutine until ReleaseMoveLock, and during the
    /// end-of-level sequence.
    /// </summary>
    public bool _moveLock;

    public bool moveLock
    {
        get { return _moveLock; }
        set { _moveLock = value; }
    }

    public bool showDeviceDebug;

    public bool inMoveState;

    public bool isDroping;

    public bool isSliding;

    public bool isDoubleSpecial;

    //number of balls dropped
    private int _slideCount;

    public bool quickSandInfecting;

    public TileMatch tileMatch;

    public TileMerge tileMerge;

    public bool isTileMoveing;

  
  

    //onGUI

    private void OnGUI()
    {
        if( showDeviceDebug )
        {
            GUI.contentColor = Color.red;
            
            if( GUI.Button(new Rect(Screen.width * 0.5f ,10f ,50f,50f), "Debug!"))
            {
                showGuiInfo = !showGuiInfo;
            }

            if (showGuiInfo)
            {

                string layerOneLog = "layer one count: " + _layerOne;
                GUI.Label(new Rect(0f, Screen.height - 20, 1000f, 20f), layerOneLog);
                string layerTwoLog = "layer two count: " + _layerTwo;
                GUI.Label(new Rect(0f, Screen.height - 40, 1000f, 20f), layerTwoLog);
                string layerThreeLog = "layer three count: " + _layerThree;
                GUI.Label(new Rect(0f, Screen.height - 60, 1000f, 20f), layerThreeLog);
                string layerFourLog = "layer four count: " + _layerFour;
                GUI.Label(new Rect(0f, Screen.height - 80, 1000f, 20f), layerFourLog);

                string stateLog = "is check state: " + isInMergePostCheckRoutine;
                GUI.Label(new Rect(0f, Screen.height - 100, 1000f, 20f), stateLog);


                string tileLog = "all tile still?: " + CheckIfTilesStill();
                GUI.Label(new Rect(0f, Screen.height - 120, 1000f, 20f), tileLog);

                string tileSlideLog = "all tile slide?: " + CheckTilesSliding();
                GUI.Label(new Rect(0f, Screen.height - 140, 1000f, 20f), tileSlideLog);

                string tileDropLog = "all tile drop?: " + CheckTilsDropping();
                GUI.Label(new Rect(0f, Screen.height - 160, 1000f, 20f), tileDropLog);

                string tileDestroyLog = "destroying?: " + destroying;
                GUI.Label(new Rect(0f, Screen.height - 180, 1000f, 20f), tileDestroyLog);


                string leftContainerLog = "remained tile in tile merge: ";
                foreach(TileContainerBase  remainContainer in tileMerge.containersToBeProcessed)
                {
                    leftContainerLog += remainContainer.name + ", ";
                }
                GUI.Label(new Rect(0f, Screen.height - 200, 1000f, 20f), leftContainerLog);

                string rowLog = "rows not still: ";

                foreach (ContainerRow row in containerRowList)
                {
                    if (!row.isRowStill)
                    {
                        rowLog += row.rowId + ", "; 
                    }
                }
                GUI.Label(new Rect(0f, Screen.height - 220, 1000f, 20f), rowLog);
            }
        }
    }

    /// <summary>
    /// Listeners on lateUpdateEvent run before TileMerge's per-frame processing.
    /// </summary>
    private void LateUpdate()
    {
        if (lateUpdateEvent != null)
        {
            lateUpdateEvent();
        }

        if (tileMerge != null)
        {
            tileMerge.OnLateUpdate();
        }
    }

    #region level loading function


    /// <summary>
    /// Desktop and editor start path for launching straight into a scene whose name contains "Lv".
    /// It binds the account to the device Uuid, optionally rebuilds local player info, loads or
    /// creates player info, restores energy, coins and backpack, then initialises the board. Level
    /// data, background, roles and an optional refresh are applied a frame later. Unlike
    /// ReinitLevelRoutine, it neither calls ResetMe nor consumes itemDataList.
    /// </summary>
    void ReinitLevelByStartRoutine()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer )
        {
            if (Application.loadedLevelName.Contains("Lv"))
            {
                ConnectionManager.Instance.Account = ConnectionManager.Instance.Uuid;
                if (deleteLocalData)
                {
                    ConnectionManager.Instance.InitPlayerInfo(ConnectionManager.Instance.Account);
                }
                if (EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "CurPlayID"))
                {
                    ConfigContext.Instance.SetPlayerInfo(ConnectionManager.Instance.Account);
                }
                else
                {
                    ConfigContext.Instance.CreateNewPlayerInfo(ConnectionManager.Instance.Account);
                }

                GameManager.Instance().EnergySystem.DeserializeEnergy();

                GameManager.Instance().EnergySystem.InitNewEnergy();

                GameManager.Instance().ItemSystem.DeserializeCoinFactory();

                GameManager.Instance().ItemSystem.DeserializeBackpack();

                canCombo = true;

                InitGameManager();

                // The self-match removal and move guarantee are deferred by one frame, after
                // InitGameManager has cached the board.
                if (ConditionConfig.Instance.initTileNoMatch)
                {
                    ScheduledTaskManager.main.WaitForFrame(1).Then(delegate () { ReinitTileRoutine(); });
                }

                // Reads levelInfoData a frame after initialisation, so values assigned to it
                // during that frame are the ones used here.
                ScheduledTaskManager.main.WaitForFrame(1).Then(delegate()
                {

                    enemyBlood = levelInfoData.enemyBlood;
                    hamsterBlood = levelInfoData.hamsterBlood;

                    if (levelInfoData.countType == CountEnum.Times)
                    {
                        // On timed levels, the clock limit comes from the Timed condition value.
                        targetTime = levelInfoData.GetValueByConditionEnum(ConditionEnum.Timed);
                    }

                    string currentID = this.currentID;

                    SetGameBackGround(currentID);

                    SetTheRoleByLevelType(levelInfoData);

                    if (ConditionConfig.Instance.refreshTiles)
                    {
                        RefreshTileRoutine();
                    }

                });
            }
        }
    }


    /// <summary>
    /// Runs on the loader's completion event: rebuilds the level, then initialises the store.
    /// </summary>
    void OnLevelLoadingComplete()
    {
        ReinitLevelRoutine();
        
        StoreManager.GetInstance().InitStore();
    }

    /// <summary>
    /// Handles each scene load. It points the touch system at the new main camera, resets all
    /// per-level state, and on a level scene builds the board. After 0.2 s it applies the level
    /// data, roles and tile setup, and uses the queued items. Non-level scenes discard the queued
    /// items instead.
    /// </summary>
    void ReinitLevelRoutine()
    {
        // Main camera objects are per scene, so the touch camera must be rebound after every load.
        EasyTouch.instance.touchCameras[0].camera = Camera.main;

        // ResetMe replaces levelInfoData with a fresh default, so level data must be assigned
        // after this call and before the 0.2 s callback reads it.
        ResetMe();

        if (Application.loadedLevelName.Contains("Lv"))
        {

            InitGameManager();

            ScheduledTaskManager.main.WaitFor(0.2f).Then(delegate()
            {
                

                enemyBlood = levelInfoData.enemyBlood;
                hamsterBlood = levelInfoData.hamsterBlood;

                if (levelInfoData.countType == CountEnum.Times)
                {
                    targetTime = levelInfoData.GetValueByConditionEnum(ConditionEnum.Timed);
                }

                SetGameBackGround(currentID);

                SetTheRoleByLevelType(levelInfoData);

                // A full refresh takes precedence; the self-match cleanup runs only when no
                // refresh is configured.
                if (ConditionConfig.Instance.refreshTiles)
                {
                    RefreshAllTiles();
                }
                else if( ConditionConfig.Instance.initTileNoMatch )
                {
                    // Breaks ready-made lines first; if that leaves no potential move,
                    // SwitchAllTilesMatched recolours until one exists.
                    InitTileNotSelfMatched();
                    
                    bool hasMatched = CheckAllTileHasMatched();

                    if( !hasMatched)
                    {
                        SwitchAllTilesMatched();
                    }
                }



                // initiate items

                if (itemDataList != null || itemDataList.Count > 0)
                {
                    // One state object with useInGame false is passed to every UseItem call, once
                    // per listed item.
                    ItemStateDate stateDate = new ItemStateDate();
                    stateDate.useInGame = false;
                    foreach (ItemData data in itemDataList)
                    {
                        ItemType type = GameManager.Instance().ItemSystem.GetItemTypeByID(data.itemID);

                        GameManager.Instance().ItemSystem.UseItem(type, stateDate);

                    }
                }
            });
        }
        else
        {
            itemDataList.Clear();
        }
    }



    void SetGameBackGround( string id )
    {
    }

    /// <summary>
    /// Spawns the player character only when no Princess is already present. Battle levels place it
    /// at the pet spawn point and add an enemy chosen by enemyType; other levels place it at the
    /// middle spawn point.
    /// </summary>
    void SetTheRoleByLevelType(LevelInfoData data)
    {
        if (FindObjectOfType<Princess>() == null)
        {
            Transform hamster = SpawnHamster().transform;

            if (data.levelType == LevelEnum.Battle)
            {
                Transform petSpwan = GameObjectUtil.FindObjectByType<PetSpawnPoint>().transform;
                SpawnHamsterRoutine(hamster, petSpwan);

                Transform enemySpwan = GameObjectUtil.FindObjectByType<EnemySpawnPoint>().transform;

                if (data.enemyType == EnemyEnum.Evilness)
                {
                    Transform enemy = SpawnEvilness().transform;
                    SpawnEnemyRoutine(enemy, enemySpwan, data);
                }
                else if (data.enemyType == EnemyEnum.Dog)
                {
                    Transform enemy = SpawnDog().transform;
                    SpawnEnemyRoutine(enemy, enemySpwan, data);
                }
            }
            else
            {
                Transform middle = GameObjectUtil.FindObjectByType<MiddleSpawnPoint>().transform;
                SpawnHamsterRoutine(hamster, middle);
            }
        }
    }


    /// <summary>
    /// One frame after spawning, parents the character under the spawn point, zeroes its local
    /// rotation and position, and initialises its Princess component, which the prefab must carry.
    /// </summary>
    void SpawnHamsterRoutine(Transform _hamster, Transform parent)
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(delegate()
        {
            _hamster.parent = parent;
            _hamster.name = "Marty";
            _hamster.localEulerAngles = Vector3.zero;
            _hamster.localPosition = Vector3.zero;

            Princess prin = _hamster.GetComponent<Princess>();
            prin.OnSpwnFinished();
            prin.Init();
        });
    }

    /// <summary>
    /// Does the same placement for the enemy. Only the Evilness type gets a Witch component
    /// initialised; the Dog is only renamed.
    /// </summary>
    void SpawnEnemyRoutine( Transform _enemy, Transform parent, LevelInfoData data)
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(delegate()
        {
            _enemy.parent = parent;
            _enemy.localEulerAngles = Vector3.zero;
            _enemy.localPosition = Vector3.zero;
            if (data.enemyType == EnemyEnum.Evilness)
            {
                _enemy.name = "Evilness";
                Witch witch = _enemy.GetComponent<Witch>();
                witch.OnSpwnFinished();
                witch.Init();
            }
            else if (data.enemyType == EnemyEnum.Dog)
            {
                _enemy.name = "Dog";
            }
          
        });
    }

    /// <summary>
    /// Rebuilds the board for the loaded level. Order matters: pools are initialised before tiles
    /// use them; group transforms are cached before tiles, blockers and containers are collected
    /// from them; the container array is filled before CacheCurrentContainers reads it; ground
    /// containers exist before TileMerge receives its column list. It ends by restarting the hint
    /// countdown, announcing readiness and scheduling shader warm-up and spawning into empty
    /// containers.
    /// </summary>
    void InitGameManager()
    {
        ObjectPoolManager.Init();


        _quickSandTiles.Clear();

        _obstacleContainers.Clear();

        _tileBlockers.Clear();

        AssetLibrary.Instance.InitObjectPool();

        EffectLibrary.GetInstance().InitObjectPool();

        GetFontTool.GetInstance().InitObjectPool();

        // The group transforms are cached only when a root tagged TileGameRoot exists; otherwise
        // they keep their previous values, which are null after Clear.
        _tileGameRoot = GameObjectUtil.FindTransformWithTag(GameTagEnum.TileGameRoot);



        // Cache root-level transform reference

        if (_tileGameRoot)
        {
            // Each GetComponentInChildren call expects its group component somewhere under the
            // root.
            _tileGroupTransform = _tileGameRoot.GetComponentInChildren<TileGroup>().transform;

            _blockerGroupTransform = _tileGameRoot.GetComponentInChildren<BlockerGroup>().transform;

            _containerGroupTransform = _tileGameRoot.GetComponentInChildren<ContainerGroup>().transform;

        }

        //  set up tile game


        leftOverMerging = false;

        // A new TileMerge replaces the one from the previous level, so its pending containers do
        // not carry over.
        tileMerge = new TileMerge();

        CacheCurrentTiles();




        CacheCurrentBlockers();

        InitContainerArray();

        // Cache references

        CacheCurrentContainers();




        //  when player moving tiles

        InitTiles();

        tileMerge.UpdateColumnList(_groundContainers);

        // Stopping any running post-check keeps a check begun on the previous board from polling
        // the rebuilt lists.
        if (mergePostCheckRoutine != null && mergePostCheckRoutine.Running)
        {
            mergePostCheckRoutine.Stop();
        }

        // Every branch ends with a new HintRoutine, so the hint countdown always restarts from
        // configData.hintTime.
        if (_hintRoutine == null)
        {
            _hintRoutine = new Task(HintRoutine(), true);
        }
        else
        {
            if (_hintRoutine.Running)
            {
                _hintRoutine.Stop();
                _hintRoutine = new Task(HintRoutine(), true); 
            }
            else
            {
                _hintRoutine = new Task(HintRoutine(), true);
            }
        }






        // invoke level ready to start event
        if (OnGameInitFinishedEvent != null)
        {
            OnGameInitFinishedEvent();
        }


        // memory management
        System.GC.Collect();


        // Shaders are warmed five frames later, once the level's objects exist.
        WarmupShader(5);

        UnfilledContainerCheck();
    }

    /// <summary>
    /// Defers Shader.WarmupAllShaders by the given number of frames.
    /// </summary>
    private void WarmupShader( int delay)
    {
        ScheduledTaskManager.main.WaitForFrame(delay).Then(delegate()
        {
            Shader.WarmupAllShaders();
        });
    }


    /// <summary>
    /// Cache current Tile and Bkg states to improve run-time performance
    /// </summary>
    private void CacheCurrentTiles()
    {
        _activeTiles.Clear();
        if (_tileGroupTransform)
        {
            Tile[] currentTiles = _tileGroupTransform.GetComponentsInChildren<Tile>();

            foreach (Tile tile in currentTiles)
            {
                // Spawner-type tiles are left out, so the board checks never count them.
                if (tile.tileType != TileTypeEnum.Spawner)
                {
                    _activeTiles.Add(tile);
                }
            }
        }
    }

    /// <summary>
    /// Initialises the board's tiles, then the pooled prefabs the asset library can spawn: base
    /// tiles, items and tile blockers always, and discolour, time-bonus and time-bomb tiles only
    /// when the level's colour config includes them. Finally it initialises tiles under the blocker
    /// group.
    /// </summary>
    private void InitTiles()
    {
        foreach (Tile _tile in _activeTiles)
        {
            _tile.InitTile();
        }

        foreach (GameObject tileObj in AssetLibrary.Instance.GetTileList())
        {
            Tile tile = tileObj.GetComponent<Tile>();
            tile.InitTile();
        }

        if (ConditionConfig.Instance.IsSpecialTileInTileColorConfig(TileTypeEnum.DiscolourTile))
        {
            foreach (GameObject tileObj in AssetLibrary.Instance.GetDisColourTileList())
            {
                Tile tile = tileObj.GetComponent<Tile>();
                tile.InitTile();
            }
        }

        if (ConditionConfig.Instance.IsSpecialTileInTileColorConfig(TileTypeEnum.TimeBonus))
        {
            foreach (GameObject tileObj in AssetLibrary.Instance.GetTimeBonusTileList())
            {
                Tile tile = tileObj.GetComponent<Tile>();
                tile.InitTile();
            }
        }

        if (ConditionConfig.Instance.IsSpecialTileInTileColorConfig(TileTypeEnum.TimeBomb))
        {
            foreach (GameObject tileObj in AssetLibrary.Instance.GetTimeBombTileList())
            {
                Tile tile = tileObj.GetComponent<Tile>();
                tile.InitTile();
            }

        }


        foreach (GameObject tileObj in AssetLibrary.Instance.GetItemList())
        {
            Tile tile = tileObj.GetComponent<Tile>();

            tile.InitTile();
        }

        foreach (GameObject tileObj in AssetLibrary.Instance.GetTileBlockerList())
        {
            Tile tile = tileObj.GetComponent<Tile>();

            tile.InitTile();
        }


        // Goes through the blockerGroupTransform property, so a blocker group must have been found
        // during InitGameManager.
        Tile[] cageTiles = blockerGroupTransform.GetComponentsInChildren<Tile>();

        if( cageTiles != null && cageTiles.Length > 0)
        {
            foreach( Tile tile in cageTiles )
            {
                tile.InitTile();
            }
        }
    }

    /// <summary>
    /// Cache current blockers to improve run-time performance
    /// </summary>
    private void CacheCurrentBlockers()
    {
        _activeBlockers.Clear();
        if (_blockerGroupTransform)
        {
            Blocker[] currentBlockers = _blockerGroupTransform.GetComponentsInChildren<Blocker>();

            foreach (Blocker blocker in currentBlockers)
            {
                _activeBlockers.Add(blocker);
            }
        }
    }

    /// <summary>
    /// Runs from the end of InitGameManager to fill containers that start the level empty.
    /// </summary>
    private void UnfilledContainerCheck()
    {
        UnfilledContainerCheckRoutine();
    }


    /// <summary>
    /// Waits 0.5 s, then until CanTileMove allows moves, then another 0.5 s. It then spawns into
    /// every empty normal container that is not caged, spidered or an obstacle, and marks that
    /// container's ground column as changed so TileMerge reprocesses it. Drops are checked one
    /// frame later.
    /// </summary>
    void UnfilledContainerCheckRoutine()
    {
        ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate ()
        {
            ScheduledTaskManager.main.WaitUntil(_canTileMoveDele).Then(delegate()
            {
                ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate ()
                {
                    foreach (TileContainerBase cont in _currentContainers)
                    {
                        if (cont.containerType == TileContainerTypeEnum.Normal 
                            && cont.containerState == TileContainerStateEnum.Unfilled 
                            && !cont.isCaged 
                            && !cont.isSpidered 
                            && !cont.isObstacle)
                        {
                            cont.TriggerToSpawnAll();

                            cont.groundContainer.column.changed = true;

                        }
                    }

                    ScheduledTaskManager.main.WaitForFrame(1).Then(delegate ()
                    {
                        tileMerge.CheckDrop();
                    });
                });
            });
        });
    }


    UntilTaskPredicate _canTileMoveDele; 

    /// <summary>
    /// The elapsed time is not used; the predicate becomes true whenever the game state is anything
    /// other than CantMoveTiles.
    /// </summary>
    bool CanTileMove( float elapse)
    {
        if (gameStateEnum == GameStateEnum.CantMoveTiles )
            return false;

        return true;
    }



    /// <summary>
    /// Cache current state of containers to improve run-time performance
    /// </summary>
    private void CacheCurrentContainers()
    {
        _currentContainers.Clear();

        _containerRowList.Clear();

        float coY = _gridCoordinate.y;

        // Goes through the float's text form, so y must be a whole number: 9.0 prints as "9" and
        // parses as 9.
        int cooY = int.Parse(coY.ToString());

        for (int row = (cooY - 1); row >= 0; row--)
        {
            // For y = 9, row runs from 8 down to 0 and rowId from 1 to 9, so rowId 1 holds array
            // row 8. The extra array row with index 9 belongs to no ContainerRow and is not in
            // _currentContainers.
            int rowId = cooY - row;

            ContainerRow containerRow = new ContainerRow(rowId);

            for (int column = 0; column < _gridCoordinate.x; column++)
            {
                TileContainerBase rowContainer = _containerArray[column, row];

                _currentContainers.Add(rowContainer);
                containerRow.rowContainers.Add(rowContainer);
            }
            
            _containerRowList.Add(containerRow);
        }
 

        _groundContainers.Clear();

        TileContainerBase eachContainer;

        TileContainerBase[,] aContainerArray = _containerArray;
        int i;

        int j;

        int length = aContainerArray.GetLength(0);
        int arrayLength = aContainerArray.GetLength(1);

        // Scans every array cell, including the extra row the row list leaves out, and keeps only
        // Ground containers.
        for (i = 0; i < length; i++)
        {
            for (j = 0; j < arrayLength; j++)
            {
                eachContainer = aContainerArray[i, j];
                if (eachContainer.containerType == TileContainerTypeEnum.Ground)
                {
                    _groundContainers.Add(eachContainer);
                }
            }
        }
    }

    #endregion

    #region game logic function

    #region condition update functions

    public void ResetTotalTileDestroyCount()
    {
        _totalTileDestroyCount = 0;
    }

    /// <summary>
    /// Subtracts only while _move is positive; at zero or below it logs an error and leaves the
    /// value. The condition is published in both cases.
    /// </summary>
    public void DecreaseMoveCount( int count )
    {
        if (_move > 0)
        {
            _move -= count;
        }
        else
        {
            Debug.LogError("Move gone negitive!");
        }

        UpdateCondition();
    }

    /// <summary>
    /// Records player moves. On timed levels it starts the clock. On move-count levels it ends
    /// item-use mode. It counts a step toward the next item drop while drops remain and the screen
    /// holds fewer than the maximum items. It then raises both move totals, publishes the condition
    /// and advances the drop countdown.
    /// </summary>
    public void IncreaseMoveCount( int count )
    {
        if (levelInfoData.countType == CountEnum.Times && !canCountingDown)
        {
            canCountingDown = true;
        }

        if (levelInfoData.countType == CountEnum.Moves)
        {
            ConditionManager.Instance.inUsingItem = false;
        }

        if (ConditionConfig.Instance.ItemIndex < ConditionConfig.Instance.DropItemCount && currentItemInScreen < ConditionConfig.Instance.itemCountMax)
        {
            stepsCount++;
        }

        currentMoveTimes += count;

        _move += count;

        UpdateCondition();

        AfterMoveJudge();
    }

    /// <summary>
    /// The countdown only ticks while readyToDropItem is set. With itemDropAfterMoves = 3 it goes
    /// 3→2→1→0 over three ready moves, then reloads to 3 and sets canDropItem. With an interval of
    /// 0, canDropItem is set on every call.
    /// </summary>
    public void AfterMoveJudge()
    {
        if (dropAfterMoves > 0 && readyToDropItem)
        {
            dropAfterMoves--;
        }

        if (dropAfterMoves == 0)
        {
            dropAfterMoves = itemDropAfterMoves;
            canDropItem = true;
        }
    }

    public void IncreaseScoreCount( int count )
    {
        _score += count;

        UpdateCondition();
    }

    /// <summary>
    /// Leaves timeRemain at whatever UpdateConditionAfterMergeOver last wrote.
    /// </summary>
    private void UpdateCondition()
    {
        _con.moves = _move;
        _con.scores = _score;

        if (OnConditionChangeEvent != null)
        {
            OnConditionChangeEvent(_con);
        }
    }

    private void UpdateConditionAfterMergeOver()
    {
        _con.moves = _move;
        _con.timeRemain = _time;
        _con.scores = _score;

        if (OnConditionAfterMoveChangeEvent != null)
        {
            OnConditionAfterMoveChangeEvent(_con);
        }
    }

    public void IncreaseIceCount( int count )
    {
        _ice += count;

        if (OnIceChangeEvent != null)
        {
            OnIceChangeEvent(_ice);
        }
    }

    public void IncreaseStoneCount( int count )
    {
        _stone += count;

        if (OnStoneChangeEvent != null)
        {
            OnStoneChangeEvent(_stone);
        }
    }

    /// <summary>
    /// Battle levels also pass the type to the attack collection. The list is searched linearly: a
    /// known type gains 1; a new type is appended with count 1. The whole list is broadcast in both
    /// cases.
    /// </summary>
    public void IncreaseItemCount( ItemTypeEnum type )
    {
        if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
        {
            ConditionConfig.Instance.attackCollection.TestCollectResult(type);
        }

        if (itemList != null && itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].itemType == type)
                {
                    itemList[i].itemCount += 1;

                    if (OnCollectionChangeEvent != null)
                    {
                        OnCollectionChangeEvent(itemList);
                    }

                    return;
                }
            }
        }

        ItemCollectModel itemModel = new ItemCollectModel();

        itemModel.itemType = type;

        itemModel.itemCount = 1;

        itemList.Add(itemModel);

        if (OnCollectionChangeEvent != null)
        {
            OnCollectionChangeEvent(itemList);
        }
    }

    /// <summary>
    /// Only battle levels forward the collected item type to the enemy and player character
    /// animations.
    /// </summary>
    public void SentItemToAnimation(ItemTypeEnum _enum)
    {
        if (levelInfoData.levelType != LevelEnum.Battle)
        {
            return;
        }
        NotifyUtil.SendNotifyToEnemy("UpdateAnimation", _enum);
        NotifyUtil.SendNotifyToHamster("UpdateAnimation", _enum);
    }

    /// <summary>
    /// Zeroes both values together so _time stays the truncation of deltaTime.
    /// </summary>
    public void ResetCountTime()
    {
        deltaTime = 0;
        _time = 0;
    }

    public void DecreaseCountTime(int amount)
    {

    }

    /// <summary>
    /// Ignored outside timed levels; elsewhere it extends the clock limit by the given seconds.
    /// </summary>
    public void IncreaseCountTime(int amount)
    {
        if (levelInfoData.countType != CountEnum.Times)
        {
            return;
        }
        targetTime += amount;
    }

    public void ResetComboCount()
    {
        if (_combo != 0)
        {
            _combo = 0;
        }
    }

    /// <summary>
    /// Returns oldScore × (1 + combo). For example, 50 with a combo of 2 gives 150, and a combo of
    /// 0 returns the score unchanged.
    /// </summary>
    public int GetComboScore(int oldScore)
    {
        int score = oldScore + (oldScore * _combo);

        return score;
    }

    /// <summary>
    /// Number of tiles currently dropping; calls to IncreaseDropCount and DecreaseDropCount must be
    /// paired, and Update turns any positive value into isDroping.
    /// </summary>
    private int _tileDroppedCount;

    public void IncreaseDropCount()
    {
        _tileDroppedCount++;
    }

    public void IncreaseSlideCount()
    {
        _slideCount++;
    }

    public void DecreaseDropCount()
    {
        // An unmatched decrement is clamped back to 0 and logged, so the count never goes below
        // zero.
        _tileDroppedCount--;

        if(_tileDroppedCount < 0 )
        {
            _tileDroppedCount = 0;

            Debug.LogError("drop count go negitive");
        }
    }

    public void DecreaseSlideCount()
    {
        // Clamped at zero the same way, with its own log message.
        _slideCount--;

        if (_slideCount < 0)
        {
            _slideCount = 0;

            Debug.LogError("slide count go negitive");
        }
    }

    #endregion

    #region SPAWN

    /// <summary>
    /// Each spawn helper pools the prefab at the origin. Any exception is logged and null is
    /// returned, so callers must check for null.
    /// </summary>
    public GameObject SpawnDog()
    {
        try
        {
            Transform dogPrefab = AssetLibrary.Instance.GetDogPrefab();
            GameObject newDog = ObjectPoolManager.Spawn(dogPrefab, Vector3.zero, Quaternion.identity);

            return newDog;
        }
        catch (Exception problem)
        {
            Debug.LogException(problem);
            return null;
        }

    }

    public GameObject SpawnEvilness()
    {
        try
        {
            Transform evilPrefab = AssetLibrary.Instance.GetEvilnessPrefab();
            GameObject newEvil = ObjectPoolManager.Spawn(evilPrefab, Vector3.zero, Quaternion.identity);

            return newEvil;
        }
        catch (Exception problem)
        {
            Debug.LogException(problem);
            return null;
        }

    }

    public GameObject SpawnHamster()
    {
        try
        {
            Transform _hamster = AssetLibrary.Instance.GetHamsterPrefab();
            GameObject hamster = ObjectPoolManager.Spawn(_hamster, Vector3.zero, Quaternion.identity);

            return hamster;
        }
        catch (Exception problem)
        {
            Debug.LogException(problem);
            return null;
        }
    }

    public GameObject SpawnTile(Vector3 pos)
    {
        try
        {
            Transform tile2048 = AssetLibrary.Instance.GetTilePrefab();

            GameObject newTile = ObjectPoolManager.Spawn(tile2048, pos, Quaternion.identity);

            return newTile;
        }
        catch (Exception problem)
        {
            Debug.LogException(problem);
            return null;
        }
    }

    #endregion

    static ScheduledTaskManagerDelegate sy;

    /// <summary>
    /// Walks the invocation list and compares with Delegate.Equals, which matches on target and
    /// method. A fresh method-group conversion of an already subscribed method therefore counts as
    /// registered. A null event returns false.
    /// </summary>
    public bool IsOnMoveCompletedEventRegistered( MoveFinishedHandler testFunction)
    {
        var registered = false;

        if( OnMoveFinishedEvent != null)
        {
            foreach (var curr in this.OnMoveFinishedEvent.GetInvocationList())
            {
                if (curr.Equals(testFunction))
                {
                    registered = true;
                    break;
                }
            }
        }
       
        return registered;
    }


    #endregion

    #region initiate container array

    Vector2 _configedCoordinate;

    TileGameLayout _layOut;
    GFRectGrid _grid;
    int _cLayerMask;

    /// <summary>
    /// For each of the y + 1 rows and x columns, converts the grid cell (column, -row) to world
    /// space and raycasts on the container layer. The collider hit supplies the container stored at
    /// [column, row], so every cell needs a container collider in line with it.
    /// </summary>
    private void InitContainerArray()
    {
        _layOut = GameObjectUtil.FindObjectByType<TileGameLayout>();
        _grid = _layOut.GetComponent<GFRectGrid>();

        _gridCoordinate = _layOut.gridCoordinate;

        _configedCoordinate = _layOut.levelContainerArray;


        _containerArray = new TileContainerBase[(int)_gridCoordinate.x, (int)_gridCoordinate.y + 1];

        for (int row = 0; row < _gridCoordinate.y + 1; row++)
        {
            for (int column = 0; column < _gridCoordinate.x; column++)
            {
                Vector3 containerPos = _grid.GridToWorld(new Vector3((float)column, (float)(-row), 0.0f));

                RaycastHit2D hit = _rayCaster.CastRayForward(containerPos, _cLayerMask);

                TileContainerBase tileContainerBase = hit.collider.GetComponent<TileContainerBase>();

                _containerArray[column, row] = tileContainerBase;
            }
        }

    }

    #endregion

    #region rule check



    /// <summary>
    /// Asks every cached container to refresh its stock state.
    /// </summary>
    private void UpdateStockState()
    {
        foreach(TileContainerBase container in _currentContainers)
        {
            container.UpdateStockState();
        }
    }

    private void UpdateGroundContainerState()
    {
        foreach( TileContainerBase container in _currentContainers)
        {
            container.UpdateGroundContainer();
        }
    }

    #region tile check function

    /// <summary>
    /// Returns true when every tile that has a currentTile is stationary. Tiles without one are
    /// skipped, and an empty list returns true.
    /// </summary>
    public bool CheckIfTilesStill()
    {
        bool hasTileStill = true;

        foreach (Tile tile in _activeTiles)
        {
            if (tile.currentTile != null)
            {
                if (!tile.currentTile.TestStationaryState())
                {
                    hasTileStill = false;
                    break;
                }
            }
        }

        return hasTileStill;
    }

    /// <summary>
    /// True as soon as one tile is in its slide state or is booked for a slide.
    /// </summary>
    public bool CheckTilesSliding()
    {

        bool hasSlideTile = false;

        foreach (Tile tile in _activeTiles)
        {
            if (tile.currentTile != null)
            {
                
                if (tile.currentTile.TestSlideState() || tile.isBookedForSlide)
                {
                    hasSlideTile = true;
                    break;
                }
            }
        }

        return hasSlideTile;
    }

    /// <summary>
    /// True as soon as one tile with a currentTile is in its drop state.
    /// </summary>
    public bool CheckTilsDropping()
    {

        bool hasSlideTile = false;

        foreach (Tile tile in _activeTiles)
        {
            if (tile.currentTile != null)
            {
                if (tile.currentTile.TestDropState())
                {
                    hasSlideTile = true;
                    break;
                }
            }

        }

        return hasSlideTile;
    }


    /// <summary>
    /// Starts the post-move check only when none is running. A call made during a running check is
    /// dropped, and the running check's loops see the new board state.
    /// </summary>
    public void MergePostCheck()
    {
        if( mergePostCheckRoutine == null)
        {
            mergePostCheckRoutine = new Task(MergePostCheckRoutine(),true);
        }
        else
        {
            if( !mergePostCheckRoutine.Running)
            {
                mergePostCheckRoutine = new Task(MergePostCheckRoutine(), true);
            }
        }
    }

    /// <summary>
    /// Pass counters for the post-check loops, reset at its start and shown only in the debug log
    /// and overlay.
    /// </summary>
    int _layerOne;
    int _layerTwo;
    int _layerThree;
    int _layerFour;

    /// <summary>
    /// Waits for motion to end, then repeats passes until every row has been checked with no new
    /// match. Each pass waits again for motion, walks the rows, tests windows of still rows for a
    /// match and merges the first one found. Any match unmarks all rows so the whole board is
    /// rescanned. After the last pass it waits 0.1 s and schedules ReleaseMoveLock 0.1 s later.
    /// </summary>
    IEnumerator MergePostCheckRoutine()
    {
        _layerOne = 0;
        _layerTwo = 0;
        _layerThree = 0;
        _layerFour = 0;
      
        isInMergePostCheckRoutine = true;

        moveLock = true;

        // Loops until no tile slides, drops or is being destroyed and all are stationary, yielding
        // a frame per pass plus 0.05 s whenever nothing is sliding.
        while ( CheckTilesSliding() || destroying || !CheckIfTilesStill() || CheckTilsDropping())
        {
            _layerOne++;
            yield return null;

            if ( !CheckTilesSliding() )
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        bool rowAllChecked = false;

        foreach( ContainerRow row in _containerRowList)
        {
            row.isChecked = false;
        }

        while ( !rowAllChecked )
        {
            _layerTwo++;

            // From the eleventh pass on, PostCheckCleanUp runs every pass. It marks all rows
            // checked, which lets the loop end unless a match unmarks them again.
            if( _layerTwo > 10)
            {
                PostCheckCleanUp();
            }

            yield return null;

            yield return null;

            while (CheckTilesSliding() || destroying || !CheckIfTilesStill() || CheckTilsDropping())
            {
                _layerFour++;

                yield return null;

                if (!CheckTilesSliding())
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }

            rowsToBeTested.Clear();

            TileMatchResult res = new TileMatchResult();

            // Rows are walked in list order. Each still row joins the window and is marked
            // checked. The first row that is not still ends the pass, so the rows after it stay
            // unchecked and are handled on a later pass.
            foreach ( ContainerRow row in _containerRowList)
            {
                _layerThree++;

                row.UpdateRowState();

                if(row.isRowStill)
                {
                    if(!rowsToBeTested.Contains(row))
                    {
                        rowsToBeTested.Add(row);
                    }

                    row.isChecked = true;

                    // Windows are only tested once four still rows have been collected. If a test
                    // fails, the oldest row is dropped: rows 1–4 failing leaves 2–4, and the next
                    // still row, 5, makes 2–5.
                    if ( rowsToBeTested.Count >= 4)
                    {
                        yield return null;

                        res = tileMatch.MatchStill(rowsToBeTested, 0, rowsToBeTested.Count - 1);

                        if( res.matchType != TileMatchTypeEnum.Failed)
                        {
                            yield return new WaitForSeconds(0.2f);

                            // A match changes the board, so every row is unmarked and the whole
                            // board is rescanned on the next pass.
                            foreach ( ContainerRow innerRow in containerRowList)
                            {
                                innerRow.isChecked = false;
                            }

                            //  combo here
                            if (canCombo)
                            {
                                _combo ++;
                                if (_combo == 2)
                                {
                                    if (OnCheckComboEvent != null)
                                    {
                                        OnCheckComboEvent(_combo);
                                    }
                                }
                                else if (_combo == 4)
                                {
                                    if (OnCheckComboEvent != null)
                                    {
                                        OnCheckComboEvent(_combo);
                                    }
                                }
                                
                            }

                            tileMerge.MergeMatch(res);

                            // Only one match is merged per pass; the next pass waits for the
                            // merge's motion to end first.
                            break;
                        }
                        else
                        {
                            rowsToBeTested.RemoveAt(0);
                        }
                        
                    }
                 
                }
                else
                {
                    break;
                }
            }

            

            rowAllChecked = RowAllCheckeTest();

            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        // moveLock stays set until ReleaseMoveLock runs, 0.1 s after this Invoke and 0.2 s after
        // the last pass.
        Invoke("ReleaseMoveLock", 0.1f);

    }

    /// <summary>
    /// Forces a finish when passes pile up. It marks every row still and checked, respawns into
    /// empty normal containers that are not isolated, and unspawns stationary tiles left in ceiling
    /// or spawner containers. If any of that happened, it requests another post-check, which starts
    /// only if none is running.
    /// </summary>
    private void PostCheckCleanUp()
    {
        bool needrecheck = false;

        foreach (ContainerRow row in containerRowList)
        {
            row.isRowStill = true;
            row.isChecked = true;
        }

        foreach (TileContainerBase container in currentContainers)
        {
            if (container.containerType == TileContainerTypeEnum.Normal
                && container.containerState == TileContainerStateEnum.Unfilled &&
                !container.isIsolated)
            {
                container.registeredTile = null;

                container.TriggerSpawnAndDropEvaluate();

                needrecheck = true;
            }
        }

        // clean moving off tiles for all levels

        if (_activeTiles.Count > 0)
        {
            // Any exception from this loop is caught and ignored; needrecheck keeps whatever was
            // set before the throw.
            try
            {
                foreach (Tile tile in _activeTiles)
                {
                    if (tile.currentTile != null)
                    {
                        if (tile.currentTile.TestStationaryState())
                        {
                            if (tile.GetCurrentContainer().containerType == TileContainerTypeEnum.Ceiling ||
                            tile.GetCurrentContainer().containerType == TileContainerTypeEnum.Spawner)
                            {
                                tile.UnspawnMe();

                                needrecheck = true;
                            }
                        }                        
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        if(needrecheck )
        {
            MergePostCheck();
        }
    }

    /// <summary>
    /// Returns true when no row is left unchecked, including when the list is empty.
    /// </summary>
    private bool RowAllCheckeTest()
    {
        bool allHasBeenChecked = true;

        foreach (ContainerRow row in _containerRowList)
        {
            if (!row.isChecked)
            {
                allHasBeenChecked = false;
                break;
            }
        }

        return allHasBeenChecked;
    }


    /// <summary>
    /// Must read _combo before it is zeroed: the sound and battle damage are settled first. It then
    /// releases the move lock and post-check flag, republishes the condition, runs the cleanup
    /// pass, and raises OnMoveFinishedEvent unless the level has just started.
    /// </summary>
    private void ReleaseMoveLock()
    {
        CheckCombo(_combo);

        CheckPrincessAndWitchCollection();

        _combo = 0;

        moveLock = false;

        isInMergePostCheckRoutine = false;

        overallChecked = false;

        isDoubleSpecial = false;

        UpdateCondition();

        PostCheckCleanUp();


        if (!gameJustStarted)
        {
            if (OnMoveFinishedEvent != null)
            {
                OnMoveFinishedEvent(_move);
                GC.Collect();
            }
        }
    }

    /// <summary>
    /// Chooses the sound from the _combo field: 0 to 2 are silent, 3 plays "GoodJob", 4 "Cool", 5
    /// "Perfect", and 6 or more "Awesome".
    /// </summary>
    private void CheckCombo( int combo )
    {
        switch (_combo)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("GoodJob"));
                break;
            case 4:
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("Cool"));
                break;
            case 5:
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("Perfect"));
                break;
            case 6:
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("Awesome"));
                break;
            default:
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("Awesome"));
                break;
        }
    }

    /// <summary>
    /// Number of 7-item steps already turned into attacks for each side; compared with count / 7 to
    /// find new attacks.
    /// </summary>
    private int _princessAttackTimes;
    private int _witchAttackTimes;

	/// <summary>
	/// Turns collection counts into battle attacks after each move, only on battle levels that are
	/// not over, while both sides have blood left. The player side attacks first; the enemy side's
	/// step is skipped once enemyDying is set. Both anger counts are published at the end.
	/// </summary>
	void CheckPrincessAndWitchCollection()
	{
		if (ConditionConfig.Instance.levelType == LevelEnum.Battle && !ConditionManager.Instance.isGameOver && enemyBlood > 0 && hamsterBlood > 0)
		{
			bool princessAttacked = false;
			bool enemyDead = false;

			// Below 21 items, crossing a new multiple of 7 gives one Attack1. With a count of 15
			// and 0 previous attacks, tmpPrin is 2 and dmgToEnemy is (2 − 0 − 1) × damage = one
			// damage, which is sent straight to the UI. The death test subtracts that plus the
			// attack's own damage from enemyBlood.
			if (princessCollectionCount / 21 < 1)
			{
				int tmpPrin = princessCollectionCount / 7;
				float princessAtkDmg = ConfigContext.Instance.configFiles.Damage.Princess_Attack1Damage;
				if (tmpPrin > _princessAttackTimes)
				{
					float dmgToEnemy = (tmpPrin - _princessAttackTimes - 1) * princessAtkDmg;
					if (enemyBlood - dmgToEnemy - princessAtkDmg <= 0)
					{
						enemyDead = true;
					}
					if (enemyBlood - dmgToEnemy - princessAtkDmg <= 0)
					{
						enemyDying = true;
						enemyWillDie = true;
					}
					if (dmgToEnemy > 0)
					{
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, dmgToEnemy);
					}
					_princessAttackTimes = tmpPrin;
					NotifyUtil.SendNotifyToEnemy("HitByAttack1", null);
					NotifyUtil.SendNotifyToHamster("Attack1", null);
					princessAttacked = true;
				}
			}
			else
			{
				// At 21 or more, the attack is an Attack2. With a count of 23, 2 previous attacks
				// and damages d1 and d2: tmpPrin is 3, prinLeft is 1, dmgFromPrin = 1×d1 + (d2 −
				// d1) − d2 = 0. The count drops to 2 and the attack counter restarts at 2 / 7 = 0.
				int tmpPrin = princessCollectionCount / 7;
				int prinLeft = princessCollectionCount / 21;
				float princessAtkDmg1 = ConfigContext.Instance.configFiles.Damage.Princess_Attack1Damage;
				float princessAtkDmg2 = ConfigContext.Instance.configFiles.Damage.Princess_Attack2Damage;
				float dmgFromPrin = ((tmpPrin - _princessAttackTimes) * princessAtkDmg1) + ((princessAtkDmg2 - princessAtkDmg1) * prinLeft) - princessAtkDmg2;
				if (enemyBlood - dmgFromPrin - princessAtkDmg2 <= 0)
				{
					enemyDead = true;
				}
				if (enemyBlood - dmgFromPrin - princessAtkDmg2 <= 0)
				{
					enemyDying = true;
					enemyWillDie = true;
				}
				if (dmgFromPrin > 0)
				{
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, dmgFromPrin);
				}
				_princessAttackTimes = 0;
				princessCollectionCount -= prinLeft * 21;
				_princessAttackTimes = (princessCollectionCount / 7);
				NotifyUtil.SendNotifyToEnemy("HitByAttack2", null);
				NotifyUtil.SendNotifyToHamster("Attack2", null);
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGoodGuyAngerFull, null);
				princessAttacked = true;
			}

            // enemyDying is a field, so once set it keeps skipping the enemy step on later calls
            // until it is set false through its property.
            if(enemyDying)
            {

            }
			else if (witchCollectionCount / 21 < 1)
			{
				int tmpWitch = witchCollectionCount / 7;
				float witchMag = ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage;
				if (tmpWitch > _witchAttackTimes)
				{
					float dmgToPrin = (tmpWitch - _witchAttackTimes - 1) * witchMag;
					// If the player side did not attack this move, the enemy's attack animations
					// are triggered. Otherwise the damage goes straight to the UI with an extra
					// Magic1 hit, and only while the enemy is not dead.
					if (!princessAttacked)
					{
						if (dmgToPrin > 0)
						{
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, dmgToPrin);
						}
						NotifyUtil.SendNotifyToEnemy("Attack1", null);
						NotifyUtil.SendNotifyToHamster("Dizzy1", null);
					}
					else
					{
						if (!enemyDead)
						{
							if (dmgToPrin > 0)
							{
								NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, dmgToPrin);
							}
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage);
						}
					}
					_witchAttackTimes = tmpWitch;
				}
			}
			else
			{
				// Mirrors the player side's 21-item branch with the enemy's Magic1 and Magic2
				// damages, then trims witchCollectionCount by whole multiples of 21.
				int tmpWitch = witchCollectionCount / 7;
				int witchLeft = witchCollectionCount / 21;
				float witchMag1 = ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage;
				float witchMag2 = ConfigContext.Instance.configFiles.Damage.Witch_Magic2Damage;
				float dmgToPrin = ((tmpWitch - _witchAttackTimes) * witchMag1) + ((witchMag2 - witchMag1) * witchLeft) - witchMag2;
				if (!princessAttacked)
				{
					if (dmgToPrin > 0)
					{
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, dmgToPrin);
					}
					NotifyUtil.SendNotifyToEnemy("Attack2", null);
					NotifyUtil.SendNotifyToHamster("Dizzy2", null);
				}
				else
				{
					if (!enemyDead)
					{
						if (dmgToPrin > 0)
						{
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, dmgToPrin);
						}
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, witchMag2);
					}
				}
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBadGuyAngerFull, null);
				_witchAttackTimes = 0;
				witchCollectionCount -= witchLeft * 21;
				_witchAttackTimes = (witchCollectionCount / 7);
			}

			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGoodGuyAngerChanged, princessCollectionCount);
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBadGuyAngerChanged, witchCollectionCount);
		}
	}

    /// <summary>
    /// Unlike CheckIfTilesStill, it reads currentTile without a null check, so every active tile
    /// must have one.
    /// </summary>
    private bool TestTilesStationaryState()
    {
        bool testStillState = true;

        foreach (Tile tile in _activeTiles)
        {
            if (!tile.currentTile.TestStationaryState())
            {
                testStillState = false;
                break;
            }
        }
        return testStillState;
    }

    /// <summary>
    /// Scans every container without stopping early and reports whether any is a slider trigger
    /// point.
    /// </summary>
    private bool HaveSliderCheckPoint()
    {
        bool isPoint = false;

        foreach (TileContainerBase container in _currentContainers)
        {
            if (container.isSliderTriggerPoint)
            {
                isPoint = true;
            }
        }


        return isPoint;
    }

    Task _spcialDestruckRoutine;

    /// <summary>
    /// Starts the end-of-level sequence: combos stop counting, the leftover count is stored for
    /// ChangeMovesLeft, and SpecialCheckRoutine begins. The new Task replaces the stored reference
    /// without stopping an earlier one.
    /// </summary>
    public void ToCheckSpecial( int _leftCount , bool isWin)
    {
        canCombo = false;

        leftType = 0;

        leftTypeCount = _leftCount;

        _spcialDestruckRoutine = new Task(SpecialCheckRoutine(isWin),true);
    }

    /// <summary>
    /// Suppresses quick-sand spreading for the move on which it is set; OnMoveCompleteQuickSand
    /// clears it.
    /// </summary>
    public bool sandDestroied;

    /// <summary>
    /// Locks moves and waits 0.2 s, then until the board is idle, which means no merge, special
    /// trigger, post-check, destroy, slide, drop or tile move is in progress. It raises the award
    /// event, pauses 1.5 s, and on a win plays the win and lose animations. It then fires leftover
    /// specials until none remain, waiting for idle between rounds, before converting remaining
    /// moves.
    /// </summary>
    private IEnumerator SpecialCheckRoutine( bool isWin)
    {
        moveLock = true;

        yield return new WaitForSeconds(0.2f);

        while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
        {
            yield return null;
        }

        if( OnShowAwardTimeEvent != null)
        {
            OnShowAwardTimeEvent();
        }

        yield return new WaitForSeconds(1.5f);

        if (isWin)
        {
            NotifyUtil.SendNotifyToHamster("OnWin", null);

            if(ConditionConfig.Instance.levelType == LevelEnum.Battle)
            {
                NotifyUtil.SendNotifyToEnemy("Lose", null);
            }

            ConditionManager.Instance.isAward = true;
        }

        bool hasSpecial = CheckTileHasSpecial();

        while (hasSpecial)
        {
            tileMerge.MergeLeftoverSpecial();

            while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.05f);

            hasSpecial = CheckTileHasSpecial();
        }

        StartCoroutine(ChangeMovesLeft());

    }

    /// <summary>
    /// With no leftover moves it waits for idle, raises the score-check event and stops. Otherwise
    /// it waits for idle and 1 s, has TileMerge turn the leftover moves into specials, waits for
    /// that merge to finish, and runs the final leftover pass.
    /// </summary>
    IEnumerator ChangeMovesLeft()
    {
        if (leftTypeCount <= 0)
        {

            while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
            {
                yield return null;
            }

            if (OnWinScoreCheckOverEvent != null)
            {
                OnWinScoreCheckOverEvent();
            }

            yield break;
        }



        while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        tileMerge.ConvertLeftMoveToSpecial(leftTypeCount);

        while (tileMerge.merging)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);


        FinialLeftOverCheck();


        Debug.Log("===== exit Move Left routine =====");
    }

    public void FinialLeftOverCheck()
    {
        StartCoroutine(FinalyLeftOverCheckRoutine());
    }

    /// <summary>
    /// Final clearing pass: waits for idle and 1 s, fires remaining specials round by round until
    /// none are left, then after 0.2 s raises the score-check event and finally unlocks moves.
    /// </summary>
    private IEnumerator FinalyLeftOverCheckRoutine()
    {
        while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        bool hasSpecial = CheckTileHasSpecial();

        while (hasSpecial)
        {
            tileMerge.MergeLeftoverSpecial();

            while (tileMerge.merging || isInTriggerSpecialCheckRoutine || isInMergePostCheckRoutine || destroying || isSliding || isDroping || isTileMoveing)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.05f);

            hasSpecial = CheckTileHasSpecial();
        }

        yield return new WaitForSeconds(0.2f);

        if (OnWinScoreCheckOverEvent != null)
        {
            OnWinScoreCheckOverEvent();
        }

        moveLock = false;

    }

    /// <summary>
    /// Stores the new leftover count and forwards it to listeners.
    /// </summary>
    public void DecreaeLeftOverMoveCount( int moveLeft)
    {
        leftTypeCount = moveLeft;

        if (OnLeftCountEvent != null)
        {
            OnLeftCountEvent(moveLeft);
        }
    }

    private int leftTypeCount;

    private int leftType;

    private List<TileContainerBase> leftMovesContainer = new List<TileContainerBase>();

    public bool leftOverMerging;

    //  check extra moves


    int _defaultAttack = 4;

    private int attackTimeCount = 1;

    private bool attackTimeControl;

    /// <summary>
    /// Upper bound on the attack round value GetCurrentAttackRound returns.
    /// </summary>
    int _roundMax = 4;

    public int RoundMax
    {
        get { return _roundMax; }
    }

   
    public int CurrentAttackIndex
    {
        get { return _currentAttackIndex; }
    }
 
    

    private int _currentAttackIndex;

    private int _currentAttackRound;



    private bool _enemyWillDie;

    public bool enemyWillDie
    {
        get { return _enemyWillDie; }
        set { _enemyWillDie = value; }
    }

    private bool _enemyDying;

    public bool enemyDying
    {
        get { return _enemyDying; }
        set { _enemyDying = value; }
    }

    private bool _hamsterDying;

    public bool hamsterDying
    {
        get { return _hamsterDying; }
        set { _hamsterDying = value; }
    }

    private float _enemyBlood;

    public float enemyBlood
    {
        get { return _enemyBlood; }
        set { _enemyBlood = value; }
    }

    private float _hamsterBlood;
    public float hamsterBlood
    {
        get { return _hamsterBlood; }
        set { _hamsterBlood = value; }
    }

    LevelInfoData _levelInfoData = new LevelInfoData();

    public LevelInfoData levelInfoData
    {
        get { return _levelInfoData; }
        set { _levelInfoData = value; }
    }


    bool _isInMergePostCheckRoutine;

    public bool isInMergePostCheckRoutine
    {
        get { return _isInMergePostCheckRoutine; }
        set { _isInMergePostCheckRoutine = value; }
    }

    bool _isInTriggerSpecialCheckRoutine;

    public bool isInTriggerSpecialCheckRoutine
    {
        get { return _isInTriggerSpecialCheckRoutine; }
        set { _isInTriggerSpecialCheckRoutine = value; }
    }

    /// <summary>
    /// A null or empty list gives _defaultAttack. Otherwise the entry at _currentAttackIndex, which
    /// ResetMe sets to 0, is capped at _roundMax: for [6, 3] at index 0, 6 becomes 4. The index
    /// must be within the list.
    /// </summary>
    public int GetCurrentAttackRound( List<int> attackList)
    {
        int returnedAttack = 0;

        if( attackList == null || attackList.Count <=0 )
        {
            returnedAttack = _defaultAttack;
        }
        else
        {
            returnedAttack = attackList[_currentAttackIndex];

            if( returnedAttack > _roundMax)
            {
                returnedAttack = _roundMax;
            }
        }
        return returnedAttack;
    }

    /// <summary>
    /// Recreated empty in Awake and in ResetMe, so queued sources do not carry over between levels.
    /// </summary>
    public Queue<AudioSource> tileDropAudioSource; 

    #endregion

    #endregion

    #region SPECIAL CHECK

    /// <summary>
    /// Scans the whole list and reports whether the value appears.
    /// </summary>
    bool HasInt(int random, List<int> _randomList)
    {
        bool isHasInt = false;

        for (int i = 0; i < _randomList.Count; i++)
        {
            if (_randomList[i] == random)
            {
                isHasInt = true;
            }
        }
        return isHasInt;
    }

    /// <summary>
    /// Returns true at the first uncaged, placed tile of a special type: horizontal, vertical, T,
    /// super or five. Tiles without a container are ignored.
    /// </summary>
    public bool CheckTileHasSpecial()
    {
        bool hasSpecial = false;
        for (int i = 0; i < activeTiles.Count; i++)
        {
            TileContainerBase container = activeTiles[i].GetCurrentContainer();
            if (container != null && !container.isCaged)
            {
                if (activeTiles[i].tileType == TileTypeEnum.SpecialHorizon ||
                    activeTiles[i].tileType == TileTypeEnum.SpecialVertical ||
                    activeTiles[i].tileType == TileTypeEnum.MatchT ||
                    activeTiles[i].tileType == TileTypeEnum.Super ||
                    activeTiles[i].tileType == TileTypeEnum.MatchFive)
                {
                    hasSpecial = true;
                    return hasSpecial;
                }
            }

        }
        return hasSpecial;
    }

    #endregion

    #region token check function




    /// <summary>
    /// Delays the full refresh by one frame.
    /// </summary>
    private void RefreshTileRoutine()
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(delegate()
        {
            RefreshAllTiles();
        });
    }


    /// <summary>
    /// Removes ready-made lines, then makes sure at least one potential move exists.
    /// </summary>
    private void ReinitTileRoutine()
    {
        InitTileNotSelfMatched();


        bool hasMatched = CheckAllTileHasMatched();

        if (!hasMatched)
        {
            SwitchAllTilesMatched();
        }
    }


    /// <summary>
    /// refresh all tiles on the block
    /// make sure all tiles has been changed
    /// make sure it has potential match in 2048
    /// </summary>
    private void RefreshAllTiles()
    {
        // Recolours every tile once, then keeps recolouring until a potential move exists with no
        // ready-made matches.
        SwitchTileElement();

        SwitchAllTilesMatched();
    }

    /// <summary>
    /// Calls SwitchTileElementEnum on each active tile once.
    /// </summary>
    private void SwitchTileElement()
    {
        for (int i = 0; i < activeTiles.Count; i++)
        {
            activeTiles[i].SwitchTileElementEnum();
        }
    }


    /// <summary>
    /// Looks for any available move in three stages, stopping at the first that succeeds: ordinary
    /// potential matches, five-type tiles that can match normally, then two-special combinations.
    /// Only tiles that exist, are active, have a currentTile and are not being destroyed qualify.
    /// The winning tile's tilePotentialMatch is copied into hintTiles without duplicates. hintTiles
    /// is cleared first, so it stays empty when false is returned.
    /// </summary>
    private bool CheckAllTileHasMatched()
    {
        bool isHasMatched = false;

        hintTiles.Clear();

        foreach (Tile tile in activeTiles)
        {
            if (tile != null &&
                tile.gameObject.activeSelf &&
                tile.currentTile != null &&
                !tile.currentTile.TestDestroyState() &&
                tile.CheckPotentialMatch())
            {
                isHasMatched = true;

                foreach( Tile tmpTile in tile.tilePotentialMatch)
                {
                    if( !hintTiles.Contains(tmpTile))
                    {
                        hintTiles.Add(tmpTile);
                    }
                }

                break;
            }
        }


        if ( !isHasMatched)
        {
            List<Tile> energyBallFive = GetEnergyBallFive();

            foreach ( Tile tile in energyBallFive)
            {
                if (tile != null &&
                tile.gameObject.activeSelf &&
                tile.currentTile != null &&
                !tile.currentTile.TestDestroyState() &&
                 tileMatch.CheckFiveNormalMatch(tile))
                {
                    isHasMatched = true;

                    foreach (Tile tmpTile in tile.tilePotentialMatch)
                    {
                        if (!hintTiles.Contains(tmpTile))
                        {
                            hintTiles.Add(tmpTile);
                        }
                    }

                    break;
                }
            }
        }


        if (!isHasMatched)
        {
            foreach( Tile tile in activeTiles)
            {
                if (tile != null &&
                tile.gameObject.activeSelf && 
                tile.currentTile != null &&
                !tile.currentTile.TestDestroyState() &&
                tileMatch.CheckTwoSpecialMatch(tile))
                {
                    isHasMatched = true;

                    foreach (Tile tmpTile in tile.tilePotentialMatch)
                    {
                        if (!hintTiles.Contains(tmpTile))
                        {
                            hintTiles.Add(tmpTile);
                        }
                    }

                    break;
                }

            }
        }

        return isHasMatched;
    }


    /// <summary>
    /// Restores the full idle time before a hint and stops the animation on the current hint tiles.
    /// </summary>
    public void ResetHintCountDownTime()
    {
        _hitTimeCountDown = _configData.hintTime;

        _animationStarted = false;

        foreach(Tile tile in hintTiles)
        {
            tile.ToggleHintAnimation(false);
        }

        
    }

    /// <summary>
    /// Starts at 100 seconds, but HintRoutine overwrites it with configData.hintTime as soon as it
    /// starts.
    /// </summary>
    float _hitTimeCountDown = 100.0f;

    bool _animationStarted = false;

    /// <summary>
    /// Runs for the life of the Task. While any board motion or leftover merge is active, it waits
    /// without counting. Otherwise it subtracts one frame's deltaTime per frame, and once the time
    /// runs out it starts the hint animation once, unless the game is over. Only
    /// ResetHintCountDownTime re-arms it.
    /// </summary>
    IEnumerator HintRoutine()
    {
        _hitTimeCountDown = _configData.hintTime;

        _animationStarted = false;

        while (true)
        {
            while (destroying || isSliding || isDroping || isInMergePostCheckRoutine || isTileMoveing || leftOverMerging)
            {
                yield return null;
            }

            yield return new WaitForEndOfFrame();

            _hitTimeCountDown -= Time.deltaTime;

            if (_hitTimeCountDown <= 0.0f && !_animationStarted && !leftOverMerging && !ConditionManager.Instance.isGameOver)
            {
                foreach (Tile tile in hintTiles)
                {
                    tile.ToggleHintAnimation(true);
                }

                _animationStarted = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each retry is a recursive call. With no potential move, it recolours everything and tries
    /// again. With one, it removes ready-made lines and checks again, recolouring if the cleanup
    /// removed the move. Only when both conditions hold does it raise the completion event and
    /// reset the hint timer.
    /// </summary>
    public void SwitchAllTilesMatched()
    {
        bool hasMatched = CheckAllTileHasMatched();

        if (!hasMatched)
        {
            SwitchTileElement();

            SwitchAllTilesMatched();
        }

        else
        {
            InitTileNotSelfMatched();

            hasMatched = CheckAllTileHasMatched();

            if (!hasMatched)
            {
                SwitchTileElement();

                SwitchAllTilesMatched();
            }
            else
            {
                if (OnNoMatchedCompleteEvent != null)
                {
                    OnNoMatchedCompleteEvent();
                }
                ResetHintCountDownTime();
            }
        }
    }


    /// <summary>
    /// Restarts from the first tile after any tile reports a self-match, which CheckTileMatched
    /// breaks by recolouring a tile of the line.
    /// </summary>
    public void InitTileNotSelfMatched()
    {
        for (int i = 0; i < activeTiles.Count; i++)
        {

            // The method returns after one pass in which no CheckTileMatched call reports a match;
            // an empty tile list returns at once.
            bool selfMatch = activeTiles[i].CheckTileMatched();

            if (selfMatch)
            {
                InitTileNotSelfMatched();
                break;
            }

        }
    }


    /// <summary>
    /// Collects every active tile of the five-match type, in list order.
    /// </summary>
    public List<Tile> GetEnergyBallFive()
    {
        List<Tile> five = new List<Tile>();
        int count = 0;

        for (int i = 0; i < activeTiles.Count; i++)
        {
            if( activeTiles[i].tileType == TileTypeEnum.MatchFive)
            {
                five.Add(activeTiles[i]);
            }
        }
        return five;
    }

    #endregion

    #region star Controll

    /// <summary>
    /// Counts ice by layers: Ice counts 1 and HeavyIce 2. For example, three Ice and one HeavyIce
    /// give 5.
    /// </summary>
    public int GetIceCount()
    {
        int num = 0;
        for (int i = 0; i < activeBlockers.Count; i++)
        {
            if (activeBlockers[i].blockerType == BlockerTypeEnum.Ice)
            {
                num++;
            }
            else if (activeBlockers[i].blockerType == BlockerTypeEnum.HeavyIce)
            {
                num += 2;
            }
        }
        return num;
    }


    /// <summary>
    /// CrackedStone counts 1, Stone 2, and SpecialStone its current durability, so a Stone plus a
    /// SpecialStone with durability 3 gives 5.
    /// </summary>
    public int GetStoneCount()
    {
        int num = 0;
        for (int i = 0; i < activeBlockers.Count; i++)
        {
            if (activeBlockers[i].blockerType == BlockerTypeEnum.CrackedStone)
            {
                num++;
            }
            else if (activeBlockers[i].blockerType == BlockerTypeEnum.Stone)
            {
                num += 2;
            }
            else if (activeBlockers[i].blockerType == BlockerTypeEnum.SpecialStone)
            {
                num += activeBlockers[i].durability;
            }
        }
        return num;
    }

    /// <summary>
    /// Counts active tiles of the Item type; a null or empty list gives 0.
    /// </summary>
    public int GetItemCount()
    {
        int num = 0;

        if (activeTiles == null || activeTiles.Count <= 0)
        {
            return num;
        }
        for (int i = 0; i < activeTiles.Count; i++)
        {
            if (activeTiles[i].tileType == TileTypeEnum.Item)
            {
                num++;
            }
        }

        return num;
    }


    /// <summary>
    /// True as soon as one Item tile reports that it is in the item receiver.
    /// </summary>
    public bool InItemRecieving()
    {
        bool inRecieving = false;

        if (activeTiles == null || activeTiles.Count <= 0)
        {
            return inRecieving;
        }

        for (int i = 0; i < activeTiles.Count; i++)
        {
            if (activeTiles[i].tileType == TileTypeEnum.Item)
            {

                if (activeTiles[i].inItemReciever)
                {
                    inRecieving = true;
                    break;
                }
            }
        }

        return inRecieving;
    }

    /// <summary>
    /// Needs exactly three stages, each with a higher threshold than the last, and tests them from
    /// the top. With thresholds 1000, 2500 and 4000, a score of 3000 gives 2 stars and 999 gives 0.
    /// Any other stage count gives 0.
    /// </summary>
    public int GetStarCount(int score , List<StarStageModel> model )
    {
        int star = 0;
        List<StarStageModel> stages = model;

        if (stages == null || stages.Count != 3)
        {
            return star;
        }

        if (score >= stages[2].starScore)
        {
            star = 3;
        }
        else if (score >= stages[1].starScore)
        {
            star = 2;
        }
        else if (score >= stages[0].starScore)
        {
            star = 1;
        }

        return star;
    }

    /// <summary>
    /// Reports whether the given container is one of the two in twoSwappingContainers; a null or
    /// empty list gives false.
    /// </summary>
    public bool HasHadTheContainerBase(TileContainerBase _base)
    {
        bool hasInContainer = false;

        if( twoSwappingContainers == null || twoSwappingContainers.Count <= 0)
        {
            return hasInContainer;
        }

        foreach(TileContainerBase tmpBase in twoSwappingContainers)
        {
            if(tmpBase == _base)
            {
                hasInContainer = true;
                break;
            }
        }

        return hasInContainer;
    }

    private List<TileContainerBase> _twoSwappingContainers = new List<TileContainerBase>();

    public List<TileContainerBase> twoSwappingContainers
    {
        get { return _twoSwappingContainers; }
        set { _twoSwappingContainers = value; }
    }

    #endregion







    /// <summary>
    /// Subscribed in Awake. It plays the move animations, publishes the after-move condition, and,
    /// while combos count and the game is running, starts the no-match check after every move.
    /// Counter runs only on battle levels and only when the move number differs from the last one
    /// seen.
    /// </summary>
    private void OnMoveFinished( int move )
    {

        if (levelInfoData.levelType == LevelEnum.Battle)
        {
            NotifyUtil.SendNotifyToHamster("PlayAnimation", null);

            NotifyUtil.SendNotifyToEnemy("PlayAnimation", null);
        }
        else
        {
            NotifyUtil.SendNotifyToHamster("PlayAnimation", null);
        }

        UpdateConditionAfterMergeOver();

        if (canCombo && !ConditionManager.Instance.isGameOver)
        {
            StartCoroutine(WaitToCheck());

            if (moveControl != move)
            {
                moveControl = move;
            }
            else
            {
                return;
            }


            if (canCombo)
            {
                if (levelInfoData.levelType == LevelEnum.Battle)
                {
                    Counter();
                }
            }
        }

    }

    void Counter()
    {

    }

    /// <summary>
    /// Last move number passed to OnMoveFinished, used so Counter runs once per move value.
    /// </summary>
    private int moveControl = 0;

    /// <summary>
    /// Polls each frame, judging from the first ground container in the list together with the
    /// slide and destroy flags. It then waits 0.25 s and recomputes potential matches, which also
    /// refills hintTiles. If none exist and the game is running, it raises the no-match event.
    /// </summary>
    private IEnumerator WaitToCheck()
    {
        bool test = true;
        while( test )
        {
            foreach( TileContainerBase container in _groundContainers)
            {
                if(!container.isColumnStill || isSliding || destroying)
                {
                    test = true;
                    break;
                }
                else
                {
                    test = false;
                    break;
                }

            }
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);

        bool hasMatched = CheckAllTileHasMatched();

        if (!hasMatched && !ConditionManager.Instance.isGameOver && OnShowNoMatchedEvent != null)
        {
            OnShowNoMatchedEvent();
        }
    }



    /// <summary>
    /// Reloads the item-drop countdown and clears both drop flags.
    /// </summary>
    private void ResetDropItem()
    {
        dropAfterMoves = itemDropAfterMoves;
        readyToDropItem = false;
        canDropItem = false;
    }

    /// <summary>
    /// Zeroes both sides' blood.
    /// </summary>
    private void ResetBlood()
    {
        enemyBlood = 0f;
        hamsterBlood = 0f;
    }


    /// <summary>
    /// Zeroes all per-level counters and flags, and replaces levelInfoData with a fresh default,
    /// which must be assigned again before it is read. itemDataList, and the lists that
    /// InitGameManager rebuilds, are left alone here.
    /// </summary>
    void ResetMe()
    {
        currentMoveTimes = 0;
        _move = 0;
        _lastMoveCount = 0;
        _time = 0;
        _combo = 0;
        _score = 0;
        _ice = 0;
        _stone = 0;
        princessCollectionCount = 0;
        witchCollectionCount = 0;
        _princessAttackTimes = 0;
        _witchAttackTimes = 0;
        tileDropAudioSource = new Queue<AudioSource>();
        moveControl = 0;
        itemList.Clear();
        canCombo = true;
        gameJustStarted = true;
        ResetDropItem();
        twoSwappingContainers.Clear();
        canCountingDown = false;
        ResetCountTime();
        _startUseItem = false;
        enemyWillDie = false;
        _con.ResetMe();
        levelInfoData = new LevelInfoData();
        isInMergePostCheckRoutine = false;
        leftTypeCount = 0;
        leftType = 0;
        leftMovesContainer.Clear();
        attackTimeCount = 1;
        _currentAttackIndex = 0;
        attackTimeControl = false;
        moveLock = false;
        inMoveState = false;
        isDroping = false;
        isSliding = false;
        _slideCount = 0;
        _tileDroppedCount = 0;
        isTileMoveing = false;
        totalTileDestroyCount = 0;
        overallChecked = false;
    }


    /// <summary>
    /// Returns each swapping tile's effect object to the pool, then empties the list. Every listed
    /// container must hold a tile with an effect object.
    /// </summary>
    public void ClearSwapping()
    {
        if(twoSwappingContainers != null && twoSwappingContainers.Count > 0)
        {
            foreach (TileContainerBase _container in twoSwappingContainers)
            {
                Tile tile = _container.GetCurrentTile();
                ObjectPoolManager.Unspawn(tile._effectObj.transform);
            }
        }


        twoSwappingContainers.Clear();
    }



	/// <summary>
	/// Removes the two subscriptions made in Awake, so a disabled manager stops reacting to level
	/// loads and moves.
	/// </summary>
	void OnDisable()
	{
	    Loader.OnLevelLoadingCompleteEvent -= OnLevelLoadingComplete;
	    OnMoveFinishedEvent -= OnMoveFinished;
	}


    public bool deleteServerData;

    /// <summary>
    /// When set, ReinitLevelByStartRoutine rebuilds the player's info before loading or creating
    /// it.
    /// </summary>
    public bool deleteLocalData;

    public bool openAllLevels;

    /// <summary>
    /// Adds num to the saved AreaKeyCount, or starts from num when nothing is saved. For example, a
    /// saved 3 and num 2 store 5. It then refreshes the UI and sends the new total, as text under
    /// "areakey", to the server.
    /// </summary>
    public void RefreshKeyCount(int num)
    {
        Debug.Log("RefreshKeyCount: "+num);
        int keyCount = 0;
        if (EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaKeyCount"))
        {
            keyCount = EasySaveManager.LoadInt(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaKeyCount");
			keyCount += num;
        }
        else
        {
            keyCount = num;
        }
        EasySaveManager.SaveInt(keyCount, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaKeyCount");

        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshAreaKey, null);

        Dictionary<string, string> infoDict = new Dictionary<string, string>();

        infoDict.Add("areakey", keyCount.ToString());
        
		ConnectionManager.Instance.SentAreaKeyRequest(infoDict);
    }

    public bool isConnectServer;

    public bool isFacebookOnPhone;
}

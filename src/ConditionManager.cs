/*
 * Decides when a level ends and whether the player wins or loses it. When a level starts, through
 * Start or the loader's completion event, it builds the win conditions and star thresholds from
 * the config table or from the in-scene ConditionConfig. It writes them into the level data that
 * TileGameManager also holds, persists them through ConfigContext, and after a 0.1 s delay folds
 * them into the single target object _winData. During play, TileGameManager events feed move,
 * score, time, collection, ice and stone progress into _winData and _currentData. GameJudge then
 * starts a coroutine that waits for board activity to settle and either ends the game, offers an
 * item to continue, or passes the leftover count to a special-tile check that later calls back
 * OnWinScoreCheckOver. The flags isGameOver and inUsingItem gate most entry points, and WinGame
 * records the result, unlocks the next level, uploads, and finally calls Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 关卡胜利条件管理类
/// </summary>
public class ConditionManager : MonoBehaviour
{
    /// <summary>
    /// Set true by ArchieveGoal, EndGameDirectly and EndGameAfterBomb, and set back to false only
    /// when a level is initialized; Reset leaves it untouched.
    /// </summary>
    public bool isGameOver;
    /// <summary>
    /// Copy of _winData.IsScoreSimple, written only when the delayed SetWinData callback runs.
    /// </summary>
    public bool isSimpleScore;
    /// <summary>
    /// Read in WinGame: when true, the hamster and enemy win/lose notifications are skipped but the
    /// result screen still appears.
    /// </summary>
    public bool isAward; //是否胜利后触发颁奖礼
    /// <summary>
    /// Set true by UseItemToContinue; while true, every event handler and judge routine here
    /// returns early. In this class only Reset clears it.
    /// </summary>
    public bool inUsingItem; //是否在使用道具
	
    /// <summary>
    /// Seeded by GetWinCondition with the configured move or time limit and raised by each added
    /// moves/time item, so ArchieveGoal can subtract the reported current count. Example: a 20-move
    /// limit plus a 5-move item gives 25.
    /// </summary>
    private int _typeCount; //限制步数或时间类型关卡的原始总值
    /// <summary>
    /// Set by RaiseScoreInCondition and consumed in WinGameSetting, where it adds 15% to the final
    /// score; cleared by Reset.
    /// </summary>
    private bool _useRaiseScore; //是否使用提升分数道具

    private static ConditionManager _instance;

    /// <summary>
    /// When taken from the scene, this is the same list object as
    /// ConditionConfig.Instance.winConditions, so the Clear call in Reset empties that list too.
    /// </summary>
    private List<WinConditionData> _winConditions = new List<WinConditionData>(); //当前关卡胜利条件

    /// <summary>
    /// Combined target built by GetWinCondition; the Test* calls feed progress into it, and its
    /// Has* and IsAchieve* properties drive every judging decision.
    /// </summary>
    private WinConditionData _winData = new WinConditionData();
    /// <summary>
    /// Latest moves, scores and time reported by TileGameManager; used for the rest count in
    /// ArchieveGoal and as the final score.
    /// </summary>
    private WinConditionData _currentData = new WinConditionData();
    /// <summary>
    /// Level definition for the current level. The config path replaces it with the table entry,
    /// while the editor path fills this existing object field by field.
    /// </summary>
    private LevelInfoData _playerLevelData = new LevelInfoData();

    /// <summary>
    /// Instance引用
    /// </summary>
    /// <value>The instance.</value>
    internal static ConditionManager Instance
    {
        get
        {
            // Null until some ConditionManager has run Awake.
            return _instance;
        }
    }

    /// <summary>
    /// Awake方法每次加载时均会触发
    /// </summary>
    void Awake()
    {
        // Each Awake overwrites the static reference, so if several instances exist, the last one
        // to wake becomes Instance.
        _instance = this;
    }

    /// <summary>
    /// 启用对象时，绑定观察者模式
    /// </summary>
    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so re-enabling the object subscribes again.
        Loader.OnLevelLoadingCompleteEvent += OnLevelLoadingComplete;
        // TileGameManager.Instance must already exist when this object is enabled, or these
        // subscriptions throw a NullReferenceException.
        TileGameManager.Instance.OnConditionAfterMoveChangeEvent += OnConditionChanged;
        TileGameManager.Instance.OnCollectionChangeEvent += OnCollectionChanged;
        TileGameManager.Instance.OnIceChangeEvent += OnIceChanged;
        TileGameManager.Instance.OnStoneChangeEvent += OnStoneChanged;
        TileGameManager.Instance.OnTimeChangedEvent+=OnTimeChanged;
        TileGameManager.Instance.OnWinScoreCheckOverEvent += OnWinScoreCheckOver;

    }

    /// <summary>
    /// 判断当前是否为关卡的之后的执行顺序
    /// </summary>
    void Start()
    {

        // Scenes whose name contains "Lv" are levels, and their ID is the name from index 3 on;
        // for example "Lv_012" gives "012". Any other scene except the four named menu/test scenes
        // is initialized from the scene configuration.
        if (Application.loadedLevelName.Contains("Lv"))
        {
            TileGameManager.Instance.currentID = Application.loadedLevelName.Substring(3);
            if (TileGameManager.Instance.loadFromConfig)
            {
                InitPlayerInfoByConfig();
            }
            else
            {
                InitPlayerInfoByEditor();
            }

        }
        else if (!Application.loadedLevelName.Equals("StartGame") && !Application.loadedLevelName.Equals("UITest") && !Application.loadedLevelName.Equals("LoaderScene") && !Application.loadedLevelName.Equals("Empty"))
        {
            InitPlayerInfoByEditor();
        }

    }


    /// <summary>
    /// 编辑器状态下的初始化自定义关卡
    /// </summary>
    private void InitPlayerInfoByEditor()
    {
        // The order matters: win conditions go first and write levelTarget, star stages come next,
        // then the remaining level fields. SetWinData runs last because GetWinCondition reads
        // starStage[0].
        isGameOver = false;
        isAward = false;
        GetWinConditionByScene();
        _playerLevelData.starStage = GetStarModel(ConditionConfig.Instance.oneStar, ConditionConfig.Instance.twoStar, ConditionConfig.Instance.threeStar);
        GetLevelDataByScene();
        SetWinData();
    }


    /// <summary>
    /// Repeats the "Lv" branch of Start but does not set currentID, so the config path depends on
    /// currentID having been set earlier.
    /// </summary>
    private void OnLevelLoadingComplete()
    {
        if (Application.loadedLevelName.Contains("Lv"))
        {
            if (TileGameManager.Instance.loadFromConfig)
            {
                InitPlayerInfoByConfig();
            }
            else
            {
                InitPlayerInfoByEditor();
            }
        }
    }

    /// <summary>
    /// 根据表格初始化关卡
    /// </summary>
    private void InitPlayerInfoByConfig()
    {
        isGameOver = false;
        isAward = false;
        // In the config path, TileGameManager gets the same object as _playerLevelData, so a later
        // write through either reference is seen by both.
        _playerLevelData = ConfigContext.Instance.GetLevelInfoByID(TileGameManager.Instance.currentID);			
        TileGameManager.Instance.levelInfoData = _playerLevelData;
        // If the table yields no recognized targets, GetWinConditionByData falls back to the scene
        // conditions, which also overwrite levelTarget.
        GetWinConditionByData();

        List<StarStageModel> tempList = _playerLevelData.starStage;
        // When the table lacks exactly three star stages, GetStarModel builds defaults from the
        // scene thresholds and stores them through SaveStarStage; that stored list is what
        // GetWinCondition later reads as starStage[0].
        if (tempList== null || tempList.Count != 3)
        {
            tempList = GetStarModel(ConditionConfig.Instance.oneStar, ConditionConfig.Instance.twoStar, ConditionConfig.Instance.threeStar);
        }

        SetWinData();
    }

    /// <summary>
    /// Builds the stages in the order one, two, three, so index 0 is the one-star threshold that
    /// GetWinCondition uses as the base score target. As a side effect, it also persists the
    /// stages.
    /// </summary>
    private List<StarStageModel> GetStarModel(int oneSt, int twoSt, int threeSt)
    {
        List<StarStageModel> tempList = new List<StarStageModel>();
        StarStageModel oneStarState = new StarStageModel();
        oneStarState.starType = StarStageEnum.OneStar;
        oneStarState.starScore = oneSt;

        StarStageModel twoStarState = new StarStageModel();
        twoStarState.starType = StarStageEnum.TwoStar;
        twoStarState.starScore = twoSt;

        StarStageModel threeStarState = new StarStageModel();
        threeStarState.starType = StarStageEnum.ThreeStar;
        threeStarState.starScore = threeSt;

        tempList.Add(oneStarState);
        tempList.Add(twoStarState);
        tempList.Add(threeStarState);

        SaveStarStage(tempList);

        return tempList;
    }

    /// <summary>
    /// Writes to both level-data references, which may be distinct objects in the editor path, and
    /// then saves _playerLevelData.
    /// </summary>
    private void SaveStarStage(List<StarStageModel> starStage)
    {
        TileGameManager.Instance.levelInfoData.starStage = starStage;
        _playerLevelData.starStage = starStage;
        ConfigContext.Instance.SaveLevelInfo(_playerLevelData);
    }



    /// <summary>
    /// 将界面设置的关卡数据保存
    /// </summary>
    private void GetLevelDataByScene()
    {
        // Copies the scene configuration into _playerLevelData and again onto TileGameManager's
        // level data, because in the editor path these can be separate objects; the save comes
        // after both are filled.
        _playerLevelData.levelType = ConditionConfig.Instance.levelType;
        _playerLevelData.countType = ConditionConfig.Instance.countType;
        _playerLevelData.enemyType = ConditionConfig.Instance.choseEnemy;
        _playerLevelData.tileElementCount = ConditionConfig.Instance.tileElementCount;
        _playerLevelData.enemyBlood = ConditionConfig.Instance.enemyBlood;
        _playerLevelData.hamsterBlood = ConditionConfig.Instance.hamsterBlood;
        _playerLevelData.princessElements = ConditionConfig.Instance.attackCollection.princessElements;
        _playerLevelData.witchElements = ConditionConfig.Instance.attackCollection.witchElements;

        TileGameManager.Instance.levelInfoData.levelType = _playerLevelData.levelType;
        TileGameManager.Instance.levelInfoData.countType = _playerLevelData.countType;
        TileGameManager.Instance.levelInfoData.enemyType = _playerLevelData.enemyType;
        TileGameManager.Instance.levelInfoData.tileElementCount = _playerLevelData.tileElementCount;
        TileGameManager.Instance.levelInfoData.enemyBlood = _playerLevelData.enemyBlood;
        TileGameManager.Instance.levelInfoData.hamsterBlood = _playerLevelData.hamsterBlood;
        TileGameManager.Instance.levelInfoData.princessElements = _playerLevelData.princessElements;
        TileGameManager.Instance.levelInfoData.witchElements = _playerLevelData.witchElements;

        ConfigContext.Instance.SaveLevelInfo(_playerLevelData);

    }


    /// <summary>
    /// 将从表格获取的胜利条件数据转换成功胜利条件对象集合
    /// </summary>
    private void GetWinConditionByData()
    {
        // Turns the table's string-valued levelTarget dictionary into WinConditionData entries.
        // Every value goes through int.Parse, so a non-numeric value throws a FormatException.
        // Keys other than the five handled are skipped. For example, Moves with "20" becomes an
        // entry whose moves field is 20.
        List<WinConditionData> tempList = new List<WinConditionData>();
        Dictionary<ConditionEnum, string> winDictionary = _playerLevelData.levelTarget;
        foreach (KeyValuePair<ConditionEnum, string> levelTarget in winDictionary)
        {
            WinConditionData tempData = new WinConditionData();
            if (levelTarget.Key == ConditionEnum.Moves)
            {
                tempData.conditionType = ConditionEnum.Moves;
                tempData.moves = int.Parse(levelTarget.Value);
                tempList.Add(tempData);
            }
            else if (levelTarget.Key == ConditionEnum.Score)
            {
                tempData.conditionType = ConditionEnum.Score;
                tempData.scores = int.Parse(levelTarget.Value);
                tempList.Add(tempData);
            }
            else if (levelTarget.Key == ConditionEnum.Timed)
            {
                tempData.conditionType = ConditionEnum.Timed;
                tempData.timeRemain = int.Parse(levelTarget.Value);
                tempList.Add(tempData);
            }
            else if (levelTarget.Key == ConditionEnum.DestroyIce)
            {
                tempData.conditionType = ConditionEnum.DestroyIce;
                tempData.iceDestroiedCount = int.Parse(levelTarget.Value);
                tempList.Add(tempData);
            }
            else if (levelTarget.Key == ConditionEnum.Collect)
            {
                tempData.conditionType = ConditionEnum.Collect;
                // A Collect value is parsed by ConditionConfig.ItemStringToList, and each item is
                // copied into a new model rather than stored as the parsed object.
                List<ItemCollectModel> tempCollectList = ConditionConfig.ItemStringToList(levelTarget.Value);
                for (int i = 0; i < tempCollectList.Count; i++)
                {
                    ItemCollectModel model = new ItemCollectModel();
                    model.itemType = tempCollectList[i].itemType;
                    model.itemCount = tempCollectList[i].itemCount;
                    tempData.itemList.Add(model);
                }
                tempList.Add(tempData);
            }
        }
        // An empty result, such as a row whose keys are all unrecognized, switches to the scene
        // conditions instead.
        if (tempList != null && tempList.Count > 0)
        {
            _winConditions = tempList;
        }
        else
        {
           GetWinConditionByScene();
        }

    }
    /// <summary>
    /// 保存从界面读取的过关条件
    /// </summary>
    private void GetWinConditionByScene()
    {
        // Performs the reverse conversion: scene conditions become strings in a dictionary saved
        // as levelTarget. Dictionary.Add throws on a duplicate key, so each of Moves, Score, Timed
        // and Collect may appear at most once in the scene list. DestroyIce entries are not
        // written.
        _winConditions = ConditionConfig.Instance.winConditions;
        Dictionary<ConditionEnum, string> winDictionary = new Dictionary<ConditionEnum, string>();
        for (int i = 0; i < _winConditions.Count; i++)
        {
            if (_winConditions[i].conditionType == ConditionEnum.Moves)
            {
                winDictionary.Add(ConditionEnum.Moves, _winConditions[i].moves.ToString());
            }
            else if (_winConditions[i].conditionType == ConditionEnum.Score)
            {
                winDictionary.Add(ConditionEnum.Score, _winConditions[i].scores.ToString());
            }
            else if (_winConditions[i].conditionType == ConditionEnum.Timed)
            {
                winDictionary.Add(ConditionEnum.Timed, _winConditions[i].timeRemain.ToString());
            }
            else if (_winConditions[i].conditionType == ConditionEnum.Collect)
            {
                string s = string.Empty;
                s = ConditionConfig.ItemListToString(_winConditions[i].itemList);
                winDictionary.Add(ConditionEnum.Collect, s);
            }
        }
        // The dictionary is saved even when it is empty, which replaces any earlier levelTarget.
        if (winDictionary != null)
        {
            SaveWinConditions(winDictionary);
        }
    }



    /// <summary>
    /// 保存胜利条件
    /// </summary>
    /// <param name="_winDictionary"></param>
    private void SaveWinConditions(Dictionary<ConditionEnum, string> _winDictionary)
    {
        // Both level-data references receive the same dictionary instance.
        _playerLevelData.levelTarget = _winDictionary;
        TileGameManager.Instance.levelInfoData.levelTarget = _winDictionary;
        ConfigContext.Instance.SaveLevelInfo(_playerLevelData);
    }

    /// <summary>
    /// 设置获胜目标
    /// </summary>
    private void SetWinData()
    {
        // Runs 0.1 s later, so until then _winData and isSimpleScore keep their old values. The
        // ice and stone counts are also read from the board at callback time.
        ScheduledTaskManager.main.WaitFor(0.1f).Then(delegate
        {
            // The old target object is cleared before it is replaced by the fresh one from
            // GetWinCondition.
            _winData.ResetMe();
            _winData = GetWinCondition();

            // Battle levels never take the simple-score path, NoBattle levels ask
            // _winData.ScoreSimple(), and any other level type keeps the default of the newly
            // built object.
            if (_playerLevelData.levelType == LevelEnum.Battle)
            {
                _winData.IsScoreSimple = false;
            }
            else if (_playerLevelData.levelType == LevelEnum.NoBattle)
            {
                _winData.IsScoreSimple = _winData.ScoreSimple();
            }
            isSimpleScore = _winData.IsScoreSimple;
        });
    }

    /// <summary>
    /// 将所有关卡获胜条件集合_winConditions转换成一个获胜条件对象winData
    /// </summary>
    /// <returns>The win condition.</returns>
    private WinConditionData GetWinCondition()
    {
        WinConditionData winData = new WinConditionData();
        // The score target is the one-star threshold; an empty starStage list makes this index
        // throw.
        winData.scores = _playerLevelData.starStage[0].starScore;
        //设置冰块最大数量
        if (ConditionConfig.Instance.collectIce == true)
        {
            // The ice and stone targets are the full board counts at this moment, so every such
            // tile must be cleared.
            winData.iceDestroiedCount = TileGameManager.Instance.GetIceCount();
        }
        if (ConditionConfig.Instance.collectStone == true)
        {
            winData.stoneDestroiedCount = TileGameManager.Instance.GetStoneCount();
        }

        // Only Moves, Timed and Collect entries are read here; Score and DestroyIce entries in the
        // list do not affect the result. If both Moves and Timed are present, the later one sets
        // _typeCount.
        for (int i = 0; i < _winConditions.Count; i++)
        {
            if (_winConditions[i].conditionType == ConditionEnum.Moves)
            {
                winData.moves = _winConditions[i].moves;
                _typeCount = _winConditions[i].moves;
            }
            else if (_winConditions[i].conditionType == ConditionEnum.Timed)
            {
                winData.timeRemain = _winConditions[i].timeRemain;
                _typeCount = _winConditions[i].timeRemain;
            }
            else if (_winConditions[i].conditionType == ConditionEnum.Collect)
            {
                // The collect list is shared by reference with _winConditions, not copied.
                winData.itemList = _winConditions[i].itemList;
            }
        }
        return winData;

    }

    #region 关卡内部道具使用

    public void RaiseScoreInCondition()
    {
        // This only sets the flag; the bonus is applied when the win is recorded in
        // WinGameSetting.
        _useRaiseScore = true;
    }

    /// <summary>
    /// 关卡中增加步数
    /// </summary>
    public void AddMovesInCondition(int count)
    {
        // Works only in move-counted levels.
        if (_playerLevelData.countType != CountEnum.Moves)
        {
            return;
        }

        // The limit is raised in both _winData and _typeCount. Re-testing with the last recorded
        // progress lets HasMoves become true again, and the game state returns to None from the
        // CantMoveTiles set when moves ran out.
        _winData.moves += count;
		
        _winData.TestResult(_currentData);
        _typeCount += count;
		
        ItemUseStatic staticsInfo = new ItemUseStatic();
        staticsInfo.itemType = ItemType.FiveMoreSteps;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, staticsInfo);
        TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
    }
	
	/// <summary>
	/// Adds the time in condition.
	/// </summary>
	/// <param name="count">Count.</param>
	public void AddTimeInCondition(int count){
		// Returns early only when the level is not time-counted and the game is not over, so time
		// is added in time levels, or in any level once isGameOver is true.
		if (_playerLevelData.countType != CountEnum.Times && !isGameOver) {
			return;	
		}	
		
		_winData.timeRemain += count;
		// The result is re-tested against the last recorded time. Unlike the moves item, this
		// leaves gameStateEnum unchanged.
		_winData.TestTimeResult(_currentData.timeRemain);
		_typeCount += count;

		ItemUseStatic staticsInfo = new ItemUseStatic ();
        staticsInfo.itemType = ItemType.FiveMoreTime;
		NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, staticsInfo);
	}

    /// <summary>
    /// 关卡中复活
    /// </summary>
    public void AddBloodInCondition()
    {
        // Works only in battle levels.
        if (_playerLevelData.levelType != LevelEnum.Battle)
        {
            return;
        }
        float addBlood = 30f;
        int addMoves = 5;
		
        // The heal is capped at the level's maximum. Example: with a maximum of 100, a value of 80
        // becomes 100 and a value of 50 becomes 80.
        if (TileGameManager.Instance.hamsterBlood + addBlood > _playerLevelData.hamsterBlood)
        {
            TileGameManager.Instance.hamsterBlood = _playerLevelData.hamsterBlood;
        }
        else
        {
            TileGameManager.Instance.hamsterBlood += addBlood;
        }
        // Five moves are added whatever the count type, just as the moves item does.
        _winData.moves += addMoves;
        _winData.TestResult(_currentData);
        _typeCount += addMoves;

        NotifyUtil.SendNotifyToHamster ("Idle", null);
		
        ItemUseStatic staticsInfo = new ItemUseStatic ();
        staticsInfo.itemType = ItemType.ResurrectionInGame;
        staticsInfo.inGameEnd = true;
        // The UI receives the hamster's resulting blood total, not the 30-point heal.
        staticsInfo.addBlood = TileGameManager.Instance.hamsterBlood;
        staticsInfo.addMoves = addMoves;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUsedGameItem, staticsInfo);
        TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
    }

    #endregion

    #region 某些事件触发时向游戏管理器发送通知
    /// <summary>
    /// 当收集的物品到达的指定数量时调用
    /// </summary>
    /// <param name="collectList"></param>
    private void OnCollectionChanged(List<ItemCollectModel> collectList)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        // Collection, ice and stone updates only update _winData and never call GameJudge; the
        // outcome is decided at the next move, time or blood event.
        _winData.TestCollectResult(collectList);
    }

    /// <summary>
    /// 消除的冰块达到指定数量时调用
    /// </summary>
    /// <param name="count"></param>
    private void OnIceChanged(int count)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        _winData.TestIceResult(count);
    }

    /// <summary>
    /// 消除的巧克力达到指定数量时调用
    /// </summary>
    /// <param name="count"></param>
    private void OnStoneChanged(int count)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        _winData.TestStoneResult(count);
    }

    /// <summary>
    /// Public entry point that only runs the shared judge under the usual guard.
    /// </summary>
    public void OnBloodChanged()
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        GameJudge();
    }

    private void OnTimeChanged(int time)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }

        // The order is: test the time, lock the board once no time is left, record the time for
        // ArchieveGoal, then judge.
        _winData.TestTimeResult(time);
        if (!_winData.HasTimes)
        {
            TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
        }
        _currentData.timeRemain = time;
        GameJudge();
    }
    /// <summary>
    /// 每移动一次后，检察计步器对象，做胜利判断
    /// </summary>
    /// <param name="condition"></param>
    private void OnConditionChanged(WinConditionData condition)
    {
        // This handler has no isGameOver guard, so _winData and _currentData keep updating after
        // the game ends; GameJudge itself returns early.
        _winData.TestResult(condition);
        // The board is locked here only in move-counted levels; time-counted levels are locked in
        // OnTimeChanged.
        if (_playerLevelData.countType == CountEnum.Moves)
        {
            if (!_winData.HasMoves)
            {
                TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
            }
        }
        _currentData.moves = condition.moves;
        _currentData.scores = condition.scores;
        GameJudge();
    }
    #endregion
       

    /// <summary>
    /// 游戏主要判断
    /// </summary>
    private void GameJudge()
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        // Chooses the coroutine by count type and level type. Has* is captured now, while the
        // coroutine decides later, and several events in a row can start overlapping coroutines
        // that each re-check the flags after waiting.
        if (_playerLevelData.countType == CountEnum.Moves)
        {
            if (_playerLevelData.levelType == LevelEnum.Battle)
            {
                StartCoroutine(BattleGameJudge(_winData.HasMoves, true));
            }
            else
            {
                StartCoroutine(NoBattleGameJudge(_winData.HasMoves ,true));
            }
        }
        else
        {
            if (_playerLevelData.levelType == LevelEnum.Battle)
            {
                StartCoroutine(BattleGameJudge(_winData.HasTimes,false));
            }
            else
            {
                StartCoroutine(NoBattleGameJudge(_winData.HasTimes, false));
            }
        }
    }

    /// <summary>
    /// 尝试使用道具继续游戏
    /// </summary>
    /// <param name="_type"></param>
    private void UseItemToContinue(ItemType _type)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        // Setting this flag stops all judging and event handling in this class until it is
        // cleared.
        inUsingItem = true;
        WindowInfo _info = new WindowInfo();
        _info.discernPanel = UIPanelEnum.MenuPanel;
        _info.shopTypeEnum = ShopTypeEnum.Item;
        _info.itemType = _type;
        _info.levelInfoData = _playerLevelData;
        // If the item is owned, the confirm-use panel opens; otherwise the failure panel opens.
        // Either panel carries the level data.
        if (GameManager.Instance().ItemSystem.HasItem(_type))
        {
            PanelController.DisplayPanel(UIPanelEnum.SureUsePanel, _info);
        }
        else
        {
            PanelController.DisplayPanel(UIPanelEnum.FailureReasonPanel, _info);
        }
        // In battle levels, the hamster also plays its depressed state 0.5 s later.
        if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
        {
            ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate
            {
                NotifyUtil.SendNotifyToHamster("Depression", null);
            });

        }
    }
    /// <summary>
    /// 无战斗条件的关卡中决定游戏结果
    /// </summary>
    /// <param name="hasLeft">决定游戏是否可继续</param>
    /// <param name="byMoves">指明游戏按步数还是时间</param>
    /// <returns></returns>
    private IEnumerator NoBattleGameJudge(bool hasLeft,bool byMoves)
    {
        if (isGameOver || inUsingItem)
        {
            yield break;
        }
        // After the initial 0.1 s delay, the routine polls every frame until no destroy, merge,
        // slide, drop, tile move or item receive is in progress.
        yield return new WaitForSeconds(0.1f);

        //在执行结果判断之前，这些发生时都是不允许游戏结束的
        while (TileGameManager.Instance.destroying || TileGameManager.Instance.tileMerge.merging ||
               TileGameManager.Instance.isInTriggerSpecialCheckRoutine || TileGameManager.Instance.isSliding ||
               TileGameManager.Instance.isDroping || TileGameManager.Instance.isInMergePostCheckRoutine ||
               TileGameManager.Instance.isTileMoveing || TileGameManager.Instance.InItemRecieving())
        {
            yield return null;
        }

        // The flags are checked again because another routine may have ended the game or opened an
        // item prompt during the wait.
        if (isGameOver || inUsingItem)
        {
            yield break;
        }

        // The moves or time have run out. A simple-score level needs only the score target; the
        // others also need the collection, ice and stone targets.
        if (!hasLeft)
        {
            if (_winData.IsScoreSimple)
            {
                if (_winData.IsAchieveScore)
                {
                    // A win with special tiles still on the board goes through ArchieveGoal, which
                    // lets them fire first; otherwise the win is immediate.
                    if (TileGameManager.Instance.CheckTileHasSpecial())
                    {
                        ArchieveGoal(true);
                    }
                    else
                    {
                        EndGameDirectly(true);
                    }
                }
                else
                {
                    // A failure in a move-counted level offers five more steps, while a
                    // time-counted level loses at once.
                    if (byMoves)
                    {
                        UseItemToContinue(ItemType.FiveMoreSteps);
                    }
                    else
                    {
                        EndGameDirectly(false);
                    }
                }
            }
            else
            {
                //如果符合所有获胜条件(对无战斗无敌人冰块巧克力关卡而言就是道具，敌人血量，冰块消除数量)
                if (_winData.IsAchieveItem && _winData.IsAchieveIceDestroied && _winData.IsAchieveStoneDestroied && _winData.IsAchieveScore)
                {
                    if (TileGameManager.Instance.CheckTileHasSpecial())
                    {
                        ArchieveGoal(true);
                    }
                    else
                    {
                        EndGameDirectly(true);
                    }

                }
                else
                {
                    if (byMoves)
                    {
                        UseItemToContinue(ItemType.FiveMoreSteps);
                    }
                    else
                    {
                        EndGameDirectly(false);
                    }
                }
            }
        }
        else
        {
            //判断当前的数据是否符合获胜条件
            if (!_winData.IsScoreSimple && _winData.IsAchieveItem && _winData.IsAchieveIceDestroied && _winData.IsAchieveStoneDestroied && _winData.IsAchieveScore)
            {
                ArchieveGoal(true);
            }
        }
    }
	
	/// <summary>
    /// 有战斗条件的关卡中决定游戏结果
    /// </summary>
    /// <param name="_hasLeft">决定游戏是否可继续</param>
    /// <param name="_byMoves">指明游戏按步数还是时间</param>
    /// <returns></returns>
	private IEnumerator BattleGameJudge(bool _hasLeft,bool _byMoves) {
		if (isGameOver || inUsingItem)
        {
            yield break;
        }
        // Waits like the non-battle judge, then also waits for any dying enemy so its death
        // settles before judging.
        yield return new WaitForSeconds(0.1f);
		
		//在执行结果判断之前，这些发生时都是不允许游戏结束的
        while (TileGameManager.Instance.destroying || TileGameManager.Instance.tileMerge.merging ||
               TileGameManager.Instance.isInTriggerSpecialCheckRoutine || TileGameManager.Instance.isSliding ||
               TileGameManager.Instance.isDroping || TileGameManager.Instance.isInMergePostCheckRoutine ||
               TileGameManager.Instance.isTileMoveing || TileGameManager.Instance.InItemRecieving())
        {
            yield return null;
        }
		
		 //敌人正在死亡时等待
        while (TileGameManager.Instance.enemyDying)
        {
            yield return null;
        }
        
        if (isGameOver || inUsingItem)
        {
            yield break;
        }
		
		// The moves have run out. After the 0.1 s pause and a second wait for the enemy death, a
		// win requires enemy blood at or below zero plus every target.
		if (!_hasLeft) {
			//等待攻击特效消失
            yield return new WaitForSeconds(.1f);
			//防止出现敌人行动动画，敌人收到攻击变死，所以这里再等敌人死亡
            while (TileGameManager.Instance.enemyDying)
            {
                yield return null;
            }
			
			if(TileGameManager.Instance.enemyBlood <= 0 && _winData.IsAchieveItem && _winData.IsAchieveIceDestroied && _winData.IsAchieveStoneDestroied && _winData.IsAchieveScore) {
				if (TileGameManager.Instance.CheckTileHasSpecial()) {
					ArchieveGoal(true);
				} else {
					EndGameDirectly(true);
				}
			} else {
				//如果音符没消完,敌人没死亡，且没有死过一次，则使用道具继续, 如果死过走以下程序
				if (!TileGameManager.Instance.hamsterDying) {
					UseItemToContinue(ItemType.FiveMoreSteps);
				} else {
					while (TileGameManager.Instance.hamsterDying)
                    {
                        yield return null;
                    }
					UseItemToContinue(ItemType.ResurrectionInGame);
				}
			}
		} else {
			// With moves left and the enemy dead plus every non-score target met, the score target
			// decides the isWin value passed to ArchieveGoal. The final result is still decided by
			// score in OnWinScoreCheckOver.
			if(TileGameManager.Instance.enemyBlood <= 0 && _winData.IsAchieveItem && _winData.IsAchieveIceDestroied && _winData.IsAchieveStoneDestroied) {
				if (_winData.IsAchieveScore) {
					ArchieveGoal(true);
				} else {
					ArchieveGoal(false);
				}
			} else {
				// If the targets are not met, resurrection is offered only once the hamster's
				// blood reaches zero.
				if (TileGameManager.Instance.hamsterBlood <= 0) {
					UseItemToContinue(ItemType.ResurrectionInGame);
				}
			}
		}		
	}

    /// <summary>
    /// 通知或指挥相关对象达成目标，并根据isWin通知本次判断与最终关卡的胜负结果
    /// 若为“通关”判断，开始检察特效，当完成对音符的特效触发后，将指挥TileController的触发结果
    /// </summary>
    /// <param name="isWin">是否达成目标</param>
    private void ArchieveGoal(bool isWin)
    {
        if (isGameOver || inUsingItem)
        {
            return;
        }
        // This locks the game and the board before anything is computed.
        isGameOver = true;
        TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;

        // The rest count is the limit minus the current count. Example: _typeCount 25 and
        // _currentData.moves 22 give 3, while a negative result is clamped to 0.
        int restMoveTimes = 0;
        if (_playerLevelData.countType == CountEnum.Moves)
        {
            restMoveTimes = _typeCount - _currentData.moves;
        }
        else if (_playerLevelData.countType == CountEnum.Times)
        {
            restMoveTimes = _typeCount - _currentData.timeRemain;
        }

        if (restMoveTimes < 0)
        {
            restMoveTimes = 0;
        }

        var _hasSpecial = TileGameManager.Instance.CheckTileHasSpecial();
        // With no special tiles and nothing left, the result is decided immediately. Otherwise
        // TileGameManager receives the rest count and isWin, and the outcome returns later through
        // OnWinScoreCheckOverEvent.
        if (!_hasSpecial && restMoveTimes == 0)
        {
            OnWinScoreCheckOver();
            return;
        }

        TileGameManager.Instance.ToCheckSpecial(restMoveTimes, isWin);
    }

    /// <summary>
    /// 是否胜利的判定由TileGameMnager的消除特效结束
    /// 开启的特效SpiritManager触发协程，在协程结束时
    /// 通过协程返回最初调用SpiritManager成员方法的TileGameManager对象的SpiritManager.WinSpreadRoutine方法
    /// 再回调OnWinScoreCheckOver();
    /// </summary>
    private void OnWinScoreCheckOver()
    {
        // This has no guard, so the last recorded progress is re-tested, and win or lose depends
        // only on the score target.
        _winData.TestResult(_currentData);
        if (_winData.IsAchieveScore)
        {
            WinGame();
        }
        else
        {
            LoseGame();
        }
    }

    /// <summary>
    /// 当发生直接结束时调用这个方法
    /// </summary>
    /// <param name="isWin"></param>
    public void EndGameDirectly(bool isWin)
    {
        // Public path for ending the game at once; it locks the game and the board exactly as
        // ArchieveGoal does.
        if (isGameOver || inUsingItem)
        {
            return;
        }
        isGameOver = true;
        TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
        if (isWin)
        {
            WinGame();
        }
        else
        {
            LoseGame();
        }

    }

    /// <summary>
    /// “无胜利”条件的关卡在最后判断是输时调用的方法
    /// </summary>
    public void EndGameAfterBomb()
    {
        // This always loses, after a 1.5 s delay; the game and the board are locked immediately.
        if (isGameOver || inUsingItem)
        {
            return;
        }
        isGameOver = true;
        TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
        ScheduledTaskManager.main.WaitFor(1.5f).Then(delegate
        {
            LoseGame();
        });
    }
	
	#region 游戏胜利与失败判定
	/// <summary>
    /// 游戏胜利设置
    /// </summary>
    private void WinGame()
    {
        // The UI is told about the game end immediately, and the animations and result recording
        // follow 0.2 s later.
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGameOver, null);
        ScheduledTaskManager.main.WaitFor(.2f).Then(delegate {
			if (!isAward) {
				NotifyUtil.SendNotifyToHamster("OnWin", null);
				// The enemy's Lose is sent according to the scene's ConditionConfig level type,
				// not _playerLevelData.
				if (ConditionConfig.Instance.levelType == LevelEnum.Battle) {
					NotifyUtil.SendNotifyToEnemy("Lose", null);
				}
			}
			
	        WinGameSetting(_currentData.scores);
		});       
    }

    /// <summary>
    /// 游戏失败设置
    /// </summary>
    private void LoseGame()
    {
        // After 0.2 s, the lose panel shows the level ID, the current score and the level data;
        // battle scenes also tell the enemy that it won.
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGameOver, null);
        ScheduledTaskManager.main.WaitFor(.2f).Then(delegate
        {
            string _id = TileGameManager.Instance.currentID;
            WindowInfo _info = new WindowInfo();
            _info.id = _id;
            _info.score = _currentData.scores;
            _info.levelInfoData = _playerLevelData;
            PanelController.DisplayPanel(UIPanelEnum.LoseTipsPanel, _info);

            NotifyUtil.SendNotifyToHamster("Lose", null);
            if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
            {
                NotifyUtil.SendNotifyToEnemy("OnWin", null);
            }
        });
    }

    private void WinGameSetting(int score) {
    	// The bonus is rounded. Example: 1000 becomes 1000 + Round(150) = 1150. The stars are
    	// computed from the raised score.
    	int raiseScore = 0;
        if (_useRaiseScore)
        {
            raiseScore = score + (int)Mathf.Round(score * 0.15f);
        }
        else
        {
            raiseScore = score;
        }

        string _id = TileGameManager.Instance.currentID;
        PlayerLevelData _data = ConfigContext.Instance.GetPlayerInfoByID(_id);
        int _star = TileGameManager.Instance.GetStarCount(raiseScore,_playerLevelData.starStage);
        bool _isNew = false;
        // The stored high score and star count change only when the raised score beats the stored
        // high score, but passed is always set.
        if (_data.highScore < raiseScore)
        {
            _isNew = true;
            _data.highScore = raiseScore;
            _data.star = _star;
        }

        _data.passed = true;
        ConfigContext.Instance.SavePlayerInfo(_data);


        //发送通知给UI视窗
        WindowInfo _info = new WindowInfo();
        _info.id = _id;
        _info.stars = _star;
        _info.score = score;
        _info.raisedScore = raiseScore;
        _info.isNewHighScore = _isNew;
        PanelController.DisplayPanel(UIPanelEnum.WinTipsPanel, _info);

        // Each win adds one energy before the unlock logic runs.
        GameManager.Instance().EnergySystem.AddEnergy(1);
        string _nextID = ConfigContext.Instance.GetNextIDByID(_id);

        #region 解锁关卡逻辑
        // When idCount is 95 and the next ID is "096", both newID and oldPassedID are set to this
        // level. When idCount is 95 with any other next ID, the general branch below is repeated.
        if (TileGameManager.Instance.idCount == 95)
        {
            if (_nextID == "096")
            {
                ConfigContext.Instance.gameLevelData.newID = _id;
                ConfigContext.Instance.gameLevelData.oldPassedID = _id;
            }
            else
            {
                if (int.Parse(_nextID) > int.Parse(ConfigContext.Instance.gameLevelData.newID))
                {
                    ConfigContext.Instance.gameLevelData.newID = _nextID;
                }
                if (ConfigContext.Instance.GetOpenValueByID(_nextID) == 1)
                {
                    PlayerLevelData _levelData = new PlayerLevelData();
                    _levelData = ConfigContext.Instance.GetPlayerInfoByID(_nextID);
                    _levelData.visiable = true;
                    _levelData.locked = false;
                    ConfigContext.Instance.SavePlayerInfo(_levelData);
                }
            }
        }
        else if (_nextID != string.Empty)
        {
            // IDs are compared numerically, so int.Parse requires numeric IDs. newID only moves
            // forward, and the next level is made visible and unlocked only when its open value is
            // 1.
            if (int.Parse(_nextID) > int.Parse(ConfigContext.Instance.gameLevelData.newID))
            {
                ConfigContext.Instance.gameLevelData.newID = _nextID;
            }
            if (ConfigContext.Instance.GetOpenValueByID(_nextID) == 1)
            {
                PlayerLevelData _levelData = new PlayerLevelData();
                _levelData = ConfigContext.Instance.GetPlayerInfoByID(_nextID);
                _levelData.visiable = true;
                _levelData.locked = false;
                ConfigContext.Instance.SavePlayerInfo(_levelData);
            }
        }
        else
        {
            // Without a next level, both newID and oldPassedID are set to this level.
            ConfigContext.Instance.gameLevelData.newID = _id;
            ConfigContext.Instance.gameLevelData.oldPassedID = _id;
        }
        #endregion

        #region 正常关卡完成上传
        // Only IDs that parse to a value above zero are uploaded. The uploaded star is the stored
        // best star count, which may differ from this run's star count.
        if (int.Parse(_id) > 0)
        {
            Dictionary<string, string> _levelDic = new Dictionary<string, string>();
            _levelDic.Add("level", _id);
            _levelDic.Add("star", _data.star.ToString());
            if (_useRaiseScore)
            {
                _levelDic.Add("score", raiseScore.ToString());
            }
            else
            {
                _levelDic.Add("score", score.ToString());
            }       
            _levelDic.Add("score_sum", ConfigContext.Instance.GetScoreSum().ToString());
            _levelDic.Add("tools", ConvertItemToString(TileGameManager.Instance.itemDataList));

            ConnectionManager.Instance.SentLevelInfoRequest(_levelDic);
        }
        #endregion
        // The saved item string is sent whether or not the level upload happened.
        Dictionary<string, string> _itemDic = new Dictionary<string, string>();
        _itemDic.Add("tools", EasySaveManager.LoadString(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item"));
        ConnectionManager.Instance.SentToolsRequest(_itemDic);
        // The HasPlayedLevel flag is saved only when the account equals the device UUID.
        if (ConnectionManager.Instance.Account == ConnectionManager.Instance.Uuid)
        {
            EasySaveManager.SaveCommonString("1", FileEnum.CommonInfo.ToString(), "HasPlayedLevel");
        }
        // Reset runs last, after all saving and uploads; isGameOver stays true until the next
        // level is initialized.
        Reset();
    }

    /// <summary>
    /// Produces "id_count" pairs joined by commas. Example: items (3,2) and (7,1) give "3_2,7_1",
    /// because the trailing comma is trimmed. A null or empty list gives an empty string.
    /// </summary>
    private string ConvertItemToString(List<ItemData> _itemDataList)
    {
        string _itemString = string.Empty;
        if (_itemDataList == null || _itemDataList.Count <= 0)
        {
            return _itemString;
        }

        //格式 itemID_xxx,itemCount_xxx,itemID_xxx,itemCount_xxx 以此类推
        foreach (ItemData _item in _itemDataList)
        {
            _itemString += _item.itemID + "_";
            _itemString += _item.itemCount + ",";
        }
        if (_itemString.Length > 0)
        {
            _itemString = _itemString.Substring(0, _itemString.Length - 1);
        }
        return _itemString;
    }
#endregion

    /// <summary>
    /// 清除关卡相关缓存，重置字段，为下次加载关卡做准备
    /// </summary>
    public void Reset()
    {
        // Resets the per-level counters and flags; isGameOver, isAward and _playerLevelData are
        // left for level initialization to set.
        TileGameManager.Instance.canCountingDown = false;
        _winConditions.Clear();
        _winData.ResetMe();
        _currentData.ResetMe();
        inUsingItem = false;
        _typeCount = 0;
        _useRaiseScore = false;
    }

    /// <summary>
    /// 禁用对象时，撤销观察者模式绑定
    /// </summary>
    void OnDisable()
    {
        // Mirrors OnEnable, so TileGameManager.Instance must still exist when this object is
        // disabled.
        Loader.OnLevelLoadingCompleteEvent -= OnLevelLoadingComplete;
        TileGameManager.Instance.OnConditionAfterMoveChangeEvent -= OnConditionChanged;
        TileGameManager.Instance.OnCollectionChangeEvent -= OnCollectionChanged;
        TileGameManager.Instance.OnIceChangeEvent -= OnIceChanged;
        TileGameManager.Instance.OnStoneChangeEvent -= OnStoneChanged;
		TileGameManager.Instance.OnTimeChangedEvent-=OnTimeChanged;
        TileGameManager.Instance.OnWinScoreCheckOverEvent -= OnWinScoreCheckOver;
    }

}

/*
 * Holds one level's settings as a Unity component and exposes the instance through a static
 * Instance property set in Awake. Start then builds a probability-ordered colour table, reading
 * through Instance, so Awake has to have run first. During play it rolls special tile types for
 * each colour from cumulative probabilities and hands out drop items in list order through an
 * advancing index. It can also turn its settings into compact strings and write them into the
 * matching entry of the Level_Config resource, chosen by sceneID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UniShare.Json;

[System.Serializable]
public class ConditionConfig : MonoBehaviour{
	//大概棋子掉落概率	
	public List<SpawnProbablityObject> probablitySetting;
    public List<SpawnColorProbablityObject> tileProbablitySettings;
    /// <summary>
    /// Maps each colour to its probability. When an element appears more than once in
    /// probablitySetting, the first entry wins.
    /// </summary>
    private Dictionary<TileElementEnum, float> _elementProbablityDic;
    /// <summary>
    /// The same pairs as _elementProbablityDic, inserted in ascending order of probability.
    /// </summary>
    public Dictionary<TileElementEnum, float> sortedElementProbablityDic;
    private float _firstProbablityKey;
    private float _lastProbablityKey;
    private List<Range> _sortedRange;

    public float firstProbablityKey {
        get {
            return _firstProbablityKey;
        }
    }

    public float lastProbablityKey {
        get {
            return _lastProbablityKey;
        }
    }
    public List<Range> sortedRange {
        get {
            return _sortedRange;
        }    
    }
	
    //是否有障碍物和冰冻
    public bool hasColliderMask = false; 

    public bool collectIce = false;
    public bool collectStone = false;
    //Moves 关卡配置	
    public string sceneID = string.Empty;
	public LevelEnum levelType = LevelEnum.Battle;
    public CountEnum countType = CountEnum.Moves;
    public EnemyEnum choseEnemy = EnemyEnum.Evilness;
    public TileSpawnMethodEnum spawnProbablityMethod = TileSpawnMethodEnum.Auto;
    public int timeBombDurability = 10;
    public float enemyBlood = 100f;
    public float hamsterBlood = 100f;
    public AttackCollectionData attackCollection = new AttackCollectionData();
    [SerializeField]
    public int tileElementCount = 6;//棋子个数
    //分数星星
	public int oneStar = 1000;
    public int twoStar = 2000;
    public int threeStar = 3000;
    public bool initTileNoMatch = true;
    public bool refreshTiles = true;
    public List<WinConditionData> winConditions = new List<WinConditionData>();

    //道具配置		
    public int itemCountBase = 2;			
    public int itemCountMax = 4;
    public int itemDropBySteps = 15;        //多少步掉落
    public List<ItemCollectModel> dropItemList = new List<ItemCollectModel>(); //掉落道具设置
    /// <summary>
    /// Refilled by ItemSpawn with at most one item type per call.
    /// </summary>
    private List<ItemTypeEnum> _currentDropItem = new List<ItemTypeEnum>(); //当前可以掉落道具

    public List<ItemType> itemCloseList = new List<ItemType>();    //需要关闭显示的道具

    private static ConditionConfig _instance;

    /// <summary>
    /// Returns the component whose Awake ran last. It is null until some Awake has run.
    /// </summary>
    public static ConditionConfig Instance
    {
        get
        {
            if(_instance == null)
                return null;
            else
                return _instance;
        }
    }

    /// <summary>
    /// Counts how many items GetCurrentDropItemType has handed out. That method compares it against
    /// running totals of dropItemList counts.
    /// </summary>
    private int _itemIndex;
    public bool closeAllItem = false;
    public int ItemIndex
    {
        get
        {
            return _itemIndex;
        }
        set
        {
            _itemIndex = value;
        }
    }
    private int _dropItemCount = 0;

    public List<ItemTypeEnum> CurrentDropItem
    {
        get
        {
            return _currentDropItem;
        }
        set
        {
            _currentDropItem = value;
        }
    }

	/// <summary>
	/// Assigning the instance here makes it available before Start, which reads settings through
	/// Instance.
	/// </summary>
	private void Awake()
	{
		_instance = this;
	}

    private void Start()
    {
        // The probability table is built before the delayed item count is scheduled.
        InitSpawnProbablity();
        WaitToInit();

    }

    /// <summary>
    /// 初始化各种棋子的概率
    /// </summary>
    private void InitSpawnProbablity() {
        _elementProbablityDic = new Dictionary<TileElementEnum, float>();

        // Reads the list through Instance rather than this, so with several components the list
        // used is from the one that woke last.
        foreach (SpawnProbablityObject obj in Instance.probablitySetting)
        {
            if (!_elementProbablityDic.ContainsKey(obj.element))
            {
                _elementProbablityDic.Add(obj.element, obj.probablity);
            }
        }

        List<float> sortedProbablityValueList = new List<float>();
        foreach (KeyValuePair<TileElementEnum, float> keyValue in _elementProbablityDic) {
            sortedProbablityValueList.Add(keyValue.Value);
        }

        // Sorting ascending fixes the insertion order. For example, Red 0.2, Blue 0.5 and Green
        // 0.2 sort to [0.2, 0.2, 0.5]. The first 0.2 adds Red, the second skips Red and adds
        // Green, and 0.5 adds Blue.
        sortedProbablityValueList.Sort();
        sortedElementProbablityDic = new Dictionary<TileElementEnum, float>();
        foreach (float value in sortedProbablityValueList) {
            // Picks the first entry with this exact probability that is not yet added, so colours
            // sharing a value each get their own key.
            TileElementEnum key = _elementProbablityDic.FirstOrDefault(x => x.Value == value && !sortedElementProbablityDic.ContainsKey(x.Key)).Key;
            sortedElementProbablityDic.Add(key, value);
        }
    }

    private void WaitToInit()
    {
        // After a 0.1 second wait, asks TileGameManager for the item count and stores it as
        // currentItemInScreen.
        ScheduledTaskManager.main.WaitFor(0.1f).Then(() => {
            int count = TileGameManager.Instance.GetItemCount();
            TileGameManager.Instance.currentItemInScreen = count;
        });
    }

    /// <summary>
    /// Sums itemCount across dropItemList. For [A×2, B×3] the result is 5. It also caches the
    /// result in _dropItemCount and returns 0 for a null or empty list.
    /// </summary>
    public int DropItemCount
    {
        get
        {
            int dropItemCount = 0;
            if (dropItemList == null || dropItemList.Count <= 0) {
                return dropItemCount;
            }
            for (int i = 0; i < dropItemList.Count; i++)
            {
                dropItemCount += dropItemList[i].itemCount;
            }
            _dropItemCount = dropItemCount;
            return _dropItemCount;
        }
    }

    /// <summary>
    /// Clears the current drop and, if any drops are configured, adds exactly one type, picked by
    /// the next index.
    /// </summary>
    public void ItemSpawn() {
        _currentDropItem.Clear();
        if (dropItemList == null || dropItemList.Count <= 0) {
            return;
        }

        _currentDropItem.Add(GetCurrentDropItemType());
    }

    /// <summary>
    /// Walks running totals of itemCount until _itemIndex falls below one. For [A:2, B:3], indices
    /// 0–1 give A, indices 2–4 give B, and index 5 onward gives None. The index grows on every
    /// call, even when None is returned.
    /// </summary>
    private ItemTypeEnum GetCurrentDropItemType()
    {
        ItemTypeEnum curDropItem = ItemTypeEnum.None;

        if (dropItemList == null || dropItemList.Count <= 0)
        {
            return curDropItem;
        }

        int count = 0;
        for (int i = 0; i < dropItemList.Count; i++)
        {
            count += dropItemList[i].itemCount;
            if (_itemIndex < count)
            {
                curDropItem = dropItemList[i].itemType;
                break;
            }
        }
        _itemIndex++;
        return curDropItem;
    }

    /// <summary>
    /// Uses the first settings entry whose colour matches. It falls back to Normal when no entry
    /// matches or the entry's list is empty.
    /// </summary>
    public TileTypeEnum GetSpawnTileByTileColor(TileElementEnum tileColor) {
        SpawnColorProbablityObject colorProbablityObj = null;
        foreach (SpawnColorProbablityObject obj in tileProbablitySettings) {
            if (obj.colorType == tileColor) {
                colorProbablityObj = obj;
                break;
            }
        }

        if (colorProbablityObj == null) {
            return TileTypeEnum.Normal;
        }
        if (colorProbablityObj.tileProbablityList.Count == 0) {
            return TileTypeEnum.Normal;
        }
        //根据概率获取随机数
        float value = UnityEngine.Random.Range(0f, 1f);
        float totalValue = 0;
        for (int i = 0; i < colorProbablityObj.tileProbablityList.Count; i++) {
            totalValue += colorProbablityObj.tileProbablityList[i].probablity;
            if (totalValue >= value) {
                return colorProbablityObj.tileProbablityList[i].tileType;
            }
        }
        // Reached only when the probabilities sum below the roll, such as a total of 0.4 against a
        // roll of 0.7. The result is then Normal.
        Debug.LogError("Tile Probablity Config IS NOT RIGHT!!!");
        return TileTypeEnum.Normal;
    }

    /// <summary>
    /// Returns true if any colour's list contains the given type.
    /// </summary>
    public bool IsSpecialTileInTileColorConfig(TileTypeEnum specialTileType) {
        if (tileProbablitySettings.Count == 0) {
            return false;
        }
        foreach (SpawnColorProbablityObject obj in tileProbablitySettings) {
            for (int i = 0; i < obj.tileProbablityList.Count; i++) {
                if (specialTileType == obj.tileProbablityList[i].tileType) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Parses "type/count;type/count", so "3/5;1/2" becomes (3,5) and (1,2). A part without '/'
    /// throws IndexOutOfRangeException. A non-numeric part, including the single empty part from an
    /// empty string, makes int.Parse throw.
    /// </summary>
    public static List<ItemCollectModel> ItemStringToList(string _str)
    {

        List<ItemCollectModel> _list = new List<ItemCollectModel>();

        string[] strAry = _str.Split(';');

        for (int i = 0; i < strAry.Length; i++)
        {
            string[] strForm = strAry[i].Split('/');
            ItemCollectModel model = new ItemCollectModel();
            model.itemType = (ItemTypeEnum)int.Parse(strForm[0]);
            model.itemCount = int.Parse(strForm[1]);

            _list.Add(model);
        }

        return _list;

    }

    /// <summary>
    /// The inverse of ItemStringToList. [(3,5), (1,2)] becomes "3/5;1/2" once the trailing ';' is
    /// cut.
    /// </summary>
    public static string ItemListToString(List<ItemCollectModel> _list)
    {
        string _str = string.Empty;

        if (_list == null || _list.Count < 0)
        {
            return _str;
        }
        for (int i = 0; i < _list.Count; i++)
        {
            _str = _str + (int)_list[i].itemType + "/";
            _str = _str + _list[i].itemCount + ";";
        }
        if (_str.Length > 0)
        {
            _str = _str.Substring(0, _str.Length - 1);
        }
        return _str;
    }

    public void OutputTXT()
    {
        SaveLevelConfigToTXT();
    }
	
	/// <summary>
    /// 配置保存到Level_Config.txt文件中
    /// </summary>
	public void SaveLevelConfigToTXT()
    {
        // Loads the level list from Resources. It rewrites the file under Application.dataPath,
        // where FileMode.Create truncates any existing content. If the asset does not load,
        // nothing is written.
        TextAsset _textAsset = (TextAsset)Resources.Load("Config/Level_Config");
        if (_textAsset != null)
        {
            LocalLevelData[] _dataArray = JsonReader.Deserialize<LocalLevelData[]>(_textAsset.text);
            // When no entry matches sceneID, the array is written back with every entry unchanged.
            _dataArray = GetLocalDataByID(_dataArray);
            string json = JsonWriter.Serialize(_dataArray);
            FileStream _fs = new FileStream(Application.dataPath + "/Resources/Config/Level_Config.txt", FileMode.Create);

            StreamWriter _sr = new StreamWriter(_fs);
            _sr.WriteLine(json);
            _sr.Close();
            _fs.Close();
        }
    }

    /// <summary>
    /// Updates the first entry whose id equals sceneID in place and returns the same array.
    /// </summary>
    private LocalLevelData[] GetLocalDataByID(LocalLevelData[] _dataArray)
    {
        ConditionConfig _config = GetComponent<ConditionConfig>();
        for (int i = 0; i < _dataArray.Length; i++)
        {
            if (sceneID == _dataArray[i].id)
            {
                _dataArray[i].levelType = (int)levelType;
                _dataArray[i].countType = (int)countType;
                _dataArray[i].enemyType = (int)choseEnemy;
                _dataArray[i].enemyBlood = enemyBlood;
                _dataArray[i].hamsterBlood = hamsterBlood;
                _dataArray[i].princessElements = SwitchEnumListToIntList(attackCollection.princessElements);
                _dataArray[i].witchElements = SwitchEnumListToIntList(attackCollection.witchElements);
                _dataArray[i].tileElementCount = tileElementCount;
                // The bool is stored as 1 or 0.
                _dataArray[i].refreshTiles = (refreshTiles) ? 1 : 0;
                _dataArray[i].dropItemList = ItemToString(dropItemList);
                _dataArray[i].levelTarget = ConditionToString(winConditions);
                _dataArray[i].starStage = StarToString(oneStar, twoStar, threeStar);
                return _dataArray;
            }
        }
        return _dataArray;
    }

    private List<int> SwitchEnumListToIntList(List<ItemTypeEnum> _list)
    {
        List<int> _enumList = new List<int>();
        if (_list == null || _list.Count <= 0)
        {
            return _enumList;
        }
        foreach (ItemTypeEnum _item in _list)
        {
            int _type = (int)_item;
            _enumList.Add(_type);
        }
        return _enumList;
    }

    /// <summary>
    /// Encodes each condition as "code:value", joined by commas. Moves is code 1, Score 2, Collect
    /// 3, DestroyIce 4 and Timed 5. Other types are skipped.
    /// </summary>
    private string ConditionToString(List<WinConditionData> _winCondition)
    {
        string _str = string.Empty;
        if (_winCondition == null || _winCondition.Count < 0)
        {
            return _str;
        }

        for (int i = 0; i < _winCondition.Count; i++)
        {
            if (_winCondition[i].conditionType == ConditionEnum.Score)
            {
                _str = _str + 2 + ":" + _winCondition[i].scores + ",";
            }
            else if (_winCondition[i].conditionType == ConditionEnum.Moves)
            {
                _str = _str + 1 + ":" + _winCondition[i].moves + ",";
            }
            else if (_winCondition[i].conditionType == ConditionEnum.Timed)
            {
                _str = _str + 5 + ":" + _winCondition[i].timeRemain + ",";
            }
            else if (_winCondition[i].conditionType == ConditionEnum.DestroyIce)
            {
                _str = _str + 4 + ":" + _winCondition[i].iceDestroiedCount + ",";
            }
            else if (_winCondition[i].conditionType == ConditionEnum.Collect)
            {
                // The Collect value carries ItemListToString's own '/' and ';' separators, giving
                // for example "2:5000,3:1/10;2/4".
                string _itemCollect = ItemListToString(_winCondition[i].itemList);
                _str = _str + 3 + ":" + _itemCollect + ",";
            }
        }
        if (_str.Length > 0)
        {
            _str = _str.Substring(0, _str.Length - 1);
        }
        return _str;
    }

    /// <summary>
    /// Uses ':' within a pair and ',' between pairs, unlike ItemListToString. For [(3,5), (1,2)]
    /// the result is "3:5,1:2".
    /// </summary>
    private string ItemToString(List<ItemCollectModel> _list)
    {
        string _str = string.Empty;
        if (_list == null || _list.Count < 0)
        {
            return _str;
        }

        for (int i = 0; i < _list.Count; i++)
        {
            _str = _str + (int)_list[i].itemType + ":" + _list[i].itemCount + ",";
        }
        if (_str.Length > 0)
        {
            _str = _str.Substring(0, _str.Length - 1);
        }
        return _str;
    }

    /// <summary>
    /// Produces three pairs. The default thresholds give "1:1000,2:2000,3:3000" after the trailing
    /// comma is removed.
    /// </summary>
    private string StarToString(int oneSt, int twoSt, int threeSt)
    {
        string _str = string.Empty;
        _str = _str + 1 + ":" + oneSt + ",";
        _str = _str + 2 + ":" + twoSt + ",";
        _str = _str + 3 + ":" + threeSt + ",";
        if (_str.Length > 0)
        {
            _str = _str.Substring(0, _str.Length - 1);
        }
        return _str;
    }
}

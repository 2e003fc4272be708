/*
 * Holds level data in three forms: LevelData keeps per-account progress whose setters persist each
 * change through EasySaveManager, PlayerLevelData holds one level's pass state, and LocalLevelData
 * carries raw ints and comma-separated "key:value" strings. LevelInfoData.Copy turns one
 * LocalLevelData into typed fields, deriving neighbour ids, a display name and pathPercent from
 * the numeric id and the index passed in. The private Switch helpers parse the string fields, and
 * GetValueByConditionEnum later reads the parsed target table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Player Level Data 玩家关卡数据
/// </summary>
[System.Serializable]
public class LevelData
{
    public List<LevelInfoData> levelInfoDataList = new List<LevelInfoData>();

    //---------ADD:每个区域的通关情况
    private int _areaOne;
    /// <summary>
    /// Each area setter stores the value in memory first, then saves it under the current account
    /// with its own key; with no ConnectionManager instance the change stays in memory only. The
    /// getter never reads the save file.
    /// </summary>
    public int areaOne
    {
        get { return _areaOne; }
        set 
        { 
            _areaOne = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveInt(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaOne");
        }
    }

    private int _areaTwo;
    public int areaTwo
    {
        get { return _areaTwo; }
        set 
        { 
            _areaTwo = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveInt(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaTwo");

        }
    }

    private int _areaThree;
    public int areaThree
    {
        get { return _areaThree; }
        set 
        { 
            _areaThree = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveInt(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaThree");
        }
    }

    private int _areaFour;
    public int areaFour
    {
        get { return _areaFour; }
        set 
        { 
            _areaFour = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveInt(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaFour");

        }
    }

    private int _areaFive;
    public int areaFive
    {
        get { return _areaFive; }
        set 
        {
            _areaFive = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveInt(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaFive");
        }
    }

    /// <summary>
    /// 记录关卡通过状态
    /// </summary>
    public List<PlayerLevelData> playerLevelDataList = new List<PlayerLevelData>();

    private string _curPlayID = "001";
    /// <summary>
    /// Same write-through pattern as the area properties, for string ids; all three default to
    /// "001" until set.
    /// </summary>
    public string curPlayID
    {
        get { return _curPlayID; }
        set 
        { 
            _curPlayID = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveString(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "CurPlayID");
        }
    }
    
    private string _oldPassedID = "001";
    public string oldPassedID
    {
        get { return _oldPassedID; }
        set 
        { 
            _oldPassedID = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveString(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "OldPassedID");
        }
    }

    private string _newID = "001";
    public string newID
    {
        get { return _newID; }
        set 
        { 
            _newID = value;
            if (ConnectionManager.Instance != null)
                EasySaveManager.SaveString(value, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "NewID");
        }
    }
}

/// <summary>
/// 玩家关卡数据
/// </summary>
[System.Serializable]
public class PlayerLevelData
{
    /// <summary>
    /// star and highScore start at 0 and visiable and passed at false, while locked starts true, so
    /// a fresh entry describes a locked level.
    /// </summary>
    public int star;
    public int highScore;
    public bool visiable;
    public bool passed;
    public string id = string.Empty;
    /// <summary>
    /// 玩家是否解锁该关
    /// </summary>
    public bool locked = true;
}

/// <summary>
/// 关卡本地信息数据
/// </summary>
public class LocalLevelData
{
    /// <summary>
    /// Untyped mirror of LevelInfoData: enum fields arrive as ints, refreshTiles as an int flag,
    /// and dropItemList, levelTarget and starStage as "key:value,key:value" strings that Copy
    /// parses.
    /// </summary>
    public int levelType;
    public int countType;
    public int enemyType;
    public float enemyBlood;
    public float hamsterBlood;
    public int tileElementCount;
    public float pathPercent;
    public string id = string.Empty;
    public List<int> princessElements = new List<int>();
    public List<int> witchElements = new List<int>();
    public int refreshTiles = 1;
    public string dropItemList = string.Empty;
    public List<int> pushItems = new List<int>();
    public string levelTarget = string.Empty;
    public string starStage = string.Empty;
}

[System.Serializable]
public class LevelInfoData
{
    public LevelEnum levelType;
    public CountEnum countType;
    public EnemyEnum enemyType;
    public float enemyBlood;
    public float hamsterBlood;
    public int tileElementCount;
    public float pathPercent;
    public string id = string.Empty;
    public List<ItemTypeEnum> princessElements = new List<ItemTypeEnum>();
    public List<ItemTypeEnum> witchElements = new List<ItemTypeEnum>();
    public bool refreshTiles = true;
    public List<ItemCollectModel> dropItemList = new List<ItemCollectModel>();
    /// <summary>
    /// nextId and preId hold three-character zero-padded ids set by Copy, or empty at the ends of
    /// the range.
    /// </summary>
    public string nextId = string.Empty;
    public string preId = string.Empty;
    public string levelName = string.Empty;
    public List<int> pushItems = new List<int>();
    public Dictionary<ConditionEnum,string> levelTarget = new Dictionary<ConditionEnum, string>();
    public List<StarStageModel> starStage = new List<StarStageModel>();

    /// <summary>
    /// 是否为新界面
    /// </summary>
    /// <param name="_data"></param>
    public bool IsNewTurn(LocalLevelData _data)
    {
        // Uses 6-level cycles: ids 4 to 96 count from 4 and ids from 97 count from 97, and only
        // position 5 in a cycle returns true. For example, id 9 gives (9-4)%6 = 5, true; id 102
        // gives (102-97)%6 = 5, true; id 10 gives 0, false. int.Parse throws on a non-numeric id.
        int levelID = int.Parse(_data.id);

        bool _temp = false;
        // Ids 1 to 3 sit outside both cycles and are never a new turn.
        if (levelID == 1 || levelID == 2 || levelID == 3)
        {
            return _temp;
        }
        else
        {
            if (levelID < 97)
            {
                int _num = 0;
                _num = levelID - 4;
                if (_num % 6 == 5)
                {
                    _temp = true;
                    return _temp;
                }
                return _temp;
            }
            else
            {
                int _num = 0;
                _num = levelID - 97;
                if (_num % 6 == 5)
                {
                    _temp = true;
                    return _temp;
                }
                return _temp;
            }
        }

    }

    /// <summary>
    /// 复制关卡信息
    /// </summary>
    /// <param name="_data"></param>
    public void Copy(LocalLevelData _data,int _index)
    {
        // The id is parsed once and drives nextId, preId, levelName and pathPercent; every other
        // field is copied or parsed from _data.
        int id = int.Parse(_data.id);
        //---ADD:Next ID
        if (id < TileGameManager.Instance.levelCount)
        {
            // Pads id+1 to three digits: id 8 gives "009", id 9 gives "010", id 99 gives "100".
            // The last level (id not below levelCount) gets an empty nextId, and a negative id
            // leaves nextId unchanged.
            if (id >= 99)
            {
                nextId = string.Empty + (id + 1);
            }
            else if (id >= 9)
            {
                nextId = "0" + (id + 1);
            }
            else if (id >= 0)
            {
                nextId = "00" + (id + 1);
            }
        }
        else
        {
            nextId = string.Empty;
        }
        //---ADD:Pre ID
        if (id > 1)
        {
            // Pads id-1 to three digits: id 10 gives "009", id 11 gives "010", id 101 gives "100".
            // Id 1 or lower gets an empty preId, and an id above 1000 leaves preId unchanged.
            if (id <= 10)
            {
                preId = "00" + (id - 1);
            }
            else if (id <= 100)
            {
                preId = "0" + (id - 1);
            }
            else if (id <= 1000)
            {
                preId = string.Empty + (id - 1);
            }
        }
        else
        {
            preId = string.Empty;
        }
        //---ADD:LevelName
        levelName = "Lv-" + _data.id;


        // Ids 1 to 3 use fixed values; above them pathPercent is an offset chosen by the id's
        // position in a 6-level cycle plus a step that grows with _index.
        if (id == 1)
        {
            pathPercent = 0;
        }
        else if (id == 2)
        {
            pathPercent = 0.007f;
        }
        else if (id == 3)
        {
            pathPercent = 0.016f;
        }
        else if (id >= 97)
        {
            int _num = 0;
            _num = id - 97;
            if (_num % 6 == 0)
            {
                // From id 97 the step is (_index - 15) * 0.27, so _index 15 adds nothing. For
                // example, id 98 is position 1 and _index 16 gives 0.029 + 0.27 = 0.299.
                pathPercent = (_index - 15) * 0.27f;
            }
            else if (_num % 6 == 1)
            {
                pathPercent = 0.029f + (_index - 15) * 0.27f;
            }
            else if (_num % 6 == 2)
            {
                pathPercent = 0.061f + (_index - 15) * 0.27f;
            }
            else if (_num % 6 == 3)
            {
                pathPercent = 0.127f + (_index - 15) * 0.27f;
            }
            else if (_num % 6 == 4)
            {
                pathPercent = 0.158f + (_index - 15) * 0.27f;
            }
            else if (_num % 6 == 5)
            {
                pathPercent = 0.19f + (_index - 15) * 0.27f;
            }

            // Only the upper bound is clamped; nothing here raises a result below 0.
            if (pathPercent > 1)
            {
                pathPercent = 1;
            }
        }
        else
        {
            int _num = 0;
            _num = id - 4;
            if (_num % 6 == 0)
            {
                // Below id 97 the step is _index * 0.06255. For example, id 9 is position 5, so
                // _index 2 gives 0.0762 + 0.1251 = 0.2013; from _index 16 every position exceeds 1
                // and is clamped.
                pathPercent = 0.031f + _index * 0.06255f;
            }
            else if (_num % 6 == 1)
            {
                pathPercent = 0.038f + _index * 0.06255f;
            }
            else if (_num % 6 == 2)
            {
                pathPercent = 0.045f + _index * 0.06255f;
            }

            else if (_num % 6 == 3)
            {
                pathPercent = 0.063f + _index * 0.06255f;
            }
            else if (_num % 6 == 4)
            {
                pathPercent = 0.0693f + _index * 0.06255f;
            }
            else if (_num % 6 == 5)
            {
                pathPercent = 0.0762f + _index * 0.06255f;
            }

            if (pathPercent > 1)
            {
                pathPercent = 1;
            }
        }

        // Assigns the reference, so this object and _data share one pushItems list and a change
        // through either shows in both.
        pushItems = _data.pushItems;

        princessElements = SwitchIntListToEnumList(_data.princessElements);
        witchElements = SwitchIntListToEnumList(_data.witchElements);

        levelType = (LevelEnum)_data.levelType;
        countType = (CountEnum)_data.countType;
        enemyType = (EnemyEnum)_data.enemyType;
        enemyBlood = _data.enemyBlood;
        hamsterBlood = _data.hamsterBlood;
        tileElementCount = _data.tileElementCount;
        // Only the value 1 turns refreshTiles on; 0, 2 or any other value turns it off.
        refreshTiles = _data.refreshTiles == 1 ? true : false;

        dropItemList = SwitchObjectToItemList(_data.dropItemList);
        levelTarget = SwitchObjectToDic(_data.levelTarget);
        starStage = SwitchObjectToStageList(_data.starStage);
    }

    /// <summary>
    /// Casts each int to ItemTypeEnum without checking it is a defined member; null or empty input
    /// yields a new empty list rather than null.
    /// </summary>
    private List<ItemTypeEnum> SwitchIntListToEnumList(List<int> _list)
    {
        List<ItemTypeEnum> _temp = new List<ItemTypeEnum>();
        if (_list == null || _list.Count <= 0)
            return _temp;
        foreach (var item in _list)
        {
            _temp.Add((ItemTypeEnum)item);
        }
        return _temp;
    }

    /// <summary>
    /// Parses comma-separated "key:value" pairs, so "1:30,2:5" maps ConditionEnum 1 to "30" and 2
    /// to "5". A repeated key keeps its last value. Only the empty string short-circuits; a pair
    /// without a colon or with a non-numeric key makes the parse throw.
    /// </summary>
    private Dictionary<ConditionEnum, string> SwitchObjectToDic(string _str)
    {
        Dictionary<ConditionEnum, string> _temp = new Dictionary<ConditionEnum, string>();
        if (_str == string.Empty)
            return _temp;
        string[] _str01 = _str.Split(',');
        for (int i = 0; i < _str01.Length; i++)
        {
            string[] _str02 = _str01[i].Split(':');
            int _key = int.Parse(_str02[0]);
            ConditionEnum _enum = (ConditionEnum)_key;
            _temp[_enum] = _str02[1];
        }
        return _temp;
    }

    /// <summary>
    /// Same pair format, but both sides must be ints and each pair becomes a new ItemCollectModel;
    /// repeated item types are kept as separate entries in input order.
    /// </summary>
    private List<ItemCollectModel> SwitchObjectToItemList(string _str)
    {
        List<ItemCollectModel> _temp = new List<ItemCollectModel>();
        if (_str == string.Empty)
            return _temp;
        string[] _str01 = _str.Split(',');
        for (int i = 0; i < _str01.Length; i++)
        {
            ItemCollectModel _model = new ItemCollectModel();
            string[] _str02 = _str01[i].Split(':');
            int _key = int.Parse(_str02[0]);
            _model.itemType = (ItemTypeEnum)_key;
            _model.itemCount = int.Parse(_str02[1]);
            _temp.Add(_model);
        }
        return _temp;
    }

    /// <summary>
    /// Same pair format again, mapping each key to a StarStageEnum and each value to starScore, in
    /// input order.
    /// </summary>
    private List<StarStageModel> SwitchObjectToStageList(string _str)
    {
        List<StarStageModel> _temp = new List<StarStageModel>();
        if (_str == string.Empty)
            return _temp;
        string[] _str01 = _str.Split(',');
        for (int i = 0; i < _str01.Length; i++)
        {
            StarStageModel _model = new StarStageModel();
            string[] _str02 = _str01[i].Split(':');
            int _key = int.Parse(_str02[0]);
            _model.starType = (StarStageEnum)_key;
            _model.starScore = int.Parse(_str02[1]);
            _temp.Add(_model);
        }
        return _temp;
    }

    /// <summary>
    /// 根据Enum获取一条目标信息的value
    /// </summary>
    public int GetValueByConditionEnum(ConditionEnum _enum)
    {
        // Collect always yields 0, as does a null table or a condition that is absent; otherwise
        // the matching value is parsed, so a non-numeric value throws.
        if (_enum == ConditionEnum.Collect || levelTarget == null)
            return 0;
        int _temp = 0;
        foreach (var item in levelTarget)
        {
            if(item.Key == _enum)
            {
                _temp = int.Parse(item.Value);
            }
        }
        return _temp;
    }
}

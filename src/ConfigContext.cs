using UnityEngine;
using System.Collections.Generic;
using UniShare.Json;

/// <summary>
/// Data facade over the level config (Config/Level_Config), the map areas (Config/AreaData), the
/// tuning tables (Config/ScoreData, Config/DamageData, Config/TimeData) and the player's level
/// records saved per account. Levels are ids "001", "002"...; an area is a range of level numbers
/// named "01" to "05", and its open state is LevelData.areaOne to areaFive.
/// </summary>
public class ConfigContext
{
    private const string FirstLevelID = "001";

    public ConfigFiles configFiles;
    public LevelData gameLevelData;

    private List<AreaData> _areaDataList;

    private static ConfigContext _instance;

    /// <summary>
    /// Created on first use; TileGameManager.Awake makes that happen once its own instance is set,
    /// since the level copy reads TileGameManager.Instance.levelCount.
    /// </summary>
    public static ConfigContext GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ConfigContext();
        }
        return _instance;
    }

    public static ConfigContext Instance
    {
        get { return GetInstance(); }
    }

    private ConfigContext()
    {
        configFiles = new ConfigFiles();
        configFiles.scorePoint = LoadTable<ScoreData>("Config/ScoreData");
        configFiles.Damage = LoadTable<DamageData>("Config/DamageData");
        configFiles.WaitTime = LoadTable<TimeData>("Config/TimeData");

        gameLevelData = new LevelData();
        LoadLevelConfig();

        _areaDataList = new List<AreaData>();
        TextAsset areaAsset = Resources.Load("Config/AreaData") as TextAsset;
        if (areaAsset != null)
        {
            AreaData[] areas = JsonReader.Deserialize<AreaData[]>(areaAsset.text);
            if (areas != null)
            {
                _areaDataList.AddRange(areas);
            }
        }
        else
        {
            Debug.LogWarning("Config/AreaData not found!");
        }
    }

    /// <summary>
    /// A missing table gives the class's defaults.
    /// </summary>
    private static T LoadTable<T>(string path) where T : new()
    {
        TextAsset asset = Resources.Load(path) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning(path + " not found!");
            return new T();
        }
        T table = JsonReader.Deserialize<T>(asset.text);
        return table == null ? new T() : table;
    }

    private void LoadLevelConfig()
    {
        TextAsset asset = Resources.Load("Config/Level_Config") as TextAsset;
        if (asset == null)
        {
            Debug.LogError("Level_Config not found!");
            return;
        }
        LocalLevelData[] levels = JsonReader.Deserialize<LocalLevelData[]>(asset.text);
        if (levels == null)
        {
            return;
        }
        // Copy leaves nextId empty for the last configured level.
        if (TileGameManager.Instance != null)
        {
            TileGameManager.Instance.levelCount = levels.Length;
            TileGameManager.Instance.idCount = levels.Length;
        }
        // The path section index starts at 0 and moves on after each level that ends a section.
        int index = 0;
        foreach (LocalLevelData level in levels)
        {
            LevelInfoData info = new LevelInfoData();
            info.id = level.id;
            info.Copy(level, index);
            gameLevelData.levelInfoDataList.Add(info);
            if (info.IsNewTurn(level))
            {
                index++;
            }
        }
    }

    private static bool IsSameID(string a, string b)
    {
        if (a == b)
        {
            return true;
        }
        int x, y;
        return int.TryParse(a, out x) && int.TryParse(b, out y) && x == y;
    }

    private static string GetAccount()
    {
        return ConnectionManager.Instance != null ? ConnectionManager.Instance.Account : string.Empty;
    }

    #region Levels

    public LevelInfoData GetLevelInfoByID(string id)
    {
        foreach (LevelInfoData info in gameLevelData.levelInfoDataList)
        {
            if (IsSameID(info.id, id))
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Empty for the last level or an unknown id.
    /// </summary>
    public string GetNextIDByID(string id)
    {
        LevelInfoData info = GetLevelInfoByID(id);
        return info != null ? info.nextId : string.Empty;
    }

    /// <summary>
    /// Empty for the first level or an unknown id.
    /// </summary>
    public string GetPreIDByID(string id)
    {
        LevelInfoData info = GetLevelInfoByID(id);
        return info != null ? info.preId : string.Empty;
    }

    /// <summary>
    /// Replaces the level definition with the same id, e.g. after the star stages were rebuilt.
    /// </summary>
    public void SaveLevelInfo(LevelInfoData info)
    {
        if (info == null)
        {
            return;
        }
        List<LevelInfoData> list = gameLevelData.levelInfoDataList;
        for (int i = 0; i < list.Count; i++)
        {
            if (IsSameID(list[i].id, info.id))
            {
                list[i] = info;
                return;
            }
        }
    }

    #endregion

    #region Areas

    public List<AreaData> GetAreaDataList()
    {
        return _areaDataList;
    }

    private AreaData GetAreaByArea(string area)
    {
        foreach (AreaData data in _areaDataList)
        {
            if (IsSameID(data.area, area))
            {
                return data;
            }
        }
        return null;
    }

    private AreaData GetAreaByID(string id)
    {
        int level;
        if (!int.TryParse(id, out level))
        {
            return null;
        }
        foreach (AreaData data in _areaDataList)
        {
            if (level >= data.startLevel && level <= data.endLevel)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// The next area to unlock: the first closed one in config order.
    /// </summary>
    private AreaData GetFirstLockedArea()
    {
        foreach (AreaData data in _areaDataList)
        {
            if (GetOpenValueByArea(data.area) == 0)
            {
                return data;
            }
        }
        return null;
    }

    public int GetFirstIDByArea(string area)
    {
        AreaData data = GetAreaByArea(area);
        return data != null ? data.startLevel : 0;
    }

    /// <summary>
    /// Star total needed to open the next closed area; 0 when all are open.
    /// </summary>
    public int GetTargetStars()
    {
        AreaData data = GetFirstLockedArea();
        return data != null ? data.needStars : 0;
    }

    /// <summary>
    /// Keys needed to open the next closed area; 0 when all are open.
    /// </summary>
    public int GetNeedKeyByArea()
    {
        AreaData data = GetFirstLockedArea();
        return data != null ? data.needKey : 0;
    }

    /// <summary>
    /// 1 when the area ("01" to "05") is open, else 0.
    /// </summary>
    public int GetOpenValueByArea(string area)
    {
        int number;
        int.TryParse(area, out number);
        switch (number)
        {
            case 1: return gameLevelData.areaOne;
            case 2: return gameLevelData.areaTwo;
            case 3: return gameLevelData.areaThree;
            case 4: return gameLevelData.areaFour;
            case 5: return gameLevelData.areaFive;
            default: return 0;
        }
    }

    /// <summary>
    /// Open value of the level's area; a level outside every area counts as open, an id that is not
    /// a number as closed.
    /// </summary>
    public int GetOpenValueByID(string id)
    {
        int level;
        if (!int.TryParse(id, out level))
        {
            return 0;
        }
        AreaData data = GetAreaByID(id);
        return data != null ? GetOpenValueByArea(data.area) : 1;
    }

    /// <summary>
    /// The LevelData setters save the value under the current account.
    /// </summary>
    public void OpenAreaByArea(string area, bool isOpen)
    {
        int value = isOpen ? 1 : 0;
        int number;
        int.TryParse(area, out number);
        switch (number)
        {
            case 1: gameLevelData.areaOne = value; break;
            case 2: gameLevelData.areaTwo = value; break;
            case 3: gameLevelData.areaThree = value; break;
            case 4: gameLevelData.areaFour = value; break;
            case 5: gameLevelData.areaFive = value; break;
        }
    }

    public void OpenAreaByID(string id)
    {
        AreaData data = GetAreaByID(id);
        if (data != null)
        {
            OpenAreaByArea(data.area, true);
        }
    }

    /// <summary>
    /// Area locks for the server, e.g. "01_1,02_0,03_0,04_0,05_0".
    /// </summary>
    public string GetAreaLockData()
    {
        return "01_" + gameLevelData.areaOne + ",02_" + gameLevelData.areaTwo + ",03_" + gameLevelData.areaThree
            + ",04_" + gameLevelData.areaFour + ",05_" + gameLevelData.areaFive;
    }

    /// <summary>
    /// Stars that can be won in the open areas: three per level.
    /// </summary>
    public int GetOpenedAreaStars()
    {
        int stars = 0;
        foreach (AreaData data in _areaDataList)
        {
            if (GetOpenValueByArea(data.area) == 1)
            {
                stars += (data.endLevel - data.startLevel + 1) * 3;
            }
        }
        return stars;
    }

    #endregion

    #region Player records

    public PlayerLevelData GetPlayerInfoByID(string id)
    {
        foreach (PlayerLevelData data in gameLevelData.playerLevelDataList)
        {
            if (IsSameID(data.id, id))
            {
                return data;
            }
        }
        return null;
    }

    public int GetCurrentStarsSum()
    {
        int sum = 0;
        foreach (PlayerLevelData data in gameLevelData.playerLevelDataList)
        {
            sum += data.star;
        }
        return sum;
    }

    public int GetScoreSum()
    {
        int sum = 0;
        foreach (PlayerLevelData data in gameLevelData.playerLevelDataList)
        {
            sum += data.highScore;
        }
        return sum;
    }

    public List<string> GetPassedLevelIds()
    {
        List<string> ids = new List<string>();
        foreach (PlayerLevelData data in gameLevelData.playerLevelDataList)
        {
            if (data.passed)
            {
                ids.Add(data.id);
            }
        }
        return ids;
    }

    /// <summary>
    /// Copies the record into the level's entry (a record built elsewhere, e.g. from the server,
    /// updates it) and saves it under the current account. Unknown levels are ignored.
    /// </summary>
    public void SavePlayerInfo(PlayerLevelData data)
    {
        if (data == null)
        {
            return;
        }
        PlayerLevelData record = GetPlayerInfoByID(data.id);
        if (record == null)
        {
            return;
        }
        if (record != data)
        {
            record.star = data.star;
            record.highScore = data.highScore;
            record.visiable = data.visiable;
            record.passed = data.passed;
            record.locked = data.locked;
        }
        if (ConnectionManager.Instance != null)
        {
            SaveRecord(ConnectionManager.Instance.Account, record);
        }
    }

    /// <summary>
    /// Loads the account's progress into gameLevelData; a level without a saved record gets a new
    /// one (only the first level open).
    /// </summary>
    public void SetPlayerInfo(string acc)
    {
        gameLevelData.curPlayID = LoadString(acc, "CurPlayID", FirstLevelID);
        gameLevelData.oldPassedID = LoadString(acc, "OldPassedID", FirstLevelID);
        gameLevelData.newID = LoadString(acc, "NewID", FirstLevelID);
        gameLevelData.areaOne = LoadInt(acc, "AreaOne", 1);
        gameLevelData.areaTwo = LoadInt(acc, "AreaTwo", 0);
        gameLevelData.areaThree = LoadInt(acc, "AreaThree", 0);
        gameLevelData.areaFour = LoadInt(acc, "AreaFour", 0);
        gameLevelData.areaFive = LoadInt(acc, "AreaFive", 0);

        bool openAll = TileGameManager.Instance != null && TileGameManager.Instance.openAllLevels;
        // The list object is kept: the map holds a reference to it.
        List<PlayerLevelData> records = gameLevelData.playerLevelDataList;
        records.Clear();
        List<LevelInfoData> levels = gameLevelData.levelInfoDataList;
        for (int i = 0; i < levels.Count; i++)
        {
            string id = levels[i].id;
            PlayerLevelData data;
            if (EasySaveManager.IsInfoExist(acc, id, id))
            {
                data = ParseRecord(id, EasySaveManager.LoadDic(acc, id, id));
            }
            else
            {
                data = CreateRecord(id, i == 0);
            }
            if (openAll)
            {
                data.locked = false;
            }
            records.Add(data);
        }
    }

    /// <summary>
    /// Writes a fresh profile for the account: first level open, first area open, every level
    /// record saved and listed in CommonInfo "LevelIDList". When acc is the current account the
    /// profile is also loaded into gameLevelData.
    /// </summary>
    public void CreateNewPlayerInfo(string acc)
    {
        bool isCurrent = acc == GetAccount();
        List<string> ids = new List<string>();
        if (isCurrent)
        {
            gameLevelData.playerLevelDataList.Clear();
        }
        List<LevelInfoData> levels = gameLevelData.levelInfoDataList;
        for (int i = 0; i < levels.Count; i++)
        {
            PlayerLevelData data = CreateRecord(levels[i].id, i == 0);
            SaveRecord(acc, data);
            ids.Add(data.id);
            if (isCurrent)
            {
                gameLevelData.playerLevelDataList.Add(data);
            }
        }
        EasySaveManager.SaveCommonStringList(ids, FileEnum.CommonInfo.ToString(), "LevelIDList");

        if (isCurrent)
        {
            // The LevelData setters save under the current account.
            gameLevelData.curPlayID = FirstLevelID;
            gameLevelData.oldPassedID = FirstLevelID;
            gameLevelData.newID = FirstLevelID;
            gameLevelData.areaOne = 1;
            gameLevelData.areaTwo = 0;
            gameLevelData.areaThree = 0;
            gameLevelData.areaFour = 0;
            gameLevelData.areaFive = 0;
        }
        else
        {
            string playerFile = FileEnum.PlayerInfo.ToString();
            EasySaveManager.SaveString(FirstLevelID, acc, playerFile, "CurPlayID");
            EasySaveManager.SaveString(FirstLevelID, acc, playerFile, "OldPassedID");
            EasySaveManager.SaveString(FirstLevelID, acc, playerFile, "NewID");
            EasySaveManager.SaveInt(1, acc, playerFile, "AreaOne");
            EasySaveManager.SaveInt(0, acc, playerFile, "AreaTwo");
            EasySaveManager.SaveInt(0, acc, playerFile, "AreaThree");
            EasySaveManager.SaveInt(0, acc, playerFile, "AreaFour");
            EasySaveManager.SaveInt(0, acc, playerFile, "AreaFive");
        }
    }

    private static PlayerLevelData CreateRecord(string id, bool isFirst)
    {
        PlayerLevelData data = new PlayerLevelData();
        data.id = id;
        data.locked = !isFirst;
        data.visiable = isFirst;
        return data;
    }

    /// <summary>
    /// A level record is saved in the file and tag named after the level id, as a string
    /// dictionary with flags as "1"/"0".
    /// </summary>
    private static void SaveRecord(string acc, PlayerLevelData data)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("id", data.id);
        dic.Add("locked", data.locked ? "1" : "0");
        dic.Add("star", data.star.ToString());
        dic.Add("highScore", data.highScore.ToString());
        dic.Add("visiable", data.visiable ? "1" : "0");
        dic.Add("passed", data.passed ? "1" : "0");
        EasySaveManager.SaveDic(dic, acc, data.id, data.id);
    }

    private static PlayerLevelData ParseRecord(string id, Dictionary<string, string> dic)
    {
        PlayerLevelData data = new PlayerLevelData();
        data.id = id;
        string value;
        if (dic.TryGetValue("locked", out value))
        {
            data.locked = value != "0";
        }
        if (dic.TryGetValue("star", out value))
        {
            int.TryParse(value, out data.star);
        }
        if (dic.TryGetValue("highScore", out value))
        {
            int.TryParse(value, out data.highScore);
        }
        if (dic.TryGetValue("visiable", out value))
        {
            data.visiable = value != "0";
        }
        if (dic.TryGetValue("passed", out value))
        {
            data.passed = value != "0";
        }
        return data;
    }

    private static string LoadString(string acc, string tag, string fallback)
    {
        if (EasySaveManager.IsInfoExist(acc, FileEnum.PlayerInfo.ToString(), tag))
        {
            return EasySaveManager.LoadString(acc, FileEnum.PlayerInfo.ToString(), tag);
        }
        return fallback;
    }

    private static int LoadInt(string acc, string tag, int fallback)
    {
        if (EasySaveManager.IsInfoExist(acc, FileEnum.PlayerInfo.ToString(), tag))
        {
            return EasySaveManager.LoadInt(acc, FileEnum.PlayerInfo.ToString(), tag);
        }
        return fallback;
    }

    #endregion

    /// <summary>
    /// Texture under Resources, e.g. "Icon/Coin/coins"; null for an empty path.
    /// </summary>
    public Texture2D GetTexture2D(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Resources.Load(path, typeof(Texture2D)) as Texture2D;
    }
}

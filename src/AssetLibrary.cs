using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This singleton loads the board and character prefabs from Resources once and pre-warms their
/// pools in InitObjectPool; the Get*List methods hand out the pre-warmed tile copies so they can be
/// initialised before play. Clear drops all references and the instance itself.
/// </summary>
public class AssetLibrary
{
    private const string TilePath = "Prefabs/Tiles/";
    private const string CharacterPath = "Prefabs/Characters/";

    private Dictionary<TileTypeEnum, Transform> _tilePrefabs = new Dictionary<TileTypeEnum, Transform>();
    private Dictionary<TileTypeEnum, List<GameObject>> _tileLists = new Dictionary<TileTypeEnum, List<GameObject>>();

    private Transform _dog;
    private Transform _evilness;
    private Transform _hamster;
    private Transform _valueUpLabel;

    private static AssetLibrary _instance = null;

    public static AssetLibrary Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AssetLibrary();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Pool sizes: a full board of normal tiles, fewer of each special kind.
    /// </summary>
    public void InitObjectPool()
    {
        PreWarm(TileTypeEnum.Normal, 81);
        PreWarm(TileTypeEnum.DiscolourTile, 10);
        PreWarm(TileTypeEnum.TimeBonus, 10);
        PreWarm(TileTypeEnum.TimeBomb, 10);
        PreWarm(TileTypeEnum.Item, 10);
        PreWarm(TileTypeEnum.QuickSand, 10);
    }

    /// <summary>
    /// Registers the pool, then spawns and returns every copy once to keep hold of them.
    /// </summary>
    private void PreWarm(TileTypeEnum tileType, int count)
    {
        Transform prefab = GetTilePrefab(tileType);
        List<GameObject> list = new List<GameObject>();
        _tileLists[tileType] = list;
        if (prefab == null)
        {
            return;
        }
        ObjectPoolManager.New(prefab, count);
        for (int i = 0; i < count; i++)
        {
            list.Add(ObjectPoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity));
        }
        foreach (GameObject go in list)
        {
            ObjectPoolManager.Unspawn(go);
        }
    }

    public Transform GetTilePrefab()
    {
        return GetTilePrefab(TileTypeEnum.Normal);
    }

    public Transform GetTilePrefab(TileTypeEnum tileType)
    {
        Transform prefab;
        if (!_tilePrefabs.TryGetValue(tileType, out prefab) || prefab == null)
        {
            prefab = GameObjectUtil.LoadGameObject(TilePath + tileType);
            _tilePrefabs[tileType] = prefab;
        }
        return prefab;
    }

    public Transform GetItemPrefab()
    {
        return GetTilePrefab(TileTypeEnum.Item);
    }

    /// <summary>
    /// The quick sand piece spread over a tile.
    /// </summary>
    public Transform GetTileBlocker()
    {
        return GetTilePrefab(TileTypeEnum.QuickSand);
    }

    public List<GameObject> GetTileList()
    {
        return GetList(TileTypeEnum.Normal);
    }

    public List<GameObject> GetDisColourTileList()
    {
        return GetList(TileTypeEnum.DiscolourTile);
    }

    public List<GameObject> GetTimeBonusTileList()
    {
        return GetList(TileTypeEnum.TimeBonus);
    }

    public List<GameObject> GetTimeBombTileList()
    {
        return GetList(TileTypeEnum.TimeBomb);
    }

    public List<GameObject> GetItemList()
    {
        return GetList(TileTypeEnum.Item);
    }

    public List<GameObject> GetTileBlockerList()
    {
        return GetList(TileTypeEnum.QuickSand);
    }

    private List<GameObject> GetList(TileTypeEnum tileType)
    {
        List<GameObject> list;
        if (!_tileLists.TryGetValue(tileType, out list))
        {
            list = new List<GameObject>();
        }
        // Copies destroyed with their pool are left out.
        return list.FindAll(go => go != null);
    }

    public Transform GetDogPrefab()
    {
        if (_dog == null)
        {
            _dog = GameObjectUtil.LoadGameObject(CharacterPath + "Dog");
        }
        return _dog;
    }

    public Transform GetEvilnessPrefab()
    {
        if (_evilness == null)
        {
            _evilness = GameObjectUtil.LoadGameObject(CharacterPath + "Evilness");
        }
        return _evilness;
    }

    public Transform GetHamsterPrefab()
    {
        if (_hamster == null)
        {
            _hamster = GameObjectUtil.LoadGameObject(CharacterPath + "Hamster");
        }
        return _hamster;
    }

    public Transform GetValueUpLabelPrefab()
    {
        if (_valueUpLabel == null)
        {
            _valueUpLabel = GameObjectUtil.LoadGameObject("Prefabs/UI/ValueUpLabel");
        }
        return _valueUpLabel;
    }

    /// <summary>
    /// Only drops the references and the singleton; the pools are released by ObjectPoolManager.ClearAll.
    /// </summary>
    public void Clear()
    {
        _tilePrefabs.Clear();
        _tileLists.Clear();
        _dog = _evilness = _hamster = _valueUpLabel = null;
        _instance = null;
    }
}

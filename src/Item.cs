/*
 * Defines the item data shapes and the loader for item configuration. ItemFactory reads the
 * Resources asset Config/ItemConfig, passes its text through DesDecryptTool.DesDecrypt, and
 * deserializes the JSON into ItemProperty records. Lookups by type or id scan that list in order
 * and return the first match. Backpack turns a record into a runtime Item with InitItemProperty
 * and stores counts as ItemData id/count pairs in its save string. ItemStateDate is the argument
 * handed to registered item handlers when an item is used.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 道具状态
/// </summary>
public class ItemStateDate
{
    public TileContainerBase tileContainerBase;
    public Gesture gesture;

    /// <summary>
    /// 在游戏内增加生命，或者解锁游戏内道具，不是直接进入游戏
    /// </summary>
    public bool useInGame;
}

[System.Serializable]
public class ItemData
{
    /// <summary>
    /// Config id; the same value appears before the underscore in the backpack save string.
    /// </summary>
    public int itemID;
    /// <summary>
    /// Unit count: it becomes OverlappingCount when loading the backpack, and in
    /// TileGameManager.itemDataList it counts uses.
    /// </summary>
    public int itemCount;
}

[System.Serializable]
public class ItemProperty
{
    public int id;
    public ItemType type;
    public string name;
    /// <summary>
    /// Coin cost that Backpack.BuyItem compares against the balance.
    /// </summary>
    public int price;
    /// <summary>
    /// Units granted per purchase.
    /// </summary>
    public int conbinQuantity;
    public string texture;
    public string shopDescription;
    public string gameDescription;
    public string backpackDescription;
    /// <summary>
    /// Returned by GetItemPrefabName and not copied into Item.
    /// </summary>
    public string prefabName;
    /// <summary>
    /// When true, Backpack keeps one stacked entry per type instead of one entry per unit.
    /// </summary>
    public bool isOverlapping;
    /// <summary>
    /// Starting stack size copied into each new Item; AddItem adds granted units on top of it.
    /// </summary>
    public int overlappingCount;
    /// <summary>
    /// Key for the handler that ItemSystem registered for this item.
    /// </summary>
    public string functionName;
}

/// <summary>
/// Runtime copy of one ItemProperty; after InitItemProperty only OverlappingCount and the public
/// conbinQuantity field can change.
/// </summary>
public class Item
{
    private int id;
    private ItemType type;
    private string name;
    private int price;

    /// <summary>
    /// 组合数量
    /// </summary>
    public int conbinQuantity;
    private string texture;
    private string shopDescription;
    private string gameDescription;
    private string backpackDescription;
    private bool isOverlapping;
    private int overlappingCount;
    private string functionName;

    public Item() { }

    public int Id
    {
        get
        {
            return id;
        }
    }

    public ItemType Type
    {
        get
        {
            return type;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public int Price
    {
        get
        {
            return price;
        }
    }

    public int ConbinQuantity
    {
        get
        {
            return conbinQuantity;
        }
    }

    public string ShopDescription
    {
        get
        {
            return shopDescription;
        }
    }

    public string GameDescription
    {
        get
        {
            return gameDescription;
        }
    }

    public string BackpackDescription
    {
        get
        {
            return backpackDescription;
        }
    }

    public string Texture
    {
        get
        {
            return texture;
        }
    }

    public bool IsOverlapping
    {
        get
        {
            return isOverlapping;
        }
    }

    public int OverlappingCount
    {
        get
        {
            return overlappingCount;
        }
        set
        {
            overlappingCount = value;
        }
    }

    public string FunctionName
    {
        get
        {
            return functionName;
        }
    }

    /// <summary>
    /// Copies every config field except prefabName. The stack count comes from config, so Backpack
    /// overwrites or adds to it afterwards.
    /// </summary>
    public void InitItemProperty(ItemProperty itemProperty)
    {
        type = itemProperty.type;
        id = itemProperty.id;
        name = itemProperty.name;
        price = itemProperty.price;
        conbinQuantity = itemProperty.conbinQuantity;
        texture = itemProperty.texture;
        shopDescription = itemProperty.shopDescription;
        gameDescription = itemProperty.gameDescription;
        backpackDescription = itemProperty.backpackDescription;
        isOverlapping = itemProperty.isOverlapping;
        overlappingCount = itemProperty.overlappingCount;
        functionName = itemProperty.functionName;
    }

    private void Awake()
    {
    }

    private void Update()
    {
    }

    #region Interface
    public void Serialize()
    {
    }

    public void Deserialize()
    {
    }
    #endregion
}

/// <summary>
/// 道具工厂类 读取配置文件
/// </summary>
public class ItemFactory
{
    private bool hasGetItemConfig = false;
    private List<ItemProperty> _itemsPropertyConfig;
    /// <summary>
    /// Loads config during construction. If the asset is missing, it logs an error and leaves the
    /// list empty and HasGetItemConfig false, so lookups return null, CountStart or an empty
    /// string.
    /// </summary>
    public ItemFactory()
    {
        //重新加载游戏时，更新itemList的数据
        _itemsPropertyConfig = new List<ItemProperty>();

        TextAsset itemXmlObj = (TextAsset)Resources.Load("Config/ItemConfig");
        if (itemXmlObj != null)
        {
            string result = DesDecryptTool.DesDecrypt(itemXmlObj.text);
            _itemsPropertyConfig.AddRange(UniShare.Json.JsonReader.Deserialize<ItemProperty[]>(result));
            hasGetItemConfig = true;
        }
        else
        {
            Debug.LogError("Item_Config not found!");
        }
    }

    public bool HasGetItemConfig
    {
        get
        {
            return hasGetItemConfig;
        }
    }

    public List<ItemProperty> ItemsPropertyConfig
    {
        get
        {
            return _itemsPropertyConfig;
        }
    }

    public LevelItemComponent GenerateItem(ItemType type)
    {
        return null;
    }

    /// <summary>
    /// Returns ItemType.CountStart when no record has the id.
    /// </summary>
    public ItemType GetItemTypeByID(int id)
    {
        ItemProperty itemProperty = GetItemPropertyByID(id);
        if (itemProperty != null)
        {
            return itemProperty.type;
        }

        return ItemType.CountStart;
    }

    public string GetItemPrefabName(ItemType type)
    {
        ItemProperty itemProperty = GetItemPropertyByType(type);
        if (itemProperty != null)
        {
            return itemProperty.prefabName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns an empty string for an unknown type, which makes ItemSystem.UseItem log an error
    /// instead of invoking a handler.
    /// </summary>
    public string GetItemFuncName(ItemType type)
    {
        ItemProperty itemProperty = GetItemPropertyByType(type);
        if (itemProperty != null)
        {
            return itemProperty.functionName;
        }

        return string.Empty;
    }

    /// <summary>
    /// 通过道具类型来获得道具的参数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public ItemProperty GetItemPropertyByType(ItemType type)
    {
        if (_itemsPropertyConfig == null)
        {
            return null;
        }

        foreach (ItemProperty itemProperty in _itemsPropertyConfig)
        {
            if (itemProperty.type == type)
            {
                return itemProperty;
            }
        }
        return null;
    }

    private ItemProperty GetItemPropertyByID(int id)
    {
        if (_itemsPropertyConfig == null)
        {
            return null;
        }

        foreach (ItemProperty itemProperty in _itemsPropertyConfig)
        {
            if (itemProperty.id == id)
            {
                return itemProperty;
            }
        }
        return null;
    }

    /// <summary>
    /// The result follows config order, not the order of ids, and an id listed twice adds its
    /// record twice. With config records ordered 2, 5 and ids [5, 2], the array holds record 2 then
    /// record 5.
    /// </summary>
    public ItemProperty[] GetItemPropertyByLevelIDs(List<int> ids)
    {
        if (_itemsPropertyConfig == null)
        {
            return null;
        }
        List<ItemProperty> itemPropertys = new List<ItemProperty>();
        for (int i = 0; i < _itemsPropertyConfig.Count; i++)
        {
            for (int j = 0; j < ids.Count; j++)
            {
                if (_itemsPropertyConfig[i].id == ids[j])
                {
                    itemPropertys.Add(_itemsPropertyConfig[i]);
                }
            }
        }
        if ((itemPropertys != null) || (itemPropertys.Count > 0))
        {
            return itemPropertys.ToArray();
        }
        return null;
    }
}

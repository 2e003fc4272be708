/*
 * Routes item, coin and purchase-config calls to one ItemFactory, one PurchaseFactory and one
 * Backpack, all created in the constructor. Item config loads in that constructor. The backpack
 * save, purchase config and item handlers load only when DeserializeBackpack,
 * DeserializeCoinFactory and Deserialize are called. Using an item removes one unit from the
 * backpack, records the use in TileGameManager.itemDataList, and invokes the handler registered
 * under the item's configured function name. PurchaseFactory and PurchaseProperty hold the product
 * list read from a decrypted JSON resource.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ItemSystem {

    #region API

    public delegate void ItemFunctionHandler(ItemStateDate target);

    private Backpack backpack = null;
    private ItemFactory itemFactory = null;
    private PurchaseFactory purchaseFactory = null;
    /// <summary>
    /// Maps a config functionName to its handler; filled by InitItemFunction, keeping the first
    /// registration for each name.
    /// </summary>
    private Dictionary<string, ItemFunctionHandler> itemFuncs = null;
    public ItemSystem() {
        itemFactory = new ItemFactory();
        purchaseFactory = new PurchaseFactory();

        backpack = new Backpack();
        itemFuncs = new Dictionary<string, ItemFunctionHandler>();
    }

    /// <summary>
    /// Delegates to ItemFunction.Clear; itemFuncs is left as is.
    /// </summary>
    public void Clear () {
       ItemFunction.Clear();
    }

    public void DeserializeBackpack() {
        backpack.Deserialize();
    }
    
    public void DeserializeCoinFactory() {
	    purchaseFactory.Deserialize();
    }
    
    public void AddCoin(int count) {
	    backpack.AddCoin(count);
    }
    
    public void RemoveCoin(int count) {
        backpack.RemoveCoin(count);
    }
    
    public int GetAllCoin() {
        return backpack.GetAllCoin();
    }
    
    public bool HasGetPurchaseConfig() {
        return purchaseFactory.HasGetPurchaseConfig;
    }
    
    public PurchaseProperty GetPurchasePropertyById(string id) {
        return purchaseFactory.GetPurchaseDataByID(id);
    }
    
    public List<PurchaseProperty> GetPurchasePropertyList() {
        return purchaseFactory.PurchasePropertyConfig;
    }
    
    /// <summary>
    /// Returns the localized text for "ST." plus the product name, so a product named N gives
    /// Language.Get("ST.N"); an unknown id gives an empty string.
    /// </summary>
    public string GetPurchaseMarkById(string id) {
        string result = string.Empty;
        var _purchaseProperty = GetPurchasePropertyById(id);
        if (_purchaseProperty != null) {
            result = Language.Get("ST." + _purchaseProperty.name);
        }
        return result;
    }

    /// <summary>
    /// Sets TileGameManager.StartUseItem only for in-game use and does not clear it here. The unit
    /// is removed before the handler runs, and life items are kept out of the per-level used list.
    /// </summary>
    public void UseItem(ItemType type, ItemStateDate target) {
        if (target.useInGame == true && TileGameManager.Instance.StartUseItem == false) {
            TileGameManager.Instance.StartUseItem = true;
        }
        backpack.RemoveItem(type, 1);
        if (type != ItemType.FiveMoreLife && type != ItemType.TwityNineMoreLife) {
            AddUsedItem(type);
        }
        string funcName = itemFactory.GetItemFuncName(type);
        // The handler is found by config function name; when none is registered, only an error is
        // logged and no booster-consumed statistic is recorded.
        if (funcName != string.Empty && itemFuncs.ContainsKey(funcName)) {
            itemFuncs[funcName](target);
            StatisticsManager.Instance.LogBoosterConsumed(type.ToString());
        } else {
            Debug.LogError("There is no item function Named: " + funcName);
        }

        if (ConnectionManager.Instance.Account == ConnectionManager.Instance.Uuid) {
            EasySaveManager.SaveCommonString("1", FileEnum.CommonInfo.ToString(), "HasPlayedLevel");
        }

    }

    /// <summary>
    /// Counts uses per item id for the current level, so using a type twice leaves one entry with
    /// itemCount 2; every entry with a matching id is incremented.
    /// </summary>
    private void AddUsedItem(ItemType type) {
        int itemID = itemFactory.GetItemPropertyByType(type).id;
        bool isFinded = false;
        foreach (var item in TileGameManager.Instance.itemDataList) {
            if (item.itemID == itemID) {
                isFinded = true;
                item.itemCount++;
            }
        }
        if(!isFinded) {
            ItemData data = new ItemData();
            data.itemID = itemID;
            data.itemCount = 1;
            TileGameManager.Instance.itemDataList.Add(data);
        }
    }

    public void RemoveItem(ItemType type, int _count = 1) {
        backpack.RemoveItem(type, _count);
    }

    public void BuyItem(WindowInfo _info) {
        backpack.BuyItem(_info);
    }

    /// <summary>
    /// Builds a fresh Item from config and adds _count units through Backpack.AddItem, which also
    /// sends the consumption request.
    /// </summary>
    public void AddItemForConsumption(ItemType type, int _count = 1) {
        Item item = new Item();
        item.InitItemProperty(itemFactory.GetItemPropertyByType(type));
        backpack.AddItem(item, 1 * _count);
    }

    /// <summary>
    /// Uses AddGiftItem, which skips the consumption request but still saves and sends the tools
    /// list when an account is set.
    /// </summary>
    public void AddItemNotSentServer(ItemType type, int _count = 1) {
        Item item = new Item();
        item.InitItemProperty(itemFactory.GetItemPropertyByType(type));
        backpack.AddGiftItem(item, 1 * _count);
    }

    public bool HasItem(ItemType type) {
        return backpack.HasItem(type);
    }

    /// <summary>
    /// Returns the total units across all matching entries, or 0 if the backpack is empty or has
    /// none.
    /// </summary>
    public int GetItemCount(ItemType type) {
        // Sums OverlappingCount over matching entries, so one stack of 7 gives 7.
        List<Item> items = backpack.GetAllItems();
        int count = 0;
        if (items == null || items.Count <= 0) {
            return count; 
        }
        for (int i = 0; i < items.Count; i++) {
            if (items[i].Type == type) {
                count += items[i].OverlappingCount;
            }
        }
        return count;
    }

    public bool HasGetItemConfig() {
        return itemFactory.HasGetItemConfig;
    }

    public LevelItemComponent GenerateLevelItemComponent(ItemType type) {
        return itemFactory.GenerateItem(type);
    }

    public List<ItemProperty> GetItemPropertyList() {
        return itemFactory.ItemsPropertyConfig;
    }

    public ItemType GetItemTypeByID(int id) {
        return itemFactory.GetItemTypeByID(id);
    }

    public ItemProperty GetItemPropertyByType(ItemType type) {
        return itemFactory.GetItemPropertyByType(type);
    }

    public ItemProperty[] GetItemPropertyByLevelIDs(List<int> ids) {
        return itemFactory.GetItemPropertyByLevelIDs(ids);
    }

    public string GetItemPrefabName(ItemType type) {
        return itemFactory.GetItemPrefabName(type);
    }

    /// <summary>
    /// Ignores a name that is already present, so the first handler registered for a name wins.
    /// </summary>
    public void AddItemFunction(string funcName, ItemFunctionHandler func) {
        if (!itemFuncs.ContainsKey(funcName)) {
            itemFuncs.Add(funcName, func);
        }
    }

    #endregion

    #region Mono

    void Update() {

    }

    #endregion

    #region I/O
    public void Serialize() {

    }

    /// <summary>
    /// Registers item handlers through InitItemFunction wrapped in a Task; before that runs,
    /// UseItem finds no handler.
    /// </summary>
    public void Deserialize() {
        Task initFuncTask = new Task(this.InitItemFunction(), true);
    }
    /// <summary>
    /// If item config is not flagged as loaded, it yields once and then continues. Each config type
    /// listed below is bound to its static ItemFunction handler under that row's functionName;
    /// types not listed register nothing.
    /// </summary>
    private IEnumerator InitItemFunction() {
        if (!itemFactory.HasGetItemConfig) {
            yield return null;
        }
        foreach (var item in itemFactory.ItemsPropertyConfig) {
            switch (item.type) {
                case ItemType.FiveMoreLife:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.FiveMoreLifeFunction));
                    break;
                case ItemType.TwityNineMoreLife:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.TwityNineMoreLifeFunction));
                    break;
                case ItemType.FiveMoreSteps:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.FiveMoreStepsFunction));
                    break;
                case ItemType.Hammer:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.HammerFunction));
                    break;
                case ItemType.EnergyBallFiveDestroyer:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.EnergyBallFiveDestroyerFunction));
                    break;
                case ItemType.RandomDestroyer:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.RandomDestroyerFunction));
                    break;
                case ItemType.HorizontalMagicStick:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.HorizontalMagicStickFunction));
                    break;
                case ItemType.VerticalMagicStick:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.VerticalMagicStickFunction));
                    break;
                case ItemType.CrossMagicStick:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.CrossMagicStickFunction));
                    break;
                case ItemType.SwappingItem:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.SwappingItemFunction));
                    break;
                case ItemType.RaiseTenPerDestroyer:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.RaiseTenPerDestroyerFunction));
                    break;
                case ItemType.ResurrectionInGame:
                    AddItemFunction(item.functionName, new ItemFunctionHandler(ItemFunction.ResurrectionInGameFunction));
                    break;
                default:
                    break;
            }
        }

    }

    #endregion
}

/// <summary>
/// Holds the product list, which stays empty and flagged unloaded until Deserialize finds the
/// resource.
/// </summary>
public class PurchaseFactory {
    private bool _hasGetPurchaseConfig = false;
    private List<PurchaseProperty> _purchasePropertyConfig;

    public PurchaseFactory() {
        _purchasePropertyConfig = new List<PurchaseProperty>();

    }

    public bool HasGetPurchaseConfig {
        get {
            return _hasGetPurchaseConfig;
        }
    }

    public List<PurchaseProperty> PurchasePropertyConfig {
        get {
            return _purchasePropertyConfig;
        }
    }

    /// <summary>
    /// Compares ids by string equality and returns the first match, or null.
    /// </summary>
    public PurchaseProperty GetPurchaseDataByID(string id) {
        if (_purchasePropertyConfig == null) {
            return null;
        }
        foreach (var p in _purchasePropertyConfig) {
            if (p.id == id) {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// The resource path is "Config/" plus ConfigDataCenter's productConfigPath. Records are
    /// appended, so a second call stores each product twice and lookups return the first copy.
    /// </summary>
    public void Deserialize() {

        TextAsset fileData = Resources.Load("Config/" + ConfigDataCenter.GetInstance().productConfigPath) as TextAsset;
        if (fileData != null) {
            string jsonString = DesDecryptTool.DesDecrypt(fileData.text);
            PurchaseProperty[] pp = UniShare.Json.JsonReader.Deserialize<PurchaseProperty[]>(jsonString);
            _purchasePropertyConfig.AddRange(pp);
            _hasGetPurchaseConfig = true;
        }
        else {
            Debug.LogWarning("Purchase_Config not found!");
        }
    }
}

public class PurchaseProperty {
    public string type;
    public string id;
    public string hint;
    public string p_id;

    /// <summary>
    /// GetPurchaseMarkById builds its localization key from this name.
    /// </summary>
    public string name;
    public float price;
    public int addcoins;
    public string image;

    public PurchaseProperty() {

    }
}

/*
 * Holds the player's item entries and soft-currency balance, and mirrors both to EasySaveManager
 * under the current account. Deserialize runs CheckBackpack, which parses the saved item string,
 * or a built-in default, into ItemData. It then rebuilds entries from ItemSystem config and sets
 * the coin balance. Add, remove and buy operations change the in-memory list, re-serialize the
 * whole list with ItemToString after each change, and send it through ConnectionManager when an
 * account is set. BuyItem ties coins and items together: it deducts the price first, then adds
 * conbinQuantity units through ItemSystem and picks UI notifications by the calling panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Backpack
{
    /// <summary>
    /// Item entries: a stackable type occupies one entry with a count, and a non-stackable type
    /// takes one entry per unit.
    /// </summary>
    private List<Item> items;
    /// <summary>
    /// Capacity that HasEnoughSpace compares against items.Count; the constructor sets it to 100.
    /// </summary>
    private int size;

    /// <summary>
    /// 玩家拥有的金浆（软货币）
    /// </summary>
    private int _coin;

    #region Function
    /// <summary>
    /// Starts with an empty list and zero coins; real contents arrive only when Deserialize runs
    /// CheckBackpack.
    /// </summary>
    public Backpack()
    {
        items = new List<Item>();
        size = 100; ///< 背包大小
    }

    /// <summary>
    /// Deducts the configured price, grants itemProperty.conbinQuantity units of the bought type,
    /// and notifies the panel that made the call. When coins fall short, nothing is deducted or
    /// granted. Instead the buy-coin tips panel opens with enough panel routing to return to the
    /// caller. For example, with 50 coins and a price of 80 the else branch runs and the method
    /// returns early.
    /// </summary>
    public void BuyItem(WindowInfo _info)
    {
        ItemProperty itemProperty = GameManager.Instance().ItemSystem.GetItemPropertyByType(_info.itemType);
        int price = itemProperty.price;
        int myCoin = GetAllCoin();

        if (myCoin >= price)
        {
            // RemoveCoin saves and plays a sound but sends no UI message, so the coin label
            // refresh below is needed here.
            RemoveCoin(price);

            /// update coin
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateCoinLabel, null);
        }
        else
        {
            WindowInfo windowInfo = new WindowInfo();
            // Checks run in order. A ShopPanel caller whose discernPanel is MenuPanel stops at the
            // second branch and its panel is not hidden; only other ShopPanel callers reach the
            // branch that hides the parent.
            if ((_info.parentPanel == UIPanelEnum.MenuPanel) && (_info.discernPanel == UIPanelEnum.MenuPanel))
            {
                windowInfo.parentPanel = UIPanelEnum.MenuPanel;
                windowInfo.discernPanel = UIPanelEnum.MenuPanel;
            }
            else if ((_info.parentPanel == UIPanelEnum.ShopPanel) && (_info.discernPanel == UIPanelEnum.MenuPanel))
            {
                windowInfo.parentPanel = UIPanelEnum.ShopPanel;
                windowInfo.discernPanel = UIPanelEnum.MenuPanel;
            }
            else if ((_info.parentPanel == UIPanelEnum.LoseTipsPanel))
            {
                windowInfo.parentPanel = UIPanelEnum.LoseTipsPanel;
            }
            else if ((_info.parentPanel == UIPanelEnum.BackpackPanel) || (_info.parentPanel == UIPanelEnum.ShopPanel)
                || (_info.parentPanel == UIPanelEnum.LevelInfoPanel))
            {
                windowInfo.parentPanel = _info.parentPanel;
                PanelController.HidePanel(_info.parentPanel);
            }
            else
            {
                // Callers not listed above are hidden but not recorded in windowInfo.parentPanel.
                PanelController.HidePanel(_info.parentPanel);
            }
            windowInfo.shopTypeEnum = ShopTypeEnum.Coin;
            PanelController.DisplayPanel(UIPanelEnum.TipsforBuyCoinPanel, windowInfo);
            return;
        }

        if ((_info.itemType == ItemType.FiveMoreLife))
        {
            // A purchase from level info stores the level id in both ConfigContext and
            // TileGameManager and spends one unit at once with useInGame false. It then starts the
            // level through OnPlayHeart with addLife set.
            if (_info.parentPanel == UIPanelEnum.LevelInfoPanel) // 关卡信息界面购买
            {
                GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
                ConfigContext.Instance.gameLevelData.curPlayID = _info.id;
                TileGameManager.Instance.currentID = _info.id;
                ItemStateDate itemStateDate = new ItemStateDate();
                itemStateDate.useInGame = false;
                // UseItem removes one unit from the backpack before invoking the handler
                // registered for this type.
                GameManager.Instance().ItemSystem.UseItem(_info.itemType, itemStateDate);

                StartGameDate gameDate = new StartGameDate();
                gameDate.levelId = _info.id;
                gameDate.addLife = true;
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPlayHeart, gameDate);
            }
            else if (_info.parentPanel == UIPanelEnum.ShopPanel) // 商店
            {
                GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
            }
            else if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
            else if (_info.parentPanel == UIPanelEnum.LoseTipsPanel) // 失败提示界面
            {
                GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
                // Clears the per-level used-item record before reopening level info with
                // SureBuyPanel as its parent.
                TileGameManager.Instance.itemDataList.Clear();
                WindowInfo windowInfo = new WindowInfo();
                windowInfo.id = _info.id;
                windowInfo.parentPanel = UIPanelEnum.SureBuyPanel;
                windowInfo.itemType = _info.itemType;
                PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, windowInfo);
            }
        }
        else if (_info.itemType == ItemType.TwityNineMoreLife)
        {
            GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);


            if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
        }
        else if ((_info.itemType == ItemType.Hammer) || (_info.itemType == ItemType.HorizontalMagicStick) ||
            (_info.itemType == ItemType.VerticalMagicStick) || (_info.itemType == ItemType.CrossMagicStick) ||
            _info.itemType == ItemType.SwappingItem)
        {
            GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);


            // Shop purchases refresh the game item bar only while the active scene's name, from
            // Application.loadedLevelName, contains "Lv".
            if (_info.parentPanel == UIPanelEnum.ShopPanel && Application.loadedLevelName.Contains("Lv")) // 游戏内商店购买
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshGameItem, _info.itemType);
            }
            if (_info.parentPanel == UIPanelEnum.MenuPanel) // 主界面商店购买
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshGameItem, _info.itemType);
            }
            else if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
        }
        else if ((_info.itemType == ItemType.FiveMoreSteps) || (_info.itemType == ItemType.ResurrectionInGame))
        {
            GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);


            if (_info.parentPanel == UIPanelEnum.ShopPanel && Application.loadedLevelName.Contains("Lv")) ///< 游戏内商店购买
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshGameItem, _info.itemType);
            }
            if (_info.parentPanel == UIPanelEnum.MenuPanel) // 主界面商店购买
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshGameItem, _info.itemType);
            }
            else if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
        }
        else if ((_info.itemType == ItemType.EnergyBallFiveDestroyer) || (_info.itemType == ItemType.RandomDestroyer))
        {
            GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
            if (_info.parentPanel == UIPanelEnum.LevelInfoPanel) // 关卡信息界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshDestroyerItem, _info.itemType);
            }
            else if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
        }
        else if (_info.itemType == ItemType.RaiseTenPerDestroyer)
        {
            GameManager.Instance().ItemSystem.AddItemForConsumption(_info.itemType, itemProperty.conbinQuantity);
            if (_info.parentPanel == UIPanelEnum.LevelInfoPanel) // 关卡信息界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefreshDestroyerItem, _info.itemType);
            }
            else if (_info.parentPanel == UIPanelEnum.BackpackPanel) // 背包界面
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBackpackGameItem, _info.itemType);
            }
        }

        // Runs after the type-specific branch; callers other than ShopPanel rely on the
        // notifications sent above.
        if (_info.parentPanel == UIPanelEnum.ShopPanel) // 如果是商店界面购买的软货币 进入购买成功界面
        {
            WindowInfo windowInfo = new WindowInfo();
            windowInfo.shopTypeEnum = ShopTypeEnum.Item;
            windowInfo.itemType = _info.itemType;
            PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel, windowInfo);
        }

        // Logs the configured price, which is the amount RemoveCoin deducted.
        StatisticsManager.Instance.LogBoosterPurchasedByCoins(_info.itemType.ToString(), itemProperty.price);

        // Whenever discernPanel is MenuPanel the shop is told to close, whatever the item type or
        // parent panel.
        if (_info.discernPanel == UIPanelEnum.MenuPanel) // 关闭界面
        {
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCloseShopPanel, null);
        }
    }

    ///< 若没有游戏数据，则初始化金币
    public void InitCoin(int count)
    {
        /// set coin, update number
        _coin = count;
        // Saves only when an account is set; with an empty account the balance lives in memory
        // only. Unlike the add and remove paths, this overwrites the balance.
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveInt(_coin, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Coin");
        }

        /// update coin
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateCoinLabel, null);
    }

    /// <summary>
    /// Adds with no bounds check, saves, refreshes the label, may set HasPlayedLevel, and plays the
    /// ReceiveGold sound.
    /// </summary>
    public void AddCoin(int count)
    {
        /// add coin, update number
        _coin += count;
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveInt(_coin, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Coin");
        }

        /// update coin
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateCoinLabel, null);

        /// has play level
        if (ConnectionManager.Instance.Account == ConnectionManager.Instance.Uuid)
        {
            // Writes the string "1" to the shared CommonInfo file rather than the per-account
            // file, and only when Account equals Uuid.
            EasySaveManager.SaveCommonString("1", FileEnum.CommonInfo.ToString(), "HasPlayedLevel");
        }
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("ReceiveGold"));
    }

    /// <summary>
    /// A zero or negative count returns at once, so nothing is saved and no sound plays.
    /// </summary>
    public void RemoveCoin(int count)
    {
        /// remove coin, update number

        if (count <= 0) { return; }

        _coin -= count;
        // Clamps at zero: with 30 coins, RemoveCoin(50) leaves 0, not -20.
        if (_coin < 0)
        {
            _coin = 0;
        }
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveInt(_coin, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Coin");
        }

        /// has play level
        if (ConnectionManager.Instance.Account == ConnectionManager.Instance.Uuid)
        {
            EasySaveManager.SaveCommonString("1", FileEnum.CommonInfo.ToString(), "HasPlayedLevel");
        }
        // Plays the same ReceiveGold effect as AddCoin.
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("ReceiveGold"));
    }

    public int GetAllCoin()
    {
        return _coin;
    }

    /// <summary>
    /// Rebuilds the list from parsed save data, mapping each id to a type and then to its config
    /// property. A stackable type seen twice keeps the later count, because the existing entry's
    /// count is assigned rather than added: pairs 3_2 then 3_5 for a stackable type yield one entry
    /// holding 5.
    /// </summary>
    private void InitBackpack(List<ItemData> dataList)
    {
        items.Clear();
        foreach (ItemData itemData in dataList)
        {
            Item item = new Item();
            ItemType itemType = GameManager.Instance().ItemSystem.GetItemTypeByID(itemData.itemID);
            ItemProperty itemProperty = GameManager.Instance().ItemSystem.GetItemPropertyByType(itemType);
            item.InitItemProperty(itemProperty);
            if (item.IsOverlapping)
            {
                Item itemTemp = FindItem(item.Type);
                if (itemTemp != null)
                {
                    itemTemp.OverlappingCount = itemData.itemCount;
                }
                else
                {
                    if (HasEnoughSpace())
                    {
                        item.OverlappingCount = itemData.itemCount;
                        items.Add(item);
                    }
                }
            }
            else
            {
                // Each non-stackable pair adds a single entry that carries the saved count in
                // OverlappingCount.
                if (HasEnoughSpace())
                {
                    item.OverlappingCount = itemData.itemCount;
                    items.Add(item);
                }
            }
        }
        // Saves the rebuilt list back but sends nothing to the server.
        string itemStr = ItemToString(items);
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveString(itemStr, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");
        }
    }

    /// <summary>
    /// Grants count units. A stackable type merges into the first entry of that type. A new
    /// stackable entry starts from the overlappingCount copied from config, so a config value of 0
    /// with count 3 stores 3. A non-stackable type adds the same Item instance count times, with
    /// the capacity check run before each add.
    /// </summary>
    public void AddItem(Item item, int count = 1)
    {
        if (item.IsOverlapping)
        {
            Item itemTemp = FindItem(item.Type);
            if (itemTemp != null)
            {
                itemTemp.OverlappingCount += count;
            }
            else
            {
                if (HasEnoughSpace())
                {
                    item.OverlappingCount += count;
                    items.Add(item);
                }
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                if (HasEnoughSpace())
                {
                    items.Add(item);
                }
            }
        }

        // Sends the item id and the requested count even when no account is set.
        Dictionary<string, string> config = new Dictionary<string, string>();
        config.Add("tool_id", item.Id.ToString());
        config.Add("tool_num", count.ToString());
        ConnectionManager.Instance.SentConsumptionRequest(config);

        // Saves the full list string; with an account it is also sent as the tools field.
        string itemStr = ItemToString(items);
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveString(itemStr, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");

            Dictionary<string, string> config2 = new Dictionary<string, string>();
            config2.Add("tools", itemStr);
            ConnectionManager.Instance.SentToolsRequest(config2);
        }
    }

    /// <summary>
    /// For a stackable type, the first matching entry loses count units and is dropped at zero or
    /// below. Non-stackable entries are removed one per unit, with c tracking how many remain. With
    /// three non-stackable entries of one type and count 2, the first two are removed, c reaches 0,
    /// and the next match breaks the loop.
    /// </summary>
    public void RemoveItem(ItemType type, int count = 1)
    {
        if (items == null || items.Count <= 0)
        {
            return;
        }
        int c = count;
        for (int i = 0; i < items.Count; i++)
        {
            if ((items[i].Type == type))
            {
                if (c <= 0)
                {
                    break;
                }
                if (items[i].IsOverlapping)
                {
                    items[i].OverlappingCount -= count;
                    if (items[i].OverlappingCount <= 0)
                    {
                        items.RemoveAt(i);
                    }

                    // Saves and uploads after each individual change, not once at the end.
                    string itemStr = ItemToString(items);
                    if (ConnectionManager.Instance.Account != string.Empty)
                    {
                        EasySaveManager.SaveString(itemStr, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");

                        Dictionary<string, string> config2 = new Dictionary<string, string>();
                        config2.Add("tools", itemStr);
                        ConnectionManager.Instance.SentToolsRequest(config2);
                    }
                }
                else
                {
                    items.RemoveAt(i);
                    // Steps back so the entry that RemoveAt shifted into slot i is examined next.
                    i--;
                    c--;

                    string itemStr = ItemToString(items);
                    if (ConnectionManager.Instance.Account != string.Empty)
                    {
                        EasySaveManager.SaveString(itemStr, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");

                        Dictionary<string, string> config2 = new Dictionary<string, string>();
                        config2.Add("tools", itemStr);
                        ConnectionManager.Instance.SentToolsRequest(config2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same placement rules as AddItem but sends no consumption request; the full list is still
    /// saved and sent as tools when an account is set.
    /// </summary>
    public void AddGiftItem(Item item, int count = 1)
    {
        if (item.IsOverlapping)
        {
            Item itemTemp = FindItem(item.Type);
            if (itemTemp != null)
            {
                itemTemp.OverlappingCount += count;
            }
            else
            {
                if (HasEnoughSpace())
                {
                    item.OverlappingCount += count;
                    items.Add(item);
                }
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                if (HasEnoughSpace())
                {
                    items.Add(item);
                }
            }
        }

        string itemStr = ItemToString(items);
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveString(itemStr, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");

            Dictionary<string, string> config2 = new Dictionary<string, string>();
            config2.Add("tools", itemStr);
            ConnectionManager.Instance.SentToolsRequest(config2);
        }
    }

    public bool HasItem(ItemType type)
    {
        bool hasItem = false;
        if (items == null || items.Count <= 0)
        {
            return hasItem;
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Type == type)
            {
                hasItem = true;
                return hasItem;
            }
        }

        return hasItem;
    }

    /// <summary>
    /// Returns the first entry of the type, which AddItem and InitBackpack treat as the single
    /// stack for stackable types.
    /// </summary>
    private Item FindItem(ItemType type)
    {
        if (items == null || items.Count <= 0)
        {
            return null;
        }
        foreach (Item item in items)
        {
            if (item.Type == type)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live list, not a copy. ItemSystem.GetItemCount reads current state through it,
    /// and changes made through it are not saved.
    /// </summary>
    public List<Item> GetAllItems()
    {
        return items;
    }

    public bool IsBackpackFull()
    {
        return HasEnoughSpace();
    }

    /// <summary>
    /// True for an empty list, and otherwise while the entry count is at most size. It counts
    /// entries, so a stack of 50 takes the same room as one item.
    /// </summary>
    private bool HasEnoughSpace()
    {
        if (items == null || items.Count <= 0)
        {
            return true;
        }
        return items.Count <= size;
    }

    private void Update()
    {
    }

    #endregion

    #region Interface
    public void Serialize()
    {
    }

    /// <summary>
    /// Rebuilding entries looks up ItemSystem config properties, so item config must be loaded
    /// before this runs.
    /// </summary>
    public void Deserialize()
    {
        CheckBackpack();
    }
    #endregion

    /// <summary>
    /// Coins are read only alongside a saved Item key. With no saved items, both fall back to the
    /// default string and 88 coins, which InitBackpack and InitCoin write to the save when an
    /// account is set.
    /// </summary>
    private void CheckBackpack()
    {
        if (EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item"))
        {
            string itemStr = EasySaveManager.LoadString(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Item");
            InitBackpack(StringToItem(itemStr));
            InitCoin(EasySaveManager.LoadInt(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Coin"));
        }
        else
        {
            string itemStr = "1_1,2_1,3_1,4_1,5_1,7_1,9_1,12_1";
            InitBackpack(StringToItem(itemStr));
            InitCoin(88);
        }
    }

    ///< 读取玩家已购买的商品
    private List<ItemData> StringToItem(string itemStr)
    {
        // Parses comma-separated id_count pairs: "3_2,6_1,4_1" gives {3,2} and {4,1}, because
        // entries with id 6 are left out. Input with no underscore returns an empty list; a pair
        // that is not two integers joined by an underscore makes parsing throw.
        List<ItemData> data = new List<ItemData>();
        if (string.IsNullOrEmpty(itemStr) || (itemStr.Contains("_") == false))
        {
            return data;
        }
        string[] items = itemStr.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            ItemData itemData = new ItemData();
            string[] idAndCount = items[i].Split('_');
            itemData.itemID = int.Parse(idAndCount[0]);
            itemData.itemCount = int.Parse(idAndCount[1]);
            if (itemData.itemID != 6)
            {
                data.Add(itemData);
            }   
        }
        return data;
    }

    /// <summary>
    /// Reverses StringToItem: each entry becomes id_OverlappingCount and the trailing comma is cut,
    /// so ids 1 (count 2) and 4 (count 1) give "1_2,4_1". An empty list gives an empty string, and
    /// non-stackable duplicates each produce their own pair.
    /// </summary>
    private string ItemToString(List<Item> itemList)
    {
        string itemStr = string.Empty;
        if (itemList == null || itemList.Count <= 0)
        {
            return itemStr;
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            itemStr += itemList[i].Id + "_";
            itemStr += itemList[i].OverlappingCount + ",";
        }
        if (itemStr.Length > 0)
        {
            itemStr = itemStr.Substring(0, itemStr.Length - 1);
        }
        return itemStr;
    }

    #region Data
    #endregion
}

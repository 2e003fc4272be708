/*
 * Runs the shop window, which shows buyable items and coin packs in two grids inside one scroll
 * view and switches between them with two tab buttons. Awake hooks the fixed buttons and hides the
 * panel by setting alpha to zero. Open plays the slide-in, locks tile movement, shows the coin
 * balance and picks the starting tab. Start loads the item and purchase configs, builds the grid
 * entries and restores alpha one frame later. Item picks go to the item system's BuyItem, while
 * coin picks may go through a billing login before StoreManager.PurchaseItem, with canPurchase
 * blocking a second purchase until a result comes back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShopPanel : GameBasePanel
{
    /// <summary>
    /// Slid by MoveAnchorByTop between 150 and -150 in the open and close animations.
    /// </summary>
    public Transform UpRightAnchor;
    
    /// <summary>
    /// Slid the same way as UpRightAnchor, but its shown position is -130 instead of -150.
    /// </summary>
    public Transform UpLeftAnchor;

    /// <summary>
    /// Its alpha is faded from 0 to 0.4 when the panel opens and back to 0 when it closes.
    /// </summary>
    public Transform _mask;

	public Transform _bagButton;

	public Transform _closeButton;

	public ImageButtonComponent _itemButton;

	public ImageButtonComponent _coinButton;

	/// <summary>
	/// Holds both grids; its scroll position is reset whenever the active tab changes.
	/// </summary>
	public UIScrollView _propGroup;

    /// <summary>
    /// Kept at alpha 0 from Awake until the first frame after Start, so the grids are not seen
    /// before their tab state is applied.
    /// </summary>
    public UIPanel _shopPanel;

	public UIGrid _itemParentGrid;

	public UIGrid _coinParentGrid;

	public TextMeshProController _coinLabel;

    public ExceptionTran exceptionTran;

	private List<ItemComponent> _itemList;

	private List<CoinComponent> _coinList;

	/// <summary>
	/// Stays null if the item config was not loaded yet, in which case CreateItem builds nothing.
	/// </summary>
	private List<ItemProperty> _itemData;

	/// <summary>
	/// Stays null if the purchase config was not loaded yet, in which case CreateCoin builds
	/// nothing, including the offer wall entry.
	/// </summary>
	private List<PurchaseProperty> _purchaseData;

	/// <summary>
	/// Open sets this back to Item each time, so the panel reopens on the item tab unless the coin
	/// tab is asked for.
	/// </summary>
	private ShopTypeEnum _shopTypeEnum;

    /// <summary>
    /// Comes from the opening WindowInfo and decides three things: whether the bag button shows,
    /// where CloseHandle returns to, and whether Close resets the game state.
    /// </summary>
    private UIPanelEnum _parentPanel;

    /// <summary>
    /// Comes from the opening WindowInfo and decides whether item purchases carry MenuPanel and
    /// whether the panel closes itself after a coin purchase starts.
    /// </summary>
    private UIPanelEnum _discernPanel;

    /// <summary>
    /// Holds the chosen pack id while a billing login is pending, so BillingLoginResult knows what
    /// to buy.
    /// </summary>
    private string _purchase_id = string.Empty;

    /// <summary>
    /// Cleared when a coin purchase starts and set again by the purchase callback, a failed login
    /// or Close, so a second tap does nothing while a purchase is in flight.
    /// </summary>
    private bool canPurchase = true;
    
	protected override void Awake()
	{
		base.Awake();
        _itemList = new List<ItemComponent>();
        _coinList = new List<CoinComponent>();

        // Falls back to the UIPanel on this same object when none is assigned in the inspector.
        if (_shopPanel == null)
        {
            _shopPanel = GetComponent<UIPanel>();
        }
        _shopPanel.alpha = 0f;
        // When the config toggle is on, the offer wall is loaded here, before CreateCoin adds the
        // entry that opens it.
        if (GameConfigManager.Instance.toggleOfferwall)
        {
            //显示积分墙
            AdvertisementManager.GetInstance().LoadOfferWall();
        }

		UIEventListener.Get(_bagButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_bagButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_itemButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_itemButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_coinButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_coinButton.gameObject).onDrag += OnDragEvent;
	}
	
	/// <summary>
	/// Bag and close presses are gated by canClickOrDrag, which is cleared on the first press so
	/// repeated taps during the transition do nothing. This class never sets the flag back to true.
	/// The tab buttons are not gated because their handlers ignore a press on the tab that is
	/// already active.
	/// </summary>
	protected override void EventButtonGroup(GameObject go)
	{
	    if (go == null)
	    {
	        return;
	    }

		if (_bagButton.gameObject == go)
		{
            if (!canClickOrDrag)
			{
				return;
			}
            
            canClickOrDrag = false;
			BagHandle(go);
		}
		else if (_closeButton.gameObject == go)
		{
            if (!canClickOrDrag)
            {
                return;
            }

            canClickOrDrag = false;
			CloseHandle(go);
		}
		else if (_itemButton.gameObject == go)
		{
			ItemHandle(go);
		}
		else if (_coinButton.gameObject == go)
		{
			CoinHandle(go);
		}
	}

	public override void Open(WindowInfo info)
	{
		base.Open(info);
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        PlayOpenAnimation();
        // Close puts the state back to None only when the parent was MenuPanel or ShopPanel.
        TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
		_coinLabel.text = GameManager.Instance().ItemSystem.GetAllCoin().ToString();

        _parentPanel = info.parentPanel;
        _discernPanel = info.discernPanel;

        // The bag button is hidden when the shop was opened from the menu, the failure-reason
        // panel or the lose-tips panel.
        if (_parentPanel == UIPanelEnum.MenuPanel || _parentPanel == UIPanelEnum.FailureReasonPanel || _parentPanel == UIPanelEnum.LoseTipsPanel)
        {
            WidgetEnable(_bagButton.transform, false);
        }
        else
        {
            WidgetEnable(_bagButton.transform, true);
        }

        // The tab is reset to Item first, so that CoinHandle's early return does not skip the
        // switch when the coin tab is requested. Passing this.gameObject to CoinHandle suppresses
        // the button sound.
        _shopTypeEnum = ShopTypeEnum.Item;
		SelectItemButton(true);

		if (info.shopTypeEnum == ShopTypeEnum.Coin)
		{
			CoinHandle(this.gameObject);
		}
	}

	protected override void Start()
	{
		base.Start();
		if (GameManager.Instance().ItemSystem.HasGetItemConfig())
		{
			_itemData = GameManager.Instance().ItemSystem.GetItemPropertyList();
		}

		if (GameManager.Instance().ItemSystem.HasGetPurchaseConfig())
		{
			_purchaseData = GameManager.Instance().ItemSystem.GetPurchasePropertyList();
		}
        
		// Both grids are turned on so their entries can be built and repositioned. The callback
		// one frame later hides the grid that does not belong to the current tab.
		_itemParentGrid.gameObject.SetActive(true);
		_coinParentGrid.gameObject.SetActive(true);

        ScheduledTaskManager.main.WaitForFrame(0).Then(() =>
        {
            if (_shopTypeEnum == ShopTypeEnum.Item)
            {
				SelectItemButton(true);
            }
            else if (_shopTypeEnum == ShopTypeEnum.Coin)
            {
				SelectItemButton(false);
            }
            
            _shopPanel.alpha = 1f;
        });

		CreateItem();
		CreateCoin();

        // The scroll view is reset 0.2 s later, after the grids have been laid out.
        ScheduledTaskManager.main.WaitFor(0.2f).Then(() =>
        {
            _propGroup.ResetPosition();
        });
	}

    private void ItemHandle(GameObject go)
    {
		if (_shopTypeEnum == ShopTypeEnum.Item)
		{
            return;
		}

        // This runs only on a real tab change, so a press on the active tab is silent and keeps
        // its scroll position.
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        _shopTypeEnum = ShopTypeEnum.Item;
		SelectItemButton(true);
		_propGroup.ResetPosition();
    }

	private void CoinHandle(GameObject go)
	{
		if (_shopTypeEnum == ShopTypeEnum.Coin)
		{
			return;
		}

	    // Open calls this with the panel's own object, so the click sound plays only for real
	    // button presses.
	    if (go != this.gameObject)
	    {
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
	    }
        
		_shopTypeEnum = ShopTypeEnum.Coin;
		SelectItemButton(false);
		_propGroup.ResetPosition();
	}

	private void BagHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
	    // Both grids are reparented under the scroll view before the shop hides, and then the
	    // backpack opens with ShopPanel as its parent.
	    _coinParentGrid.transform.parent = _propGroup.transform;
	    _itemParentGrid.transform.parent = _propGroup.transform;
		PanelController.HidePanel(UIPanelEnum.ShopPanel);

		WindowInfo info = new WindowInfo();
        info.parentPanel = UIPanelEnum.ShopPanel;
        PanelController.DisplayPanel(UIPanelEnum.BackpackPanel, info);
	}

    /// <summary>
    /// The clicked entry's item id is looked up to get its item type, which is passed with the tab
    /// and parent to BuyItem. discernPanel is copied only when it is MenuPanel; otherwise it keeps
    /// WindowInfo's default.
    /// </summary>
    private void ChooseItemHandle(GameObject go)
    {
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        ItemComponent item = go.GetComponent<ItemComponent>();
		int itemId = item.itemData.id;
        WindowInfo info = new WindowInfo();

        if (_discernPanel == UIPanelEnum.MenuPanel)
        {
            info.discernPanel = UIPanelEnum.MenuPanel;
        }

        info.parentPanel = UIPanelEnum.ShopPanel;
		info.shopTypeEnum = ShopTypeEnum.Item;
        info.itemType = GameManager.Instance().ItemSystem.GetItemTypeByID(itemId);
		GameManager.Instance().ItemSystem.BuyItem(info);
    }

    private void BillingLoginResult(bool res)
    {
        // Unsubscribes first, so that a later login triggered elsewhere does not start this
        // purchase again.
        BillingManager.Instance.LoginResult -= BillingLoginResult;
        if (res)
        {
            StoreManager.GetInstance().PurchaseItem(_purchase_id, (PurchaseResultData result) =>
                {
                    switch (result.result)
                    {
                        // On success, the config for the returned id provides p_id for the
                        // recharge request. The first-pay request is sent once, while firstPaied
                        // is still false, and analytics is skipped in developing mode. Every other
                        // result only releases canPurchase.
                        case PurchaseResultEnum.PURCHASED:
                            Debug.Log("~~~PURCHASED~~~ ");
                            PurchaseProperty purchaseProperty = GameManager.Instance().ItemSystem.GetPurchasePropertyById(result.id);
                            Dictionary<string, string> param = new Dictionary<string, string>();
                            param.Add("shop_id", purchaseProperty.p_id);
                            ConnectionManager.Instance.SentRechargeRequest(param, result.id);
                            if (!ConnectionManager.Instance.firstPaied)
                            {
                                ConnectionManager.Instance.firstPaied = true;
                                Dictionary<string, string> fparam = new Dictionary<string, string>();
                                fparam.Add("firstpay", "1");
                                ConnectionManager.Instance.SentFirstPayRequest(fparam);
                            }
                            if (!GameManager.Instance().developing)
                            {
                                StatisticsManager.Instance.LogBoosterPurchasedByMoney(purchaseProperty.name, purchaseProperty.price);
                            }
                            break;
                        case PurchaseResultEnum.DEFERRED:
                            break;
                        case PurchaseResultEnum.FAILED:
                            break;
                        case PurchaseResultEnum.CANCELLED:
                            break;
                        default:
                            break;
                    }
                    canPurchase = true;
                });
        }
        else
        {
            // A failed login shows the network exception and releases canPurchase right away,
            // since no purchase callback will come.
            PlayException(exceptionTran, ExceptionEnum.NeedNetwork);
            canPurchase = true;
        }
    }

    private void ChooseCoinHandle(GameObject go)
    {
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        CoinComponent item = go.GetComponent<CoinComponent>();
        string purchaseId = string.Empty;
        purchaseId = item.purchaseData.id;
        
        // When paying is turned off, any coin tap opens the customer service panel instead.
        if (GameConfigManager.Instance.canPay)
        {
            // An empty id or a purchase already in progress makes the tap do nothing.
            if (purchaseId != string.Empty && canPurchase)
            {
                _purchase_id = purchaseId;
                canPurchase = false;
                // On the login path the method returns here. The purchase then starts from
                // BillingLoginResult, and the auto-close below does not run.
                if (BillingManager.Instance.MustLogin())
                {
                    BillingManager.Instance.LoginResult += BillingLoginResult;
                    BillingManager.Instance.Login(false);
                    return;
                }
                else
                {

                    // For this channel, canPurchase is also released after 5 s, whether or not the
                    // purchase callback has arrived.
                    if (BillingManager.Instance.channelEnum == BillingChannelEnum.UcStore)
                    {
                        ScheduledTaskManager.main.WaitFor(5f).Then(() =>
                        {
                            canPurchase = true;
                        });
                    }
                    
                    StoreManager.GetInstance().PurchaseItem(purchaseId, (PurchaseResultData result) =>
                        {
                            switch (result.result)
                            {
                                // Same success handling as in BillingLoginResult: a recharge
                                // request with the config's p_id, a one-time first-pay request and
                                // analytics outside developing mode.
                                case PurchaseResultEnum.PURCHASED:
                                    Debug.Log("~~~PURCHASED~~~ ");
                                    PurchaseProperty purchaseProperty = GameManager.Instance().ItemSystem.GetPurchasePropertyById(result.id);
                                    Dictionary<string, string> param = new Dictionary<string, string>();
                                    param.Add("shop_id", purchaseProperty.p_id);
                                    ConnectionManager.Instance.SentRechargeRequest(param, result.id);
                                    if (!ConnectionManager.Instance.firstPaied)
                                    {
                                        ConnectionManager.Instance.firstPaied = true;
                                        Dictionary<string, string> fparam = new Dictionary<string, string>();
                                        fparam.Add("firstpay", "1");
                                        ConnectionManager.Instance.SentFirstPayRequest(fparam);
                                    }
                                    if (!GameManager.Instance().developing)
                                    {
                                        StatisticsManager.Instance.LogBoosterPurchasedByMoney(purchaseProperty.name, purchaseProperty.price);
                                    }
                                    break;
                                case PurchaseResultEnum.DEFERRED:
                                    break;
                                case PurchaseResultEnum.FAILED:
                                    break;
                                case PurchaseResultEnum.CANCELLED:
                                    break;
                                default:
                                    break;
                            }
                            canPurchase = true;
                        });
                }

                // When the shop was opened from the menu or the failure-reason panel, it closes
                // right after the purchase starts, without waiting for the result.
                if (_discernPanel == UIPanelEnum.MenuPanel || _discernPanel == UIPanelEnum.FailureReasonPanel)
                {
                    OnCloseShopPanel();
                }
            }
        }
        else
        {
            PanelController.DisplayPanel(UIPanelEnum.CustomerServicePanel);
        }
    }

    /// <summary>
    /// Opens the offer wall. This handler is hooked only to the extra entry that CreateCoin adds
    /// when the offer wall toggle is on.
    /// </summary>
    private void OfferWallHandle(GameObject go)
    {
        //Tapjoy
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        AdvertisementManager.GetInstance().ShowOfferWall();
    }

    private void CloseHandle(GameObject go)
    {
        // inClosingShop stays true for the 0.4 s that the close animation's longest part takes,
        // and is cleared just after the panel hides.
        TileGameManager.Instance.inClosingShop = true;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PlayCloseAnimation();

        ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.ShopPanel);

            TileGameManager.Instance.inClosingShop = false;

            // The map opens again only when the shop was not opened from the menu, failure-reason,
            // lose-tips or add-life-forever panel; those callers get control back on their own.
            if (_parentPanel != UIPanelEnum.MenuPanel && 
			    _parentPanel != UIPanelEnum.FailureReasonPanel && 
			    _parentPanel != UIPanelEnum.LoseTipsPanel &&
                _parentPanel != UIPanelEnum.AddLifeForeverPanel)
            {
                WindowInfo info = new WindowInfo();
                info.parentPanel = UIPanelEnum.ShopPanel;
                PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
            }
        });
    }
    
	/// <summary>
	/// 创建道具列表
	/// </summary>
    private void CreateItem()
	{
		// Does nothing when there is no config or it is empty. Otherwise it builds one entry per
		// config entry, named by index, so three items give ItemComponent0 to ItemComponent2, and
		// then lays out the grid once.
		if (_itemData == null || _itemData.Count <= 0)
		{
			return;
		}

		Transform template = GameObjectUtil.LoadGameObject("Component/ItemComponent");

		for (int i = 0; i < _itemData.Count; i++)
		{
			ItemComponent item = GameObjectUtil.InstantiateObject(template).GetComponent<ItemComponent>();
			item.transform.parent = _itemParentGrid.transform;
			item.transform.localScale = Vector3.one;
			item.name = "ItemComponent" + i;

			item.SetLevelInfo(_itemData[i]);
			_itemList.Add(item);
            UIEventListener.Get(item.gameObject).onClick += ChooseItemHandle;
		}
	    _itemParentGrid.Reposition();
	}

	/// <summary>
	/// 创建金币列表
	/// </summary>
	private void CreateCoin()
	{
		if (_purchaseData == null || _purchaseData.Count <= 0 )
		{
			return;
		}

		Transform template = GameObjectUtil.LoadGameObject("Component/CoinComponent");

        // The offer wall entry is always named CoinComponent0 and is not added to _coinList.
        if (GameConfigManager.Instance.toggleOfferwall)
        {
            //Tapjoy
            Transform tapJoyTemplate = GameObjectUtil.LoadGameObject("Component/TapJoyComponent");
            CoinComponent tapTmp = GameObjectUtil.InstantiateObject(tapJoyTemplate).GetComponent<CoinComponent>();
            tapTmp.transform.parent = _coinParentGrid.transform;
            tapTmp.transform.localScale = Vector3.one;
            tapTmp.name = "CoinComponent0";
            UIEventListener.Get(tapTmp.gameObject).onClick += OfferWallHandle;
        }
        
		// Only entries of type "shop" get a pack, and each pack is named with its config index
		// plus one. For example, with config entries 0 and 2 of type "shop" and entry 1 of another
		// type, the packs are CoinComponent1 and CoinComponent3.
		for (int i = 0; i < _purchaseData.Count; i++)
		{
            if (_purchaseData[i].type == "shop")
            {
                CoinComponent coin = GameObjectUtil.InstantiateObject(template).GetComponent<CoinComponent>();
                coin.transform.parent = _coinParentGrid.transform;
                coin.transform.localScale = Vector3.one;
                coin.name = "CoinComponent" + (i + 1);

                coin.SetCoinInfo(_purchaseData[i]);
                _coinList.Add(coin);
                UIEventListener.Get(coin.gameObject).onClick += ChooseCoinHandle;
            }
		}

		_coinParentGrid.Reposition();
	}

	/// <summary>
	/// Shows only the grid of the chosen tab. Each button's SelectButton is set to the opposite of
	/// whether its own tab is active: isItem true gives the item button false and the coin button
	/// true.
	/// </summary>
	private void SelectItemButton(bool isItem)
	{
		_itemButton.SelectButton = !isItem;
		_coinButton.SelectButton = isItem;
		_itemParentGrid.gameObject.SetActive(isItem);
		_coinParentGrid.gameObject.SetActive(!isItem);
	}

    private void OnBuySuccessInShop(object _obj)
    {
        ItemType itemType = (ItemType)_obj;
        Debug.Log(itemType);
    }

    /// <summary>
    /// Plays the same close animation and hides after the same 0.4 s as CloseHandle. Unlike
    /// CloseHandle, it does not set inClosingShop or reopen the map.
    /// </summary>
    private void OnCloseShopPanel()
    {
		PlayCloseAnimation();
        ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.ShopPanel);
        });
    }

	private void OnUpdateCoinLabel()
	{
		// Reads the total from the item system again rather than adjusting the shown value.
		_coinLabel.text = GameManager.Instance().ItemSystem.GetAllCoin().ToString();
	}

    public override void Close()
    {
        // Removing the login handler means a login that finishes after closing does not start a
        // purchase. canPurchase is released so the next opening starts unblocked.
        BillingManager.Instance.LoginResult -= BillingLoginResult;
        canPurchase = true;
        if (_parentPanel == UIPanelEnum.MenuPanel || _parentPanel == UIPanelEnum.ShopPanel)
        {
            TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
        }
        base.Close();
    }

    /// <summary>
    /// Slides the panel in from 1050 to 0 and both top anchors down from 150 over 0.7 s, while the
    /// mask fades in to 0.4 over 0.4 s.
    /// </summary>
    private void PlayOpenAnimation()
    {
        CurveInfo curveInfo;
        
        curveInfo = new CurveInfo();
        curveInfo.tranObj = _transform;
        curveInfo.curveObj = CurveLibrary.Instance.curve06;
        curveInfo.timeObj = 0.7f;
        curveInfo.fromValue = 1050f;
        curveInfo.toValue = 0f;
        MoveVerticalTran(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = UpRightAnchor;
        curveInfo.curveObj = CurveLibrary.Instance.curve06;
        curveInfo.timeObj = 0.7f;
        curveInfo.fromValue = 150f;
        curveInfo.toValue = -150f;
        MoveAnchorByTop(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = UpLeftAnchor;
        curveInfo.curveObj = CurveLibrary.Instance.curve06;
        curveInfo.timeObj = 0.7f;
        curveInfo.fromValue = 150f;
        curveInfo.toValue = -130f;
        MoveAnchorByTop(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = _mask;
        curveInfo.timeObj = 0.4f;
        curveInfo.fromValue = 0;
        curveInfo.toValue = 0.4f;
        PlayAlphaByCurve(curveInfo);
    }

    /// <summary>
    /// Runs the open animation in reverse at a faster pace: 0.4 s for the panel, 0.3 s for the
    /// anchors and 0.2 s for the mask. The 0.4 s matches the delay that CloseHandle and
    /// OnCloseShopPanel wait before hiding the panel.
    /// </summary>
    private void PlayCloseAnimation()
    {
        CurveInfo curveInfo;

        curveInfo = new CurveInfo();
        curveInfo.tranObj = _transform;
        curveInfo.curveObj = CurveLibrary.Instance.curve07;
        curveInfo.timeObj = 0.4f;
        curveInfo.fromValue = 0;
        curveInfo.toValue = 1050f;
        MoveVerticalTran(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = UpRightAnchor;
        curveInfo.curveObj = CurveLibrary.Instance.curve07;
        curveInfo.timeObj = 0.3f;
        curveInfo.fromValue = -150f;
        curveInfo.toValue = 150f;
        MoveAnchorByTop(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = UpLeftAnchor;
        curveInfo.curveObj = CurveLibrary.Instance.curve07;
        curveInfo.timeObj = 0.3f;
        curveInfo.fromValue = -130f;
        curveInfo.toValue = 150f;
        MoveAnchorByTop(curveInfo);

        curveInfo = new CurveInfo();
        curveInfo.tranObj = _mask;
        curveInfo.timeObj = 0.2f;
        curveInfo.fromValue = 0.4f;
        curveInfo.toValue = 0;
        PlayAlphaByCurve(curveInfo);
    }
}

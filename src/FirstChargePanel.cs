/*
 * Shows a one-time purchase offer. On start it picks the purchase entry whose type is
 * "firstChargelevel", writes its price into a label, and fills a grid with four reward tiles.
 * Tapping buy does one of three things: opens a customer service panel when payment is off, starts
 * a billing login whose callback then buys, or buys at once. A store result of PURCHASED for a
 * product whose p_id is "30" grants coins and items locally, reports them to the server and opens
 * a success panel. The canPurchase flag blocks overlapping purchases. Closing slides the panel
 * out, hides it and shows the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FirstChargePanel : GameBasePanel
{
    public Transform UpRightAnchor;
    public Transform _mask;
    public Transform _closeButton;
    public Transform firstChargeButton;
    public UIGrid _parentGrid;
    public TextMeshProController _purchasePrice;
    public ExceptionTran exceptionTran;

    /// <summary>
    /// Set only when the item system reports that purchase config is loaded; otherwise it stays
    /// null and Start skips the lookup.
    /// </summary>
    private List<PurchaseProperty> _purchaseDataList;
    /// <summary>
    /// The matching "firstChargelevel" entry. The loop does not break, so if several entries match,
    /// the last one is kept. Its id and name are read on each buy tap and after a successful
    /// purchase.
    /// </summary>
    private PurchaseProperty _purchaseData;

    /// <summary>
    /// Filled by CreateGiftItemCom; holds four tiles after Start.
    /// </summary>
    private List<GiftItemComponent> _giftItemComList;
    /// <summary>
    /// Set false when a purchase starts. It goes back to true after every store callback result, on
    /// a failed billing login and in Close.
    /// </summary>
    private bool canPurchase = true;
    protected override void Awake()
    {
        base.Awake();

        _giftItemComList = new List<GiftItemComponent>();

        // Both buttons feed the base click and drag handlers, which end in EventButtonGroup.
        UIEventListener.Get(_closeButton.gameObject).onClick += this.OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += this.OnDragEvent;

        UIEventListener.Get(firstChargeButton.gameObject).onClick += this.OnClickEvent;
        UIEventListener.Get(firstChargeButton.gameObject).onDrag += this.OnDragEvent;

    }
    /// <summary>
    /// Only the close button is gated by canClickOrDrag, so a second tap during the close animation
    /// is ignored. Repeat taps on the buy button are held off by canPurchase instead.
    /// </summary>
    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (_closeButton.gameObject == go)
        {
            if (!canClickOrDrag)
            {
                return;
            }
            canClickOrDrag = false;
            CloseHandle(go);
        }
        else if (firstChargeButton.gameObject == go)
        {
            FirstChargeHandle(go);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

        PlayOpenAnimation();
    }

    protected override void Start()
    {
        base.Start();

        if (GameManager.Instance().ItemSystem.HasGetPurchaseConfig())
        {
            _purchaseDataList = GameManager.Instance().ItemSystem.GetPurchasePropertyList();
        }
        if (_purchaseDataList != null && _purchaseDataList.Count > 0)
        {
            for (int i = 0; i < _purchaseDataList.Count; i++)
            {
                if (_purchaseDataList[i].type == "firstChargelevel")
                {
                    _purchaseData = _purchaseDataList[i];
                    SetPurchaseInfo(_purchaseData);
                }
            }
        }

        // Reward tiles are built whether or not a matching purchase entry was found.
        CreateGiftItemCom();
    }

    /// <summary>
    /// Subscribed in FirstChargeHandle only when billing requires a login. It unsubscribes itself
    /// first, so a later login event cannot start another purchase. On success it runs the same
    /// store purchase handling as FirstChargeHandle. On failure it shows a network-needed notice
    /// and re-enables purchasing.
    /// </summary>
    private void BillingLoginResult(bool res) 
    {
        BillingManager.Instance.LoginResult -= BillingLoginResult;
        if (res)
        {
            string purchaseId = string.Empty;
            purchaseId = _purchaseData.id;
            StoreManager.GetInstance().PurchaseItem(purchaseId, result =>
            {
                switch (result.result)
                {
                    case PurchaseResultEnum.PURCHASED:
                        Debug.Log("~~~PURCHASED~~~ ");
                        // The product is looked up by the id the store returns, not by
                        // _purchaseData, so the reward branch depends on what the store reports.
                        string p_id = GameManager.Instance().ItemSystem.GetPurchasePropertyById(result.id).p_id;
                        if (p_id == "30")
                        {
                            // Coins are added locally and then sent to the server in their own
                            // request, while the three items are added with the not-sent-to-server
                            // call.
                            GameManager.Instance().ItemSystem.AddCoin(60);
                            GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.EnergyBallFiveDestroyer, 3);
                            GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.Hammer, 3);
                            GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.FiveMoreSteps, 3);

                            Dictionary<string, string> addCoinDict = new Dictionary<string, string>();
                            addCoinDict.Add("coin", "60");
                            ConnectionManager.Instance.SentAddCoinsRequest(addCoinDict);

                            // Marks the first purchase locally, then reports it with a "firstpay"
                            // = "1" request.
                            ConnectionManager.Instance.firstPaied = true;

                            Dictionary<string, string> firstPayDict = new Dictionary<string, string>();
                            firstPayDict.Add("firstpay", "1");
                            ConnectionManager.Instance.SentFirstPayRequest(firstPayDict);

                            // The success panel records this panel as its parent and gets
                            // ShopTypeEnum.Both.
                            WindowInfo buySuccessInfo = new WindowInfo() { parentPanel = UIPanelEnum.FirstChargePanel, shopTypeEnum = ShopTypeEnum.Both };
                            PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel, buySuccessInfo);

                            // Statistics are logged only outside developing mode, using the
                            // configured entry's name and price.
                            if (!GameManager.Instance().developing)
                            {
                                StatisticsManager.Instance.LogBoosterPurchasedByMoney(_purchaseData.name, _purchaseData.price);
                            }
                        }
                        break;
                    // Deferred, failed and cancelled results grant nothing and drop through to the
                    // reset below.
                    case PurchaseResultEnum.DEFERRED:
                    case PurchaseResultEnum.FAILED:
                    case PurchaseResultEnum.CANCELLED:
                        break;
                }
                // Runs after every result type, so the player can try again.
                canPurchase = true;
            });
        }
        else 
        {
            PlayException(exceptionTran, ExceptionEnum.NeedNetwork);
            canPurchase = true;
        }
    }
    /// <summary>
    /// Reads _purchaseData.id before any checks, then requires payment to be enabled, a non-empty
    /// id and no purchase already running.
    /// </summary>
    private void FirstChargeHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        string purchaseId = string.Empty;
        purchaseId = _purchaseData.id;
        
        // With payment disabled it opens the customer service panel and leaves canPurchase
        // unchanged.
        if(GameConfigManager.Instance.canPay)
        {
            if (purchaseId != string.Empty && canPurchase)
            {
                canPurchase = false;

                // When billing needs a login, the purchase moves to BillingLoginResult.
                // canPurchase stays false until that callback runs or the panel closes.
                if (BillingManager.Instance.MustLogin())
                {
                    BillingManager.Instance.LoginResult += BillingLoginResult;
                    BillingManager.Instance.Login(false);
                    
                    return;
                }

                // The result handling here is the same as in BillingLoginResult, so a change to
                // rewards or reporting must be made in both places.
                StoreManager.GetInstance().PurchaseItem(purchaseId, result =>
                {
                    switch (result.result)
                    {
                        case PurchaseResultEnum.PURCHASED:
                            Debug.Log("~~~PURCHASED~~~ ");
                            string p_id = GameManager.Instance().ItemSystem.GetPurchasePropertyById(result.id).p_id;
                            if (p_id == "30")
                            {
                                GameManager.Instance().ItemSystem.AddCoin(60);
                                GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.EnergyBallFiveDestroyer, 3);
                                GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.Hammer, 3);
                                GameManager.Instance().ItemSystem.AddItemNotSentServer(ItemType.FiveMoreSteps, 3);

                                Dictionary<string, string> addCoinDict = new Dictionary<string, string>();
                                addCoinDict.Add("coin", "60");
                                ConnectionManager.Instance.SentAddCoinsRequest(addCoinDict);

                                ConnectionManager.Instance.firstPaied = true;

                                Dictionary<string, string> firstPayDict = new Dictionary<string, string>();
                                firstPayDict.Add("firstpay", "1");
                                ConnectionManager.Instance.SentFirstPayRequest(firstPayDict);

                                WindowInfo buySuccessInfo = new WindowInfo() { parentPanel = UIPanelEnum.FirstChargePanel, shopTypeEnum = ShopTypeEnum.Both };
                                PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel, buySuccessInfo);

                                if (!GameManager.Instance().developing)
                                {
                                    StatisticsManager.Instance.LogBoosterPurchasedByMoney(_purchaseData.name, _purchaseData.price);
                                }
                            }
                            break;
                        case PurchaseResultEnum.DEFERRED:
                        case PurchaseResultEnum.FAILED:
                        case PurchaseResultEnum.CANCELLED:
                             break;
                    }
                    canPurchase = true;
                });
            }
        }
        else
        {
            PanelController.DisplayPanel(UIPanelEnum.CustomerServicePanel);
        }
    }

    /// <summary>
    /// The 0.4 s wait matches the longest close tween (the panel slide). After it, the panel is
    /// hidden and the map is shown with this panel as its parent.
    /// </summary>
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        
        PlayCloseAnimation();
        ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.FirstChargePanel);

            WindowInfo windowInfo = new WindowInfo();
            windowInfo.parentPanel = UIPanelEnum.FirstChargePanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, windowInfo);
        });
    }

    /// <summary>
    /// Adds ".00" only when the price text has no dot. For example, 6 becomes "6.00", 0.99 stays
    /// "0.99", and 6.5 stays "6.5".
    /// </summary>
    private void SetPurchaseInfo(PurchaseProperty _pro)
    {
        string purchasePrice = _pro.price.ToString();
        if (!purchasePrice.Contains("."))
        {
            purchasePrice = purchasePrice + ".00";
        }

        string logoStr = string.Empty;

        // The BabiesFunAppleStore2 config prefixes "$ ". Every other config, including the three
        // listed, goes through the localized ItemByCash format. Either result is then wrapped by
        // priceFormat.
        switch (GameConfigManager.Instance.currentConfigName)
        {
            case GameConfigEnum.STAndroid:
            case GameConfigEnum.DalbeZoAndroid: 
            case GameConfigEnum.STTest:
                purchasePrice = Language.Get<string>("ShopPanel.Label.ItemByCash", purchasePrice);
                break;
            case GameConfigEnum.BabiesFunAppleStore2:
                logoStr = "$ ";
                purchasePrice = logoStr + purchasePrice;
                break;
            default:
                purchasePrice = Language.Get<string>("ShopPanel.Label.ItemByCash", purchasePrice);
                break;
        }

        _purchasePrice.text = Language.Get<string>("ShopPanel.Label.priceFormat", purchasePrice);
    }

    /// <summary>
    /// Loads the prefab once and instantiates four tiles under the grid. Tile 0 shows coins with a
    /// count of 60; tiles 1 to 3 show the item stacks. These numbers are display only, and the
    /// grant in the purchase handler is set separately.
    /// </summary>
    private void CreateGiftItemCom()
    {
        Transform _cachedObj = GameObjectUtil.LoadGameObject("Component/GiftItemComponent");

        GiftItemComponent _comCoin = GameObjectUtil.InstantiateObject(_cachedObj).GetComponent<GiftItemComponent>();
        _comCoin.transform.parent = _parentGrid.transform;
        _comCoin.transform.localScale = Vector3.one;
        _comCoin.name = "GiftItemComponent" + 0;
        _comCoin.UpdateItem(ConfigContext.Instance.GetTexture2D("Icon/Coin/coins"), 60);
        _giftItemComList.Add(_comCoin);

        //大炸球*3、锤子*3、加5步*3
        List<ChargeItemData> _giftData = new List<ChargeItemData>();
        ChargeItemData _data1 = new ChargeItemData();
        _data1.type = ItemType.EnergyBallFiveDestroyer;
        _data1.count = 3;

        ChargeItemData _data2 = new ChargeItemData();
        _data2.type = ItemType.Hammer;
        _data2.count = 3;

        ChargeItemData _data3 = new ChargeItemData();
        _data3.type = ItemType.FiveMoreSteps;
        _data3.count = 3;

        _giftData.Add(_data1);
        _giftData.Add(_data2);
        _giftData.Add(_data3);

        for (int i = 0; i < _giftData.Count; i++)
        {
            GiftItemComponent _com = GameObjectUtil.InstantiateObject(_cachedObj).GetComponent<GiftItemComponent>();
            _com.transform.parent = _parentGrid.transform;
            _com.transform.localScale = Vector3.one;
            _com.name = "GiftItemComponent" + (i + 1);

            // Each item tile takes its icon texture from the item property for its type.
            ItemProperty _itemProp = GameManager.Instance().ItemSystem.GetItemPropertyByType(_giftData[i].type);
            _com.UpdateItem(ConfigContext.Instance.GetTexture2D(_itemProp.texture), _giftData[i].count);
            _giftItemComList.Add(_com);
        }

        // The grid is repositioned after a 0.1 s delay rather than right after the tiles are
        // parented.
        ScheduledTaskManager.main.WaitFor(0.1f).Then(() =>
        {
            _parentGrid.Reposition();
        });
    }

    /// <summary>
    /// Unsubscribing here stops a pending billing login from starting a purchase after the panel
    /// has closed. canPurchase is reset so the next open starts unblocked.
    /// </summary>
    public override void Close()
    {
        BillingManager.Instance.LoginResult -= BillingLoginResult;
        canPurchase = true;
        base.Close();
    }
    /// <summary>
    /// The panel slides vertically from 1050 to 0 over 0.7 s. The top-right anchor moves from 150
    /// to -150. The mask alpha goes from 0 to 0.4 over 0.4 s. The inner braces only scope each
    /// curveInfo.
    /// </summary>
    private void PlayOpenAnimation()
    {
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = _transform;
            curveInfo.curveObj = CurveLibrary.Instance.curve06;
            curveInfo.timeObj = 0.7f;
            curveInfo.fromValue = 1050;
            curveInfo.toValue = 0;
            this.MoveVerticalTran(curveInfo);
        }
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = UpRightAnchor;
            curveInfo.curveObj = CurveLibrary.Instance.curve06;
            curveInfo.timeObj = 0.7f;
            curveInfo.fromValue = 150;
            curveInfo.toValue = -150;
            this.MoveAnchorByTop(curveInfo);
        }
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = _mask;
            curveInfo.timeObj = 0.4f;
            curveInfo.fromValue = 0;
            curveInfo.toValue = 0.4f;
                
            this.PlayAlphaByCurve(curveInfo);
        }
    }

    /// <summary>
    /// Reverses the opening motion with curve07 in 0.4 s, 0.3 s and 0.2 s, so all three finish
    /// within the 0.4 s wait in CloseHandle.
    /// </summary>
    private void PlayCloseAnimation()
    {
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = _transform;
            curveInfo.curveObj = CurveLibrary.Instance.curve07;
            curveInfo.timeObj = 0.4f;
            curveInfo.fromValue = 0;
            curveInfo.toValue = 1050;
            this.MoveVerticalTran(curveInfo);
        }
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = UpRightAnchor;
            curveInfo.curveObj = CurveLibrary.Instance.curve07;
            curveInfo.timeObj = 0.3f;
            curveInfo.fromValue = -150;
            curveInfo.toValue = 150;
            this.MoveAnchorByTop(curveInfo);
        }
        {
            CurveInfo curveInfo = new CurveInfo();
            curveInfo.tranObj = _mask;
            curveInfo.timeObj = 0.2f;
            curveInfo.fromValue = 0.4f;
            curveInfo.toValue = 0;
            this.PlayAlphaByCurve(curveInfo);
        }
    }
}

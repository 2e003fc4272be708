/*
 * Confirms a purchase and shows what was bought. Open keeps the WindowInfo and picks one of three
 * layouts by shop type: a single item icon with its quantity, a coin amount label, or a grid of
 * gift entries that is rebuilt on each open. Closing hides the panel. Only when none of a fixed
 * set of other panels is open does it show the map again, for a map or first-charge origin stored
 * by Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuySuccessPanel : GameBasePanel
{
    public Transform _closeButton;
    public UITexture _itemTexture;
    public TextMeshProController _descriptionLabel;
    public TextMeshProController _coinLabel;
    public TextMeshProController _itemQuantityLabel;  //this only use for item
    public UIGrid _parentGrid;

    /// <summary>
    /// Kept from Open; CloseHandle reads its parentPanel to decide where to return.
    /// </summary>
    private WindowInfo _windowInfo;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if(go == null)
            return;

        if(_closeButton.gameObject == go)
        {
            if(!canClickOrDrag)
                return;

            canClickOrDrag = false;
            CloseHandle(go);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

        _windowInfo = info;
		
		// The description text is the same for every shop type.
		_descriptionLabel.text = Language.Get("BuySuccessPanel.Label.BuySuccess");
        if(info.shopTypeEnum == ShopTypeEnum.Item)
        {
            // Item layout: the grid is hidden and the coin label closed, so only the texture and
            // the quantity show.
            if(_parentGrid.gameObject.activeSelf)
                _parentGrid.gameObject.SetActive(false);

            _coinLabel.IsOpen = false;

            ItemProperty property = GameManager.Instance().ItemSystem.GetItemPropertyByType(info.itemType);

            _itemTexture.enabled = true;
            _itemTexture.mainTexture = ConfigContext.Instance.GetTexture2D(property.texture);
            _itemQuantityLabel.IsOpen = true;
            // The quantity shows as "x" plus conbinQuantity only when it is above 1, e.g. 3 gives
            // "x3"; 1 or less leaves the label empty.
            if(property.conbinQuantity > 1)
            {
                _itemQuantityLabel.text = "x" + property.conbinQuantity;
            }
            else
            {
                _itemQuantityLabel.text = string.Empty;
            }
        }
        else if(info.shopTypeEnum == ShopTypeEnum.Coin)
        {
            if(_parentGrid.gameObject.activeSelf)
                _parentGrid.gameObject.SetActive(false);

            // Coin layout shows only the coin label, filled with info.addCoin.
            _itemTexture.enabled = false;
            _itemQuantityLabel.IsOpen = false;
            _coinLabel.IsOpen = true;

            _coinLabel.text = Language.Get("BuySuccessPanel.Label.BuyCoinSuccess", info.addCoin);
        }
        else if(info.shopTypeEnum == ShopTypeEnum.Both)
        {
            // Both layout turns the grid on and hides the single-item and coin widgets.
            if(!_parentGrid.gameObject.activeSelf)
                _parentGrid.gameObject.SetActive(true);
                
            _itemTexture.enabled = false;
            _itemQuantityLabel.IsOpen = false;
            _coinLabel.IsOpen = false;

            // Gift items from an earlier open of this type are removed before the new ones are added.
            for(int i = _parentGrid.transform.childCount - 1; i >= 0; i--)
            {
                // The loop runs from the last child down because detaching a child shifts the
                // indices of those after it; children without a GiftItemComponent stay.
                Transform child = _parentGrid.transform.GetChild(i);
                if(child.GetComponent<GiftItemComponent>() == null)
                    continue;
                // Detaching first takes the child out of the grid at once, since Unity destroys
                // the object only at the end of the frame, so the new entries and Reposition do
                // not count it.
                child.parent = null;
                Object.Destroy(child.gameObject);
            }
            CreateGiftItemCom();
        }
    }

    void CreateGiftItemCom()
    {
        // One prefab is loaded and instantiated four times: one coin entry and three item entries,
        // named GiftItemComponent0 through GiftItemComponent3.
        Transform prefab = GameObjectUtil.LoadGameObject("Component/GiftItemComponent");

        GiftItemComponent item0Scr = GameObjectUtil.InstantiateObject(prefab).GetComponent<GiftItemComponent>();
        item0Scr.transform.parent = _parentGrid.transform;
        item0Scr.transform.localScale = Vector3.one;
        item0Scr.name = "GiftItemComponent" + 0;
        // The coin entry uses the fixed coins icon and a count of 60.
        item0Scr.UpdateItem(ConfigContext.Instance.GetTexture2D("Icon/Coin/coins"), 60);

        // The gift contents are fixed here at 3 each of three item types, with icons taken from
        // each type's texture path in ItemSystem.
        List<ChargeItemData> listItemData = new List<ChargeItemData>();
        ChargeItemData data1 = new ChargeItemData();
        data1.type = ItemType.EnergyBallFiveDestroyer;
        data1.count = 3;
        ChargeItemData data2 = new ChargeItemData();
        data2.type = ItemType.Hammer;
        data2.count = 3;
        ChargeItemData data3 = new ChargeItemData();
        data3.type = ItemType.FiveMoreSteps;
        data3.count = 3;
        listItemData.Add(data1);
        listItemData.Add(data2);
        listItemData.Add(data3);

        for(int i=0; i<listItemData.Count; i++)
        {
            GiftItemComponent item = GameObjectUtil.InstantiateObject(prefab).GetComponent<GiftItemComponent>();
            item.transform.parent = _parentGrid.transform;
            item.transform.localScale = Vector3.one;
            item.name = "GiftItemComponent" + (i+1);
            ItemProperty property = GameManager.Instance().ItemSystem.GetItemPropertyByType(listItemData[i].type);
            item.UpdateItem(ConfigContext.Instance.GetTexture2D(property.texture), listItemData[i].count);
        }

        // The grid is arranged 0.1 seconds later rather than within this call.
        ScheduledTaskManager.main.WaitFor(0.1f).Then(delegate()
        {
            _parentGrid.Reposition();
        });
    }

    protected override void Start()
    {
        base.Start();
    }

    void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        
        PanelController.HidePanel(UIPanelEnum.BuySuccessPanel);
        
        // The map returns only when none of these fifteen panels is open; if any is showing,
        // closing leaves it in front and displays nothing new.
        if(!PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel) 
            && !PanelController.HasPanelOpened(UIPanelEnum.SureBuyPanel) 
            && !PanelController.HasPanelOpened(UIPanelEnum.ShopPanel) 
            && !PanelController.HasPanelOpened(UIPanelEnum.RemoveAdsPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.BuyAreaPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.RewardPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.BackpackPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.SureUsePanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.ClearancePanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.TipsforBuyCoinPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.UpdateVersionPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.GiftPanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.SureLeavePanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.MessagePanel)
            && !PanelController.HasPanelOpened(UIPanelEnum.DailyLandingPanel) )
        {
            // Any parent other than MapPanel or FirstChargePanel falls through, and nothing is
            // displayed.
            if(_windowInfo.parentPanel == UIPanelEnum.MapPanel)
            {
                WindowInfo info = new WindowInfo();
                info.parentPanel = UIPanelEnum.BuySuccessPanel;
                PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
            }
            else if(_windowInfo.parentPanel == UIPanelEnum.FirstChargePanel)
            {
                // A FirstChargePanel that is still open is hidden before the map is shown with it
                // as parent.
                if(PanelController.HasPanelOpened(UIPanelEnum.FirstChargePanel))
                {
                    PanelController.HidePanel(UIPanelEnum.FirstChargePanel);
                }
                
                WindowInfo info = new WindowInfo();
                info.parentPanel = UIPanelEnum.FirstChargePanel;
                PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
            }

        }

    }


    public override void Close()
    {
        base.Close();
    }
}

/*
 * Shows the item backpack. Awake wires the more and close buttons, plus the free-coins button when
 * GameConfigManager's toggleOfferwall is on, to the base click and drag handlers. EventButtonGroup
 * then picks an action by matching the event's GameObject. Start hands the item property list to
 * BackpackComponent once, while each Open plays the slide-in tweens, writes the coin total and,
 * one frame later, refreshes and sorts the items. Closing slides out and then swaps to the map
 * panel, while the more button jumps straight to the coin shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具背包
/// </summary>
public class BackpackPanel : GameBasePanel
{

    /// <summary>
    /// Corner group that MoveAnchorByTop moves between 150 and -150 on open and close, in step with
    /// the panel slide.
    /// </summary>
    public Transform UpRightAnchor;
    /// <summary>
    /// Backdrop whose alpha is tweened between 0 and 0.4 during open and close.
    /// </summary>
    public Transform _mask;
    public Transform _freeButton;
    public Transform _moreButton;
    public Transform _closeButton;

    public Transform _propGroup;
    /// <summary>
    /// Hidden in Awake, and given no listeners, when toggleOfferwall is off.
    /// </summary>
    public Transform freeCoinsButton;
    public TextMeshProController _coinLabel;
    public BackpackComponent _backpackComponent;

    /// <summary>
    /// Created empty in Awake, so Start always has a non-null list to pass on.
    /// </summary>
    private List<ItemProperty> _itemPropertyList;

    protected override void Awake()
    {
        base.Awake();
        _itemPropertyList = new List<ItemProperty>();
        if (!GameConfigManager.Instance.toggleOfferwall)
        {
            freeCoinsButton.gameObject.SetActive(false);
        }
        UIEventListener.Get(_moreButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_moreButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;

        if (GameConfigManager.Instance.toggleOfferwall)
        {
            UIEventListener.Get(freeCoinsButton.gameObject).onClick += OnClickEvent;
            UIEventListener.Get(freeCoinsButton.gameObject).onDrag += OnDragEvent;
        }

    }

    /// <summary>
    /// Compares the event source with each button; events from any other object are ignored.
    /// </summary>
    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null) { return; }

        if (_moreButton.gameObject == go)
        {
            // More and close clear canClickOrDrag before acting so later clicks are dropped; the
            // free-coins branch skips this check and runs on every click.
            if (!canClickOrDrag) { return; }
            canClickOrDrag = false;

            MoreHandle(go);
        }
        else if (_closeButton.gameObject == go)
        {
            if (!canClickOrDrag) { return; }
            canClickOrDrag = false;

            CloseHandle(go);
        }
        else if (freeCoinsButton.gameObject == go)
        {
            OfferWallHandle(go);
        }

    }

    protected override void Start()
    {
        base.Start();
        // Takes the item system's list only once its config is loaded; otherwise the empty list
        // from Awake is passed.
        if (GameManager.Instance().ItemSystem.HasGetItemConfig())
        {
            _itemPropertyList = GameManager.Instance().ItemSystem.GetItemPropertyList();
        }

        // Runs once per panel instance, unlike the refresh in Open, which repeats on every
        // opening.
        _backpackComponent.InitBackpackItem(_itemPropertyList);
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        PlayOpenAnimation();

        // The coin total is read from the item system on each Open rather than kept between
        // openings.
        _coinLabel.text = GameManager.Instance().ItemSystem.GetAllCoin().ToString();

        // Refresh and sort run one frame after Open returns; refresh comes first so the sort works
        // on updated items.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            _backpackComponent.RefreshAllGameItem();
            _backpackComponent.ToSortItems();
        });
    }

    /// <summary>
    /// Hides the backpack at once, without the close tween, and opens the shop on its coin tab with
    /// the backpack recorded as parentPanel.
    /// </summary>
    private void MoreHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.BackpackPanel);

        WindowInfo info = new WindowInfo();
        info.parentPanel = UIPanelEnum.BackpackPanel;
        info.shopTypeEnum = ShopTypeEnum.Coin;

        PanelController.DisplayPanel(UIPanelEnum.ShopPanel, info);
    }

    /// <summary>
    /// Starts the close tweens, then after 0.4 s, the length of the panel slide-out, hides the
    /// backpack and shows the map panel with the backpack as parent.
    /// </summary>
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PlayCloseAnimation();

        ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
        {

            PanelController.HidePanel(UIPanelEnum.BackpackPanel);

            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.BackpackPanel;

            PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
        });


    }

    private void OfferWallHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        AdvertisementManager.GetInstance().ShowOfferWall();
    }

    /// <summary>
    /// Rewrites the coin label from the item system's current total, as Open does.
    /// </summary>
    private void OnUpdateCoinLabel()
    {
        _coinLabel.text = GameManager.Instance().ItemSystem.GetAllCoin().ToString();
    }

    /// <summary>
    /// Passes a single item payload through to BackpackComponent.RefreshGameItem.
    /// </summary>
    private void OnBackpackGameItem(object obj)
    {
        _backpackComponent.RefreshGameItem(obj);
    }

    public override void Close()
    {
        base.Close();
    }


    /// <summary>
    /// Slide-in: the panel moves from 1050 to 0 over 0.7 s on curve06, the coin anchor from 150 to
    /// -150 over the same 0.7 s, and the mask fades to alpha 0.4 in 0.4 s.
    /// </summary>
    private void PlayOpenAnimation()
    {
        CurveInfo panelCurveInfo = new CurveInfo();
        panelCurveInfo.tranObj = _transform;
        panelCurveInfo.curveObj = CurveLibrary.Instance.curve06;
        panelCurveInfo.timeObj = 0.7f;
        panelCurveInfo.fromValue = 1050;
        panelCurveInfo.toValue = 0;
        MoveVerticalTran(panelCurveInfo);

        CurveInfo anchorCoinCurveInfo = new CurveInfo();
        anchorCoinCurveInfo.tranObj = UpRightAnchor;
        anchorCoinCurveInfo.curveObj = CurveLibrary.Instance.curve06;
        anchorCoinCurveInfo.timeObj = 0.7f;
        anchorCoinCurveInfo.fromValue = 150;
        anchorCoinCurveInfo.toValue = -150;
        MoveAnchorByTop(anchorCoinCurveInfo);


        CurveInfo recoverMaskCurveInfo = new CurveInfo();
        recoverMaskCurveInfo.tranObj = _mask;
        recoverMaskCurveInfo.timeObj = 0.4f;
        recoverMaskCurveInfo.fromValue = 0.000f;
        recoverMaskCurveInfo.toValue = 0.4f;
        PlayAlphaByCurve(recoverMaskCurveInfo);
    }

    /// <summary>
    /// Mirrors PlayOpenAnimation with curve07 and shorter times of 0.4, 0.3 and 0.2 s, so every
    /// part ends within the 0.4 s wait in CloseHandle.
    /// </summary>
    private void PlayCloseAnimation()
    {
        CurveInfo panelCurveInfo = new CurveInfo();
        panelCurveInfo.tranObj = _transform;
        panelCurveInfo.curveObj = CurveLibrary.Instance.curve07;
        panelCurveInfo.timeObj = 0.4f;
        panelCurveInfo.fromValue = 0;
        panelCurveInfo.toValue = 1050;
        MoveVerticalTran(panelCurveInfo);

        CurveInfo anchorCoinCurveInfo = new CurveInfo();
        anchorCoinCurveInfo.tranObj = UpRightAnchor;
        anchorCoinCurveInfo.curveObj = CurveLibrary.Instance.curve07;
        anchorCoinCurveInfo.timeObj = 0.3f;
        anchorCoinCurveInfo.fromValue = -150;
        anchorCoinCurveInfo.toValue = 150;
        MoveAnchorByTop(anchorCoinCurveInfo);

        CurveInfo recoverMaskCurveInfo = new CurveInfo();
        recoverMaskCurveInfo.tranObj = _mask;
        recoverMaskCurveInfo.timeObj = 0.2f;
        recoverMaskCurveInfo.fromValue = 0.4f;
        recoverMaskCurveInfo.toValue = 0f;
        PlayAlphaByCurve(recoverMaskCurveInfo);
    }
}

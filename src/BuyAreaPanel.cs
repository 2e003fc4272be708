/*
 * Lets the player unlock a map area by paying coins, ask friends for help, or close back to the
 * map. Open takes the area ID, its cloud lock and the star totals when the panel comes from the
 * map. The buy and close paths slide the panel out along a curve and wait exactly as long as the
 * slide. They then reset its position and show the map again. The buy path takes 20 coins locally
 * and reports the change to the server, or sends the player to the buy-coin tips panel when they
 * hold fewer than 20.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyAreaPanel : GameBasePanel
{
    public Transform _buyButton;
    public Transform askFriendButton;
    public Transform _closeButton;

    public TextMeshProController _needStarsLabel;
    public TextMeshProController _starsOwnLabel;

    public ExceptionTran shareExceptionTran;

    /// <summary>
    /// Cloud lock handed over by the map; it is passed back in the OnOpenLockCloud notice once the
    /// area has been bought.
    /// </summary>
    private CloudLock _cloudLock;
    /// <summary>
    /// Area ID that OpenAreaByID receives after the buy animation.
    /// </summary>
    private string _currentID;

    private bool loginCountDown = false;
    private float countDownSecond = 0f;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_buyButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_buyButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(askFriendButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(askFriendButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if(go == null)
            return;

        if(_buyButton.gameObject == go)
        {
            // Buy and close clear canClickOrDrag before acting, so a second tap during the
            // slide-out is ignored; the ask-friend button does not use this flag.
            if(!canClickOrDrag)
                return;

            canClickOrDrag = false;
            BuyHandle(go);
        }
        else if(askFriendButton.gameObject == go)
        {
            AskFriendHandle(go);
        }
        else if(_closeButton.gameObject == go)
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

        // Only an open from the map sets the area, the cloud lock and the star labels.
        if(info.parentPanel == UIPanelEnum.MapPanel)
        {
            _currentID = info.id;
            _cloudLock = info.cloudLock;

            int currentStars = ConfigContext.Instance.GetCurrentStarsSum();
            int targetStars = ConfigContext.Instance.GetTargetStars();

            _starsOwnLabel.text = Language.Get("MapPanel.Label.stars", currentStars, targetStars);
            // Needed stars are target minus current, e.g. 12 owned of 30 gives 18.
            _needStarsLabel.text = Language.Get("BuyAreaPanel.Label.needStars", targetStars - currentStars);
        }

        // Without a Facebook connection the ask-friend button is disabled.
        if(!ConnectionManager.Instance.connectFacebookSuc)
        {
            WidgetEnable(askFriendButton, false);
        }
    }

    void BuyHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        int currentCoins = GameManager.Instance().ItemSystem.GetAllCoin();
        // The price is 20 coins: with 25 the player is left with 5, and the server request carries
        // the change as the string "-20".
        if(currentCoins >= 20)
        {
            GameManager.Instance().ItemSystem.RemoveCoin(20);
            // The coin label is refreshed right after the local removal, before the server request
            // is sent.
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateCoinLabel, null);

            Dictionary<string, string> cost = new Dictionary<string, string>();
            cost.Add("coin", "-20");
            ConnectionManager.Instance.SentAddCoinsRequest(cost);
        }
        else
        {
            // With too few coins this panel is replaced by the tips panel for the coin shop, and
            // the return skips the unlock animation.
            PanelController.HidePanel(UIPanelEnum.BuyAreaPanel);

            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.BuyAreaPanel;
            info.shopTypeEnum = ShopTypeEnum.Coin;
            PanelController.DisplayPanel(UIPanelEnum.TipsforBuyCoinPanel, info);

            return;
        }
        
        CurveInfo vertical1OutElementCurveInfo = new CurveInfo();
        vertical1OutElementCurveInfo.tranObj = _transform;
        vertical1OutElementCurveInfo.curveObj = CurveLibrary.Instance.curve07;
        vertical1OutElementCurveInfo.timeObj = 0.4f;
        vertical1OutElementCurveInfo.fromValue = 0f;
        // Slides the panel 700 units along curve07 over 0.4 seconds.
        vertical1OutElementCurveInfo.toValue = -700f;
        
        MoveHorizontalTranByCurve(vertical1OutElementCurveInfo);
        
        // The wait matches the 0.4 second curve, so the unlock and the panel swap happen only
        // after the slide ends.
        ScheduledTaskManager.main.WaitFor(0.4f).Then(delegate()
        {
            ConfigContext.Instance.OpenAreaByID(_currentID);

            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnOpenLockCloud, _cloudLock);
            CancelPlayLeanTween(_transform.gameObject);
            // The position goes back to zero so the next Open shows the panel in place rather than
            // where the slide left it.
            _transform.localPosition = Vector3.zero;
            PanelController.HidePanel(UIPanelEnum.BuyAreaPanel);

            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.BuyAreaPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);

            Dictionary<string, string> postData = new Dictionary<string, string>();
            // The area lock data is read after OpenAreaByID has run.
            postData.Add("area_lock", ConfigContext.Instance.GetAreaLockData());
            ConnectionManager.Instance.SentAreaLockRequest(postData);
            
        });
    }

    void AskFriendHandle(GameObject go)
    {
        // While loginCountDown is set, ask-friend taps are ignored.
        if(loginCountDown)
        {
            return;
        }

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        WindowInfo info = new WindowInfo();
        info.parentPanel = UIPanelEnum.BuyAreaPanel;
        info.data = "Key";
        PanelController.DisplayPanel(UIPanelEnum.AskRequestPanel, info);
    }

    void Update()
    {
        // Each frame subtracts the frame time from countDownSecond; once it reaches zero or below,
        // the flag clears and ShareFailed plays on shareExceptionTran a single time.
        if(loginCountDown)
        {
            if(countDownSecond > 0)
            {
                countDownSecond -= Time.deltaTime;
            }
            else
            {
                loginCountDown = false;
                PlayException(shareExceptionTran, ExceptionEnum.ShareFailed);
            }
        }
    }

    void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        
        CurveInfo vertical1OutElementCurveInfo = new CurveInfo();
        vertical1OutElementCurveInfo.tranObj = _transform;
        vertical1OutElementCurveInfo.curveObj = CurveLibrary.Instance.curve10;
        vertical1OutElementCurveInfo.timeObj = 0.6f;
        vertical1OutElementCurveInfo.fromValue = 0f;
        vertical1OutElementCurveInfo.toValue = -1050f;

        // Close slides the panel 1050 units over 0.6 seconds with curve10, then does the same
        // reset and return to the map as the buy path, without unlocking anything.
        MoveVerticalTran(vertical1OutElementCurveInfo);
        
        ScheduledTaskManager.main.WaitFor(0.6f).Then(delegate()
        {
            CancelPlayLeanTween(_transform.gameObject);
            _transform.localPosition = Vector3.zero;
            PanelController.HidePanel(UIPanelEnum.BuyAreaPanel);
            
            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.BuyAreaPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
            
        });
    }

    public override void Close()
    {
        base.Close();
    }
}

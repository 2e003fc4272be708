/*
 * Runs the pre-level screen that lists a level's number, lives, stars, high score, pre-game item
 * slots, a friends leaderboard and a Facebook login area, and starts the level when Play is
 * pressed. Open stores the WindowInfo and calls initSet, which fills the labels, builds or reuses
 * the item slots, may request a level gift package, requests the leaderboard and may queue a map
 * guide for levels 9 and 13. Clicks arrive in EventButtonGroup; items chosen there collect in
 * useItemDataList and are copied to TileGameManager when Play runs PlayHandle, OnPlayHeart,
 * PlayLifeMove and OnHeartPlayComplete, which spends one life and loads the level scene. Facebook
 * login subscribes to SocialPlatformManager events and is guarded by a seven-second countdown in
 * Update, while the On... handlers take server and login results. Close calls ReSet, which clears
 * the selection and destroys the leaderboard rows but keeps the item slots for the next Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelInfoPanel : GameBasePanel
{
    /// <summary>
    /// Top and bottom anchors that PlayOpenAnimation and PlayCloseAnimation slide in and out;
    /// UpLeftAnchor also marks where the life beam effect starts and ends its flights.
    /// </summary>
    public Transform UpRightAnchor;
    public Transform UpLeftAnchor;
    public Transform bottomAnchor;
    /// <summary>
    /// Passed to GetLoadingEffect in Awake; the loading effect shown while a level gift package is
    /// requested sits here.
    /// </summary>
    public Transform loadingTran;

    public Transform _mask;
    public Transform _startButton;
    public Transform addLifeButton;
    public Transform _closeButton;
    public Transform _loginFBButton;
    public Transform unLoginFBTran;
    public Transform loginedFBTran;
    public UISprite _lifeBG;
    public TextMeshProController _livesLabel;
    public TextMeshProController _timeToResumeLabel;
    public UITexture _myTexture;
    public TextMeshProController _levelLabel;
    public TextMeshProController _highScoreLabel;
    public StarComponent _starComponent;
    public ExceptionTran levelGiftExceptionTran;
    public ExceptionTran leaderboardExceptionTran;
    public BoxCollider panelCollider;
    public BoxCollider fbCollider;
    public Transform _leaderboardBg;
    public UIGrid _itemParentGrid;
    public UIScrollView _levelLeaderboardScroll;
    public UIGrid _levelLeaderboardGrid;

    /// <summary>
    /// Tooltip group for a pre-game item, placed above the clicked slot by ClickItemHandle and
    /// holding the Use, close and no-remind buttons.
    /// </summary>
    public Transform itemInfoGroup;
    /// <summary>
    /// Pointer sprite under the tooltip, moved to the clicked slot's x and shown or hidden together
    /// with itemInfoGroup.
    /// </summary>
    public UISprite arror;
    public TextMeshProController itemNameLabel;
    public TextMeshProController itemDesLabel;
    public UITexture itemTexture;
    public Transform useButton;
    public Transform closeInfoButton;
    public Transform noRemindButton;
    public Transform noRemindLabel;
    /// <summary>
    /// Effect that flies between the lives display and the Play button during the life animation;
    /// it is switched off and on again before each flight so it restarts.
    /// </summary>
    public GameObject liveBeamEffect;
    public GameObject liveEffect;

    /// <summary>
    /// Item type the tooltip is showing, or ItemType.None; clicking the same unselected slot again
    /// while the tooltip is open closes it.
    /// </summary>
    private ItemType _currenType;
    /// <summary>
    /// Level id as a string; several methods pass it to int.Parse, so it must hold digits while the
    /// panel is open, and ReSet empties it.
    /// </summary>
    private string _currentID = string.Empty;

    /// <summary>
    /// Slot clicked last; UseHandle adds this slot's item, so it must already be set by
    /// ClickItemHandle before the Use button is pressed.
    /// </summary>
    private LevelItemComponent _levelItemComponent;
    /// <summary>
    /// Items picked for the next game, one entry per slot with itemCount 0; PlayHandle copies the
    /// list to TileGameManager.itemDataList.
    /// </summary>
    private List<ItemData> useItemDataList = new List<ItemData>();

    /// <summary>
    /// Every leaderboard row created so far; ReSet destroys them all and empties the list.
    /// </summary>
    private List<LeaderboardComponent> _levelLeaderboardList;
    /// <summary>
    /// Rows still waiting for a name and picture; SetNextComponent drains it completely.
    /// </summary>
    private List<LeaderboardComponent> _leadList;
    /// <summary>
    /// Item slots, created once by CreateLevelItem and reused on later opens because ReSet does not
    /// destroy them.
    /// </summary>
    private List<LevelItemComponent> _levelItemList;
    private bool inInfoShow;
    /// <summary>
    /// Toggled by the no-remind button; when true at the moment Use is pressed, the NoRemindMark2
    /// key is saved and later clicks select items without the tooltip.
    /// </summary>
    private bool activeNoRemind;
    /// <summary>
    /// Set when closing back to the map so that a gift package reply arriving afterwards opens
    /// GiftPanel with MapPanel as its parent.
    /// </summary>
    private bool inClosing;
    /// <summary>
    /// Facebook login countdown: FBLoadHandle sets countDownSecond to 7 and loginTimeOut to true,
    /// and Update treats reaching zero as a failed login.
    /// </summary>
    private bool loginTimeOut;
    private float countDownSecond;
    private WindowInfo _currentInfo = new WindowInfo();
    /// <summary>
    /// Local notification scheduled when a Facebook login starts; OnApplicationPause cancels it
    /// when the app resumes.
    /// </summary>
    private PRILANEXLocalNotification notify;

    #region data

    /// <summary>
    /// Leaderboard loading spinner, created once by GetLeaderLoadingEffect and kept for the panel's
    /// lifetime.
    /// </summary>
    private Transform _leaderLoadingEffect;
    #endregion

    #region unity
    /// <summary>
    /// Prepares the lists, keeps the blocking collider off, and hooks the buttons; the no-remind
    /// button gets a click handler only, the other six buttons get click and drag handlers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _levelItemList = new List<LevelItemComponent>();

        // The full-panel collider stays off until PlayLifeMove turns it on for the life animation.
        PanelColliderEnable(false);

        _levelLeaderboardList = new List<LeaderboardComponent>();
        _leadList = new List<LeaderboardComponent>();

        GetLoadingEffect(loadingTran);

        UIEventListener.Get(useButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(useButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(closeInfoButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(closeInfoButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(noRemindButton.gameObject).onClick += OnClickEvent;

        UIEventListener.Get(_loginFBButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_loginFBButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(addLifeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(addLifeButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_startButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_startButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

    /// <summary>
    /// Sends a click to its handler by comparing the GameObject with each button; a null object is
    /// ignored.
    /// </summary>
    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Play, add life and close each clear canClickOrDrag before acting, so a second tap on any
        // of the three is ignored until that flag is set true again; the login, Use, close-tooltip
        // and no-remind buttons do not check it.
        if (_startButton.gameObject == go)
        {
            if (!canClickOrDrag)
            {
                return;
            }
            canClickOrDrag = false;
            PlayHandle(go);
        }
        else if (addLifeButton.gameObject == go)
        {
            if (!canClickOrDrag)
            {
                return;
            }
            canClickOrDrag = false;
            AddLifeHandle(go);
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
        else if (_loginFBButton.gameObject == go)
        {
            FBLoadHandle(go);
        }
        else if (useButton.gameObject == go)
        {
            UseHandle(go);
        }
        else if (closeInfoButton.gameObject == go)
        {
            CloseInfoHandle(go);
        }
        else if (noRemindButton.gameObject == go)
        {
            NoRemindHandle(go);
        }
    }

    /// <summary>
    /// Plays the sound and open animation, resets the tooltip, then fills the panel for info.id
    /// through initSet.
    /// </summary>
    public override void Open(WindowInfo info)
    {
        base.Open(info);

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

        PlayOpenAnimation();
        // Inside a level scene, where the scene name contains "Lv_", the add life button is
        // hidden.
        if (Application.loadedLevelName.Contains("Lv_"))
        {
            WidgetEnable(addLifeButton, false);
        }

        // Kept for PlayHandle and CloseHandle, which decide on parentPanel and itemType.
        _currentInfo = info;
        _currenType = ItemType.None;
        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;
        inInfoShow = false;
        initSet(info.id);
    }

    /// <summary>
    /// Fills every part of the panel for one level id; int.Parse throws a FormatException if the id
    /// is not a plain integer.
    /// </summary>
    private void initSet(string _id)
    {
        _currentID = _id;

        _levelLabel.text = Language.Get("LevelInfoPanel.Label.LevelGrade", int.Parse(_currentID));

        _livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();

        LevelInfoData _info = ConfigContext.Instance.GetLevelInfoByID(_currentID);
        List<int> _pushItems = _info.pushItems;
        // The slots offered come from the level config's pushItems list, turned into item
        // properties by the item system.
        CreateLevelItem(GameManager.Instance().ItemSystem.GetItemPropertyByLevelIDs(_pushItems));

        PlayerLevelData _data = ConfigContext.Instance.GetPlayerInfoByID(_currentID);
        _starComponent.UpdateStars(_data.star);
        // A high score of zero or below shows an empty label instead of "0".
        if (_data.highScore > 0)
        {
            _highScoreLabel.text = _data.highScore.ToString();
        }
        else
        {
            _highScoreLabel.text = string.Empty;
        }

        // When the level is one of the gift levels, a level package request goes out and the
        // loading effect stays on until OnLevelPackageToLevel or OnLevelPackageFailed turns it
        // off.
        foreach (string str in TileGameManager.Instance.giftLevelIds)
        {
            if (str == _currentID)
            {
                TileGameManager.Instance.sentToMap = false;
                TileGameManager.Instance.curGiftLevelId = str;
                // Parsing and reformatting drops leading zeros, so an entry "09" is sent as level
                // "9".
                int _intlevel = int.Parse(str);
                string _level = _intlevel.ToString();
                Dictionary<string, string> argDict = new Dictionary<string, string>();
                argDict.Add("level", _level);
                ConnectionManager.Instance.SentLevelpackageRequest(argDict);
                SetLoadingEffectEnable(true);
            }
        }

        // The player's own picture is fetched only when Facebook is present on the phone and the
        // Facebook connection has succeeded.
        if (TileGameManager.Instance.isFacebookOnPhone && ConnectionManager.Instance.connectFacebookSuc)
        {
            SetPlayerPicture();
        }

        GetLeaderboard();
        int _level2 = int.Parse(_currentID);
        // Since && binds tighter than ||, the guide runs for level 9 when an
        // EnergyBallFiveDestroyer is owned, or for level 13 when a RandomDestroyer is owned.
        if (_level2 == 9 && GameManager.Instance().ItemSystem.HasItem(ItemType.EnergyBallFiveDestroyer) || _level2 == 13 && GameManager.Instance().ItemSystem.HasItem(ItemType.RandomDestroyer))
        {
            // Guide id 2 belongs to level 9 and id 1 to level 13; these are also the slot ids that
            // CreateLevelItem hides below those levels.
            int? id = null;
            GuideMapManager.CreatGuide(transform.parent);
            if (_level2 == 9)
            {
                id = 2;
            }
            else if (_level2 == 13)
            {
                id = 1;
            }
            // The key is "MapGuide2" or "MapGuide1"; once saved, the guide that was just created
            // is skipped and the method returns.
            if (PlayerPrefs.HasKey("MapGuide" + id))
            {
                GuideMapManager.Instance.Skip();
                return;
            }
            // Waits 0.61 s, by which time the 0.6 s open animation and the 0.1 s grid reposition
            // have finished, then looks for the slot whose id matches the guide id.
            ScheduledTaskManager.main.WaitFor(0.61f).Then(delegate
            {
                foreach (LevelItemComponent current in _levelItemList)
                {
                    if (current.id == id.Value)
                    {
                        // Step one highlights the item slot with a 130 by 130 mask and the level's
                        // Step1 text key.
                        MapGuideStep mapGuideStep = new MapGuideStep();
                        mapGuideStep.hasArrow = true;
                        mapGuideStep.reference = current.transform;
                        mapGuideStep.maskSize = new Vector2(130f, 130f);
                        if (id == 2 && id.HasValue)
                        {
                            mapGuideStep.key = "Guide.Map9.Step1";
                        }
                        else if (id == 1 && id.HasValue)
                        {
                            mapGuideStep.key = "Guide.Map13.Step1";
                        }
                        mapGuideStep.guidePanelSize = new Vector2?(new Vector2(490f, 120f));
                        mapGuideStep.guidePanelTranslocationPosition = new Vector3(-140f, 150f, 0f);
                        GuideMapManager.Instance.SetStep(mapGuideStep);
                        // Step two points at the Use button and is added only while NoRemindMark2
                        // is unsaved, because only then does a slot click open the tooltip that
                        // holds that button.
                        if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark2"))
                        {
                            MapGuideStep mapGuideStep2 = new MapGuideStep();
                            mapGuideStep2.reference = useButton;
                            mapGuideStep2.hasArrow = true;
                            mapGuideStep2.maskSize = new Vector2(155f, 60f);
                            mapGuideStep2.guideArrowTranslocationPosition = new Vector3(75f, -50f, 0f);
                            if (id == 2 && id.HasValue)
                            {
                                mapGuideStep2.key = "Guide.Map9.Step2";
                            }
                            else if (id == 1 && id.HasValue)
                            {
                                mapGuideStep2.key = "Guide.Map13.Step2";
                            }
                            mapGuideStep2.guidePanelSize = new Vector2?(new Vector2(220f, 108f));
                            mapGuideStep2.guidePanelTranslocationPosition = new Vector3(-220f, 20f, 0f);
                            GuideMapManager.Instance.SetStep(mapGuideStep2);
                        }
                        // The last step points at the Play button; PlayHandle calls GoToNextStep
                        // when it is pressed.
                        MapGuideStep mapGuideStep3 = new MapGuideStep();
                        mapGuideStep3.reference = _startButton;
                        mapGuideStep3.hasArrow = true;
                        mapGuideStep3.maskSize = new Vector2(260f, 110f);
                        if (id == 2 && id.HasValue)
                        {
                            mapGuideStep3.key = "Guide.Map9.Step3";
                        }
                        else if (id == 1 && id.HasValue)
                        {
                            mapGuideStep3.key = "Guide.Map13.Step3";
                        }
                        mapGuideStep3.guidePanelSize = new Vector2?(new Vector2(300f, 110f));
                        mapGuideStep3.guidePanelTranslocationPosition = new Vector3(-100f, 130f, 0f);
                        mapGuideStep3.guideArrowTranslocationPosition = new Vector3(100f, -50f, 0f);
                        GuideMapManager.Instance.SetStep(mapGuideStep3);
                        // Shows the first queued step and records the guide as seen, so it does
                        // not play again for this level.
                        GuideMapManager.Instance.GoToNextStep();
                        PlayerPrefs.SetInt("MapGuide" + id, 1);
                        // Leaves the delegate after the first matching slot, so only one set of
                        // steps is queued.
                        return;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Loads the player's profile picture by address into _myTexture; a missing SelfInfo or
    /// address, or a null texture returned, leaves the current texture in place.
    /// </summary>
    private void SetPlayerPicture()
    {
        if (ConnectionManager.Instance.SelfInfo != null && ConnectionManager.Instance.SelfInfo.profilePictureAddress != null)
        {
            ConnectionCenter.GetInstance().GetPicByAddress(ConnectionManager.Instance.SelfInfo.profilePictureAddress, 5f, 10f, delegate(Texture2D obj)
            {
                if (obj == null)
                {
                    return;
                }

                // The panel may have been destroyed before the download finishes; Unity's null
                // check then skips the assignment.
                if (_myTexture != null)
                {
                    _myTexture.mainTexture = obj;
                }
            });
        }
    }

    /// <summary>
    /// Refreshes lives and the "full" text once the panel starts.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        OnUpdateLivesLabel();
    }
    #endregion

    #region ui
    /// <summary>
    /// Plays the close animation, then after 0.3 s, the length of the panel's slide out, hides this
    /// panel and opens the backpack with this panel as parent.
    /// </summary>
    private void AddLifeHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        PlayCloseAnimation();
        ScheduledTaskManager.main.WaitFor(0.3f).Then(delegate
        {
            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.LevelInfoPanel;
            PanelController.HidePanel(UIPanelEnum.LevelInfoPanel);
            PanelController.DisplayPanel(UIPanelEnum.BackpackPanel, info);
        });
    }

    /// <summary>
    /// Starts the level, or sends the player to get a life first when none are left.
    /// </summary>
    private void PlayHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        // Moves any running map guide past its Play button step.
        if (GuideMapManager.Instance != null)
        {
            GuideMapManager.Instance.GoToNextStep();
        }
        // Copies the chosen items rather than sharing the list, so ReSet clearing useItemDataList
        // does not empty the game's copy.
        TileGameManager.Instance.itemDataList.Clear();
        TileGameManager.Instance.itemDataList.AddRange(useItemDataList);

        // When reopened from the buy or use confirmation, the life item picked there is used now,
        // with useInGame false, and the energy check is skipped.
        if (_currentInfo.parentPanel == UIPanelEnum.SureBuyPanel || _currentInfo.parentPanel == UIPanelEnum.SureUsePanel)
        {
            if (_currentInfo.itemType == ItemType.FiveMoreLife || _currentInfo.itemType == ItemType.TwityNineMoreLife)
            {
                ItemStateDate _data = new ItemStateDate();
                _data.useInGame = false;
                GameManager.Instance().ItemSystem.UseItem(_currentInfo.itemType, _data);
            }
        }
        else
        {
            // With no energy, the use panel is offered for FiveMoreLife first, then
            // TwityNineMoreLife, and the buy panel with ShopTypeEnum.None if neither is owned; the
            // level does not start.
            if (GameManager.Instance().EnergySystem.GetCurrentEnergyCount() <= 0)
            {
                WindowInfo info = new WindowInfo();
                info.id = _currentID;
                info.shopTypeEnum = ShopTypeEnum.Item;
                info.parentPanel = UIPanelEnum.LevelInfoPanel;
                if (GameManager.Instance().ItemSystem.HasItem(ItemType.FiveMoreLife))
                {
                    info.itemType = ItemType.FiveMoreLife;
                    PanelController.DisplayPanel(UIPanelEnum.SureUsePanel, info);
                }
                else if (GameManager.Instance().ItemSystem.HasItem(ItemType.TwityNineMoreLife))
                {
                    info.itemType = ItemType.TwityNineMoreLife;
                    PanelController.DisplayPanel(UIPanelEnum.SureUsePanel, info);
                }
                else
                {
                    info.shopTypeEnum = ShopTypeEnum.None;
                    PanelController.DisplayPanel(UIPanelEnum.SureBuyPanel, info);
                }
                return;
            }
        }

        // The level id is stored in both game managers before the life animation begins.
        ConfigContext.Instance.gameLevelData.curPlayID = _currentID;

        TileGameManager.Instance.currentID = _currentID;

        StartGameDate _date = new StartGameDate();
        _date.levelId = _currentID;
        _date.addLife = false;
        // addLife false goes straight to PlayLifeMove, with no beam flight into the lives display
        // first.
        OnPlayHeart(_date);
    }

    /// <summary>
    /// Toggles a slot's item for the next game, or opens the buy confirmation when the player owns
    /// none of it.
    /// </summary>
    private void ClickItemHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        _levelItemComponent = go.GetComponent<LevelItemComponent>();
        // Items with a count above zero can be toggled; a count of zero or less goes to the buy
        // panel.
        if (_levelItemComponent.ItemCount > 0)
        {
            ItemProperty _data = GameManager.Instance().ItemSystem.GetItemPropertyByType(_levelItemComponent.itemType);

            bool _isRemove = false;
            // A slot already in useItemDataList is removed and unchecked; the tooltip is closed
            // only while reminders are still active.
            for (int i = 0; i < useItemDataList.Count; i++)
            {
                if (useItemDataList[i].itemID == _levelItemComponent.id)
                {
                    _isRemove = true;
                    if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark2"))
                    {
                        WidgetEnable(itemInfoGroup, false);
                        arror.enabled = false;
                        inInfoShow = false;
                    }
                    _levelItemComponent.CheckItem(false);
                    useItemDataList.RemoveAt(i);
                    break;
                }
            }

            if (!_isRemove)
            {
                // While NoRemindMark2 is unsaved, clicking an unselected slot only opens the
                // tooltip, and the item is added later by the Use button.
                if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark2"))
                {
                    // Clicking the slot whose tooltip is already open closes the tooltip and
                    // selects nothing.
                    if (inInfoShow && _currenType == _levelItemComponent.itemType)
                    {
                        _currenType = ItemType.None;

                        WidgetEnable(itemInfoGroup, false);
                        arror.enabled = false;
                        inInfoShow = false;
                        return;
                    }

                    _currenType = _levelItemComponent.itemType;

                    WidgetEnable(itemInfoGroup, true);
                    arror.enabled = true;

                    inInfoShow = true;
                    // The pointer sits at the slot's x at height 27 and the tooltip at the same x
                    // at height 202.
                    arror.transform.localPosition = new Vector3(_levelItemComponent.transform.localPosition.x, 27f, 0f);
                    itemInfoGroup.localPosition = new Vector3(_levelItemComponent.transform.localPosition.x, 202f, 0f);

                    if (_levelItemComponent.itemType == ItemType.EnergyBallFiveDestroyer)
                    {
                        itemDesLabel.text = Language.Get("Item.BeforeGameDescription.RainbowPotion");
                    }
                    else if (_levelItemComponent.itemType == ItemType.RaiseTenPerDestroyer)
                    {
                        itemDesLabel.text = Language.Get("Item.BeforeGameDescription.RaiseTenPer");
                        // From level 13 up, the RaiseTenPer and RandomDestroyer tooltips are moved
                        // to x -100 and x 100, replacing the slot's x.
                        int _curID = int.Parse(_currentID);
                        if (_curID >= 13)
                        {
                            itemInfoGroup.localPosition = new Vector3(-100, 202f, 0f);
                        }
                    }
                    else if (_levelItemComponent.itemType == ItemType.RandomDestroyer)
                    {
                        itemDesLabel.text = Language.Get("Item.BeforeGameDescription.TAndHV");
                        int _curID = int.Parse(_currentID);
                        if (_curID >= 13)
                        {
                            itemInfoGroup.localPosition = new Vector3(100, 202f, 0f);
                        }
                    }

                    // Places the no-remind button and its label for Chinese or English; other
                    // languages keep whatever positions were set before.
                    if (Language.CurrentLanguage() == LanguageCode.ZH)
                    {
                        noRemindButton.localPosition = new Vector3(-53, -130f, 0f);
                        noRemindLabel.localPosition = new Vector3(80, 1, 0f);
                    }
                    else if (Language.CurrentLanguage() == LanguageCode.EN)
                    {
                        noRemindButton.localPosition = new Vector3(-100, -125f, 0f);
                        noRemindLabel.localPosition = new Vector3(125, -0, 0f);
                    }

                    // Name and picture come from the item property looked up for the slot's item
                    // type.
                    itemNameLabel.text = Language.Get(_data.name);
                    itemTexture.mainTexture = ConfigContext.Instance.GetTexture2D(_data.texture);
                }
                else
                {
                    // With reminders switched off, the click selects the item at once with
                    // itemCount 0 and checks the slot.
                    ItemData _itemData = new ItemData();
                    _itemData.itemID = _levelItemComponent.id;
                    _itemData.itemCount = 0;
                    useItemDataList.Add(_itemData);
                    _levelItemComponent.CheckItem(true);
                }
            }
        }
        else
        {
            //二次确认窗口
            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.LevelInfoPanel;
            info.shopTypeEnum = ShopTypeEnum.Item;
            info.itemType = _levelItemComponent.itemType;
            PanelController.DisplayPanel(UIPanelEnum.SureBuyPanel, info);
        }
        // Moves the map guide one step on the next frame, after this click has been handled.
        if (GuideMapManager.Instance != null)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(delegate
            {
                GuideMapManager.Instance.GoToNextStep();
            });
        }

    }

    /// <summary>
    /// Selects the item shown in the tooltip and closes the tooltip.
    /// </summary>
    private void UseHandle(GameObject go)
    {
        // Only whether the NoRemindMark2 key exists is checked elsewhere; the value "0" saved here
        // is never read in this panel.
        if (activeNoRemind)
        {
            EasySaveManager.SaveCommonString("0", FileEnum.CommonInfo.ToString(), "NoRemindMark2");
        }

        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;
        inInfoShow = false;

        // No duplicate check is made here: ClickItemHandle only opens the tooltip for a slot that
        // is not in useItemDataList.
        ItemData _itemData = new ItemData();
        _itemData.itemID = _levelItemComponent.id;
        _itemData.itemCount = 0;
        useItemDataList.Add(_itemData);
        _levelItemComponent.CheckItem(true);

        if (GuideMapManager.Instance != null)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(delegate
            {
                GuideMapManager.Instance.GoToNextStep();
            });
        }
    }

    /// <summary>
    /// Flips the no-remind choice; UseHandle reads it when Use is pressed.
    /// </summary>
    private void NoRemindHandle(GameObject go)
    {
        activeNoRemind = !activeNoRemind;
    }

    /// <summary>
    /// Hides the tooltip and pointer without changing the selection or _currenType.
    /// </summary>
    private void CloseInfoHandle(GameObject go)
    {
        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;
        inInfoShow = false;
    }

    /// <summary>
    /// Plays the close animation, then returns to wherever the panel was opened from.
    /// </summary>
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PlayCloseAnimation();

        // Opened from the map: inClosing is set, and after 0.3 s this panel is hidden and the map
        // is shown with this panel as its parent.
        if (_currentInfo.parentPanel == UIPanelEnum.MapPanel)
        {
            inClosing = true;
            ScheduledTaskManager.main.WaitFor(0.3f).Then(delegate
            {
                PanelController.HidePanel(UIPanelEnum.LevelInfoPanel);
                WindowInfo info = new WindowInfo();
                info.parentPanel = UIPanelEnum.LevelInfoPanel;
                PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
            });
        }
        else if (_currentInfo.parentPanel == UIPanelEnum.LoseTipsPanel || _currentInfo.parentPanel == UIPanelEnum.SureBuyPanel || _currentInfo.parentPanel == UIPanelEnum.SureUsePanel || _currentInfo.parentPanel == UIPanelEnum.WinTipsPanel)
        {
            TileGameManager.Instance.isBackFromGame = true;
            Loader.LoadScene("UITest");
        }
    }

    /// <summary>
    /// Shows or hides the full-panel collider; does nothing if it is not assigned.
    /// </summary>
    private void PanelColliderEnable(bool isEnable)
    {
        if (panelCollider == null)
        {
            return;
        }

        WidgetEnable(panelCollider.transform, isEnable);
    }

    /// <summary>
    /// Shows or hides the collider over the Facebook area while a login or leaderboard load runs;
    /// does nothing if it is not assigned.
    /// </summary>
    private void FBColliderEnable(bool isEnable)
    {
        if (fbCollider == null)
        {
            return;
        }

        WidgetEnable(fbCollider.transform, isEnable);
    }

    /// <summary>
    /// obj must be a StartGameDate. With addLife true the beam first flies from the centre to the
    /// lives display in 0.5 s, then PlayLifeMove runs; PlayHandle always passes addLife false.
    /// </summary>
    private void OnPlayHeart(object obj)
    {
        string _levelId = string.Empty;
        StartGameDate _date = obj as StartGameDate;
        _levelId = _date.levelId;

        if (_date.addLife)
        {
            _livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();
            liveBeamEffect.transform.localPosition = Vector3.zero;
            liveBeamEffect.SetActive(false);
            liveBeamEffect.SetActive(true);
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));

            LeanTween.moveLocal(liveBeamEffect, UpLeftAnchor.localPosition, 0.5f).setEase(LeanTweenType.linear);
            ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate
            {
                PlayLifeMove(_levelId);
            });
        }
        else
        {
            PlayLifeMove(_levelId);
        }
    }

    /// <summary>
    /// Timeline from the call: at 0 s input is blocked and the life background pops from 0.001
    /// scale to 1 over 1 s, with X 0.05 s behind Y; at 0.8 s one energy is removed and the beam
    /// flies from the lives display to Play in 0.5 s; at 1.2 s the burst effect and sound play; at
    /// about 1.3 s OnHeartPlayComplete receives the level id.
    /// </summary>
    private void PlayLifeMove(string _id)
    {
        PanelColliderEnable(true);

        // Any running tween on the life background is cancelled first so the pop always starts
        // from 0.001 scale.
        CancelPlayLeanTween(_lifeBG.gameObject);
        _lifeBG.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        LeanTween.scaleY(_lifeBG.gameObject, 1.0f, 1.0f).setEase(CurveLibrary.Instance.curve08);
        LeanTween.scaleX(_lifeBG.gameObject, 1.0f, 1.0f).setEase(CurveLibrary.Instance.curve08).setDelay(0.05f);

        ScheduledTaskManager.main.WaitFor(0.8f).Then(delegate
        {
            GameManager.Instance().EnergySystem.RemoveEnergy(1);
            _livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();

            liveBeamEffect.transform.localPosition = UpLeftAnchor.localPosition;
            liveBeamEffect.SetActive(false);
            liveBeamEffect.SetActive(true);
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));

            // The level id travels as the tween's completion parameter so OnHeartPlayComplete can
            // load the scene.
            LeanTween.moveLocal(liveBeamEffect, _startButton.localPosition, 0.5f).setEase(LeanTweenType.linear)
                .setOnComplete(OnHeartPlayComplete).setOnCompleteParam(_id);
            ScheduledTaskManager.main.WaitFor(0.4f).Then(delegate
            {
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("TimebombDispersed"));
                liveEffect.SetActive(false);
                liveEffect.SetActive(true);
            });
        });
    }

    /// <summary>
    /// Counts the play, shows or refreshes ads, logs the play and loads the level scene.
    /// </summary>
    private void OnHeartPlayComplete(object obj)
    {
        liveBeamEffect.SetActive(false);

        TileGameManager.Instance.playTimes++;
        Debug.Log("Is Online : " + ConnectionCenter.GetInstance().isOnline);
        if (GameConfigManager.Instance.toggleInterstitial && ConnectionManager.Instance.advEnabled)
        {
            // (playTimes + 1) % 2 is 0 when playTimes is odd: after the increment, 1 gives an
            // interstitial, 2 gives a banner, 3 an interstitial again.
            if (((TileGameManager.Instance.playTimes + 1) % 2) == 0)
            {
                AdvertisementManager.GetInstance().DestroyBanner();
                AdvertisementManager.GetInstance().LoadInterstitialAd(false);
            }
            else
            {
                AdvertisementManager.GetInstance().CreateBanner();
            }
        }
        StatisticsManager.Instance.LogLevelPlay(int.Parse(_currentID));

        // A rewarded video is loaded now if video ads are on and none is ready.
        if (GameConfigManager.Instance.toggleVideo && !AdvertisementManager.GetInstance().IsVideoAvailable())
        {
            Debug.Log("---------------LoadVideo When Game Start-----------------");
            AdvertisementManager.GetInstance().LoadVideo();

        }
        // The scene name is "Lv_" plus the id string as given, so id "12" loads "Lv_12"; unlike
        // the gift request, leading zeros are not removed.
        string _levelId = string.Empty;
        _levelId = (string)obj;
        Loader.LoadScene("Lv_" + _levelId);

    }

    /// <summary>
    /// Maps a level's count mode to its target label: None and Moves share the moves text, Times
    /// uses the timed text, and any other value returns an empty string.
    /// </summary>
    private string LevelTargetToString(CountEnum _enum)
    {
        string _result = string.Empty;
        switch (_enum)
        {
            case CountEnum.None:
                _result = Language.Get("LevelInfoPanel.Label.MovesTarget");
                break;
            case CountEnum.Moves:
                _result = Language.Get("LevelInfoPanel.Label.MovesTarget");
                break;
            case CountEnum.Times:
                _result = Language.Get("LevelInfoPanel.Label.TimedTarget");
                break;
            default:
                break;
        }
        return _result;
    }

    /// <summary>
    /// Fills the item slots from data; a null or empty array leaves the slots as they are.
    /// </summary>
    private void CreateLevelItem(ItemProperty[] data)
    {
        if (data == null || data.Length <= 0)
        {
            return;
        }

        // With three or more slots already built, each slot is reactivated and updated from the
        // entry with the same index, so data must have at least as many entries as slots.
        if (_levelItemList.Count >= 3)
        {
            for (int i = 0; i < _levelItemList.Count; i++)
            {
                _levelItemList[i].gameObject.SetActive(true);
                _levelItemList[i].UpdateComponent(data[i]);
            }

            // Gates items by level: the slot with id 2 is hidden below level 9 and the slot with
            // id 1 below level 13, so level 10 shows id 2 but not id 1.
            int _currenID = int.Parse(_currentID);
            if (_currenID < 9)
            {
                foreach (var comp in _levelItemList)
                {
                    if (comp.id == 2)
                    {
                        comp.gameObject.SetActive(false);
                    }
                }
            }
            if (_currenID < 13)
            {
                foreach (var comp in _levelItemList)
                {
                    if (comp.id == 1)
                    {
                        comp.gameObject.SetActive(false);
                    }
                }
            }
            _itemParentGrid.Reposition();

            return;
        }
        // First build: one slot per entry is created under the grid, given the item data and wired
        // to ClickItemHandle.
        Transform _tran = GameObjectUtil.LoadGameObject("Component/LevelItemComponent");
        for (int i = 0; i < data.Length; i++)
        {
            Transform _obj = GameObjectUtil.InstantiateObject(_tran);
            LevelItemComponent _com = _obj.GetComponent<LevelItemComponent>();
            _com.transform.parent = _itemParentGrid.transform;
            _com.transform.localPosition = Vector3.zero;
            _com.transform.localScale = Vector3.one;
            _com.UpdateComponent(data[i]);
            _levelItemList.Add(_com);

            UIEventListener.Get(_com.gameObject).onClick += ClickItemHandle;
        }

        int _levelNumber = int.Parse(_currentID);
        if (_levelNumber < 9)
        {
            foreach (var comp in _levelItemList)
            {
                if (comp.id == 2)
                {
                    comp.gameObject.SetActive(false);
                }
            }
        }
        if (_levelNumber < 13)
        {
            foreach (var comp in _levelItemList)
            {
                if (comp.id == 1)
                {
                    comp.gameObject.SetActive(false);
                }
            }
        }
        // New slots are laid out by the grid after a 0.1 s delay rather than at once.
        ScheduledTaskManager.main.WaitFor(0.1f).Then(delegate
       {
           _itemParentGrid.Reposition();
       });
    }

    /// <summary>
    /// Updates the stored count of the first slot whose type matches, reading the count from the
    /// item system.
    /// </summary>
    private void OnRefreshDestroyerItem(ItemType type)
    {
        foreach (LevelItemComponent com in _levelItemList)
        {
            if (com.itemType == type)
            {
                LevelItemComponent _com = com;
                _com.ItemCount = GameManager.Instance().ItemSystem.GetItemCount(_com.itemType);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the current energy; the "full" text replaces the resume label only when energy is
    /// full, and otherwise the label is left as it was.
    /// </summary>
    private void OnUpdateLivesLabel()
    {
        _livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();
        if (GameManager.Instance().EnergySystem.IsEnergySpaceFull())
        {
            _timeToResumeLabel.text = Language.Get("MapPanel.Label.Full");
        }
    }

    /// <summary>
    /// obj must be a string, the text for the time until the next life.
    /// </summary>
    private void OnUpdateTimeToResumeLabel(object obj)
    {
        string str = string.Empty;
        str = (string)obj;
        _timeToResumeLabel.text = str;
    }

    /// <summary>
    /// Hides the gift loading effect and opens GiftPanel, with MapPanel as parent when this panel
    /// is already closing to the map.
    /// </summary>
    private void OnLevelPackageToLevel()
    {
        SetLoadingEffectEnable(false);
        if (inClosing)
        {
            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.MapPanel;
            PanelController.DisplayPanel(UIPanelEnum.GiftPanel, info);
        }
        else
        {
            PanelController.DisplayPanel(UIPanelEnum.GiftPanel);
        }
    }

    /// <summary>
    /// A null argument counts as false; the network error is shown only when true is passed.
    /// </summary>
    private void OnLevelPackageFailed(object _showExc)
    {
        bool _isShow = false;
        if (_showExc != null)
        {
            _isShow = (bool)_showExc;
        }

        SetLoadingEffectEnable(false);
        if (_isShow)
        {
            PlayException(levelGiftExceptionTran, ExceptionEnum.NeedNetwork);
        }
    }

    /// <summary>
    /// Shows the login area or the leaderboard area depending on the Facebook connection, and
    /// requests the level leaderboard when connected.
    /// </summary>
    private void GetLeaderboard()
    {
        // Not connected: the logged-out area is shown, and its login button is hidden when
        // Facebook is not on the phone.
        if (!ConnectionManager.Instance.connectFacebookSuc)
        {
            WidgetEnable(loginedFBTran, false);
            WidgetEnable(unLoginFBTran, true);
            if (!TileGameManager.Instance.isFacebookOnPhone)
            {
                WidgetEnable(_loginFBButton, false);
            }
            return;
        }

        WidgetEnable(unLoginFBTran, false);
        WidgetEnable(loginedFBTran, true);

        WidgetEnable(leaderboardExceptionTran.transform, false);

        // Ensures the spinner exists, sends the request with the level and the in-game friend ids
        // joined by ConvertTool, then shows the spinner.
        GetLeaderLoadingEffect();
        SetLeaderLoadingEffectEnable(false);

        List<String> _friends = SocialPlatformManager.GetInstance().GetInGameFriendsIds(0);
        string _openids = string.Empty;
        if (_friends != null)
        {
            _openids = ConvertTool.GetListStringToString(_friends);
        }
        Dictionary<string, string> _dictArg = new Dictionary<string, string>();
        _dictArg.Add("level", _currentID);
        _dictArg.Add("f_openids", _openids);
        ConnectionManager.Instance.SentLevelLeaderboardRequest(_dictArg);
        SetLeaderLoadingEffectEnable(true);
    }

    /// <summary>
    /// Builds one row per leaderboard entry under the grid, then starts filling names and pictures;
    /// a null argument gives an empty board.
    /// </summary>
    public void OnLevelLeaderboardShow(object obj)
    {
        SetLeaderLoadingEffectEnable(false);
        List<LeaderboardData> _list = new List<LeaderboardData>();
        if (obj != null)
        {
            _list = obj as List<LeaderboardData>;
        }
        _leadList.Clear();
        Transform _tran = GameObjectUtil.LoadGameObject("Component/LeaderboardComponent");
        foreach (LeaderboardData _data in _list)
        {
            Transform _obj = GameObjectUtil.InstantiateObject(_tran);
            LeaderboardComponent _com = _obj.GetComponent<LeaderboardComponent>();
            _com.transform.parent = _levelLeaderboardGrid.transform;
            _com.transform.localPosition = Vector3.zero;
            _com.transform.localScale = Vector3.one;

            // Ranks below 10 get a leading zero, so rank 7 is named LeaderboardComponent-07 and
            // rank 12 LeaderboardComponent-12, which keeps name order equal to rank order up to
            // rank 99.
            if (_data.rank < 10)
            {
                _com.name = "LeaderboardComponent-0" + _data.rank;
            }
            else if (_data.rank >= 10)
            {
                _com.name = "LeaderboardComponent-" + _data.rank;
            }

            _com.UpdateComponent(_data);

            // Rows go into _levelLeaderboardList for destruction by ReSet, and into _leadList for
            // the picture pass.
            _levelLeaderboardList.Add(_com);

            _leadList.Add(_com);
        }
        _levelLeaderboardGrid.Reposition();
        _levelLeaderboardScroll.ResetPosition();

        // Pending picture requests are cleared before new ones are made for these rows.
        ConnectionCenter.GetInstance().ClearPicRequestList();

        SetNextComponent();
    }

    /// <summary>
    /// Takes the first waiting row, then every remaining row, so one call requests pictures for all
    /// rows and leaves _leadList empty.
    /// </summary>
    private void SetNextComponent()
    {
        if (_leadList != null && _leadList.Count > 0)
        {
            LeaderboardComponent _curCom = _leadList[0];
            _leadList.RemoveAt(0);
            SetFriendPicture(_curCom);
        }

        if (_leadList != null && _leadList.Count > 0)
        {
            foreach (LeaderboardComponent _com in _leadList)
            {
                SetFriendPicture(_com);
            }
            _leadList.Clear();
        }
    }

    /// <summary>
    /// The player's own row uses SelfInfo. Other rows look up the friend by openid. A row whose
    /// info or picture address is missing keeps the nickname from its data and the default picture.
    /// </summary>
    private void SetFriendPicture(LeaderboardComponent _com)
    {
        // The player's own row is found by comparing the row's openid with the current OpenID.
        if (_com.info.openid == ConnectionManager.Instance.OpenID)
        {
            if (ConnectionManager.Instance.SelfInfo != null && !string.IsNullOrEmpty(ConnectionManager.Instance.SelfInfo.profilePictureAddress))
            {
                _com._nameLabel.text = ConnectionManager.Instance.SelfInfo.nickName;
                ConnectionCenter.GetInstance().GetPicByAddress(ConnectionManager.Instance.SelfInfo.profilePictureAddress, 5f, 10f, delegate(Texture2D obj)
                {
                    if (obj == null)
                    {
                        return;
                    }

                    // A row destroyed by ReSet before its picture arrives fails Unity's null
                    // check, and the texture is dropped.
                    if (_com != null)
                    {
                        _com.PlayerPicture = obj;
                    }
                });
            }
        }
        else
        {
            SocialPlayerInfo _info = SocialPlatformManager.GetInstance().GetFriendInfoById(_com.info.openid);
            Debug.Log("_info :" + (_info != null ? _info.nickName : null));
            if (_info != null && !string.IsNullOrEmpty(_info.profilePictureAddress))
            {
                _com._nameLabel.text = _info.nickName;
                ConnectionCenter.GetInstance().GetPicByAddress(_info.profilePictureAddress, 5f, 10f, delegate(Texture2D obj)
                {
                    if (obj == null)
                    {
                        return;
                    }

                    if (_com != null)
                    {
                        _com.PlayerPicture = obj;
                    }
                });
            }
        }
    }

    /// <summary>
    /// A failed leaderboard request only hides the spinner; the logged-in area stays up with no
    /// rows.
    /// </summary>
    private void OnLeaderboardFailed()
    {
        SetLeaderLoadingEffectEnable(false);
    }

    /// <summary>
    /// Counts down the Facebook login timeout each frame; at zero it unsubscribes all four login
    /// events, logs out, ends the loading state and shows the network error.
    /// </summary>
    private void Update()
    {
        if (loginTimeOut)
        {
            if (countDownSecond > 0f)
            {
                countDownSecond -= Time.deltaTime;
            }
            else
            {
                loginTimeOut = false;

                SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
                SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
                SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
                SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;

                SocialPlatformManager.GetInstance().Loggout();

                SetLeaderLoadingEffectEnable(false);
                FBColliderEnable(false);

                PlayException(leaderboardExceptionTran, ExceptionEnum.NeedNetwork);
            }
        }
    }

    /// <summary>
    /// Starts a Facebook login when the game is connected to its server and no connection is
    /// already in progress; otherwise the click does nothing.
    /// </summary>
    private void FBLoadHandle(GameObject go)
    {
        if (TileGameManager.Instance.isConnectServer)
        {

            if (ConnectionManager.Instance.isConnecting)
            {
                return;
            }

            SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

            // An error message still on screen from an earlier attempt is closed first.
            if (isExcPlaying && leaderboardExceptionTran != null)
            {
                CloseExcepDirectly(leaderboardExceptionTran);
            }

            // With Facebook on the phone, the four login callbacks are subscribed, the area is
            // blocked with the spinner, and the seven-second countdown and a local notification
            // start along with the login.
            if (TileGameManager.Instance.isFacebookOnPhone)
            {
                SocialPlatformManager.GetInstance().OnPlayerLoggedIn += OnPlayerLoggedIn;
                SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn += OnPlayerFailedToLoggIn;
                SocialPlatformManager.GetInstance().OnPlayerInfoArrived += OnPlayerInfoArrived;
                SocialPlatformManager.GetInstance().OnFailedToGetUserInfo += OnFailedToGetUserInfo;

                SetLeaderLoadingEffectEnable(true);
                FBColliderEnable(true);
                SocialPlatformManager.GetInstance().LoginFacebook();

                countDownSecond = 7f;
                loginTimeOut = true;

                notify = NotificationManager.GetInstance().CreateAndScheduleNotification(5, "Facebook Connection Timeout", "Connection to facebook timeout, please click to return to game.", true, 0);
            }
            else
            {
                GetLeaderLoadingEffect();
                SetLeaderLoadingEffectEnable(true);
                FBColliderEnable(true);

                ConnectionManager.Instance.connectFacebookSuc = true;
                ConnectionManager.Instance.LastloginType = LoginTypeEnum.None;
                ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.Facebook;
                ConnectionManager.Instance.OpenID = "21230321421101679900123321";

                Dictionary<string, string> _dictArg = new Dictionary<string, string>();
                _dictArg.Add("openid", ConnectionManager.Instance.OpenID);
                _dictArg.Add("nickname", "me");
                ConnectionManager.Instance.SentLoginRequest(_dictArg);
            }
        }
    }

    /// <summary>
    /// Removes only the login success and failure handlers; the info handlers stay attached and the
    /// timeout keeps running until OnPlayerInfoArrived or OnFailedToGetUserInfo clears it.
    /// </summary>
    private void OnPlayerLoggedIn()
    {
        Debug.Log("====OnPlayerLoggedIn====");
        SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
        SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
    }

    /// <summary>
    /// Stops the countdown, removes the login handlers, ends the loading state and shows the
    /// network error.
    /// </summary>
    private void OnPlayerFailedToLoggIn(string _str)
    {
        loginTimeOut = false;

        SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
        SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
        Debug.Log("OnPlayerFailedToLoggIn");

        SetLeaderLoadingEffectEnable(false);
        FBColliderEnable(false);

        PlayException(leaderboardExceptionTran, ExceptionEnum.NeedNetwork);
    }

    /// <summary>
    /// A null info is treated as a failed info request; otherwise the player becomes the Facebook
    /// user and the server login is sent with their id and nickname.
    /// </summary>
    private void OnPlayerInfoArrived(SocialPlayerInfo _info)
    {
        loginTimeOut = false;

        SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
        SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;

        if (_info == null)
        {
            Debug.Log("OnFailedToGetUserInfo");

            SetLeaderLoadingEffectEnable(false);
            FBColliderEnable(false);

            PlayException(leaderboardExceptionTran, ExceptionEnum.NeedNetwork);
            return;
        }

        Debug.LogError("OnPlayerInfoArrived: " + _info.id + " " + _info.nickName);
        ConnectionManager.Instance.SelfInfo = _info;

        ConnectionManager.Instance.connectFacebookSuc = true;
        ConnectionManager.Instance.LastloginType = LoginTypeEnum.None;
        ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.Facebook;
        ConnectionManager.Instance.OpenID = _info.id;

        Dictionary<string, string> _dictArg = new Dictionary<string, string>();
        _dictArg.Add("openid", _info.id);
        _dictArg.Add("nickname", _info.nickName);
        ConnectionManager.Instance.SentLoginRequest(_dictArg);
    }

    /// <summary>
    /// Stops the countdown, removes the info handlers, ends the loading state and shows the network
    /// error.
    /// </summary>
    private void OnFailedToGetUserInfo(string _str)
    {
        loginTimeOut = false;

        Debug.LogError("OnFailedToGetUserInfo: " + _str);

        SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
        SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;

        SetLeaderLoadingEffectEnable(false);
        FBColliderEnable(false);

        PlayException(leaderboardExceptionTran, ExceptionEnum.NeedNetwork);
    }

    /// <summary>
    /// A null argument counts as false; the leaderboard spinner and Facebook collider are both set
    /// to the value given.
    /// </summary>
    private void OnSetLoadingEffect(object _obj)
    {
        bool _isActive = false;
        if (_obj != null)
        {
            _isActive = (bool)_obj;
        }
        SetLeaderLoadingEffectEnable(_isActive);
        FBColliderEnable(_isActive);
    }

    /// <summary>
    /// Undoes a Facebook connection: shows the error if asked, clears the connected and connecting
    /// flags, and logs out of the platform.
    /// </summary>
    private void OnCancelDataCombin(object _obj)
    {
        if (_obj != null)
        {
            bool _showExc = (bool)_obj;
            if (_showExc)
            {
                PlayException(leaderboardExceptionTran, ExceptionEnum.NeedNetwork);
            }
        }

        ConnectionManager.Instance.connectFacebookSuc = false;
        ConnectionManager.Instance.isConnecting = false;
        // When there was no earlier login type, the login type and account go back to the device
        // Uuid.
        if (ConnectionManager.Instance.LastloginType == LoginTypeEnum.None)
        {
            ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.None;
            ConnectionManager.Instance.Account = ConnectionManager.Instance.Uuid;
        }

        SocialPlatformManager.GetInstance().Loggout();
    }

    /// <summary>
    /// After a server login, reloads energy and the backpack, fetches the leaderboard, resets every
    /// slot's check and count, empties the selection, clears the gift flags, and tells the UI to
    /// refresh.
    /// </summary>
    private void OnUserLogined()
    {
        GameManager.Instance().EnergySystem.DeserializeEnergy();
        GameManager.Instance().EnergySystem.InitNewEnergy();
        GameManager.Instance().ItemSystem.DeserializeBackpack();

        SetLeaderLoadingEffectEnable(false);
        FBColliderEnable(false);
        GetLeaderboard();
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel, null);

        foreach (LevelItemComponent com in _levelItemList)
        {
            com.CheckItem(false);
            com.ItemCount = GameManager.Instance().ItemSystem.GetItemCount(com.itemType);
        }
        useItemDataList.Clear();

        ConnectionManager.Instance.isRecivingGift = false;
        TileGameManager.Instance.hasDailyGiftToGet = false;
        TileGameManager.Instance.hasGettedGift = false;
        TileGameManager.Instance.openedDailyPanel = false;
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnRefeshAfterFB, null);
    }

    #endregion

    #region tool

    /// <summary>
    /// Creates the spinner on first use, then always reparents it to the leaderboard background
    /// with a neutral transform and leaves it hidden.
    /// </summary>
    private void GetLeaderLoadingEffect()
    {
        if (_leaderLoadingEffect == null)
        {
            Transform _tran = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/LoadingEffect");
            _leaderLoadingEffect = GameObjectUtil.InstantiateObject(_tran.transform);
        }

        _leaderLoadingEffect.parent = _leaderboardBg;
        _leaderLoadingEffect.localPosition = Vector3.zero;
        _leaderLoadingEffect.localEulerAngles = Vector3.zero;
        _leaderLoadingEffect.localScale = Vector3.one;
        SetLeaderLoadingEffectEnable(false);
    }

    /// <summary>
    /// Does nothing until GetLeaderLoadingEffect has created the spinner.
    /// </summary>
    private void SetLeaderLoadingEffectEnable(bool isActive)
    {
        if (_leaderLoadingEffect == null)
        {
            return;
        }

        _leaderLoadingEffect.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Clears per-open state; item slots are only unchecked, not destroyed, because CreateLevelItem
    /// reuses them on the next Open.
    /// </summary>
    private void ReSet()
    {
        _currentID = string.Empty;
        inClosing = false;

        foreach (var com in _levelItemList)
        {
            com.CheckItem(false);
        }
        useItemDataList.Clear();
        _leadList.Clear();

        ClearLeaderboardItems(_levelLeaderboardList);
    }

    /// <summary>
    /// Destroys each slot and empties the list; an empty or null list is left alone.
    /// </summary>
    private void ClearLevelItems(List<LevelItemComponent> _com)
    {
        if (_com == null || _com.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < _com.Count; i++)
        {
            DestroyObject(_com[i].gameObject);
        }
        _com.Clear();
    }

    /// <summary>
    /// Destroys each leaderboard row and empties the list; Unity removes the objects at the end of
    /// the frame.
    /// </summary>
    private void ClearLeaderboardItems(List<LeaderboardComponent> _com)
    {
        if (_com == null || _com.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < _com.Count; i++)
        {
            DestroyObject(_com[i].gameObject);
        }
        _com.Clear();
    }

    /// <summary>
    /// On resume, cancels the timeout notification if one was scheduled; the field keeps its
    /// reference afterwards.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (notify != null)
            {
                NotificationManager.GetInstance().CancelNotification(notify);
            }
        }
    }

    #endregion

    /// <summary>
    /// ReSet runs before the base close so the selection and leaderboard rows are cleared first.
    /// </summary>
    public override void Close()
    {
        ReSet();
        base.Close();
    }

    #region animation

    /// <summary>
    /// Slides the panel from x -700 to 0 and brings the top anchors down and the bottom anchor up
    /// over 0.6 s, while the mask fades from 0 to 0.4 alpha over 0.4 s.
    /// </summary>
    private void PlayOpenAnimation()
    {
        CurveInfo _horInfo = new CurveInfo();
        _horInfo.tranObj = _transform;
        _horInfo.curveObj = CurveLibrary.Instance.curve06;
        _horInfo.timeObj = 0.6f;
        _horInfo.fromValue = -700f;
        _horInfo.toValue = 0f;
        MoveHorizontalTranByCurve(_horInfo);

        CurveInfo _upRightInfo = new CurveInfo();
        _upRightInfo.tranObj = UpRightAnchor;
        _upRightInfo.curveObj = CurveLibrary.Instance.curve06;
        _upRightInfo.timeObj = 0.6f;
        _upRightInfo.fromValue = 130f;
        _upRightInfo.toValue = -130f;
        MoveAnchorByTop(_upRightInfo);

        CurveInfo _upLeftInfo = new CurveInfo();
        _upLeftInfo.tranObj = UpLeftAnchor;
        _upLeftInfo.curveObj = CurveLibrary.Instance.curve06;
        _upLeftInfo.timeObj = 0.6f;
        _upLeftInfo.fromValue = 80f;
        _upLeftInfo.toValue = -80f;
        MoveAnchorByTop(_upLeftInfo);

        CurveInfo _bottomInfo = new CurveInfo();
        _bottomInfo.tranObj = bottomAnchor;
        _bottomInfo.curveObj = CurveLibrary.Instance.curve06;
        _bottomInfo.timeObj = 0.6f;
        _bottomInfo.fromValue = -45f;
        _bottomInfo.toValue = 41f;
        MoveAnchorByButtom(_bottomInfo);

        CurveInfo _alphaInfo = new CurveInfo();
        _alphaInfo.tranObj = _mask;
        _alphaInfo.timeObj = 0.4f;
        _alphaInfo.fromValue = 0f;
        _alphaInfo.toValue = 0.4f;
        PlayAlphaByCurve(_alphaInfo);
    }

    /// <summary>
    /// Reverses the open animation in 0.3 s for the panel and 0.2 s for the top anchors and mask,
    /// while the bottom anchor still uses curve06 over 0.6 s.
    /// </summary>
    private void PlayCloseAnimation()
    {
        CurveInfo _horInfo = new CurveInfo();
        _horInfo.tranObj = _transform;
        _horInfo.curveObj = CurveLibrary.Instance.curve07;
        _horInfo.timeObj = 0.3f;
        _horInfo.fromValue = 0f;
        _horInfo.toValue = -700f;
        MoveHorizontalTranByCurve(_horInfo);

        CurveInfo _upRightInfo = new CurveInfo();
        _upRightInfo.tranObj = UpRightAnchor;
        _upRightInfo.curveObj = CurveLibrary.Instance.curve07;
        _upRightInfo.timeObj = 0.2f;
        _upRightInfo.fromValue = -130f;
        _upRightInfo.toValue = 130f;
        MoveAnchorByTop(_upRightInfo);

        CurveInfo _upLeftInfo = new CurveInfo();
        _upLeftInfo.tranObj = UpLeftAnchor;
        _upLeftInfo.curveObj = CurveLibrary.Instance.curve07;
        _upLeftInfo.timeObj = 0.2f;
        _upLeftInfo.fromValue = -80f;
        _upLeftInfo.toValue = 80f;
        MoveAnchorByTop(_upLeftInfo);

        CurveInfo _bottomInfo = new CurveInfo();
        _bottomInfo.tranObj = bottomAnchor;
        _bottomInfo.curveObj = CurveLibrary.Instance.curve06;
        _bottomInfo.timeObj = 0.6f;
        _bottomInfo.fromValue = 41f;
        _bottomInfo.toValue = -45f;
        MoveAnchorByButtom(_bottomInfo);

        CurveInfo _alphaInfo = new CurveInfo();
        _alphaInfo.tranObj = _mask;
        _alphaInfo.timeObj = 0.2f;
        _alphaInfo.fromValue = 0.4f;
        _alphaInfo.toValue = 0f;
        PlayAlphaByCurve(_alphaInfo);
    }

    #endregion
}

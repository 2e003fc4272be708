/*
 * Runs the in-level HUD of a tile-matching game. It reads the level data from TileGameManager,
 * builds the target icons, item buttons and anger rows, and then keeps counters, score, health
 * bars and banners in step with events the game manager raises. Awake finds the scene markers and
 * attaches click and drag listeners, and EventButtonGroup routes each clicked object to its
 * handler. Start plays the target intro and, after a short delay, calls WaitForSecond to fill the
 * HUD once the level data exists. Open subscribes to the manager's events; Close and OnDestroy
 * remove them. Item use is a small state machine kept in _currentItemType, inInfoShow and
 * TileGameManager.gameStateEnum. Restart or exit requests made during a no-match shuffle are
 * stored as flags and carried out when the shuffle completes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 层次项
/// </summary>
/// <description>
/// AimGroup
/// RightTop
/// BloodGroup
///		PrinBloodTool
///		EnemyBloodTool
///		PrinBloodAngry
///		EnemyBloodAngry
/// Setting
///	</description>

public class MenuPanel : GameBasePanel
{
    #region 属性

    /// <summary>
    /// The two buttons inside _directionChooseTran. DirectionChooseHandle compares the clicked
    /// object against them to pick the orientation for the magic-stick item.
    /// </summary>
    public Transform _horizatolButton;
    public Transform _verticalButton;
    public Transform _directionChooseTran;
    /// <summary>
    /// Set by OnUseHorizontalMagicStick to the chosen tile's element, so the two choices preview
    /// the special tile each direction would produce.
    /// </summary>
    public UISprite horiztalSprite;
    public UISprite verticalSprite;
    public UISprite backgroundSprite;
    /// <summary>
    /// Enabled and disabled together with _directionChooseTran.
    /// </summary>
    public UISprite maskSprite;
    /// <summary>
    /// Grid that InitItem fills with the in-level item buttons.
    /// </summary>
    public UIGrid _itemParent;
    /// <summary>
    /// Starts as a fresh instance and is replaced by TileGameManager's level data in WaitForSecond,
    /// about 0.2 s after Start. Handlers that run before then read the fresh instance's defaults.
    /// </summary>
    private LevelInfoData _levelInfoData = new LevelInfoData();

    /// <summary>
    /// SetMiddleGroupPos sets the UIAnchor vertical pixel offsets of this group, the collect group
    /// and the blood group from projected scene markers.
    /// </summary>
    public Transform _labelGroup;
    public Transform _collectGroup;
    public Transform _rightTop;
    public Transform _topCenter;
    /// <summary>
    /// Both banners rest at smallVec scale. OnShowNoMatched and OnShowAwardTime grow and shrink
    /// them with scale curves.
    /// </summary>
    public Transform _noMatchTran;
    public Transform _awardTran;
    /// <summary>
    /// Slid in and out by ShowAim and WaitforMouseUp to present the level targets.
    /// </summary>
    public Transform _aimGroup;
    public TextMeshProController collectLabel;
    public TextMeshProController aimLabel;
    /// <summary>
    /// Holds the larger, label-less copies of the target icons shown during the intro. _collectGrid
    /// holds the counting copies.
    /// </summary>
    public UIGrid _aimGrid;

    /// <summary>
    /// Slid 1070 anchor units up or down by SettingAnimation when SettingHandle opens or closes the
    /// settings.
    /// </summary>
    public Transform _settingGroup;
    public Transform _musicButton;
    public Transform _soundButton;
    public Transform _replayButton;
    public Transform _exitButton;
    public Transform _settingButton;
    public Transform _cancelButton;
    /// <summary>
    /// Activated only in guided levels, at the end of WaitforMouseUp. Its click skips the guide.
    /// </summary>
    public Transform _skipButton;
    public UISprite _settingButtonSprite;
    /// <summary>
    /// Mute overlays. They are enabled whenever SoundManager reports the matching channel as muted.
    /// </summary>
    public UISprite _musicMute;
    public UISprite _soundMute;
    public UISprite guideLableBackground;
    public UISprite guideArrow;
    public UISprite guideMask;


    public Transform _bloodGroup;
    public Transform _guideGroup;
    /// <summary>
    /// Health bars. AddStateObj receives a signed change and the level's maximum health. The two
    /// angry tools are anger meters fed through AddToCurrentValueDir.
    /// </summary>
    public LabelUpTool _enemyTool;
    public LabelUpTool _hamsterTool;
    public LabelUpTool _enemyAngryTool;
    public LabelUpTool _hamsterAngryTool;
    /// <summary>
    /// Star-threshold score bar. In battle levels WaitForSecond reparents it under _topCenter.
    /// </summary>
    public ScoreProcessComponent _scoreProcessComponent;
    /// <summary>
    /// Shows the remaining moves or seconds. _typeLabel shows the localized word for the level's
    /// count type and is rewritten whenever the number changes.
    /// </summary>
    public TextMeshProController _typeCountLabel;
    public TextMeshProController _typeLabel;
    public TextMeshProController _scoreLabel;
    public UIGrid _collectGrid;
    public TextMeshProController _guideLabel;
    /// <summary>
    /// Replayed by OnConditionChange for each new remaining-moves value from 5 down to 1.
    /// </summary>
    public GameObject warningEffect;
    /// <summary>
    /// Rows of element icons listed as anger sources for the hero and the enemy. Both are filled
    /// only in battle levels.
    /// </summary>
    public UIGrid _heroCollectGrid;
    public UIGrid _enemyCollectGrid;
    /// <summary>
    /// Item description popup. Its arrow points at the selected item button, and its use, close and
    /// no-remind buttons lead to UseHandle, CloseInfoHandle and NoRemindHandle.
    /// </summary>
    public Transform itemInfoGroup;
    public UISprite arror;
    public TextMeshProController itemNameLabel;
    public TextMeshProController itemDesLabel;
    public UITexture itemTexture;
    public Transform useButton;
    public Transform closeInfoButton;
    public Transform noRemindButton;
    public Transform noRemindLabel;
    /// <summary>
    /// Total move or second budget read from the level. Extra-moves, extra-time and resurrection
    /// items raise it, and typeLeft is recomputed from it as typeCount minus the amount used.
    /// </summary>
    private int typeCount;
    private int typeLeft;
    private int score;
    /// <summary>
    /// Decremented by OnConditionChange once per new move count in battle levels, and never below
    /// zero.
    /// </summary>
    private int enemyFightCount;
    /// <summary>
    /// Last move count seen by OnConditionChange, so enemyFightCount drops once per move and not
    /// once per condition event.
    /// </summary>
    private int currentMoves;
    /// <summary>
    /// Near-zero scale that keeps the banners invisible until their scale curves grow them.
    /// </summary>
    private Vector3 smallVec = new Vector3(0.001f, 0.001f, 0.001f);
    private bool canPurchase = true;
    /// <summary>
    /// True while the settings group is open. SettingHandle flips it, and CancelHandle and
    /// OpenSettingCollider read it.
    /// </summary>
    private bool setting;

    /// <summary>
    /// Item state handed in by OnUseHorizontalMagicStick and passed back to ItemSystem.UseItem once
    /// a direction is chosen.
    /// </summary>
    private ItemStateDate _itemStateDate = new ItemStateDate();

    #endregion

    #region 变量

    /// <summary>
    /// Item buttons created by InitItem. EventButtonGroup searches this list for clicks that match
    /// no fixed button.
    /// </summary>
    public List<LevelItemComponent> _levelItemComponentList;
    /// <summary>
    /// Only the counting icons in _collectGrid. The _aimGrid copies and the anger icons are left
    /// out, so count updates touch only the visible counters.
    /// </summary>
    private List<CollectComponent> _collectComponentList;
    /// <summary>
    /// Scene markers found in Awake. Any of them may be null, and SetMiddleGroupPos then falls back
    /// to zero or to the label group's offset.
    /// </summary>
    private Transform _bloodPos;
    private Transform _screenBottom;
    private Transform _collectPos;
    private Transform _collectTilePos;
    private Camera _battleCamera;
    /// <summary>
    /// Cooldown in seconds for the music, sound, restart and exit buttons, set to 0.3 in Start.
    /// </summary>
    private float settingButtonCoolDown;

    /// <summary>
    /// Item currently selected from the item bar; ItemType.None means no selection. It is cleared
    /// when the item is activated, cancelled, bought or its popup is closed.
    /// </summary>
    private ItemType _currentItemType;
    /// <summary>
    /// Latched true at the first left mouse release and not reset in this class. WaitforMouseUp
    /// uses it to cut the target display short.
    /// </summary>
    private bool MouseUp = false;
    /// <summary>
    /// Anchors for the beam effect in OnLeftConvert. tmpPos marks the beam's start, and tmpToPos is
    /// moved to the target tile through effectToPos.
    /// </summary>
    public Transform effectPos;
    public Transform tmpPos;
    public Transform effectToPos;
    public Transform tmpToPos;
    /// <summary>
    /// Visible while OnLeftCount reports a non-zero count.
    /// </summary>
    public GameObject flashEffect;

    /// <summary>
    /// Set while an anger meter is draining after it filled. Anger changes are ignored until the
    /// refill callback clears the flag.
    /// </summary>
    private bool isGoodAngerFull;
    private bool isBadAngerFull;
    /// <summary>
    /// Remaining-moves value that last triggered the warning effect, so each value from 5 down to 1
    /// triggers it once.
    /// </summary>
    private int _currTypeLeft;
    /// <summary>
    /// True between OnShowNoMatched and OnNoMatchedComplete. While it is set, restart and exit
    /// requests are stored in _clickedRestart or _clickedToMap instead of loading a scene at once.
    /// </summary>
    private bool isInNoMatch;
    private bool canClickSettingButton;
    /// <summary>
    /// Set once the player leaves or restarts. After that OnShowNoMatched does nothing.
    /// </summary>
    private bool _clickedBack;
    private bool _clickedRestart;
    private bool _clickedToMap;
    /// <summary>
    /// True while the item description popup is open. Tiles are locked with CantMoveTiles during
    /// that time.
    /// </summary>
    private bool inInfoShow;
    /// <summary>
    /// State of the no-remind checkbox. UseHandle saves it as the NoRemindMark entry, and a saved
    /// entry makes later item clicks skip the popup.
    /// </summary>
    private bool activeNoRemind;
    #endregion

    #region Unity function

    /// <summary>
    /// Creates the component lists, finds the optional layout markers and the bottom camera, and
    /// attaches listeners to every fixed button. It runs before Start, which relies on these
    /// references.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _collectComponentList = new List<CollectComponent>();
        _levelItemComponentList = new List<LevelItemComponent>();


        // Each marker lookup runs twice, once to test for null and once to read the transform. A
        // missing marker leaves its field null.
        if (GameObjectUtil.FindObjectByType<BloodPos>() != null)
            _bloodPos = GameObjectUtil.FindObjectByType<BloodPos>().transform;

        if (GameObjectUtil.FindObjectByType<ScreenBottom>() != null)
            _screenBottom = GameObjectUtil.FindObjectByType<ScreenBottom>().transform;

        if (GameObjectUtil.FindObjectByType<CollectPos>() != null)
            _collectPos = GameObjectUtil.FindObjectByType<CollectPos>().transform;

        if (GameObjectUtil.FindObjectByType<CollectTilePos>() != null)
            _collectTilePos = GameObjectUtil.FindObjectByType<CollectTilePos>().transform;

        // Requires an object tagged "ButtomCamera" that carries a Camera. If FindGameObjectWithTag
        // returns null, the GetComponent call throws.
        _battleCamera = GameObject.FindGameObjectWithTag("ButtomCamera").GetComponent<Camera>();

        #region event handle

        // Every fixed button gets the click listener. Most also get the drag listener;
        // noRemindButton and _settingButton get the click listener only.
        UIEventListener.Get(useButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(useButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(closeInfoButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(closeInfoButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(noRemindButton.gameObject).onClick += OnClickEvent;

        UIEventListener.Get(_horizatolButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_horizatolButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_verticalButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_verticalButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_musicButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_musicButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_soundButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_soundButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_replayButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_replayButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_exitButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_exitButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(_settingButton.gameObject).onClick += OnClickEvent;

        UIEventListener.Get(_cancelButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_cancelButton.gameObject).onDrag += OnDragEvent;
        #endregion
    }

    /// <summary>
    /// Routes a clicked object to its handler by comparing object identity in a fixed order. Item
    /// buttons come last and are found by a linear search of _levelItemComponentList. An object
    /// that matches nothing is ignored.
    /// </summary>
    protected override void EventButtonGroup(GameObject go)
    {
        // A null object is ignored before any field is compared.
        if (go == null)
        {
            return;
        }

        if (_horizatolButton.gameObject == go || _verticalButton.gameObject == go)
        {
            DirectionChooseHandle(go);
        }
        else if (_musicButton.gameObject == go)
        {
            ToggleMusicHandle(go);
        }
        else if (_soundButton.gameObject == go)
        {
            ToggleSFXHandle(go);
        }
        else if (_replayButton.gameObject == go)
        {
            ReStartHandle(go);
        }
        else if (_exitButton.gameObject == go)
        {
            ToMapHandle(go);
        }
        else if (_settingButton.gameObject == go)
        {
            SettingHandle(go);
        }
        else if (_cancelButton.gameObject == go)
        {
            CancelHandle(go);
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
        else
        {
            foreach (var tmpItem in _levelItemComponentList)
            {
                if (tmpItem.gameObject == go)
                {
                    UseItemHandle(go);
                    break;
                }
            }
        }
    }
    // Use this for initialization
    protected override void Start()
    {
        // GuideManager registration waits one frame. In guided levels isShow is cleared here and
        // set true again at the end of WaitforMouseUp, once the target intro has finished.
        base.Start();
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            if (ConditionConfig.Instance.hasColliderMask)
            {
                GuideManager.Instance().menuPanel = this;
                GuideManager.Instance().isShow = false;
            }
        });

        // The mute overlays start from SoundManager's current state, so settings saved earlier
        // show correctly.
        _soundMute.enabled = SoundManager.IsSFXMuted();
        _musicMute.enabled = SoundManager.IsMusicMuted();
        // canClickOrDrag belongs to the base panel. SettingHandle clears it while the settings
        // slide, and OpenSettingCollider sets it again.
        canClickOrDrag = true;
        canClickSettingButton = true;
        settingButtonCoolDown = 0.3f;

        WidgetEnable(_directionChooseTran, false);
        maskSprite.enabled = false;

        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;

        // The banners start at near-zero scale so their grow curves start from nothing, and the
        // award banner is also hidden outright.
        _noMatchTran.localScale = smallVec;
        _awardTran.localScale = smallVec;
        WidgetEnable(_awardTran, false);

        // Turning the warning effect off here lets OnConditionChange restart it cleanly with
        // SetActive(true).
        if (warningEffect.activeSelf)
        {
            warningEffect.SetActive(false);
        }

        _scoreLabel.text = "0";

        //等LevelTileGameController中Start计算完毕
        ScheduledTaskManager.main.WaitFor(0.2f).Then(() =>
        {
            WaitForSecond();
            // tmpPos is reparented under effectPos here, after the level data is read.
            // OnLeftConvert reads tmpPos.localPosition in effectPos space.
            tmpPos.parent = effectPos;
        });

        // ShowAim's slide starts after 0.8 s, later than the 0.2 s data load above, so the aim
        // grid already holds the target icons when it comes into view.
        ShowAim();
        SetMiddleGroupPos();
    }

    /// <summary>
    /// Places three HUD groups vertically by projecting scene markers to screen pixels and using
    /// the y value as the UIAnchor pixel offset. A missing marker falls back to zero, or to the
    /// label group's offset for the collect group.
    /// </summary>
    private void SetMiddleGroupPos()
    {
        var iceStonePos = Vector3.zero;
        if (_screenBottom != null)
            iceStonePos = _battleCamera.WorldToScreenPoint(_screenBottom.position);

        _labelGroup.GetComponent<UIAnchor>().pixelOffset.y = iceStonePos.y;

        var bloodPos = Vector3.zero;
        if (_bloodPos != null)
            bloodPos = _battleCamera.WorldToScreenPoint(_bloodPos.position);

        _bloodGroup.GetComponent<UIAnchor>().pixelOffset.y = bloodPos.y;


        var colPos = Vector3.zero;
        var colTilePos = Vector3.zero;
        // The collect group sits halfway between the two projected markers. For example, a tile
        // marker at y 300 and a collect marker at y 500 give an offset of 300 + (500 - 300) / 2 =
        // 400. The tile marker is projected through Camera.main, not the bottom camera.
        if (_collectPos != null && _collectTilePos != null)
        {
            colPos = _battleCamera.WorldToScreenPoint(_collectPos.position);
            colTilePos = Camera.main.WorldToScreenPoint(_collectTilePos.position);
            _collectGroup.GetComponent<UIAnchor>().pixelOffset.y = colTilePos.y + (colPos.y - colTilePos.y) / 2;
        }
        else
        {
            _collectGroup.GetComponent<UIAnchor>().pixelOffset.y = iceStonePos.y;
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        // Latches the first left mouse release. Later releases change nothing because the flag is
        // not cleared.
        if (!MouseUp)
        {
            if (Input.GetMouseButtonUp(0))
            {
                MouseUp = true;
            }
        }
    }

    /// <summary>
    /// 显示目标动画
    /// </summary>
    private void ShowAim()
    {
        // Locks tile input for the whole intro. WaitforMouseUp unlocks it after the aim group
        // slides back out.
        if (TileGameManager.Instance.gameStateEnum != GameStateEnum.CantMoveTiles)
        {
            TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
        }
        // Timeline: after 0.8 s the aim group slides in by 1550 over 0.6 s. After another 0.8 s
        // the 0.5 s hold countdown starts in WaitforMouseUp.
        ScheduledTaskManager.main.WaitFor(0.8f).Then(() =>
        {
            var time = 0.5f;
            var _info = new CurveInfo();
            _info.tranObj = _aimGroup;
            _info.delayObj = 0f;
            _info.timeObj = 0.6f;
            AimGroupAnimation(_info, 1550);

            ScheduledTaskManager.main.WaitFor(0.8f).Then(() =>
            {
                WaitforMouseUp(time, _info);
            });
        });
    }

    /// <summary>
    /// Counts the hold time down one frame at a time through scheduled callbacks rather than a
    /// loop, so the game keeps running. A mouse release ends the hold at once. Example: at 60 fps a
    /// 0.5 s hold lasts about 30 frames. The aim group then slides back out, and 0.4 s later tile
    /// input is unlocked.
    /// </summary>
    private void WaitforMouseUp(float time, CurveInfo _info)
    {
        if (MouseUp)
        {
            time = 0f;
        }
        if (time > 0)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                time -= Time.deltaTime;
                WaitforMouseUp(time, _info);
            });
        }
        else
        {
            AimGroupAnimation(_info, -1550);
            ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
            {
                TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
                // In guided levels tiles stay locked for another 0.4 s. Then the skip button
                // appears and the guide starts at step 1, or is skipped if PlayerPrefs already
                // holds the scene name plus "Guide". Tiles are unlocked afterwards.
                if (ConditionConfig.Instance.hasColliderMask)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
                    ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
                    {
                        GuideManager.Instance().isShow = true;
                        _skipButton.gameObject.SetActive(true);
                        // The skip handler is added with +=, once each time this branch runs.
                        UIEventListener.Get(_skipButton.gameObject).onClick += delegate(GameObject obj)
                        {
                            GuideManager.Instance().SkipGuid();
                        };
                        if (!PlayerPrefs.HasKey(Application.loadedLevelName + "Guide"))
                        {
                            GuideManager.Instance().GoToStep(1);
                        }
                        else
                        {
                            GuideManager.Instance().SkipGuid();
                        }
                        TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
                    });
                }
            });
        }
    }

    /// <summary>
    /// Fills the HUD from the level data: star thresholds, target icons, item buttons, battle-only
    /// widgets and the move or time counter. If TileGameManager has no level data, the field
    /// becomes null and nothing here runs.
    /// </summary>
    private void WaitForSecond()
    {
        _levelInfoData = TileGameManager.Instance.levelInfoData;
        if (_levelInfoData != null)
        {
            SetStarProcess(_levelInfoData.starStage);

            TargetShow(_levelInfoData);

            InitItem();

            // Battle levels move the score bar under _topCenter with an identity local transform,
            // and they show both health bars, both anger meters and the anger-source rows.
            // No-battle levels hide them and the aim label.
            if (_levelInfoData.levelType == LevelEnum.Battle)
            {
                _scoreProcessComponent.transform.parent = _topCenter;
                _scoreProcessComponent.transform.localPosition = Vector3.zero;
                _scoreProcessComponent.transform.localEulerAngles = Vector3.zero;
                _scoreProcessComponent.transform.localScale = Vector3.one;

                aimLabel.text = Language.Get("LevelInfoPanel.Label.FirstBeatEnemyTarget");

                WidgetEnable(_hamsterTool.transform, true);
                WidgetEnable(_enemyTool.transform, true);
                WidgetEnable(_hamsterAngryTool.transform, true);
                WidgetEnable(_enemyAngryTool.transform, true);

                CreateHeroAngerCollect(_levelInfoData.princessElements);
                CreateEnemyAngerCollect(_levelInfoData.witchElements);
            }
            else if (_levelInfoData.levelType == LevelEnum.NoBattle)
            {
                aimLabel.enabled = false;
                WidgetEnable(_hamsterTool.transform, false);
                WidgetEnable(_enemyTool.transform, false);
                WidgetEnable(_hamsterAngryTool.transform, false);
                WidgetEnable(_enemyAngryTool.transform, false);
            }

            // The counter and the target wording are set only when the level's budget is positive;
            // with zero or less, the labels keep their prefab text. Collect wording is used when
            // ice or stone must be cleared or any target is Collect or Special; otherwise score
            // wording is used.
            if (_levelInfoData.countType == CountEnum.Times)
            {
                typeCount = _levelInfoData.GetValueByConditionEnum(ConditionEnum.Timed);
                if (typeCount > 0)
                {
                    typeLeft = typeCount;
                    _typeCountLabel.text = typeLeft.ToString();
                    _typeLabel.text = Language.Get("MenuPanel.Label.timed");

                    if (ConditionConfig.Instance.collectIce || ConditionConfig.Instance.collectStone)
                    {
                        collectLabel.text = Language.Get("LevelInfoPanel.Label.TimedCollectTarget");
                    }
                    else
                    {
                        bool hasScore = true;
                        foreach (var tmpLabel in _levelInfoData.levelTarget)
                        {
                            if (tmpLabel.Key == ConditionEnum.Collect || tmpLabel.Key == ConditionEnum.Special)
                            {
                                collectLabel.text =
                                    Language.Get("LevelInfoPanel.Label.TimedCollectTarget");
                                hasScore = false;
                                break;
                            }
                        }
                        if (hasScore)
                        {
                            collectLabel.text = Language.Get("LevelInfoPanel.Label.TimedScoreTarget");
                            // The label is repositioned only in the timed score-target case. The
                            // moves score-target case keeps its position.
                            collectLabel.transform.localPosition = new Vector3(0f, 12.14f, 0f);
                        }
                    }
                }
            }
            else if (_levelInfoData.countType == CountEnum.Moves)
            {
                typeCount = _levelInfoData.GetValueByConditionEnum(ConditionEnum.Moves);

                if (typeCount > 0)
                {
                    typeLeft = typeCount;
                    _typeCountLabel.text = typeCount.ToString();
                    _typeLabel.text = Language.Get("MenuPanel.Label.moves");

                    if (ConditionConfig.Instance.collectIce || ConditionConfig.Instance.collectStone)
                    {
                        collectLabel.text =
                            Language.Get("LevelInfoPanel.Label.MovesCollectTarget");
                    }
                    else
                    {
                        bool hasScore = true;
                        foreach (var tmpLabel in _levelInfoData.levelTarget)
                        {
                            if (tmpLabel.Key == ConditionEnum.Collect || tmpLabel.Key == ConditionEnum.Special)
                            {
                                collectLabel.text =
                                    Language.Get("LevelInfoPanel.Label.MovesCollectTarget");
                                hasScore = false;
                                break;
                            }
                        }
                        if (hasScore)
                        {
                            collectLabel.text =
                                Language.Get("LevelInfoPanel.Label.MovesScoreTarget");
                        }
                    }

                }
            }
        }
    }


    /// <summary>
    /// Subscribes the HUD handlers to TileGameManager's events. Close and OnDestroy remove the same
    /// set; removing a handler that is not subscribed does nothing in C#, so running both is
    /// harmless.
    /// </summary>
    public override void Open(WindowInfo info)
    {
        base.Open(info);

        TileGameManager.Instance.OnConditionChangeEvent += OnConditionChange;
        TileGameManager.Instance.OnIceChangeEvent += OnIceChange;
        TileGameManager.Instance.OnStoneChangeEvent += OnStoneChange;
        TileGameManager.Instance.OnCollectionChangeEvent += OnCollectionChange;
        TileGameManager.Instance.OnShowNoMatchedEvent += OnShowNoMatched;
        TileGameManager.Instance.OnNoMatchedCompleteEvent += OnNoMatchedComplete;
        TileGameManager.Instance.OnShowAwardTimeEvent += OnShowAwardTime;
        TileGameManager.Instance.OnTimeChangedEvent += OnTimeChanged;
        TileGameManager.Instance.OnLeftCountEvent += OnLeftCount;
        TileGameManager.Instance.tileMerge.OnLeftConvertEvent += OnLeftConvert;
    }

    /// <summary>
    /// Fires a beam from the tmpPos point to the tile being converted, then turns that tile into a
    /// horizontal or vertical special at random. The tile's screen position becomes the offset of
    /// effectToPos's anchor.
    /// </summary>
    private void OnLeftConvert(Tile _tile)
    {

        var go = EffectLibrary.GetInstance().GetLeftBeamEffect(Vector3.zero);
        go.transform.parent = effectPos;
        go.transform.localPosition = tmpPos.localPosition;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;

        Vector3 wPos = Camera.main.WorldToScreenPoint(_tile.GetPosition());

        effectToPos.GetComponent<UIAnchor>().pixelOffset.x = wPos.x;
        effectToPos.GetComponent<UIAnchor>().pixelOffset.y = wPos.y;

        // The one-frame wait lets the anchor move effectToPos before it is read. Reparenting
        // tmpToPos to effectToPos, zeroing it, and reparenting it back keeps its world position,
        // because Unity's parent setter preserves it. Its localPosition is then the tile's
        // position in effectPos space, which the beam tweens to over 0.2 s.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            tmpToPos.parent = effectToPos;
            tmpToPos.transform.localPosition = Vector3.zero;
            tmpToPos.transform.localScale = Vector3.one;
            tmpToPos.transform.localEulerAngles = Vector3.zero;
            tmpToPos.parent = effectPos;

            SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchFive"));
            LeanTween.moveLocal(go, tmpToPos.transform.localPosition, 0.2f).setOnComplete(() =>
            {
                // Random.Range with int bounds excludes the upper bound, so the result is 0 or 1
                // with equal chance.
                int random = UnityEngine.Random.Range(0, 2);
                if (random == 0)
                {
                    _tile.ConvertToSpecialHorizon();
                }
                else
                {
                    _tile.ConvertToSpecialVertical();
                }
            });

        });
    }

    /// <summary>
    /// Rebuilds the target list: first an ice counter and a stone counter when the level needs them
    /// cleared, then one counter per item in each Collect or Special target string. Clearing the
    /// list only drops the references; icons created earlier stay in their grids.
    /// </summary>
    private void TargetShow(LevelInfoData data)
    {
        _collectComponentList.Clear();

        bool hasCollect = false;

        if (ConditionConfig.Instance.collectIce)
        {
            hasCollect = true;
            int iceCount = TileGameManager.Instance.GetIceCount();
            CreateBlockerCollect(iceCount, BlockerTypeEnum.Ice);
        }
        if (ConditionConfig.Instance.collectStone)
        {
            hasCollect = true;
            int stoneCount = TileGameManager.Instance.GetStoneCount();
            CreateBlockerCollect(stoneCount, BlockerTypeEnum.Stone);
        }


        foreach (var tmpElement in data.levelTarget)
        {
            if (tmpElement.Key == ConditionEnum.Collect || tmpElement.Key == ConditionEnum.Special)
            {
                hasCollect = true;
                var list = TileStringToCollectList(tmpElement.Value);
                CreateCollect(list);
            }
        }
    }

    /// <summary>
    /// Sets up a target display with only a meteor icon. It shrinks and moves the collect label and
    /// shifts the aim grid. The icon goes into _aimGrid only and is not tracked in
    /// _collectComponentList, so no count update reaches it.
    /// </summary>
    private void CreateMeteor()
    {
        collectLabel.ENFontSize = 28;
        collectLabel.ZHFontSize = 24;
        collectLabel.SetText(collectLabel.textMeshPro.text);
        collectLabel.transform.localPosition = new Vector3(-61.9f, 7f, 0f);
        collectLabel.textMeshPro.lineLength = 350f;

        _aimGrid.transform.localPosition = new Vector3(182f, 9.4f, 0f);

        Transform tmpCol = GameObjectUtil.LoadGameObject("Component/CollectComponent");
        var newCol = GameObjectUtil.InstantiateObject(tmpCol).GetComponent<CollectComponent>();
        newCol.transform.parent = _aimGrid.transform;
        newCol.transform.localScale = Vector3.one;
        newCol.name = "MeteorComponent";
        newCol.UpdateSprite(ItemTypeEnum.Meteor);
        newCol.SetSpriteDepth(14);
        newCol.LabelEnabled(false);

        newCol.OnlyShowSprite(false);

        _aimGrid.Reposition();
    }

    /// <summary>
    /// Adds a pair of icons for one blocker kind: a counting icon of size 46 in _collectGrid,
    /// tracked for updates, and a label-less size 60 copy at depth 14 in _aimGrid. A count of zero
    /// or less adds nothing. A kind other than ice or stone gets no sprite.
    /// </summary>
    private void CreateBlockerCollect(int count, BlockerTypeEnum _enum)
    {
        if (count <= 0)
        {
            return;
        }
        Transform tmp = GameObjectUtil.LoadGameObject("Component/CollectComponent");

        var newCollect = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();
        var newCollectAim = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();

        newCollect.transform.parent = _collectGrid.transform;
        newCollect.transform.localScale = Vector3.one;
        newCollectAim.transform.parent = _aimGrid.transform;
        newCollectAim.transform.localScale = Vector3.one;
        if (_enum == BlockerTypeEnum.Ice)
        {
            newCollect.name = "IceComponent";
            newCollect.UpdateSprite(ItemTypeEnum.Ice);
            newCollectAim.name = "IceComponent";
            newCollectAim.UpdateSprite(ItemTypeEnum.Ice);
        }
        else if (_enum == BlockerTypeEnum.Stone)
        {
            newCollect.name = "StoneComponent";
            newCollect.UpdateSprite(ItemTypeEnum.Stone);
            newCollectAim.name = "StoneComponent";
            newCollectAim.UpdateSprite(ItemTypeEnum.Stone);
        }

        newCollectAim.SetSize(60);
        newCollectAim.SetSpriteDepth(14);
        newCollectAim.LabelEnabled(false);

        newCollect.SetCount(count);
        newCollect.SetSize(46);

        newCollect.OnlyShowSprite(false);
        newCollectAim.OnlyShowSprite(false);

        _collectComponentList.Add(newCollect);
        _collectGrid.Reposition();
        _aimGrid.Reposition();
    }

    /// <summary>
    /// Adds a pair of icons for each required item, both named "Component-" plus the index. The
    /// size 50 counter starts at the required count and is tracked; the size 60 aim copy has no
    /// label. Both grids are repositioned once after the loop.
    /// </summary>
    private void CreateCollect(List<ItemCollectModel> list)
    {
        if (list == null || list.Count <= 0)
        {
            return;
        }
        Transform tmp = GameObjectUtil.LoadGameObject("Component/CollectComponent");
        for (int i = 0; i < list.Count; i++)
        {
            var newComponent = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();
            newComponent.name = "Component-" + i;

            var newComponentAim = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();
            newComponentAim.name = "Component-" + i;


            newComponent.transform.parent = _collectGrid.transform;
            newComponent.transform.localScale = Vector3.one;
            newComponent.UpdateSprite(list[i].itemType);

            newComponentAim.transform.parent = _aimGrid.transform;
            newComponentAim.transform.localScale = Vector3.one;
            newComponentAim.UpdateSprite(list[i].itemType);

            newComponent.SetCount(list[i].itemCount);
            newComponent.SetSize(50);
            newComponentAim.LabelEnabled(false);
            newComponentAim.SetSpriteDepth(14);
            newComponentAim.SetSize(60);

            newComponent.OnlyShowSprite(false);
            newComponentAim.OnlyShowSprite(false);

            _collectComponentList.Add(newComponent);
        }
        _aimGrid.Reposition();
        _collectGrid.Reposition();
    }

    /// <summary>
    /// Fills the hero's anger-source row with sprite-only icons of size 40. They are not tracked,
    /// so they never show counts.
    /// </summary>
    private void CreateHeroAngerCollect(List<ItemTypeEnum> list)
    {
        if (list == null || list.Count <= 0)
        {
            return;
        }
        Transform tmp = GameObjectUtil.LoadGameObject("Component/CollectComponent");
        for (int i = 0; i < list.Count; i++)
        {
            var newComponent = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();
            newComponent.name = "Component-" + i;
            newComponent.transform.parent = _heroCollectGrid.transform;
            newComponent.transform.localScale = Vector3.one;
            newComponent.UpdateSprite(list[i]);
            newComponent.OnlyShowSprite(true);
            newComponent.SetCollectSize(40);
        }
        _heroCollectGrid.Reposition();
    }
    /// <summary>
    /// Same as CreateHeroAngerCollect, for the enemy's row.
    /// </summary>
    private void CreateEnemyAngerCollect(List<ItemTypeEnum> list)
    {
        if (list == null || list.Count <= 0)
        {
            return;
        }
        Transform tmp = GameObjectUtil.LoadGameObject("Component/CollectComponent");
        for (int i = 0; i < list.Count; i++)
        {
            var newComponent = GameObjectUtil.InstantiateObject(tmp).GetComponent<CollectComponent>();
            newComponent.name = "Component-" + i;
            newComponent.transform.parent = _enemyCollectGrid.transform;
            newComponent.transform.localScale = Vector3.one;
            newComponent.UpdateSprite(list[i]);
            newComponent.OnlyShowSprite(true);
            newComponent.SetCollectSize(40);
        }
        _enemyCollectGrid.Reposition();
    }

    /// <summary>
    /// Finds the score for each star level and places the markers on the score bar. If a star type
    /// appears more than once, the later entry wins; a missing type stays 0.
    /// </summary>
    private void SetStarProcess(List<StarStageModel> _starStage)
    {
        if (_starStage == null || _starStage.Count <= 0)
        {
            return;
        }

        int oneStarScore = 0;
        int twoStarScore = 0;
        int threeStarScore = 0;
        for (int i = 0; i < _starStage.Count; i++)
        {
            if (_starStage[i].starType == StarStageEnum.OneStar)
            {
                oneStarScore = _starStage[i].starScore;
            }
            else if (_starStage[i].starType == StarStageEnum.TwoStar)
            {
                twoStarScore = _starStage[i].starScore;
            }
            else if (_starStage[i].starType == StarStageEnum.ThreeStar)
            {
                threeStarScore = _starStage[i].starScore;
            }
        }
        _scoreProcessComponent.SetStarPos(oneStarScore, twoStarScore, threeStarScore);
    }

    /// <summary>
    /// Builds the item bar. It starts from a fixed list of item IDs, drops those named in the
    /// level's close list, then creates one button per remaining ID with its property data and, if
    /// found, its purchase offer. If closeAllItem is set or every ID is closed, no buttons are
    /// made.
    /// </summary>
    private void InitItem()
    {
        if (ConditionConfig.Instance.closeAllItem)
        {
            return;
        }

        //列表中消除其与已设置关闭的道具
        List<int> itemIDList = new List<int>();

        // ID 9 is offered only in levels that are neither battle nor timed. IDs 4, 5, 7 and 8 are
        // always candidates.
        if (_levelInfoData.levelType != LevelEnum.Battle && _levelInfoData.countType != CountEnum.Times)
        {
            itemIDList.Add(9);
        }

        itemIDList.Add(4);
        itemIDList.Add(5);
        itemIDList.Add(7);
        itemIDList.Add(8);

        List<int> removeList = new List<int>();

        // Each closed item type is mapped to its ID and removed. Example: in a moves level,
        // closing the type with ID 5 leaves 9, 4, 7, 8 in that order.
        if (ConditionConfig.Instance.itemCloseList != null && ConditionConfig.Instance.itemCloseList.Count > 0)
        {
            foreach (var tml in ConditionConfig.Instance.itemCloseList)
            {
                int id = GameManager.Instance().ItemSystem.GetItemPropertyByType(tml).id;
                foreach (var tmp2 in itemIDList)
                {
                    if (id == tmp2)
                    {
                        removeList.Add(id);
                    }
                }
            }
        }

        if (removeList != null && removeList.Count > 0)
        {
            foreach (int temp3 in removeList)
            {
                itemIDList.Remove(temp3);
            }
        }

        if (itemIDList == null || itemIDList.Count <= 0)
        {
            return;
        }

        List<PurchaseProperty> purchaseList = new List<PurchaseProperty>();
        // Only purchase entries of type "gamelevel" are kept, and only if the purchase config has
        // loaded. Without it the buttons get no purchaseData.
        if (GameManager.Instance().ItemSystem.HasGetPurchaseConfig())
        {
            var tmp = GameManager.Instance().ItemSystem.GetPurchasePropertyList();
            foreach (var tmpPur in tmp)
            {
                if (tmpPur.type == "gamelevel")
                {
                    purchaseList.Add(tmpPur);
                }
            }
        }

        Transform tm = GameObjectUtil.LoadGameObject("Component/LevelItemComponentSmall");

        for (int i = 0; i < itemIDList.Count; i++)
        {
            var newComponent = GameObjectUtil.InstantiateObject(tm).GetComponent<LevelItemComponent>();
            newComponent.name = "LevelItemComponent-" + i;
            newComponent.forbit.enabled = false;
            newComponent.transform.parent = _itemParent.transform;
            newComponent.transform.localScale = Vector3.one;
            newComponent.transform.localPosition = Vector3.zero;

            ItemType itemType = GameManager.Instance().ItemSystem.GetItemTypeByID(itemIDList[i]);
            ItemProperty itemProperty = GameManager.Instance().ItemSystem.GetItemPropertyByType(itemType);
            newComponent.UpdateComponent(itemProperty);

            if (purchaseList != null && purchaseList.Count > 0)
            {
                foreach (PurchaseProperty temp in purchaseList)
                {
                    // p_id is parsed as an int. A p_id that does not parse gives 0, which matches
                    // no candidate ID. If several offers match, the last one is kept.
                    int id = 0;
                    int.TryParse(temp.p_id, out id);
                    if (id == itemIDList[i])
                    {
                        newComponent.purchaseData = temp;
                    }
                }
            }

            // Item buttons share the panel's click and drag listeners. EventButtonGroup finds them
            // through _levelItemComponentList.
            UIEventListener.Get(newComponent.gameObject).onClick += OnClickEvent;
            UIEventListener.Get(newComponent.gameObject).onDrag += OnDragEvent;
            _levelItemComponentList.Add(newComponent);
        }

        _itemParent.Reposition();
    }

    /// <summary>
    ///     HamsterBlood减少
    /// </summary>
    /// <param name="defaultAttack">伤害值</param>
    private void OnPrinBloodDecreaseDir(float defaultAttack)
    {
        // Applies damage to the hamster. It marks the hamster as dying when the hit would take
        // health to zero or below, and this check runs before the zero-damage return, so a zero
        // hit on empty health also sets the flag. A non-lethal hit is subtracted at once. A lethal
        // one animates the bar, then sets health to zero and clears the flag after damage /
        // _enemyTool._moveSpeed seconds; for example, 30 damage at speed 60 waits 0.5 s.
        if (TileGameManager.Instance.hamsterBlood - defaultAttack <= 0)
        {
            TileGameManager.Instance.hamsterDying = true;
        }

        if (defaultAttack <= 0)
        {
            return;
        }

        _hamsterTool.AddStateObj(-defaultAttack, _levelInfoData.hamsterBlood);
        if (TileGameManager.Instance.hamsterBlood - defaultAttack > 0)
        {
            TileGameManager.Instance.hamsterBlood -= defaultAttack;
        }
        else
        {
            ScheduledTaskManager.main.WaitFor(defaultAttack/_enemyTool._moveSpeed).Then(() =>
            {
                TileGameManager.Instance.hamsterBlood = 0;
                TileGameManager.Instance.hamsterDying = false;
                ConditionManager.Instance.OnBloodChanged();
            });

        }
    }

    /// <summary>
    ///     Witch Blood
    /// </summary>
    /// <param name="defaultAttack">伤害值</param>
    private void OnWitchBloodDecreaseDir(float defaultAttack)
    {
        // Applies damage to the enemy: subtracted at once if it leaves health above zero.
        // Otherwise health is set to zero after damage / _enemyTool._moveSpeed seconds, and
        // ConditionManager is told the health changed.
        if (defaultAttack <= 0)
        {
            return;
        }

        _enemyTool.AddStateObj(-defaultAttack, _levelInfoData.enemyBlood);
        if (TileGameManager.Instance.enemyBlood - defaultAttack > 0)
        {
            TileGameManager.Instance.enemyBlood -= defaultAttack;
        }
        else
        {
            ScheduledTaskManager.main.WaitFor(defaultAttack/_enemyTool._moveSpeed).Then(() =>
            {
                TileGameManager.Instance.enemyBlood = 0;
                TileGameManager.Instance.enemyDying = false;
                ConditionManager.Instance.OnBloodChanged();
            });

        }
    }

    /// <summary>
    /// Applies an item's attack value from the score config. Heart heals the hamster, capped at the
    /// level maximum: a maximum of 100, current 90 and heal 20 give 100. Apple and Carrot have no
    /// effect here. Any other type damages the enemy, with the same delayed-zero rule as
    /// OnWitchBloodDecreaseDir. A zero value does nothing.
    /// </summary>
    private void OnItemUsed(ItemTypeEnum _enum)
    {
        float damageValue = ConfigContext.Instance.configFiles.scorePoint.GetAttackScoreByItemType(_enum);
        if (damageValue == 0)
        {
            return;
        }
        if (_enum == ItemTypeEnum.Heart)
        {
            _hamsterTool.AddStateObj(damageValue, _levelInfoData.hamsterBlood);
            if ((TileGameManager.Instance.hamsterBlood + damageValue) > _levelInfoData.hamsterBlood)
            {
                TileGameManager.Instance.hamsterBlood = _levelInfoData.hamsterBlood;
            }
            else
            {
                TileGameManager.Instance.hamsterBlood += damageValue;
            }
        }
        else if (_enum == ItemTypeEnum.Apple || _enum == ItemTypeEnum.Carrot)
        {
            return;
        }
        else
        {
            _enemyTool.AddStateObj(-damageValue, _levelInfoData.enemyBlood);
            if (TileGameManager.Instance.enemyBlood - damageValue > 0)
            {
                TileGameManager.Instance.enemyBlood -= damageValue;
            }
            else
            {
                ScheduledTaskManager.main.WaitFor(damageValue / _enemyTool._moveSpeed).Then(() =>
                {
                    TileGameManager.Instance.enemyBlood = 0;
                    TileGameManager.Instance.enemyDying = false;
                    ConditionManager.Instance.OnBloodChanged();
                });
            }
        }
    }

    /// <summary>
    /// The enemy's hit on the hamster uses the witch magic damage for Evilness enemies and the
    /// default dog attack otherwise. The bar animation and the delayed drop to zero follow the same
    /// rule as the other health changes.
    /// </summary>
    private void OnEnemyAttack()
    {
        float damageValue = 0;
        if (_levelInfoData.enemyType == EnemyEnum.Evilness)
        {
            damageValue = ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage;
        }
        else
        {
            damageValue = ConfigContext.Instance.configFiles.scorePoint.defaultDogAttack;
        }
        _hamsterTool.AddStateObj(-damageValue, _levelInfoData.hamsterBlood);
        if (TileGameManager.Instance.hamsterBlood - damageValue > 0)
        {
            TileGameManager.Instance.hamsterBlood -= damageValue;
        }
        else
        {
            ScheduledTaskManager.main.WaitFor(damageValue / _enemyTool._moveSpeed).Then(() =>
            {
                TileGameManager.Instance.hamsterBlood = 0;
                TileGameManager.Instance.hamsterDying = false;
                ConditionManager.Instance.OnBloodChanged();
            });
        }
    }

    /// <summary>
    /// Feeds the hero's anger meter unless it is draining after filling or the enemy is already
    /// defeated.
    /// </summary>
    private void OnGoodGuyAngerChanged(int _value)
    {
        if (isGoodAngerFull || TileGameManager.Instance.enemyBlood <= 0)
        {
            return;
        }
        _hamsterAngryTool.AddToCurrentValueDir(_value, 21, 40);

    }

    /// <summary>
    /// Marks the hero's meter full, waits 1 s, drains it, then refills it with the current princess
    /// collection count and accepts changes again. ClearAngerInfo returns how long the drain takes,
    /// and that value sets the second wait. Nothing happens once the enemy is defeated.
    /// </summary>
    private void OnGoodGuyAngerFull()
    {
        if (TileGameManager.Instance.enemyBlood <= 0)
        {
            return;
        }
        isGoodAngerFull = true;


        ScheduledTaskManager.main.WaitFor(1f).Then(() =>
        {
            float _time = _hamsterAngryTool.ClearAngerInfo();
            ScheduledTaskManager.main.WaitFor(_time).Then(() =>
            {
                _hamsterAngryTool.AddToCurrentValueDir(TileGameManager.Instance.princessCollectionCount, 21, 20);
                isGoodAngerFull = false;
            });
        });
    }

    private void OnBadGuyAngerChanged(int _value)
    {
        if (isBadAngerFull || TileGameManager.Instance.enemyBlood <= 0)
        {
            return;
        }
        _enemyAngryTool.AddToCurrentValueDir(_value, 21, 40);
    }

    /// <summary>
    /// Same as the hero version, but the drain starts at once with no 1 s wait, and the refill uses
    /// the witch collection count.
    /// </summary>
    private void OnBadGuyAngerFull()
    {
        if (TileGameManager.Instance.enemyBlood <= 0)
        {
            return;
        }
        isBadAngerFull = true;

        float _time = _enemyAngryTool.ClearAngerInfo();
        ScheduledTaskManager.main.WaitFor(_time).Then(() =>
        {
            _enemyAngryTool.AddToCurrentValueDir(TileGameManager.Instance.witchCollectionCount, 21, 20);
            isBadAngerFull = false;
        });
    }

    /// <summary>
    /// time is the number of seconds used. Remaining = budget - used, clamped at 0; for example, 60
    /// - 52 = 8. The tick sound plays on every update at 10 or fewer, including 0.
    /// </summary>
    private void OnTimeChanged(int time)
    {
        typeLeft = typeCount - time;
        if (typeLeft <= 0)
        {
            typeLeft = 0;
        }

        if (typeLeft <= 10)
        {
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("Time"));
        }

        _typeCountLabel.text = typeLeft.ToString();
        _typeLabel.text = Language.Get("MenuPanel.Label.timed");
    }
    /// <summary>
    /// In moves levels, and only before game over, remaining moves are recomputed as budget minus
    /// moves used. Outside simple-score mode, the warning effect restarts once for each new value
    /// from 5 down to 1; it is turned off first so SetActive(true) replays it. The score label and
    /// bar update on every call, in every level type.
    /// </summary>
    private void OnConditionChange(WinConditionData condition)
    {
        if (!ConditionManager.Instance.isGameOver && _levelInfoData.countType == CountEnum.Moves)
        {
            typeLeft = typeCount - condition.moves;
            if (typeLeft <= 0)
            {
                typeLeft = 0;
            }
            if (!ConditionManager.Instance.isSimpleScore)
            {
                if (typeLeft <= 5 && typeLeft > 0 && _currTypeLeft != typeLeft)
                {
                    _currTypeLeft = typeLeft;
                    if (warningEffect.activeSelf)
                    {
                        warningEffect.SetActive(false);
                    }
                    warningEffect.SetActive(true);
                }
            }

            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.moves");
        }

        score = condition.scores;
        _scoreLabel.text = score.ToString();
        _scoreProcessComponent.UpdateScoreProcess(score);

        if (_levelInfoData.levelType == LevelEnum.Battle && currentMoves != condition.moves)
        {
            currentMoves = condition.moves;
            if (enemyFightCount > 0)
                enemyFightCount--;
        }
    }

    /// <summary>
    /// The flash effect stays on while the reported count is non-zero. The counter shows this count
    /// directly, in place of the budget-derived value.
    /// </summary>
    private void OnLeftCount(int count)
    {
        if(count != 0 && !flashEffect.activeSelf)
        {
            flashEffect.SetActive(true);
        }
        else if(count == 0)
        {
            flashEffect.SetActive(false);
        }
        if (_levelInfoData.countType == CountEnum.Moves)
        {
            _typeCountLabel.text = count.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.moves");
        }
        else if (_levelInfoData.countType == CountEnum.Times)
        {
            _typeCountLabel.text = count.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.timed");
        }
    }

    /// <summary>
    /// Updates each tracked counter from the collection report by matching item type. Ice and stone
    /// are skipped here because OnIceChange and OnStoneChange report them. A counter with no entry
    /// in the report keeps its value.
    /// </summary>
    private void OnCollectionChange(List<ItemCollectModel> collectList)
    {
        for (int i = 0; i < _collectComponentList.Count; i++)
        {
            for (int j = 0; j < collectList.Count; j++)
            {
                if (_collectComponentList[i].typeEnum == collectList[j].itemType
                    && _collectComponentList[i].typeEnum != ItemTypeEnum.Ice
                    && _collectComponentList[i].typeEnum != ItemTypeEnum.Stone)
                {
                    _collectComponentList[i].UpdateCount(collectList[j].itemCount);
                }
            }
        }
    }

    /// <summary>
    /// Sets every tracked ice counter to the reported remaining count.
    /// </summary>
    private void OnIceChange(int count)
    {
        for (int i = 0; i < _collectComponentList.Count; i++)
        {
            if (_collectComponentList[i].typeEnum == ItemTypeEnum.Ice)
            {
                _collectComponentList[i].UpdateCount(count);
            }
        }
    }

    /// <summary>
    /// Sets every tracked stone counter to the reported remaining count.
    /// </summary>
    private void OnStoneChange(int count)
    {
        for (int i = 0; i < _collectComponentList.Count; i++)
        {
            if (_collectComponentList[i].typeEnum == ItemTypeEnum.Stone)
            {
                _collectComponentList[i].UpdateCount(count);
            }
        }
    }

    /// <summary>
    /// Award banner timeline: it grows over 0.3 s, starts shrinking at 1.3 s over 0.2 s, and is
    /// hidden at 1.5 s.
    /// </summary>
    private void OnShowAwardTime()
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("AwardTime"));
        WidgetEnable(_awardTran, true);
        CurveInfo _info;

        _info = new CurveInfo();
        _info.tranObj = _awardTran;
        _info.curveObj = CurveLibrary.Instance.curve03;
        _info.timeObj = 0.3f;
        PlayCurveByScale(_info);

        ScheduledTaskManager.main.WaitFor(1.3f).Then(() =>
        {
            CurveInfo _info2;

            _info2 = new CurveInfo();
            _info2.tranObj = _awardTran;
            _info2.curveObj = CurveLibrary.Instance.curve04;
            _info2.timeObj = 0.2f;
            PlayCurveByScale(_info2);
        });

        ScheduledTaskManager.main.WaitFor(1.5f).Then(() =>
        {
            // Unity's overloaded null comparison is also true for a destroyed object, so this
            // skips the hide if the panel was torn down during the wait.
            if (_awardTran != null)
                WidgetEnable(_awardTran, false);
        });
    }

    /// <summary>
    /// Shows the no-match banner with the same timeline as the award banner. At 1.3 s it asks
    /// TileGameManager to reshuffle, and isInNoMatch holds deferred restart or exit requests until
    /// OnNoMatchedComplete.
    /// </summary>
    private void OnShowNoMatched()
    {
        if (_clickedBack)
        {
            return;
        }
        isInNoMatch = true;
        WidgetEnable(_noMatchTran, true);
        CurveInfo _info;

        _info = new CurveInfo();
        _info.tranObj = _noMatchTran;
        _info.curveObj = CurveLibrary.Instance.curve03;
        _info.timeObj = 0.3f;

        PlayCurveByScale(_info);

        ScheduledTaskManager.main.WaitFor(1.3f).Then(() =>
        {
            CurveInfo _info2;

            _info2 = new CurveInfo();
            _info2.tranObj = _noMatchTran;
            _info2.curveObj = CurveLibrary.Instance.curve04;
            _info2.timeObj = 0.2f;
            if (_noMatchTran != null)
                PlayCurveByScale(_info2);

            TileGameManager.Instance.SwitchAllTilesMatched();
        });

        ScheduledTaskManager.main.WaitFor(1.5f).Then(() =>
        {
            if (_noMatchTran != null)
                WidgetEnable(_noMatchTran, false);
        });
    }

    /// <summary>
    /// Runs the restart or exit stored while the shuffle was running. Both stop all scheduled
    /// tasks, reset conditions, refund a just-started game, cancel the banner tween and load
    /// "UITest"; restart sets isNewStart, exit sets isBackFromGame. If no request is stored, it
    /// only clears the flags.
    /// </summary>
    private void OnNoMatchedComplete()
    {
        isInNoMatch = false;
        if (_clickedRestart)
        {
            ScheduledTaskManager.main.StopAllTaskQueues();
            TileGameManager.Instance.isNewStart = true;
            ConditionManager.Instance.Reset();
            DoesNotStart();

            if (_noMatchTran != null)
            {
                if (LeanTween.isTweening(_noMatchTran.gameObject))
                    CancelPlayLeanTween(_noMatchTran.gameObject);
            }

            Loader.LoadScene("UITest");
            return;
        }
        else if (_clickedToMap)
        {
            ScheduledTaskManager.main.StopAllTaskQueues();
            TileGameManager.Instance.isBackFromGame = true;
            ConditionManager.Instance.Reset();
            DoesNotStart();
            if (_noMatchTran != null)
            {
                if (LeanTween.isTweening(_noMatchTran.gameObject))
                    CancelPlayLeanTween(_noMatchTran.gameObject);
            }
            Loader.LoadScene("UITest");
            return;
        }

        _clickedRestart = false;
        _clickedToMap = false;
    }


    /// <summary>
    /// Switches between Chinese and English; any other current language switches to Chinese. It
    /// relocalizes every localized label in the scene. The counter and score labels are written
    /// from code, so they are rewritten here from typeLeft and score.
    /// </summary>
    protected override void ChangeLanguageHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (Language.CurrentLanguage() == LanguageCode.ZH)
            Language.SwitchLanguage(LanguageCode.EN);

        else
            Language.SwitchLanguage(LanguageCode.ZH);

        var samp2Hs = GameObjectUtil.FindObjectsByType<NGUILocalizeM2H>();
        var labs = GameObjectUtil.FindObjectsByType<NGUILocalizeUILabel>();

        foreach (var tmp in labs)
        {
            tmp.ChangeLanguage();
        }

        foreach (var tmp in samp2Hs)
        {
            tmp.Localize();
        }

        if (_levelInfoData.countType == CountEnum.Times)
        {
            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.timed");
        }
        else if (_levelInfoData.countType == CountEnum.Moves)
        {
            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.moves");
        }
        _scoreLabel.text = score.ToString();
    }

    /// <summary>
    /// Closes the settings only when they are open, by calling SettingHandle, which ignores its
    /// argument.
    /// </summary>
    private void CancelHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (setting)
        {
            SettingHandle(null);
        }
    }

    /// <summary>
    /// 设置按钮
    /// </summary>
    /// <param name="go"></param>
    private void SettingHandle(GameObject go)
    {
        if (ConditionManager.Instance.isGameOver || TileGameManager.Instance.gameStateEnum == GameStateEnum.CantMoveTiles)
        {
            return;
        }
        if (!canClickOrDrag)
        {
            return;
        }
        canClickOrDrag = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        CurveInfo _info;

        _info = new CurveInfo();
        _info.tranObj = _settingGroup;
        _info.delayObj = 0.1f;
        _info.timeObj = 0.4f;

        ColliderEnable(_settingGroup, false);

        if (setting)
        {
            setting = false;
            _settingButtonSprite.spriteName = "Pic_126";
            // Closing also disables the cancel button. OpenSettingCollider re-enables it only
            // while the group is open.
            ColliderEnable(_cancelButton, false);
            ColliderEnable(_settingButton, false);
            SettingAnimation(_info, -1070);
        }
        else
        {
            setting = true;
            _settingButtonSprite.spriteName = "Pic_126";
            ColliderEnable(_settingButton, false);
            SettingAnimation(_info, 1070);
        }
    }

    /// <summary>
    /// Called when the settings slide ends. It restores the button and group colliders, enables
    /// cancel only if the group is now open, and allows clicks again.
    /// </summary>
    private void OpenSettingCollider()
    {
        ColliderEnable(_settingButton, true);
        ColliderEnable(_settingGroup, true);
        if (setting)
        {
            ColliderEnable(_cancelButton, true);
        }
        canClickOrDrag = true;
    }


    /// <summary>
    /// Tweens the widget's top-anchor absolute offset from its current value by b over timeObj
    /// seconds, after delayObj, with circular easing. The transform goes to the update callback in
    /// a hashtable. Example: an offset of 0 with b = 1070 ends at 1070, and -1070 reverses it.
    /// </summary>
    protected void SettingAnimation(CurveInfo _info, float b)
    {
        System.Collections.Hashtable _ht = new System.Collections.Hashtable();
        _ht.Add("tranObj", _info.tranObj);
        float para = _info.tranObj.GetComponent<UIWidget>().topAnchor.absolute;

        LeanTween.value(_info.tranObj.gameObject, UpdateTopValueByAnchor, para, para + b, _info.timeObj)
            .setOnUpdateParam(_ht).setEase(LeanTweenType.easeInOutCirc).setDelay(_info.delayObj)
            .setOnComplete(OpenSettingCollider);
    }

    /// <summary>
    /// Toggles music and saves the new setting. MuteMusic's return value drives the mute overlay.
    /// canClickSettingButton is shared with the sound, restart and exit buttons, so any of them
    /// blocks the others for 0.3 s.
    /// </summary>
    private void ToggleMusicHandle(GameObject go)
    {
        if (!canClickSettingButton)
        {
            return;
        }
        canClickSettingButton = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        _musicMute.enabled = SoundManager.MuteMusic();

        var settingStruct = GameManager.Instance().GetPlayerSetting();
        settingStruct.musicEnable = !SoundManager.IsMusicMuted();
        GameManager.Instance().SavePlayerSetting(settingStruct);

        ScheduledTaskManager.main.WaitFor(settingButtonCoolDown).Then(() =>
        {
            canClickSettingButton = true;
        });
    }

    /// <summary>
    /// Same as ToggleMusicHandle, for sound effects.
    /// </summary>
    private void ToggleSFXHandle(GameObject go)
    {
        if (!canClickSettingButton)
        {
            return;
        }

        canClickSettingButton = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        _soundMute.enabled = SoundManager.MuteSFX();

        var settingStruct = GameManager.Instance().GetPlayerSetting();
        settingStruct.soundEnable = !SoundManager.IsSFXMuted();
        GameManager.Instance().SavePlayerSetting(settingStruct);

        ScheduledTaskManager.main.WaitFor(settingButtonCoolDown).Then(() =>
        {
            canClickSettingButton = true;
        });
    }

    /// <summary>
    /// Restarts the level. During a no-match shuffle it only records the request for
    /// OnNoMatchedComplete, and canClickSettingButton stays false, so further presses are ignored.
    /// Otherwise it marks the panel as left, stops scheduled tasks, flags a new start, resets
    /// conditions, refunds a just-started game and reloads "UITest".
    /// </summary>
    private void ReStartHandle(GameObject go)
    {
        if (!canClickSettingButton)
        {
            return;
        }
        canClickSettingButton = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (isInNoMatch)
        {
            _clickedToMap = false;
            _clickedRestart = true;
            return;
        }

        _clickedBack = true;
        ScheduledTaskManager.main.StopAllTaskQueues();
        TileGameManager.Instance.isNewStart = true;
        ConditionManager.Instance.Reset();
        DoesNotStart();

        if (_awardTran != null)
        {
            if (LeanTween.isTweening(_awardTran.gameObject))
                CancelPlayLeanTween(_awardTran.gameObject);
        }

        Loader.LoadScene("UITest");
    }

    /// <summary>
    /// Leaves to the map through OnEscapeToMap after the shared cooldown check. During a shuffle
    /// the request is only recorded.
    /// </summary>
    private void ToMapHandle(GameObject go)
    {
        if (!canClickSettingButton)
        {
            return;
        }
        canClickSettingButton = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (isInNoMatch)
        {
            _clickedRestart = false;
            _clickedToMap = true;
            return;
        }

        OnEscapeToMap();
    }

    /// <summary>
    /// Repeats the shuffle check, so a direct call defers in the same way. Otherwise it follows the
    /// same steps as a restart, with isBackFromGame set in place of isNewStart.
    /// </summary>
    private void OnEscapeToMap()
    {
        if (isInNoMatch)
        {
            _clickedRestart = false;
            _clickedToMap = true;
            return;
        }

        _clickedBack = true;
        ScheduledTaskManager.main.StopAllTaskQueues();
        TileGameManager.Instance.isBackFromGame = true;
        ConditionManager.Instance.Reset();
        DoesNotStart();

        if (_awardTran != null)
        {
            if (LeanTween.isTweening(_awardTran.gameObject))
                CancelPlayLeanTween(_awardTran.gameObject);

        }
        Loader.LoadScene("UITest");
    }

    /// <summary>
    /// Runs only while gameJustStarted is set. It returns one energy and puts back one of each item
    /// listed in itemDataList through AddItemNotSentServer.
    /// </summary>
    private void DoesNotStart()
    {
        if (!TileGameManager.Instance.gameJustStarted)
        {
            return;
        }

        //归还能量值，退回道具给系统
        GameManager.Instance().EnergySystem.AddEnergy(1);

        if (TileGameManager.Instance.itemDataList == null || TileGameManager.Instance.itemDataList.Count <= 0)
        {
            return;
        }

        foreach (var data in TileGameManager.Instance.itemDataList)
        {
            ItemType type = GameManager.Instance().ItemSystem.GetItemTypeByID(data.itemID);
            GameManager.Instance().ItemSystem.AddItemNotSentServer(type, 1);
        }
    }

    /// <summary>
    /// Stops every item button's pulse and highlight and restores its scale.
    /// </summary>
    private void OnGameOver()
    {
        for (int i = 0; i < _levelItemComponentList.Count; i++)
        {
            CancelPlayLeanTween(_levelItemComponentList[i].gameObject);
            _levelItemComponentList[i].SetUseEffectActive(false);
            _levelItemComponentList[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Handles a click on an item button. A second click on the same item closes its popup. A click
    /// while an item mode is active cancels that mode. An item with none in stock opens the
    /// purchase panel. Otherwise the button pulses, and either the description popup opens or, once
    /// NoRemindMark is saved, the item activates at once.
    /// </summary>
    private void UseItemHandle(GameObject go)
    {
        // Closing an open popup first unlocks tiles, so the CantMoveTiles check below does not
        // block the click.
        if (inInfoShow)
        {
            inInfoShow = false;
            TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
        }

        // Ignored after game over, while tiles are locked, and while the board is destroying,
        // merging, sliding, dropping, moving or running its special or post-merge checks.
        if (ConditionManager.Instance.isGameOver || TileGameManager.Instance.gameStateEnum == GameStateEnum.CantMoveTiles
        || TileGameManager.Instance.destroying || TileGameManager.Instance.tileMerge.merging || TileGameManager.Instance.isInTriggerSpecialCheckRoutine
        || TileGameManager.Instance.isSliding || TileGameManager.Instance.isDroping || TileGameManager.Instance.isInMergePostCheckRoutine
        || TileGameManager.Instance.isTileMoveing)
        {
            return;
        }

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        for (int i = 0; i < _levelItemComponentList.Count; i++)
        {
            CancelPlayLeanTween(_levelItemComponentList[i].gameObject);
            _levelItemComponentList[i].transform.localScale = Vector3.one;
        }

        var itemComp = go.GetComponent<LevelItemComponent>();

        // NoRemindMark is saved by UseHandle when the player ticks the no-remind checkbox. Without
        // it, clicking the selected item again closes the popup and clears the selection.
        if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark") && _currentItemType == itemComp.itemType)
        {
            WidgetEnable(itemInfoGroup, false);
            arror.enabled = false;
            _currentItemType = ItemType.None;
            return;
        }

        _currentItemType = itemComp.itemType;

        // An item mode that is already active is cancelled by a click on any item: the selection,
        // direction chooser, mask, swap state and highlights are all cleared.
        if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHammerItem ||
            TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHorizontalMagicStickItem ||
            TileGameManager.Instance.gameStateEnum == GameStateEnum.UseVerticalMagicStickItem ||
            TileGameManager.Instance.gameStateEnum == GameStateEnum.UseCrossMagicStickItem ||
            TileGameManager.Instance.gameStateEnum == GameStateEnum.UseSwappingItem)
        {
            _currentItemType = ItemType.None;
            WidgetEnable(_directionChooseTran, false);
            maskSprite.enabled = false;

            TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
            TileGameManager.Instance.ClearSwapping();
            for (int i = 0; i < _levelItemComponentList.Count; i++)
            {
                _levelItemComponentList[i].SetUseEffectActive(false);
            }
        }
        else
        {
            bool hasItem = GameManager.Instance().ItemSystem.HasItem(_currentItemType);
            ItemProperty iP = GameManager.Instance().ItemSystem.GetItemPropertyByType(_currentItemType);

            // Without stock, the purchase panel opens with this button's purchase offer, which may
            // be null if none matched in InitItem. The selection is cleared and the guide
            // advances.
            if (!hasItem)
            {
                WindowInfo info = new WindowInfo();
                info.shopTypeEnum = ShopTypeEnum.ItemByCash;
                info.purchaseProperty = itemComp.purchaseData;
                info.itemType = _currentItemType;

                info.parentPanel = UIPanelEnum.MenuPanel;
                info.discernPanel = UIPanelEnum.MenuPanel;
                PanelController.DisplayPanel(UIPanelEnum.SureBuyPanel, info);

                if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark"))
                {
                    WidgetEnable(itemInfoGroup, false);
                    arror.enabled = false;

                    inInfoShow = false;
                }
                _currentItemType = ItemType.None;

                if (ConditionConfig.Instance.hasColliderMask)
                {
                    GuideManager.Instance().GoToNextStep();
                }

                return;
            }

            // The pulse starts only if the button is not already curving. With NoRemindMark saved,
            // FiveMoreSteps does not pulse because it is used at once.
            if ((!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark") && !IsCurving(itemComp.gameObject)) ||
                EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark") && _currentItemType != ItemType.FiveMoreSteps && !IsCurving(itemComp.gameObject))
            {
                CurveInfo _info;

                _info = new CurveInfo();
                _info.tranObj = itemComp.transform;
                _info.timeObj = 0.8f;
                _info.curveObj = CurveLibrary.Instance.curve02;
                PlayCurveLoop(_info);
            }

            if (!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "NoRemindMark"))
            {
                TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;

                WidgetEnable(itemInfoGroup, true);

                if (ConditionConfig.Instance.hasColliderMask)
                {
                    GuideManager.Instance().GoToNextStep();
                    foreach (var tmp in _levelItemComponentList)
                    {
                        tmp.OpenCollider(false);
                    }
                }

                arror.enabled = true;
                inInfoShow = true;
                arror.transform.localPosition = new Vector3(itemComp.transform.localPosition.x, 55f, 0f);

                // The popup follows the item's x position clamped to the range -40 to 120, while
                // the arrow keeps the exact x. For example, an item at x 150 puts the popup at 120
                // and the arrow at 150.
                if (itemComp.transform.localPosition.x > 120)
                {
                    itemInfoGroup.localPosition = new Vector3(120, 230f, 0f);
                }
                else if (itemComp.transform.localPosition.x < -40)
                {
                    itemInfoGroup.localPosition = new Vector3(-40, 230f, 0f);
                }
                else
                {
                    itemInfoGroup.localPosition = new Vector3(itemComp.transform.localPosition.x, 230f, 0f);
                }

                if (Language.CurrentLanguage() == LanguageCode.ZH)
                {
                    noRemindButton.localPosition = new Vector3(-53f, -125f, 0f);
                    noRemindLabel.localPosition = new Vector3(80f, 1f, 0f);
                }
                else if (Language.CurrentLanguage() == LanguageCode.EN)
                {
                    noRemindButton.localPosition = new Vector3(-100f, -125f, 0f);
                    noRemindLabel.localPosition = new Vector3(125f, -0f, 0f);
                }

                itemNameLabel.text = Language.Get(iP.name);
                itemDesLabel.text = Language.Get(iP.gameDescription);
                itemTexture.mainTexture = ConfigContext.Instance.GetTexture2D(iP.texture);
            }
            else
            {

                // With no popup, the item activates in the same frame, with a wait of zero frames.
                ItemFunctionActive(0);
            }
        }
    }

    /// <summary>
    /// The popup's use button. It saves NoRemindMark if the checkbox is ticked, closes the popup
    /// and activates the item after 5 frames. The tile lock set when the popup opened stays until
    /// the item's mode or effect replaces it.
    /// </summary>
    private void UseHandle(GameObject go)
    {
        if (activeNoRemind)
        {
            EasySaveManager.SaveCommonString("0", FileEnum.CommonInfo.ToString(), "NoRemindMark");
        }
        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;
        inInfoShow = false;

        ItemFunctionActive(5);
    }

    /// <summary>
    /// Closes the popup, unlocks tiles and clears the selection and pulses. It does nothing in
    /// guided levels, so the player must use the item there.
    /// </summary>
    private void CloseInfoHandle(GameObject go)
    {
        if (ConditionConfig.Instance.hasColliderMask)
        {
            return;
        }
        inInfoShow = false;
        TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
        WidgetEnable(itemInfoGroup, false);
        arror.enabled = false;
        _currentItemType = ItemType.None;
        for (int i = 0; i < _levelItemComponentList.Count; i++)
        {
            CancelPlayLeanTween(_levelItemComponentList[i].gameObject);
            _levelItemComponentList[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Starts the selected item. FiveMoreSteps is used at once through ItemSystem. Other items set
    /// the matching board mode after _wait frames. The callback reads _currentItemType when it
    /// runs, so a selection changed during the wait decides the mode. In guided levels the guide
    /// advances and the item buttons stop taking clicks.
    /// </summary>
    private void ItemFunctionActive(int _wait)
    {
        if (ConditionConfig.Instance.hasColliderMask)
        {
            GuideManager.Instance().GoToNextStep();
            foreach (var tmp in _levelItemComponentList)
            {
                tmp.OpenCollider(false);
            }
        }

        LevelItemComponent temp = GetCurrentItemComponent(_currentItemType);
        if (temp != null)
        {
            temp.SetUseEffectActive(true);
        }
        //直接使用
        if (_currentItemType == ItemType.FiveMoreSteps)
        {
            ItemStateDate _itemState = new ItemStateDate();
            _itemState.useInGame = true;
            GameManager.Instance().ItemSystem.UseItem(ItemType.FiveMoreSteps, _itemState);
            _currentItemType = ItemType.None;
        }
        else
        {
            ScheduledTaskManager.main.WaitForFrame(_wait).Then(() =>
            {
                if (_currentItemType == ItemType.Hammer)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.UseHammerItem;
                }

                else if (_currentItemType == ItemType.HorizontalMagicStick)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.UseHorizontalMagicStickItem;
                }

                else if (_currentItemType == ItemType.VerticalMagicStick)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.UseVerticalMagicStickItem;
                }

                else if (_currentItemType == ItemType.CrossMagicStick)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.UseCrossMagicStickItem;
                }

                else if (_currentItemType == ItemType.SwappingItem)
                {
                    TileGameManager.Instance.gameStateEnum = GameStateEnum.UseSwappingItem;
                }
                _currentItemType = ItemType.None;
            });
        }
    }

    /// <summary>
    /// Returns the button for the given item type, the last one if several match, or null if none
    /// does.
    /// </summary>
    private LevelItemComponent GetCurrentItemComponent(ItemType _type)
    {
        LevelItemComponent templete = null;
        foreach (var vi in _levelItemComponentList)
        {
            if (vi.itemType == _type)
            {
                templete = vi;
            }
        }
        return templete;
    }

    /// <summary>
    /// Applies an item's effect once ItemSystem reports it used. It unlocks the board, then adjusts
    /// the HUD. Example: a budget of 20 with 18 moves used leaves 2; five extra moves raise the
    /// budget to 25 and the display to 7, and later condition updates give the same 25 - 18. The
    /// extra moves and extra time apply only in levels of the matching count type.
    /// </summary>
    private void OnUsedGameItem(object obj)
    {
        if (obj == null)
        {
            return;
        }
        TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
        ItemUseStatic temp = (ItemUseStatic)obj;
        ItemType type = temp.itemType;

        if (type == ItemType.FiveMoreSteps && _levelInfoData.countType == CountEnum.Moves)
        {
            int addNum = 5;
            typeCount += addNum;
            typeLeft += addNum;
            EffectLibrary.GetInstance().ShowRemindEffect(_rightTop.position);
            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.moves");
        }
        else if (type == ItemType.FiveMoreTime && _levelInfoData.countType == CountEnum.Times)
        {
            int addNum = 5;
            typeCount += addNum;
            typeLeft += addNum;
            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.timed");
        }
        else if (type == ItemType.Hammer)
        {

        }
        else if (type == ItemType.HorizontalMagicStick)
        {
            WidgetEnable(_directionChooseTran, false);
            maskSprite.enabled = false;
        }
        else if (type == ItemType.VerticalMagicStick)
        {

        }
        else if (type == ItemType.CrossMagicStick)
        {

        }
        else if (type == ItemType.SwappingItem)
        {
            TileGameManager.Instance.ClearSwapping();
        }
        else if (type == ItemType.ResurrectionInGame)
        {
            // Resurrection animates the health bar by addBlood and adds addMoves to the budget.
            // The counter is labelled as moves whatever the count type.
            _hamsterTool.AddStateObj(temp.addBlood, _levelInfoData.hamsterBlood);
            int addNum = temp.addMoves;
            typeCount += addNum;
            typeLeft += addNum;
            _typeCountLabel.text = typeLeft.ToString();
            _typeLabel.text = Language.Get("MenuPanel.Label.moves");
        }
        else if (type == ItemType.RaiseTenPerDestroyer)
        {

        }

        // At game end the buttons keep their state. Otherwise every button's pulse and highlight
        // are cleared, and the used item's count drops by one, not below zero.
        if (temp.inGameEnd)
        {
            return;
        }
        for (int i = 0; i < _levelItemComponentList.Count; i++)
        {
            CancelPlayLeanTween(_levelItemComponentList[i].gameObject);
            _levelItemComponentList[i].SetUseEffectActive(false);
            _levelItemComponentList[i].transform.localScale = Vector3.one;
            if (_levelItemComponentList[i].itemType == type)
            {
                int count = _levelItemComponentList[i].ItemCount - 1;
                if (count < 0)
                {
                    count = 0;
                }
                _levelItemComponentList[i].ItemCount = count;
            }
        }
    }

    /// <summary>
    /// Toggles the no-remind checkbox state. It is saved only when the popup's use button is
    /// pressed.
    /// </summary>
    private void NoRemindHandle(GameObject go)
    {
        activeNoRemind = !activeNoRemind;
    }

    /// <summary>
    /// 通过商店购买或留存道具刷新数值
    /// </summary>
    /// <param name="obj"></param>
    private void OnRefreshGameItem(object obj)
    {
        if (obj == null)
        {
            return;
        }
        ItemType type = (ItemType)(int)obj;
        for (int i = 0; i < _levelItemComponentList.Count; i++)
        {
            if (_levelItemComponentList[i].itemType == type)
            {
                _levelItemComponentList[i].ItemCount = GameManager.Instance().ItemSystem.GetItemCount(type);
                return;
            }
        }
    }

    /// <summary>
    /// Prepares the direction chooser for the magic stick. It stores the item state, places the
    /// chooser over the tile beside the spawner and previews that element's horizontal and vertical
    /// specials. Without such a tile nothing is shown. An element missing from the switch keeps the
    /// sprites from the previous use.
    /// </summary>
    private void OnUseHorizontalMagicStick(object obj)
    {
        if (obj == null)
        {
            return;
        }
        ItemStateDate temp = (ItemStateDate)obj;
        _itemStateDate = temp;
        Tile tile = temp.tileContainerBase.GetCurrentTileBesideSpawner();
        if (tile == null)
        {
            return;
        }

        var pos = Camera.main.WorldToScreenPoint(tile.GetPosition());
        _directionChooseTran.GetComponent<UIAnchor>().pixelOffset.x = pos.x;
        _directionChooseTran.GetComponent<UIAnchor>().pixelOffset.y = pos.y;

        backgroundSprite.spriteName = tile.tileElementType.ToString();

        switch (tile.tileElementType)
        {
            case TileElementEnum.TileFire:
                horiztalSprite.spriteName = "TileFireHorizontalSpecial";
                verticalSprite.spriteName = "TileFireVerticalSpecial";
                break;
            case TileElementEnum.TileFlower:
                horiztalSprite.spriteName = "TileFlowerHorizontalSpecial";
                verticalSprite.spriteName = "TileFlowerVerticalSpecial";
                break;
            case TileElementEnum.TileMashroom:
                horiztalSprite.spriteName = "TileMashroomHorizontalSpecial";
                verticalSprite.spriteName = "TileMashroomVerticalSpecial";
                break;
            case TileElementEnum.TileSun:
                horiztalSprite.spriteName = "TileSunHorizontalSpecial";
                verticalSprite.spriteName = "TileSunVerticalSpecial";
                break;
            case TileElementEnum.TileTree:
                horiztalSprite.spriteName = "TileTreeHorizontalSpecial";
                verticalSprite.spriteName = "TileTreeVerticalSpecial";
                break;
            case TileElementEnum.TileWater:
                horiztalSprite.spriteName = "TileWaterHorizontalSpecial";
                verticalSprite.spriteName = "TileWaterVerticalSpecial";
                break;
        }
        WidgetEnable(_directionChooseTran, true);
        maskSprite.enabled = true;

        if (ConditionConfig.Instance.hasColliderMask)
        {
            GuideManager.Instance().GoToNextStep();
            foreach (var tmpItem in _levelItemComponentList)
            {
                tmpItem.OpenCollider(false);
            }
        }
    }

    /// <summary>
    /// Records the chosen orientation, then uses the HorizontalMagicStick item with the stored
    /// state for either direction. The orientation travels through isHorizatolWhenUseItem. In
    /// guided levels the guide advances after the next match.
    /// </summary>
    private void DirectionChooseHandle(GameObject go)
    {
        if (go == _horizatolButton.gameObject)
        {
            TileGameManager.Instance.isHorizatolWhenUseItem = true;
        }
        else if (go == _verticalButton.gameObject)
        {
            TileGameManager.Instance.isHorizatolWhenUseItem = false;
        }

        GameManager.Instance().ItemSystem.UseItem(ItemType.HorizontalMagicStick, _itemStateDate);

        if (ConditionConfig.Instance.hasColliderMask)
        {
            GuideManager.Instance().WaitForMatchAndGoToNextStep();
        }
    }

    /// <summary>
    /// Parses a target string of "type/count" pairs separated by ';'. For example, "3/10;5/20"
    /// gives two entries, type 3 with count 10 and type 5 with count 20. An empty string gives an
    /// empty list. A trailing ';' or a number that does not parse makes int.Parse throw, a pair
    /// without '/' throws an index error, and a null string throws on Split.
    /// </summary>
    private List<ItemCollectModel> TileStringToCollectList(string _str)
    {
        var tmpString = _str;
        List<ItemCollectModel> _list = new List<ItemCollectModel>();
        if (tmpString == string.Empty)
        {
            return _list;
        }

        string[] colArr = tmpString.Split(';');
        for (int i = 0; i < colArr.Length; i++)
        {
            string[] tempArr = colArr[i].Split('/');
            ItemCollectModel tempCollect = new ItemCollectModel();
            tempCollect.itemType = (ItemTypeEnum)int.Parse(tempArr[0]);
            tempCollect.itemCount = int.Parse(tempArr[1]);
            _list.Add(tempCollect);
        }
        return _list;
    }

    /// <summary>
    /// Removes the same handlers that Open added, so the manager does not keep calling into a
    /// destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        TileGameManager.Instance.OnConditionChangeEvent -= OnConditionChange;
        TileGameManager.Instance.OnIceChangeEvent -= OnIceChange;
        TileGameManager.Instance.OnStoneChangeEvent -= OnStoneChange;
        TileGameManager.Instance.OnCollectionChangeEvent -= OnCollectionChange;
        TileGameManager.Instance.OnShowNoMatchedEvent -= OnShowNoMatched;
        TileGameManager.Instance.OnNoMatchedCompleteEvent -= OnNoMatchedComplete;
        TileGameManager.Instance.OnShowAwardTimeEvent -= OnShowAwardTime;
        TileGameManager.Instance.OnTimeChangedEvent -= OnTimeChanged;
        TileGameManager.Instance.OnLeftCountEvent -= OnLeftCount;
        TileGameManager.Instance.tileMerge.OnLeftConvertEvent -= OnLeftConvert;
    }

    #region panel事件

    /// <summary>
    /// Unsubscribes before the base close, as OnDestroy does.
    /// </summary>
    public override void Close()
    {
        TileGameManager.Instance.OnConditionChangeEvent -= OnConditionChange;
        TileGameManager.Instance.OnIceChangeEvent -= OnIceChange;
        TileGameManager.Instance.OnStoneChangeEvent -= OnStoneChange;
        TileGameManager.Instance.OnCollectionChangeEvent -= OnCollectionChange;
        TileGameManager.Instance.OnShowNoMatchedEvent -= OnShowNoMatched;
        TileGameManager.Instance.OnNoMatchedCompleteEvent -= OnNoMatchedComplete;
        TileGameManager.Instance.OnShowAwardTimeEvent -= OnShowAwardTime;
        TileGameManager.Instance.OnTimeChangedEvent -= OnTimeChanged;
        TileGameManager.Instance.OnLeftCountEvent -= OnLeftCount;
        TileGameManager.Instance.tileMerge.OnLeftConvertEvent -= OnLeftConvert;
        base.Close();
    }

    #endregion

    #endregion

}

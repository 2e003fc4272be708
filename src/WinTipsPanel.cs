using UnityEngine;

/// <summary>
/// Shown after a won level: the level, the score (with the +15% item's raise), the stars won lit
/// and the new-high-score mark. Next opens the next level's info panel; close goes back to the map.
/// Share opens PostPanel, whose text (OnPostNotify) is posted with the screen; invite asks the friends.
/// Without the Facebook app both go through the share service, selected by the publish-permissions login.
/// </summary>
public class WinTipsPanel : GameBasePanel
{
    public TextMeshProController _levelLabel;
    public TextMeshProController _scoreLabel;
    public GameObject[] _stars;
    public GameObject _newHighScore;
    public Transform _nextButton;
    public Transform _closeButton;
    public Transform _shareButton;
    public Transform _inviteButton;
    public ExceptionTran exceptionTran;

    private string _currentID;
    private GameObject _publishFor;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_nextButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_shareButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_inviteButton.gameObject).onClick += OnClickEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null || !canClickOrDrag)
        {
            return;
        }
        canClickOrDrag = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        string nextID = ConfigContext.Instance.GetNextIDByID(_currentID);
        if (_shareButton.gameObject == go || _inviteButton.gameObject == go)
        {
            ButtonsEnable(false);
            PublishHandle(go);
        }
        else if (_nextButton.gameObject == go && !string.IsNullOrEmpty(nextID))
        {
            TileGameManager.Instance.itemDataList.Clear();
            WindowInfo info = new WindowInfo();
            info.id = nextID;
            info.parentPanel = UIPanelEnum.WinTipsPanel;
            PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, info);
        }
        else
        {
            // Leaving the last level's panel is a new start on the map, which shows the clearance.
            if (string.IsNullOrEmpty(nextID))
            {
                TileGameManager.Instance.isNewStart = true;
            }
            else
            {
                TileGameManager.Instance.isBackFromGame = true;
            }
            Loader.LoadScene("UITest");
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        SoundTest.Instance.OnWin();
        TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;

        _currentID = info.id;
        _levelLabel.text = Language.Get<int>("LevelInfoPanel.Label.LevelGrade", int.Parse(info.id));
        _scoreLabel.text = info.raisedScore.ToString();
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].SetActive(i < info.stars);
        }
        _newHighScore.SetActive(info.isNewHighScore);
    }

    /// <summary>
    /// The Facebook app posts through its own login; else the publish-permissions login selects
    /// the share service first.
    /// </summary>
    private void PublishHandle(GameObject go)
    {
        _publishFor = go;
        if (TileGameManager.Instance.isFacebookOnPhone)
        {
            OnUserLogedInWithPublish();
            return;
        }
        SocialPlatformManager.GetInstance().OnUserLogedInWithPublishPermissions += OnUserLogedInWithPublish;
        SocialPlatformManager.GetInstance().OnUserFailedToLogedInWithPublishPermissions += OnUserFailedToLogInWithPublish;
        SocialPlatformManager.GetInstance().LoginWithPublishPermissions();
    }

    private void OnUserLogedInWithPublish()
    {
        SocialPlatformManager.GetInstance().OnUserLogedInWithPublishPermissions -= OnUserLogedInWithPublish;
        SocialPlatformManager.GetInstance().OnUserFailedToLogedInWithPublishPermissions -= OnUserFailedToLogInWithPublish;
        if (_publishFor == _shareButton.gameObject)
        {
            WindowInfo info = new WindowInfo();
            info.id = _currentID;
            info.parentPanel = UIPanelEnum.WinTipsPanel;
            PanelController.DisplayPanel(UIPanelEnum.PostPanel, info);
            return;
        }
        SocialPlatformManager.GetInstance().InviteFriends(Language.Get("WinTipsPanel.Label.InviteTitle"),
            Language.Get<int>("WinTipsPanel.Label.InviteMessage", int.Parse(_currentID)), false, 0, delegate(bool success)
        {
            PlayException(exceptionTran, success ? ExceptionEnum.InviteSuccess : ExceptionEnum.InviteFailed);
        });
        ButtonsEnable(true);
    }

    private void OnUserFailedToLogInWithPublish(string _err)
    {
        SocialPlatformManager.GetInstance().OnUserLogedInWithPublishPermissions -= OnUserLogedInWithPublish;
        SocialPlatformManager.GetInstance().OnUserFailedToLogedInWithPublishPermissions -= OnUserFailedToLogInWithPublish;
        ButtonsEnable(true);
        PlayException(exceptionTran, _publishFor == _shareButton.gameObject ? ExceptionEnum.ShareFailed : ExceptionEnum.InviteFailed);
    }

    /// <summary>
    /// From PostPanel: the text to post, or "active_effect" when it was closed; either way the
    /// buttons come back.
    /// </summary>
    private void OnPostNotify(object _obj)
    {
        ButtonsEnable(true);
        string _text = (string)_obj;
        if (_text == "active_effect")
        {
            return;
        }
        SocialPlatformManager.GetInstance().PostScreen(_text, delegate(bool success)
        {
            PlayException(exceptionTran, success ? ExceptionEnum.ShareSuccess : ExceptionEnum.ShareFailed);
        });
    }

    private void ButtonsEnable(bool enable)
    {
        WidgetEnable(_nextButton, enable);
        WidgetEnable(_closeButton, enable);
        WidgetEnable(_shareButton, enable);
        WidgetEnable(_inviteButton, enable);
        canClickOrDrag = enable;
    }
}

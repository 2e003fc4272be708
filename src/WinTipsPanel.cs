using UnityEngine;

/// <summary>
/// Shown after a won level: the level, the score (with the +15% item's raise), the stars won lit
/// and the new-high-score mark. Next opens the next level's info panel; close goes back to the map.
/// </summary>
public class WinTipsPanel : GameBasePanel
{
    public TextMeshProController _levelLabel;
    public TextMeshProController _scoreLabel;
    public GameObject[] _stars;
    public GameObject _newHighScore;
    public Transform _nextButton;
    public Transform _closeButton;

    private string _currentID;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_nextButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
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
        if (_nextButton.gameObject == go && !string.IsNullOrEmpty(nextID))
        {
            TileGameManager.Instance.itemDataList.Clear();
            WindowInfo info = new WindowInfo();
            info.id = nextID;
            info.parentPanel = UIPanelEnum.WinTipsPanel;
            PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, info);
        }
        else
        {
            TileGameManager.Instance.isBackFromGame = true;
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
}

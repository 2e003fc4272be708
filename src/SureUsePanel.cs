using UnityEngine;

/// <summary>
/// Asks before using an owned lives item. From the level info panel the item is used at once and
/// the level starts; from the lose panel the level info panel opens again to use it on Play; from
/// the backpack it adds lives unless they are full. Close only hides, except in a level that ran
/// out (extra moves or a revive), where yes uses the item and close loses the level.
/// </summary>
public class SureUsePanel : GameBasePanel
{
    public Transform _yesButton;
    public Transform _closeButton;
    public ExceptionTran exceptionTran;

    private WindowInfo _windowInfo;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null || !canClickOrDrag)
        {
            return;
        }
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        ItemType type = _windowInfo.itemType;
        bool isLife = type == ItemType.FiveMoreLife || type == ItemType.TwityNineMoreLife;
        if (_yesButton.gameObject == go && isLife && _windowInfo.parentPanel == UIPanelEnum.BackpackPanel
            && GameManager.Instance().EnergySystem.IsEnergySpaceFull())
        {
            PlayException(exceptionTran, ExceptionEnum.FullEnergy);
            return;
        }
        canClickOrDrag = false;
        PanelController.HidePanel(UIPanelEnum.SureUsePanel);
        if (_windowInfo.discernPanel == UIPanelEnum.MenuPanel)
        {
            // Offered by the level on running out: yes uses the item there, close gives up.
            if (_yesButton.gameObject == go)
            {
                ItemStateDate inGame = new ItemStateDate();
                inGame.useInGame = true;
                GameManager.Instance().ItemSystem.UseItem(type, inGame);
            }
            else
            {
                ConditionManager.Instance.inUsingItem = false;
                ConditionManager.Instance.EndGameDirectly(false);
            }
            return;
        }
        if (_yesButton.gameObject != go || !isLife)
        {
            return;
        }
        ItemStateDate itemStateDate = new ItemStateDate();
        itemStateDate.useInGame = false;
        if (_windowInfo.parentPanel == UIPanelEnum.LevelInfoPanel)
        {
            ConfigContext.Instance.gameLevelData.curPlayID = _windowInfo.id;
            TileGameManager.Instance.currentID = _windowInfo.id;
            GameManager.Instance().ItemSystem.UseItem(type, itemStateDate);

            StartGameDate gameDate = new StartGameDate();
            gameDate.levelId = _windowInfo.id;
            gameDate.addLife = true;
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPlayHeart, gameDate);
        }
        else if (_windowInfo.parentPanel == UIPanelEnum.LoseTipsPanel)
        {
            TileGameManager.Instance.itemDataList.Clear();
            WindowInfo info = new WindowInfo();
            info.id = _windowInfo.id;
            info.parentPanel = UIPanelEnum.SureUsePanel;
            info.itemType = type;
            PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, info);
        }
        else
        {
            GameManager.Instance().ItemSystem.UseItem(type, itemStateDate);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        _windowInfo = info;
    }
}

/*
 * Shows a prompt to buy coins while tile moves are locked. The Yes button hides the prompt and
 * opens the shop. The No and Close buttons hide it and, for some parent panels, open the map
 * instead. Open stores the WindowInfo that NoHandle and Close later read to choose what follows.
 * Close puts the game state back only when the prompt came from the menu.
 */
using UnityEngine;

public class TipsforBuyCoinPanel : GameBasePanel
{

    //Button
    public Transform _yesButton;
    public Transform _noButton;
    public Transform _closeButton;
    private WindowInfo _windowInfo;
    protected override void Awake()
    {
        base.Awake();
        // Both the click and the drag events of each button are routed to the base handlers
        // OnClickEvent and OnDragEvent.
        UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_yesButton.gameObject).onDrag += OnDragEvent;
        UIEventListener.Get(_noButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_noButton.gameObject).onDrag += OnDragEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }
    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (_yesButton.gameObject == go)
        {

            // canClickOrDrag is cleared before the handler runs, so a second press on any of the
            // three buttons is ignored until something sets it back to true.
            if (!canClickOrDrag)
            {
                return;
            }
            else
            {
                canClickOrDrag = false;
            }
            YesHandle(go);
        }
        else if (_noButton.gameObject == go || _closeButton.gameObject == go)
        {
            if (!canClickOrDrag)
            {
                return;
            }
            else
            {
                canClickOrDrag = false;
            }

            NoHandle(go);
        }
    }
    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        _windowInfo = info;
        // The switch to CantMoveTiles happens one frame after opening, and it blocks tile movement
        // while the prompt is shown.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
            return;
        });
    }
    private void YesHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.TipsforBuyCoinPanel);
        // Passing the stored _windowInfo on lets ShopPanel see the original parentPanel instead of
        // this prompt.
        PanelController.DisplayPanel(UIPanelEnum.ShopPanel, _windowInfo);
    }
    private void NoHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.TipsforBuyCoinPanel);
        // Only these four parents lead on to MapPanel. For any other parent, such as
        // FailureReasonPanel, no panel is opened after this one is hidden.
        if (_windowInfo.parentPanel == UIPanelEnum.BuyAreaPanel || _windowInfo.parentPanel == UIPanelEnum.BackpackPanel || _windowInfo.parentPanel == UIPanelEnum.ShopPanel || _windowInfo.parentPanel == UIPanelEnum.LevelInfoPanel)
        {
            WindowInfo info = new WindowInfo();
            // A fresh WindowInfo marks this prompt as the parent of the map.
            info.parentPanel = UIPanelEnum.TipsforBuyCoinPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);

        }
        else if (_windowInfo.parentPanel == UIPanelEnum.FailureReasonPanel)
        {

        }
    }
    public override void Close()
    {
        // Only a MenuPanel parent resets the state to None. With any other parent, the
        // CantMoveTiles state set in Open stays in place.
        if (_windowInfo.parentPanel == UIPanelEnum.MenuPanel)
        {
            TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
        }          
        base.Close();
    }
}

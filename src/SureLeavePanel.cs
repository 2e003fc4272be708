using UnityEngine;

/// <summary>
/// Asks before leaving the game, where the billing channel has no exit window of its own (the back
/// key or the settings drawer's quit button): yes quits, no or close only hides it.
/// </summary>
public class SureLeavePanel : GameBasePanel
{
    public Transform _yesButton;
    public Transform _noButton;
    public Transform _closeButton;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_yesButton.gameObject).onDrag += OnDragEvent;
        UIEventListener.Get(_noButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_noButton.gameObject).onDrag += OnDragEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null || !canClickOrDrag)
        {
            return;
        }
        canClickOrDrag = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (_yesButton.gameObject == go)
        {
            Application.Quit();
        }
        else if (_noButton.gameObject == go || _closeButton.gameObject == go)
        {
            PanelController.HidePanel(UIPanelEnum.SureLeavePanel);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
    }
}

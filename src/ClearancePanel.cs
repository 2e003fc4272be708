/*
 * Shows a dismissible panel whose single close button is wired in Awake. Open slides the panel
 * from 1050 to 0 over 0.7 s and fades the mask to alpha 0.4. Closing reverses both tweens, then
 * hands over to the map panel.
 */
using UnityEngine;

public class ClearancePanel : GameBasePanel
{


    /// <summary>
    /// The only button; EventButtonGroup ignores events from every other source.
    /// </summary>
    public Transform _closeButton;
    public Transform _mask;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null) { return; }

        if (_closeButton.gameObject == go)
        {
            // Cleared before closing so further clicks are dropped while the panel slides out.
            if (!canClickOrDrag) { return; }
            canClickOrDrag = false;

            CloseHandle(go);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

        CurveInfo panelCurveInfo = new CurveInfo();
        panelCurveInfo.tranObj = _transform;
        panelCurveInfo.curveObj = CurveLibrary.Instance.curve06;
        panelCurveInfo.timeObj = 0.7f;
        panelCurveInfo.fromValue = 1050;
        panelCurveInfo.toValue = 0;
        MoveVerticalTran(panelCurveInfo);


        CurveInfo recoverMaskCurveInfo = new CurveInfo();
        recoverMaskCurveInfo.tranObj = _mask;
        recoverMaskCurveInfo.timeObj = 0.4f;
        recoverMaskCurveInfo.fromValue = 0.000f;
        recoverMaskCurveInfo.toValue = 0.4f;
        PlayAlphaByCurve(recoverMaskCurveInfo);
    }
    /// <summary>
    /// Plays the reverse tweens inline: the panel goes from 0 to 1050 in 0.4 s and the mask from
    /// 0.4 to 0 in 0.2 s. It then waits the 0.4 s of the slide before hiding this panel and opening
    /// the map with ClearancePanel as parent.
    /// </summary>
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        CurveInfo panelCurveInfo = new CurveInfo();
        panelCurveInfo.tranObj = _transform;
        panelCurveInfo.curveObj = CurveLibrary.Instance.curve07;
        panelCurveInfo.timeObj = 0.4f;
        panelCurveInfo.fromValue = 0;
        panelCurveInfo.toValue = 1050;
        MoveVerticalTran(panelCurveInfo);
        

        CurveInfo recoverMaskCurveInfo = new CurveInfo();
        recoverMaskCurveInfo.tranObj = _mask;
        recoverMaskCurveInfo.timeObj = 0.2f;
        recoverMaskCurveInfo.fromValue = 0.4f;
        recoverMaskCurveInfo.toValue = 0f;
        PlayAlphaByCurve(recoverMaskCurveInfo);

        ScheduledTaskManager.main.WaitFor(0.4f).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.ClearancePanel);

            WindowInfo info = new WindowInfo();
            info.parentPanel = UIPanelEnum.ClearancePanel;

            PanelController.DisplayPanel(UIPanelEnum.MapPanel, info);
        });
    }

    public override void Close()
    {
        base.Close();
    }
}

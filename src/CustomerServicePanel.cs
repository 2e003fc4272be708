/*
 * Shows a notice panel that its single yes button closes; Open only plays the window sound, with
 * no tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomerServicePanel : GameBasePanel
{
    public Transform  _yesButton;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_yesButton.gameObject).onDrag += OnDragEvent;
    }
    
        protected override void EventButtonGroup(GameObject go)
    {
        if (go == null) { return; }

        if (_yesButton.gameObject == go)
        {
            // Cleared first so only the first click runs YesHandle.
            if (!canClickOrDrag) { return; }
            canClickOrDrag = false;

            YesHandle(go);
        }
        
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
    }

    private void YesHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        // Hides this panel immediately and opens nothing in its place, unlike the backpack and
        // clearance panels.
        PanelController.HidePanel(UIPanelEnum.CustomerServicePanel);
    }

    public override void Close()
    {
        base.Close();
    }
}

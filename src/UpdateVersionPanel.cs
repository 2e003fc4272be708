/*
 * Tells the player that a newer version exists, choosing between a mandatory and an optional
 * update message. The choice compares only the major version numbers. The close button hides the
 * panel and then notifies the UI that the daily panel may open.
 */
using UnityEngine;

public class UpdateVersionPanel : GameBasePanel
{

    //Button
    public Transform _closeButton;
    public TextMeshProController _descriptionLabel;
    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }
    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (_closeButton.gameObject == go)
        {
            // This guard blocks repeated presses. canClickOrDrag stays false after the first
            // accepted press.
            if (!canClickOrDrag)
            {
                return;
            }
            else
            {
                canClickOrDrag = false;
            }

            CloseHandle(go);
        }
    }
    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        string localVersonStr = GameConfigManager.Instance.GetLocalVersion();
        string remoteVersonStr = GameConfigManager.Instance.GetRemoteVersion();
        // Splitting on '.' puts the whole string in element 0 when there is no dot, so that
        // element is always there to compare.
        string[] localVersions = localVersonStr.Split('.');
        string[] remoteVersions = remoteVersonStr.Split('.');
        // Only the first part is compared. For example, local "2.3.1" against remote "3.0.0"
        // compares "2" with "3", which differ, so the must-update text is shown. Local "2.3.1"
        // against "2.4.0" shows the optional text.
        if (localVersions[0] != remoteVersions[0])
        {
            _descriptionLabel.text = Language.Get<string>("UpdateVersionPanel.Label.MustDescription", remoteVersonStr);
        }
        else
        {
            _descriptionLabel.text = Language.Get<string>("UpdateVersionPanel.Label.NeedDescription", remoteVersonStr);   
        }
    }
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.UpdateVersionPanel);
        // The notification is sent after hiding, with no payload.
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDailyPanelCanOpen, null);
    }
    public override void Close()
    {
        base.Close();
    }
}

using UnityEngine;

/// <summary>
/// The map scene's first panel: it hands over to the MapPanel as it opens, opening it with itself
/// as parent, which is when BackGroundControl builds the level map and places the player. The
/// MapPanel is then there for the answers to what BackGroundControl.Start asked the server.
/// </summary>
public class PassLevelPanel : GameBasePanel
{
    public override void Open(WindowInfo info)
    {
        base.Open(info);
        WindowInfo mapInfo = new WindowInfo();
        mapInfo.parentPanel = UIPanelEnum.PassLevelPanel;
        PanelController.DisplayPanel(UIPanelEnum.MapPanel, mapInfo);

        // PanelController keeps this panel only once its first Open is done: it closes a frame later.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.PassLevelPanel);
        });
    }
}

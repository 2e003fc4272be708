using UnityEngine;

/// <summary>
/// The map scene's first panel: it hands over to the MapPanel on the next frame, opening it with
/// itself as parent, which is when BackGroundControl builds the level map and places the player.
/// </summary>
public class PassLevelPanel : GameBasePanel
{
    public override void Open(WindowInfo info)
    {
        base.Open(info);
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
        {
            PanelController.HidePanel(UIPanelEnum.PassLevelPanel);

            WindowInfo mapInfo = new WindowInfo();
            mapInfo.parentPanel = UIPanelEnum.PassLevelPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, mapInfo);
        });
    }
}

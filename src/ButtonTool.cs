/*
 * Singleton created on first GetInstance; OnUpdate, when Escape is pressed and Loader is not
 * loading, shows the billing exit window if one exists, else SureLeavePanel.
 */
using UnityEngine;

public class ButtonTool
{
	private static ButtonTool _instance;
	public static ButtonTool GetInstance()
	{
		if (_instance == null)
		{
			_instance = new ButtonTool();
		}

		return _instance;
	}

	public void OnUpdate()
	{
		if(Input.GetKeyDown(KeyCode.Escape)&&!Loader.loading)
		{
			if(BillingManager.Instance.HasExitWindow())
			{
				BillingManager.Instance.ShowExitWindow();
			}
			else{
				PanelController.DisplayPanel(UIPanelEnum.SureLeavePanel);
			}
		}
	}
}

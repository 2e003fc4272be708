/*
 * Asks the player whether to keep Facebook data or local data, with labels taken from Language
 * keys. Both choice buttons hide the panel and send the OnSetLoadingEffect UI notice with true.
 * The Facebook button then calls ToUseFBData and the local button calls ToSetUuidDataToFB. The
 * close button instead sends OnCancelDataCombin with false and hides the panel without turning on
 * loading.
 */
using UnityEngine;

public class DataRemindPanel : GameBasePanel
{
	public Transform fbButton;
	public Transform localButton;
	public Transform closeButton;
	public TextMeshProController _desLabel;
	public TextMeshProController yesLabel;
	public TextMeshProController noLabel;

	protected override void Awake ()
	{
		base.Awake ();

		UIEventListener.Get (fbButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (fbButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get (localButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (localButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get (closeButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (closeButton.gameObject).onDrag += OnDragEvent;
	}

	/// <summary>
	/// Each of the three buttons clears canClickOrDrag before acting, so a repeated tap returns
	/// here without running a second handler.
	/// </summary>
	protected override void EventButtonGroup (GameObject go)
	{
		if (go == null) {
			return;
		}

		if (fbButton.gameObject == go) {
			if (!canClickOrDrag) {
				return;
			}
			canClickOrDrag = false;
			FBHandle (go);

		} else if (localButton.gameObject == go) {
			if (!canClickOrDrag) {
				return;
			}
			canClickOrDrag = false;
			LocalHandle (go);

		} else if (closeButton.gameObject == go) {
			if (!canClickOrDrag) {
				return;
			}
			canClickOrDrag = false;
			CloseHandle (go);

		}
	}

	public override void Open (WindowInfo info)
	{
		base.Open (info);

		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Windows"));

		_desLabel.text = Language.Get ("DataRemindPanel.Label.DataToCombin");
		yesLabel.text = Language.Get ("DataRemindPanel.Label.UseFB");
		noLabel.text = Language.Get ("DataRemindPanel.Label.UseLocal");
	}

	private void FBHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));
		PanelController.HidePanel (UIPanelEnum.DataRemindPanel);
		NotifyUtil.SendNotifyToUI (UIMessageEnum.OnSetLoadingEffect, true);
		ConnectionManager.Instance.ToUseFBData ();
	}

	private void LocalHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));
		PanelController.HidePanel (UIPanelEnum.DataRemindPanel);
		NotifyUtil.SendNotifyToUI (UIMessageEnum.OnSetLoadingEffect, true);
		ConnectionManager.Instance.ToSetUuidDataToFB ();
	}

	private void CloseHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));
		// The cancel notice is sent before the panel hides.
		NotifyUtil.SendNotifyToUI (UIMessageEnum.OnCancelDataCombin, false);
		PanelController.HidePanel (UIPanelEnum.DataRemindPanel);
	}

	public override void Close ()
	{
		base.Close ();
	}
}

/*
 * Runs the daily login gift panel. Open slides the panel in, rebuilds one DailyGiftComponent per
 * entry of ConnectionManager.GiftInfoList under the gift table, and sets each gift's state by
 * comparing its day with Reward_n and Today_n. It also shows how many days are left until the
 * cycle resets. If no gift is pending and none has been taken, Open sends a day-reward request and
 * shows the loading effect. OnDailyGiftReceiveSuc marks the component flagged isToday as claimed
 * and attaches the cherry effect to it. The gift components are destroyed on every Open and on
 * Close.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyLandingPanel : GameBasePanel
{
	public Transform upRightAnchor;
	public Transform loadingTran;
	public Transform _mask;
	public Transform _closeButton;
	public TextMeshProController _dayToCleanLabel;
	public UITable _giftTable;

	/// <summary>
	/// Filled by CreateGiftFromConfig; ClearDailyLoading destroys these components and empties the
	/// list.
	/// </summary>
	private List<DailyGiftComponent> _dailyGiftComList;
	private List<GiftInfoData> _dailyGiftData;
	/// <summary>
	/// Loaded once on the first Open and reused after that; OnDailyGiftReceiveSuc moves it onto the
	/// claimed gift.
	/// </summary>
	private Transform _cherryEffect;
	/// <summary>
	/// Holds the info passed to Open; CloseHandle reads its parentPanel to decide whether to go
	/// back to the map panel.
	/// </summary>
	private WindowInfo _winInfo = new WindowInfo ();

	protected override void Awake ()
	{
		base.Awake ();
		_dailyGiftComList = new List<DailyGiftComponent> ();
		_dailyGiftData = new List<GiftInfoData> ();

		UIEventListener.Get (_closeButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (_closeButton.gameObject).onDrag += OnDragEvent;

		GetLoadingEffect (loadingTran);
	}

	protected override void EventButtonGroup (GameObject go)
	{
		if (go == null) {
			return;
		}

		if (_closeButton.gameObject == go) {
			// Clearing the flag makes a second tap, before the close finishes, return here without
			// acting.
			if (!canClickOrDrag) {
				return;
			}
			canClickOrDrag = false;
			CloseHandle (go);
		} 
	}

	public override void Open (WindowInfo info)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Windows"));

		PlayOpenAnimation ();

		// base.Open waits 0.7 s, which is the length of the slide-in in PlayOpenAnimation.
		ScheduledTaskManager.main.WaitFor (0.7f).Then (() => {
			base.Open (info);
		});

		_winInfo = info;

		if (_cherryEffect == null) {
			Transform effect = GameObjectUtil.LoadGameObject ("Effect01/Prefab/UIFx/CherryEffect");
			_cherryEffect = GameObjectUtil.InstantiateObject (effect);
			_cherryEffect.gameObject.SetActive (false);
		}

		TileGameManager.Instance.openedDailyPanel = true;
		// Clearing first stops a second Open without a Close from stacking duplicate gift
		// components in the table.
		ClearDailyLoading (_dailyGiftComList);
		CreateGiftFromConfig ();

		int clearDay = 0;
		// For example, Today_n 3 gives 5 days. Today_n 0 gives 8, which is clamped to 7, and
		// Today_n 9 gives -1, which is clamped to 0.
		clearDay = 8 - ConnectionManager.Instance.Today_n;
		if (clearDay < 0) {
			clearDay = 0;
		}
		if (clearDay > 7) {
			clearDay = 7;
		}
		UpdateCleanDay (clearDay);

		// Neither pending nor taken asks the server and shows loading. Both set while a receive is
		// in progress applies the claim at once. The other combinations change nothing here.
		if (!TileGameManager.Instance.hasDailyGiftToGet && !TileGameManager.Instance.hasGettedGift) {
			ConnectionManager.Instance.SentDayRewardRequest ();
			SetLoadingEffectEnable (true);
		} else if (TileGameManager.Instance.hasDailyGiftToGet && TileGameManager.Instance.hasGettedGift) {
			if (ConnectionManager.Instance.isRecivingGift) {
				OnDailyGiftReceiveSuc ();
			}
		}
	}

	private void CloseHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));

		PlayCloseAnimation ();
		ScheduledTaskManager.main.WaitFor (0.4f).Then (() => {
			PanelController.HidePanel (UIPanelEnum.DailyLandingPanel);
			// Only returns to the map when the panel was opened from it, and tells the map that
			// this panel is its parent.
			if (_winInfo.parentPanel == UIPanelEnum.MapPanel) {
				WindowInfo mapInfo = new WindowInfo ();
				mapInfo.parentPanel = UIPanelEnum.DailyLandingPanel;
				PanelController.DisplayPanel (UIPanelEnum.MapPanel, mapInfo);
			}
		});
	}

	private void CreateGiftFromConfig ()
	{
		// Uses the shared list reference, so this panel reads the same list that ConnectionManager
		// holds.
		_dailyGiftData = ConnectionManager.Instance.GiftInfoList;

		Transform giftObj = GameObjectUtil.LoadGameObject ("Component/DailyGiftComponent");
		for (int i = 0; i < _dailyGiftData.Count; i++) {
			DailyGiftComponent dailyGiftCom = GameObjectUtil.InstantiateObject (giftObj).GetComponent<DailyGiftComponent> ();
			dailyGiftCom.name = "DailyGiftComponent-" + i;
			dailyGiftCom.transform.parent = _giftTable.transform;
			dailyGiftCom.transform.localScale = Vector3.one;
			dailyGiftCom.transform.localPosition = Vector3.zero;
			dailyGiftCom.SetGiftInfo (_dailyGiftData [i]);
			_dailyGiftComList.Add (dailyGiftCom);
		}

		SetInfo (_dailyGiftComList);

		// The table layout runs 0.1 s after the components are added under it.
		ScheduledTaskManager.main.WaitFor (0.1f).Then (() => {
			_giftTable.Reposition ();
		});
	}

	/// <summary>
	/// Days after Reward_n show no gift, and days before it show as claimed. When a component's day
	/// equals Today_n and its login is 0, the day equal to Reward_n becomes isToday and is
	/// claimable unless hasGettedGift. Otherwise day Reward_n-1 is shown claimed and selected.
	/// Example: with Reward_n 3, Today_n 3, login 0 and no gift taken, days 1–2 are claimed, day 3
	/// is getGift and selected, and day 4 onward shows nothing.
	/// </summary>
	private void SetInfo(List<DailyGiftComponent> _list)
	{
		foreach (DailyGiftComponent com in _list) {
			if (com.dailyGiftData.day > ConnectionManager.Instance.Reward_n) {
				com.UpdateGiftButton (GetGiftEnum.none, false);
			} else if (com.dailyGiftData.day < ConnectionManager.Instance.Reward_n) {
				com.UpdateGiftButton (GetGiftEnum.hasGift, false);
			}

			if (com.dailyGiftData.day == ConnectionManager.Instance.Today_n) {
				if (com.dailyGiftData.login == 0) {
					foreach (DailyGiftComponent com1 in _list) {
						if (com1.dailyGiftData.day == ConnectionManager.Instance.Reward_n) {
							com1.isToday = true;
							if (TileGameManager.Instance.hasGettedGift) {
								com1.UpdateGiftButton (GetGiftEnum.none, false);
								com1.SelectedDay (false);
							} else {
								com1.UpdateGiftButton (GetGiftEnum.getGift, false);
								com1.SelectedDay (true);
							}
						} else {
							com1.SelectedDay (false);
						}
					}
				} else {
					foreach (DailyGiftComponent com2 in _list) {
						if (com2.dailyGiftData.day == ConnectionManager.Instance.Reward_n - 1) {
							com2.UpdateGiftButton (GetGiftEnum.hasGift, false);
							com2.SelectedDay (true);
						} else if (com2.dailyGiftData.day == ConnectionManager.Instance.Reward_n) {
							com2.UpdateGiftButton (GetGiftEnum.none, false);
							com2.SelectedDay (false);
						} else {
							com2.SelectedDay (false);
						}
					}
				}
			}
		}
	}

	private void UpdateCleanDay (int leftDay)
	{
		_dayToCleanLabel.text = Language.Get<string> ("DailyGiftComponent.Label.ResetDay", leftDay.ToString ());
	}

	/// <summary>
	/// Each isToday component is set to login 1 and raises Reward_n by one. Its button then
	/// switches to claimed with the animated flag.
	/// </summary>
	private void OnDailyGiftReceiveSuc ()
	{
		SetLoadingEffectEnable (false);

		foreach (DailyGiftComponent com in _dailyGiftComList) {
			if (com.isToday) {
				com.dailyGiftData.login = 1;
				ConnectionManager.Instance.Reward_n++;
				com.UpdateGiftButton (GetGiftEnum.hasGift, true);

				// The effect is turned off before it is reparented and on again afterwards, so it
				// plays again on the new gift.
				if (_cherryEffect != null) {
					_cherryEffect.gameObject.SetActive (false);
					_cherryEffect.parent = com.transform;
					_cherryEffect.localPosition = Vector3.zero;
					_cherryEffect.localEulerAngles = Vector3.zero;
					_cherryEffect.localScale = Vector3.one;
					_cherryEffect.gameObject.SetActive (true);
				}
			}
		}

		// Clearing the flag keeps the next Open from applying the same claim again.
		ConnectionManager.Instance.isRecivingGift = false;
	}

	/// <summary>
	/// After hiding loading and waiting 0.5 s, this closes the panel only if it is still open.
	/// Unlike CloseHandle, it always goes back to the map.
	/// </summary>
	private void OnDayRewardFailed ()
	{
		SetLoadingEffectEnable (false);
		ScheduledTaskManager.main.WaitFor (0.5f).Then (() => {
			if (PanelController.HasPanelOpened (UIPanelEnum.DailyLandingPanel)) {
				PlayCloseAnimation ();
				ScheduledTaskManager.main.WaitFor (0.4f).Then (() => {
					PanelController.HidePanel (UIPanelEnum.DailyLandingPanel);
					WindowInfo mapInfo = new WindowInfo ();
					mapInfo.parentPanel = UIPanelEnum.DailyLandingPanel;
					PanelController.DisplayPanel (UIPanelEnum.MapPanel, mapInfo);
				});
			}
		});
	}

	/// <summary>
	/// Returns on a null or empty list; otherwise it destroys each component's GameObject and then
	/// empties the list.
	/// </summary>
	private void ClearDailyLoading (List<DailyGiftComponent> _com)
	{
		if (_com == null || _com.Count <= 0) {
			return;
		}
		for (int i = 0; i < _com.Count; i++) {
			DestroyObject (_com [i].gameObject);
		}
		_com.Clear ();
	}

	public override void Close ()
	{
		ClearDailyLoading (_dailyGiftComList);
		base.Close ();
	}

	/// <summary>
	/// The panel slides from 1050 to 0 in 0.7 s, the top-right anchor moves from 150 to -150, and
	/// the mask fades to 0.4 alpha in 0.4 s.
	/// </summary>
	private void PlayOpenAnimation ()
	{
		CurveInfo ci1 = new CurveInfo ();
		ci1.tranObj = _transform;
		ci1.curveObj = CurveLibrary.Instance.curve06;
		ci1.timeObj = 0.7f;
		ci1.fromValue = 1050f;
		ci1.toValue = 0f;
		MoveVerticalTran (ci1);

		CurveInfo ci2 = new CurveInfo ();
		ci2.tranObj = upRightAnchor;
		ci2.curveObj = CurveLibrary.Instance.curve06;
		ci2.timeObj = 0.7f;
		ci2.fromValue = 150;
		ci2.toValue = -150;
		MoveAnchorByTop (ci2);

		CurveInfo ci3 = new CurveInfo ();
		ci3.tranObj = _mask;
		ci3.timeObj = 0.4f;
		ci3.fromValue = 0f;
		ci3.toValue = 0.4f;
		PlayAlphaByCurve (ci3);
	}

	/// <summary>
	/// Reverses the open animation in at most 0.4 s, which is the delay CloseHandle waits before
	/// hiding.
	/// </summary>
	private void PlayCloseAnimation ()
	{
		CurveInfo ci1 = new CurveInfo ();
		ci1.tranObj = _transform;
		ci1.curveObj = CurveLibrary.Instance.curve07;
		ci1.timeObj = 0.4f;
		ci1.fromValue = 0f;
		ci1.toValue = 1050f;
		MoveVerticalTran (ci1);

		CurveInfo ci2 = new CurveInfo ();
		ci2.tranObj = upRightAnchor;
		ci2.curveObj = CurveLibrary.Instance.curve07;
		ci2.timeObj = 0.3f;
		ci2.fromValue = -150;
		ci2.toValue = 150;
		MoveAnchorByTop (ci2);

		CurveInfo ci3 = new CurveInfo ();
		ci3.tranObj = _mask;
		ci3.timeObj = 0.2f;
		ci3.fromValue = 0.4f;
		ci3.toValue = 0f;
		PlayAlphaByCurve (ci3);
	}
}

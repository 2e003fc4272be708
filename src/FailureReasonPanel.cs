/*
 * Shown after a level is lost. Open slides the panel in, shows the texture of the item named by
 * info.itemType, and collects the purchase entries of type "resurrectionlevel". Continue opens
 * SureBuyPanel with the matching purchase entry. Give up slides the panel out, ends the game after
 * 0.6 s and hides the panel. Close resets the game state. ChargeItemData, declared at the end,
 * only pairs an item type with a count.
 */
using UnityEngine;
using Cross;

public class FailureReasonPanel : GameBasePanel
{
	public TextMeshProController _tipsLabel;
	public UITexture _texture;
	public Transform _continueButton;
	public Transform _giveUpButton;
	public Transform _mask;

	private ItemType _itemType;
	private ItemProperty _itemData;
	/// <summary>
	/// Filled in Open with the entries whose type is "resurrectionlevel"; ContinueHandle picks one
	/// of them by p_id.
	/// </summary>
	private System.Collections.Generic.List<PurchaseProperty> _coinPropertyList;
	private WindowInfo _parentInfo;
	private bool canPurchase = true;

	protected override void Awake ()
	{
		base.Awake ();
		_coinPropertyList = new System.Collections.Generic.List<PurchaseProperty> ();

		UIEventListener.Get (_continueButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (_continueButton.gameObject).onDrag  += OnDragEvent;
		UIEventListener.Get (_giveUpButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (_giveUpButton.gameObject).onDrag += OnDragEvent;
	}

	protected override void EventButtonGroup (GameObject go)
	{
		if (go == null) {
			return;			
		}

		// Only give-up is gated by canClickOrDrag; continue runs on every click.
		if (_continueButton.gameObject == go) {
			ContinueHandle (go);

		} else if (_giveUpButton.gameObject == go) {
			if (!canClickOrDrag) {
				return;
			}
			canClickOrDrag = false;
			GiveUpHandle (go);

		}
	}

	public override void Open (WindowInfo info)
	{
		base.Open (info);
				
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Windows"));

		//open animation
		CurveInfo ci1 = new CurveInfo ();
		ci1.tranObj = _transform;
		ci1.curveObj = CurveLibrary.Instance.curve06;
		ci1.timeObj = 0.7f;
		ci1.fromValue = 1050f;
		ci1.toValue = 0f;
		MoveVerticalTran (ci1);

		CurveInfo ci2 = new CurveInfo ();
		ci2.tranObj = _mask;
		ci2.timeObj = 0.4f;
		ci2.fromValue = 0f;
		ci2.toValue = 0.4f;
		PlayAlphaByCurve (ci2);

		_parentInfo = info;
		_itemType = info.itemType;
		_itemData = GameManager.Instance ().ItemSystem.GetItemPropertyByType (_itemType);
		_texture.mainTexture = ConfigContext.Instance.GetTexture2D (_itemData.texture);

		_tipsLabel.text = Language.Get ("FailureReasonPanel.Label.YouLoseAndTry");

		// Without a loaded purchase config, nothing is added here, and ContinueHandle then passes
		// an empty PurchaseProperty.
		if(GameManager.Instance().ItemSystem.HasGetPurchaseConfig()) {
			System.Collections.Generic.List<PurchaseProperty> allPurchasePropertyList = GameManager.Instance().ItemSystem.GetPurchasePropertyList();
			foreach (PurchaseProperty item in allPurchasePropertyList) {
				if (item.type == "resurrectionlevel") {
					_coinPropertyList.Add (item);
				}
			}
		}
	}

	private void ContinueHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));

		// Stays an empty PurchaseProperty if nothing matches. FiveMoreSteps picks p_id "2" and
		// ResurrectionInGame picks p_id "1"; a later match replaces an earlier one.
		PurchaseProperty pro = new PurchaseProperty ();
		if (_itemType == ItemType.FiveMoreSteps) {
			foreach (PurchaseProperty item in _coinPropertyList) {
				if (item.p_id == "2") {
					pro = item;
				}
			}
		} else if (_itemType == ItemType.ResurrectionInGame) {
			foreach (PurchaseProperty item in _coinPropertyList) {
				if (item.p_id == "1") {
					pro = item;
				}
			}
		}
		WindowInfo info = new WindowInfo ();
		info.shopTypeEnum = ShopTypeEnum.ItemSuitByCash;
		info.purchaseProperty = pro;
		info.itemType = _itemType;
		info.parentPanel = UIPanelEnum.FailureReasonPanel;
		// discernPanel is carried over unchanged from the info that Open received.
		info.discernPanel = _parentInfo.discernPanel;
		PanelController.DisplayPanel (UIPanelEnum.SureBuyPanel, info);
	}

	private void GiveUpHandle (GameObject go)
	{
		SoundManager.PlaySFX (SoundManager.LoadFromGroup ("Button"));
		// Slides down to -1050, the opposite way from the entry, over 0.6 s; the timed task below
		// waits the same 0.6 s.
		CurveInfo ci1 = new CurveInfo ();
		ci1.tranObj = _transform;
		ci1.curveObj = CurveLibrary.Instance.curve10;
		ci1.timeObj = 0.6f;
		ci1.fromValue = 0f;
		ci1.toValue = -1050f;
		MoveVerticalTran (ci1);

		CurveInfo ci2 = new CurveInfo ();
		ci2.tranObj = _mask;
		ci2.timeObj = 0.4f;
		ci2.fromValue = 0.4f;
		ci2.toValue = 0f;
		PlayAlphaByCurve (ci2);
		ScheduledTaskManager.main.WaitFor (0.6f).Then (() => {
			// inUsingItem is cleared before EndGameDirectly is called with false.
			ConditionManager.Instance.inUsingItem = false;
			ConditionManager.Instance.EndGameDirectly (false);
			PanelController.HidePanel (UIPanelEnum.FailureReasonPanel);
		});
	}

	public override void Close ()
	{
		// The game state is reset to None before the base close runs.
		TileGameManager.Instance.gameStateEnum = GameStateEnum.None;
		base.Close ();
	}
}

public class ChargeItemData
{
	public ItemType type;
	public int count;

	public ChargeItemData ()
	{
	}
}

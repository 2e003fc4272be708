/*
 * Shows the level-failed dialog: Open slides it in, fades in the mask, freezes tile moves and
 * fills the level and target-score labels. Retry and cancel each accept one click; retry routes by
 * remaining energy and owned life items, and cancel returns to the UITest scene.
 */
using UnityEngine;

public class LoseTipsPanel : GameBasePanel 
{
	public TextMeshProController _scoreLabel;
	public TextMeshProController _levelLabel;
	
	public Transform _sureButton;
	public Transform _cancelButton;
	
	public Transform _mask;

	private string _currentID;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// 监听用户点击
		UIEventListener.Get(_sureButton.gameObject).onClick += OnClickEvent;
		// 监听用户滚动
		UIEventListener.Get(_sureButton.gameObject).onDrag += OnDragEvent;
		
		UIEventListener.Get(_cancelButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_cancelButton.gameObject).onDrag += OnDragEvent;
	}
	
	protected override void EventButtonGroup (GameObject go)
	{
		if(go == null)
		{
			return;
		}
		
		if(_sureButton.gameObject == go)
		{
			// The first accepted click clears canClickOrDrag, so later clicks are ignored until it
			// is set true again.
			if(!canClickOrDrag) return;
			canClickOrDrag = false;
			SureHandle(go);
		}
		else if(_cancelButton.gameObject == go)
		{
			if(!canClickOrDrag) return;
			canClickOrDrag = false;
			CancelHandle(go);
		}
	}

	public override void Open (WindowInfo info)
	{
		base.Open (info);

		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
		SoundTest.Instance.OnLose();

		// Slides the panel vertically from 1050 to 0 over 0.7 seconds while the mask fades from 0
		// to 0.4 alpha in 0.4 seconds.
		CurveInfo curveInfo = new CurveInfo();		
		curveInfo.tranObj = _transform;
		curveInfo.curveObj = CurveLibrary.Instance.curve06;
		curveInfo.timeObj = 0.7f;
		curveInfo.fromValue = 1050;
		curveInfo.toValue = 0;
		MoveVerticalTran(curveInfo);

		CurveInfo curveInfo2 = new CurveInfo();		
		curveInfo2.tranObj = _mask;
		curveInfo2.timeObj = 0.4f;
		curveInfo2.fromValue = 0;
		curveInfo2.toValue = 0.4f;
		PlayAlphaByCurve(curveInfo2);
		
		TileGameManager.Instance.gameStateEnum = GameStateEnum.CantMoveTiles;
		
		_currentID = info.id;
		// int.Parse throws FormatException if info.id is not numeric.
		_levelLabel.text = Language.Get<int>("LevelInfoPanel.Label.LevelGrade",int.Parse(info.id));
		_scoreLabel.text =  Language.Get ("MenuPanel.Label.TargetScore") + " " + info.score.ToString ();
	}
	
	private void SureHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
                    
		// With no energy left the player is offered FiveMoreLife first, then TwityNineMoreLife,
		// and only the buy panel when neither is owned.
		if(GameManager.Instance().EnergySystem.GetCurrentEnergyCount()<=0)
        {
			WindowInfo info = new WindowInfo();
			info.id = _currentID;
			info.shopTypeEnum = ShopTypeEnum.Item;
			info.parentPanel = UIPanelEnum.LoseTipsPanel;
			if(GameManager.Instance().ItemSystem.HasItem(ItemType.FiveMoreLife))
			{
				info.itemType = ItemType.FiveMoreLife;
				PanelController.DisplayPanel(UIPanelEnum.SureUsePanel,info);
			}
			else if(GameManager.Instance().ItemSystem.HasItem(ItemType.TwityNineMoreLife))
			{
				info.itemType = ItemType.TwityNineMoreLife;
				PanelController.DisplayPanel(UIPanelEnum.SureUsePanel,info);
			}
			else
			{
				info.shopTypeEnum = ShopTypeEnum.None;
				PanelController.DisplayPanel(UIPanelEnum.SureBuyPanel,info);
			}
		}
		else
		{
			// With energy left, selected items are cleared and the level info panel reopens for
			// the same level.
			TileGameManager.Instance.itemDataList.Clear();

			WindowInfo info = new WindowInfo();
			info.id = _currentID;
			info.parentPanel = UIPanelEnum.LoseTipsPanel;
			PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel,info);
		}
	}
	
	private void CancelHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		// Flags the return on TileGameManager before UITest loads.
		TileGameManager.Instance.isBackFromGame = true;
		Loader.LoadScene("UITest");
	}
	
	public override void Close ()
	{
		base.Close ();
	}
}

/*
 * Shows how many coins and vouchers were awarded. On close it returns either to the map or signals
 * that the daily panel may open. Open stores the window info that CloseHandle later reads.
 */
using UnityEngine;

public class RewardPanel : GameBasePanel
{
	public Transform _closeButton;
	public TextMeshProController _coinLabel;
	public TextMeshProController _voucherLabel;

	WindowInfo _winInfo = new WindowInfo();
	
	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
	}

	protected override void EventButtonGroup( GameObject go)
    {
        if (go == null) return;

        if (_closeButton.gameObject == go)
        {
		    if(canClickOrDrag == false) return;
		    canClickOrDrag = false;
		    CloseHandle(go);
        }
    }
	
	public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
		_winInfo = info;
			if(info.addCoin > 0){
				this._coinLabel.enabled = true;
	            // English adds "s" unless there is exactly one coin. addCoin 3 gives the AddCoin
	            // text plus "s", and addCoin 1 gives it unchanged.
	            if(Language.CurrentLanguage() == LanguageCode.EN && info.addCoin != 1){
					_coinLabel.text = Language.Get<int>("RewardPanel.Label.AddCoin",info.addCoin) + "s";
				}else{
					_coinLabel.text = Language.Get<int>("RewardPanel.Label.AddCoin",info.addCoin);
				}
				// When both rewards are present, a comma joins the coin text to the voucher label
				// that follows.
				if(info.addVoucher > 0){
					_coinLabel.text += ",";
				}
			}else{
				this._coinLabel.enabled = false;
			}
          
			if(info.addVoucher > 0){
				this._voucherLabel.enabled = true;
				// The voucher key depends on whether a coin line comes before it: AddVoucher2 with
				// coins, AddVoucher1 without.
				if(info.addCoin > 0){
					_voucherLabel.text = Language.Get<int>("RewardPanel.Label.AddVoucher2",info.addVoucher);
				}else{
					_voucherLabel.text = Language.Get<int>("RewardPanel.Label.AddVoucher1",info.addVoucher);
				}
				
			}else{
				this._voucherLabel.enabled = false;
			}
    }
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.RewardPanel);
		// Only a reward opened from the map returns there. Any other parent gets an
		// OnDailyPanelCanOpen notice instead.
		if(_winInfo.parentPanel == UIPanelEnum.MapPanel)
        {
            WindowInfo windowInfo = new WindowInfo();
            windowInfo.parentPanel = UIPanelEnum.RewardPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel,windowInfo);
		}else{
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDailyPanelCanOpen,null);
		}
      
    }
    
    public override void Close()
    {
        base.Close();
    }

}

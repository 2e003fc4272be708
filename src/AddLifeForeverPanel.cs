/*
 * Sells a lives upgrade for a flat 288 coins. The yes and close buttons are routed through the
 * base class click handler to EventButtonGroup, which lets only one of them act per panel instance
 * while canClickOrDrag stays false. A successful purchase deducts the coins locally, reports the
 * change to the server, enlarges the energy pool and refreshes the coin and lives labels. Too few
 * coins swaps this panel for the coin-shop tips panel instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddLifeForeverPanel : GameBasePanel
{

  public Transform _yesButton;
  public Transform _closeButton;
  // coins

  public TextMeshProController priceLabel;

 

  public AddLifeForeverPanel()
  {

  }

  protected override void Awake()
  {
    base.Awake();

    UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
    UIEventListener.Get(_yesButton.gameObject).onDrag += OnDragEvent;
    UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
    UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
  }

  protected override void EventButtonGroup(GameObject go)
  {
    if (null == go) { return; }

    if (_yesButton.gameObject == go)
    {
      // Clearing the flag before the handler means a second tap on either button is ignored until
      // something sets canClickOrDrag back to true.
      if (!canClickOrDrag) 
      {
        return;
      }
      canClickOrDrag = false;
      
      YesHandle(go);
    }
    else if (_closeButton.gameObject == go)
    {
      if (!canClickOrDrag) 
      {
        return;
      }
      canClickOrDrag = false;

      CloseHandle(go);
    }
  }

  public override void Open(WindowInfo info)
  {
    base.Open(info);

    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

  }

  protected override void Start()
  {
    base.Start();
    //price
    priceLabel.text = "x " + 288;
  }

  private void YesHandle(GameObject go)
  {
    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
    int coins = GameManager.Instance().ItemSystem.GetAllCoin();
    if (coins >= 288)
    {
      GameManager.Instance().ItemSystem.RemoveCoin(288);

      // update coin label
      NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateCoinLabel, null);

      Dictionary<string, string> paramatersCoin = new Dictionary<string, string>();
      // The server receives the coin change as a signed delta string, so a purchase is reported as
      // a negative amount.
      paramatersCoin.Add("coin", "-288");
      ConnectionManager.Instance.SentAddCoinsRequest(paramatersCoin);

    }
    else
    {
      // Hiding this panel before opening the tips panel, with this panel as parentPanel, hands
      // control to the coin shop; the return skips the energy grant entirely.
      PanelController.HidePanel(UIPanelEnum.AddLifeForeverPanel);
      WindowInfo BuyCoinWindow = new WindowInfo();
      BuyCoinWindow.parentPanel = UIPanelEnum.AddLifeForeverPanel;
      BuyCoinWindow.shopTypeEnum = ShopTypeEnum.Coin;
      PanelController.DisplayPanel(UIPanelEnum.TipsforBuyCoinPanel, BuyCoinWindow);
      return;
    }

    // Reached only after the coins were removed, so capacity grows by 4 and 9 energy is added once
    // per successful purchase.
    GameManager.Instance().EnergySystem.AddEnergySpaceSize(4);
    GameManager.Instance().EnergySystem.AddEnergy(9);

    //update ui
    NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel, null);
    PanelController.HidePanel(UIPanelEnum.AddLifeForeverPanel);
  }

  private void CloseHandle(GameObject go)
  {
    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
    PanelController.HidePanel(UIPanelEnum.AddLifeForeverPanel);
  }


  public override void Close()
  {
    base.Close();
  }
}

/*
 * Sells and restores an ad-removal purchase from the store. Awake picks the purchase whose type is
 * "maplevel" from the item system's config. The remove and restore buttons hand its id to
 * StoreManager and, on success, send an "rmads" request to the server and turn off
 * ConnectionManager.advEnabled. Failures show a message through exceptionTran. Both purchase paths
 * run only while ads are still enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveAdsPanel : GameBasePanel
{

    public Transform removeButton;
    public Transform restoreButton;
    public Transform closeButton;
    public ExceptionTran exceptionTran;

    /// <summary>
    /// Stays an empty PurchaseProperty when the config is not loaded or has no "maplevel" entry. If
    /// several entries match, the last one wins.
    /// </summary>
    private PurchaseProperty _purchaseData = new PurchaseProperty();
	/// <summary>
	/// Separate guards for each button block repeated presses while a store request is pending.
	/// Open resets both to true.
	/// </summary>
	private bool canDeleteAd = true;
	private bool canRestore = true;
    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(removeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(removeButton.gameObject).onDrag += OnDragEvent;

        UIEventListener.Get(restoreButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(restoreButton.gameObject).onDrag += OnDragEvent;
   
        UIEventListener.Get(closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(closeButton.gameObject).onDrag += OnDragEvent;


        List<PurchaseProperty> propeties = new List<PurchaseProperty>();
        if(GameManager.Instance().ItemSystem.HasGetPurchaseConfig())
        {
            propeties = GameManager.Instance().ItemSystem.GetPurchasePropertyList();
            foreach (var each in propeties)
            {
            
                if (each.type == "maplevel")
                {
                      _purchaseData = each;
                }
            
            }
        }
        
   
    }

    protected override void EventButtonGroup( GameObject go)
    {
		if (go == null) return;

        // Remove and restore use their own guards instead of canClickOrDrag, so they can be
        // pressed again after a failed attempt without reopening the panel.
        if (removeButton.gameObject == go)
        {
            RemoveHandle(go);

        }
        else if (restoreButton.gameObject == go)
        {
            RestoreHandle(go);
        }
        else if (closeButton.gameObject == go)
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
		canDeleteAd = true;
		canRestore = true;
	  
	  // Any message left visible from an earlier opening is hidden.
	  WidgetEnable(exceptionTran.transform,false);
    }

    private void RemoveHandle(GameObject go)
    {
		// The guard is cleared before the ad check, so when ads are already disabled the button
		// stays inactive until the next Open.
		if(canDeleteAd == false)return;
		canDeleteAd =false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        if (ConnectionManager.Instance.advEnabled)	
        {
            // A running message is closed first so the purchase result can show its own.
            if(isExcPlaying)
            {
                CloseExcepDirectly(exceptionTran);
            }
            // The callback runs when the store answers. Only a PURCHASED result counts. A null or
            // any other result re-arms the button and shows BuyFailed.
            StoreManager.GetInstance().PurchaseItem(_purchaseData.id,(PurchaseResultData x)=>
            {
                if(x != null && x.result == PurchaseResultEnum.PURCHASED)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("rmads", "1");
                    // The server is told first, then the local flag is cleared, and the panel
                    // hands control back to the map with parentPanel naming this panel.
                    ConnectionManager.Instance.SentDeleteAdvRequest(dic);
                    ConnectionManager.Instance.advEnabled = false;

                    PanelController.HidePanel(UIPanelEnum.RemoveAdsPanel);
                    WindowInfo windowInfo = new WindowInfo();
                    windowInfo.parentPanel = UIPanelEnum.RemoveAdsPanel;
                    PanelController.DisplayPanel(UIPanelEnum.MapPanel,windowInfo);

                    Debug.Log("PURCHASED");
                }
                else
                {
					canDeleteAd = true;
                    PlayException(exceptionTran, ExceptionEnum.BuyFailed);
                    Debug.Log("BuyFailed");
                }
            });
        }
    }

    private void RestoreHandle(GameObject go)
    {
		if(canRestore == false) return;
        canRestore = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        if (ConnectionManager.Instance.advEnabled)	
        {
		    StoreManager.GetInstance().RestoreTransactions((RestoredItem x) =>
            {
                if(x != null && x.result == PurchaseResultEnum.PURCHASED)
                {
                    // A restore succeeds only when the restored ids include this panel's purchase
                    // id. A PURCHASED result with no ids, or with other ids, still counts as a
                    // failure.
                    if (x.id != null && x.id.Count > 0)
                    {
                        if (x.id.Contains(_purchaseData.id))
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("rmads", "1");
                            ConnectionManager.Instance.SentDeleteAdvRequest(dic);
                            ConnectionManager.Instance.advEnabled = false;

                            // On success canRestore stays false until the next Open, and the panel
                            // stays open to show RestoreSuccess.
                            PlayException(exceptionTran, ExceptionEnum.RestoreSuccess);
                            Debug.Log(_purchaseData.id + " ----------> restored: ");
                        }
                        else
                        {
                            canRestore = true;
                            PlayException(exceptionTran, ExceptionEnum.RestoreFailed);
                        }
                    }
                    else
                    {
                        canRestore = true;
                        PlayException(exceptionTran, ExceptionEnum.RestoreFailed);
                    }
                }
                else
                {
                canRestore = true;
                PlayException(exceptionTran, ExceptionEnum.RestoreFailed);
                }
              
            });
        }
    }

   
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.RemoveAdsPanel);
        WindowInfo windowInfo = new WindowInfo();
        windowInfo.parentPanel = UIPanelEnum.RemoveAdsPanel;
        PanelController.DisplayPanel(UIPanelEnum.MapPanel,windowInfo);
    }
    
    public override void Close()
    {
        // A message still playing is closed directly so it does not outlive the panel.
        if(isExcPlaying)
        {
              CloseExcepDirectly(exceptionTran);
        }
        base.Close();
    }
}

/*
 * Keeps one Tapjoy placement, named by crossPromoPlacementName, alive across scenes and shows its
 * content at set moments. LoadCrossPromotion requests content when Tapjoy is connected; otherwise
 * it starts a connect. The connect-success handler then calls LoadCrossPromotion again, and each
 * connect failure retries after 10 seconds. Content is shown on app resume, or one second after a
 * Loader animation-out event, outside the "StartGame" and "Empty" scenes. It is shown only when
 * the placement reports content both available and ready. IsCrossPromoShowed is cleared on each
 * load and set by the content-show handler.
 */
using UnityEngine;

public class CrossPromotionManager : MonoBehaviour {
    private TapjoyUnity.TJPlacement corssPromoPlacement;
    private static CrossPromotionManager instance;
    private string crossPromoPlacementName = "cross_promotion";
    public static CrossPromotionManager Instance { get { return instance; } }
    private bool IsCrossPromoShowed;
    private bool pendingRequestContent;

    private void Awake()
    {
        // The object survives scene loads. Instance is assigned only to the first instance
        // created, but every instance still subscribes its handlers in RegisterEvents.
        DontDestroyOnLoad(this);
        if (instance == null)
        {
            instance = this;
        }
        RegisterEvents();
    }

    private void Start()
    {
        IsCrossPromoShowed = false;
        pendingRequestContent = false;
    }

	/// <summary>
	/// Loading build index 0 only creates the placement. No content is requested here; that waits
	/// for LoadCrossPromotion.
	/// </summary>
	void OnLevelWasLoaded(int index)
	{
		if (index== 0)
		{
			InitCrossPromotionManager();
		}
	}
	
	private void InitCrossPromotionManager()
	{
		CreateCrossPromotionPlacement();
	}

    public bool IsCrossPromotionShowed()
    {
        return IsCrossPromoShowed;
    }
    
    /// <summary>
    /// The shown flag is cleared before each request, so the delayed show in
    /// HandelOnAnimationOutEvent can fire again. When offline, Connect leads to
    /// HandleOnConnectSuccess, which re-enters this method and takes the connected branch.
    /// </summary>
    public void LoadCrossPromotion()
    {
        IsCrossPromoShowed = false;
        if (TapjoyUnity.Tapjoy.IsConnected)
        {
            CreateCrossPromotionPlacement();
            corssPromoPlacement.RequestContent();
        }
        else
        {
            pendingRequestContent = true;
            TapjoyUnity.Tapjoy.Connect();
        }
        
    }

    void HandleOnConnectSuccess()
    {
        LoadCrossPromotion();
    }
    
    /// <summary>
    /// The flag and placement are checked when the one-second wait ends, not when it starts, so
    /// content shown during the wait is not shown twice.
    /// </summary>
    void HandelOnAnimationOutEvent()
    {
        if (Application.loadedLevelName != "StartGame" && Application.loadedLevelName != "Empty")
        {
            ScheduledTaskManager.main.WaitFor(1f).Then(() =>
            {
            if (!IsCrossPromoShowed && null != corssPromoPlacement)
                    ShowCrossPromotion();
            });
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Going to the background requests fresh content. Resuming tries to show it without checking
    /// IsCrossPromoShowed, so it can appear again on each resume.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            LoadCrossPromotion();
        }
        else if (Application.loadedLevelName != "StartGame" && Application.loadedLevelName != "Empty")
        {
            ShowCrossPromotion();
        }

    }

    public void ShowCrossPromotion()
    {
        // If any check fails nothing happens and no new request is made; a later
        // LoadCrossPromotion is needed.
        if (null != corssPromoPlacement && corssPromoPlacement.IsContentAvailable() && corssPromoPlacement.IsContentReady())
        {
            corssPromoPlacement.ShowContent();
        }
    }

    /// <summary>
    /// Creates the placement at most once; later calls reuse the same object.
    /// </summary>
    void CreateCrossPromotionPlacement()
    {
        if (null == corssPromoPlacement)
        {
            corssPromoPlacement = TapjoyUnity.TJPlacement.CreatePlacement(crossPromoPlacementName);
        }
    }

    /// <summary>
    /// Each failure schedules another attempt 10 seconds later, with no count of attempts, until a
    /// connect succeeds.
    /// </summary>
    void HandleOnConnectFailure()
    {
        ScheduledTaskManager.main.WaitFor(10f).Then(() =>
        {
            TapjoyUnity.Tapjoy.Connect();
        });
    }

    /// <summary>
    /// TJPlacement events are static and fire for every placement, so each handler first filters by
    /// name.
    /// </summary>
    void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    /// <summary>
    /// This is the only handler that changes state; it stops the delayed show until the next
    /// LoadCrossPromotion.
    /// </summary>
    void HandlePlacementContentShow(TapjoyUnity.TJPlacement placement)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
            IsCrossPromoShowed = true;
        }
    }

    void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    void HandleOnPurchaseRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string productId)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    void HandleOnRewardRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string itemId, int quantity)
    {
        if (placement.GetName() == crossPromoPlacementName)
        {
        }
    }

    void Destroy()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Handlers are removed here, but re-enabling does not add them back, because RegisterEvents
    /// runs only from Awake.
    /// </summary>
    void OnDisable()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// Every += here has a matching -= in UnregisterEvents; keep the two lists in step when adding
    /// events.
    /// </summary>
    void RegisterEvents()
    {
        Loader.OnAnimationOutEvent += HandelOnAnimationOutEvent;
        TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
        TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
        TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
        TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow;
        TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TapjoyUnity.TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
        TapjoyUnity.TJPlacement.OnRewardRequest += HandleOnRewardRequest;
    }

    void UnregisterEvents()
    {
        Loader.OnAnimationOutEvent -= HandelOnAnimationOutEvent;
        TapjoyUnity.Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
        TapjoyUnity.Tapjoy.OnConnectFailure -= HandleOnConnectFailure;
        TapjoyUnity.TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
        TapjoyUnity.TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
        TapjoyUnity.TJPlacement.OnContentReady -= HandlePlacementContentReady;
        TapjoyUnity.TJPlacement.OnContentShow -= HandlePlacementContentShow;
        TapjoyUnity.TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
        TapjoyUnity.TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
        TapjoyUnity.TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
    }
}

/*
 * Defines the contract every ad network adapter implements and the events through which adapters
 * report results. Adapters call the protected invoker methods, each of which raises its event only
 * when it has subscribers, so an adapter reports without knowing who listens. The abstract members
 * cover banners, interstitials, more-apps ads, offer walls, offers, currency and video; an adapter
 * lacking a feature implements it as an empty method or returns false. IsFunRegToOnEarnedEvent
 * lets a caller check for an existing subscription before adding one, so a reward is not handled
 * twice.
 */
using UnityEngine;
using System;
using TapjoyUnity;
using Energy;



public abstract class AdvertisementBase {



	/// <summary>
	/// The adapter identifier travels with the amount, so one handler can serve several adapters.
	/// </summary>
	public delegate void HandleOnEarnedCurrency(AdvertisementEnum adName ,int amount);


	public bool forceVideo = false;


	/// <summary>
	/// Set by subclasses; this class never reads it.
	/// </summary>
	public bool initialized;



	public abstract void CreateBanner();
	public abstract void ShowBanner();
    public abstract void DestroyBanner();

	public abstract void LoadInterstitialAd(bool toggleImmediatelyShow);
	public abstract void ShowInterstitialAd();

    public abstract void LoadMoreAppsAd(bool toggleImmediatelyShow);
    public abstract void ShowMoreAppsAd();

	public abstract void LoadOfferwall(bool toggleImmediatelyShow);
	public abstract void ShowOfferwall();

	public abstract void LoadOffers();
	public abstract void ShowOffers();

    public abstract void GetOfferWallPoints();

	/// <summary>
	/// Implementations pass the balance to the callback; the Tapjoy adapter passes -1 on failure.
	/// </summary>
	public abstract void GetBalance(Action<int> callback);

	public abstract void SpendCurrency(int amount, Action<int> callback);

	public abstract void LoadVideo();
	public abstract void ShowVideo();


	public abstract bool IsOfferAvailable();
	public abstract bool IsVideoAvailable();

	public abstract bool IsInterstitialavailable();
	public abstract bool IsAppWallAvailabe();

	/// <summary>
	/// This class is not a MonoBehaviour, so Unity never calls this; the owner must call it to
	/// detach SDK handlers.
	/// </summary>
	public abstract void OnDestroy();


	#region Callback invocators
	/// <summary>
	/// Shared by the load-result events; false means loading failed.
	/// </summary>
	public delegate void RecivedAdHandeler(bool success);

	public event RecivedAdHandeler OnInitComplete;
	public event RecivedAdHandeler OnRecivedInterstitialAdComplete;
	public event RecivedAdHandeler OnReciveMoreAppsAdComplete;
	public event RecivedAdHandeler OnRecivedOfferwallAdComplete;
	public event RecivedAdHandeler OnRecivedBannerComplete;
	public event RecivedAdHandeler OnRecivedVideoComplete;


	public event Action<bool> OnOfferShowed;
	public event Action<int> OnGetBalance;
	public event Action<int> OnSpendCurrency;
	public event Action<int> OnOfferWallPointsEarned;
	public event HandleOnEarnedCurrency OnEarnedCurrency;

	public event Action OnVideoReady;
	public event Action OnVideoStartToShow;

	/// <summary>
	/// Carries the watched time and total length exactly as the adapter reports them.
	/// </summary>
	public event Action<double, double> OnVideoAdViewedWithReward; 
	public event Action OnVideoComplete;
	public event Action<string> OnVideoError;
	public event Action OnVideoViewDismissed;

    public event Action OnInterstitialDismisse;
    public event Action OnInterstitialClick;



	/// <summary>
	/// An event with no subscribers is null, and invoking it would throw NullReferenceException;
	/// every invoker below guards the same way.
	/// </summary>
	protected virtual void OnInitCompleted(bool success)
	{
		if(OnInitComplete != null)
		{
			OnInitComplete(success);
		}
	}

	protected virtual void HandleOfferShowBase(bool success)
	{
		if(OnOfferShowed != null)
		{
			OnOfferShowed(success);
		}
	}

	protected virtual void HandleGetBalanceBase(int balance)
	{
		if(OnGetBalance != null)
		{
			OnGetBalance(balance);
		}
	}
	protected virtual void HandleSpendCurrecnyBase(int banlance)
	{
		if(OnSpendCurrency != null)
		{
			OnSpendCurrency(banlance);
		}
	}
	protected virtual void HandleEarnedCurrencyBase(AdvertisementEnum advName, int amount)
	{
		if(OnEarnedCurrency != null)
		{
			OnEarnedCurrency(advName, amount);
		}
	}

	protected virtual void OnRecivedInterstitialCompleted(bool success)
	{

		if(OnRecivedInterstitialAdComplete != null)
		{
			OnRecivedInterstitialAdComplete(success);
		}
	
	}

	protected virtual void OnRecivedAdMoreAppsCompleted(bool success)
	{
        if(OnReciveMoreAppsAdComplete != null)
		{
            OnReciveMoreAppsAdComplete(success);
		}
	
	}
	protected virtual void OnRecivedOfferwallCompleted(bool success)
	{
		if(OnRecivedOfferwallAdComplete != null)
		{
			OnRecivedOfferwallAdComplete(success);
		}
	
	}
    protected virtual void OnOfferWallPointsEarnedCompleted(int points)
    {
        if(OnOfferWallPointsEarned != null)
        {
            OnOfferWallPointsEarned(points);
        }
      
    }
	protected virtual void OnRecivedVideoCompleted(bool success)
	{

		if(OnRecivedVideoComplete != null)
		{
			OnRecivedVideoComplete(success);
		}
	
	}
	protected virtual void HandleVideoReadyBase()
	{
		if(OnVideoReady != null)
		{
			OnVideoReady();
		}
	}

	protected virtual void HandleVideoStartToShowBase()
	{
		if(OnVideoStartToShow != null)
		{
			OnVideoStartToShow();
		}
	}

	protected virtual void OnVideoAdViewed(double watched, double length)
	{
		if(OnVideoAdViewedWithReward != null)
		{
			OnVideoAdViewedWithReward(watched, length);
		}
	
	}

	protected virtual void HandleVideoCompleteBase()
	{
		if(OnVideoComplete != null)
		{
			OnVideoComplete();
		}
	}
	protected virtual void HandleVideoErrorBase(string err)
	{
		if(OnVideoError != null)
		{
			OnVideoError(err);
		}
	}

	protected virtual void HandleVideoViewDismissedBase()
	{
		if(OnVideoViewDismissed != null)
		{
			OnVideoViewDismissed();
		}
	}

    protected virtual void OnInterstitialDissmissed()
    {
        if(OnInterstitialDismisse != null)
        {
            OnInterstitialDismisse();
        }
    }
    protected virtual void OnInterstitialClicked()
    {
        if(OnInterstitialClick != null)
        {
            OnInterstitialClick();
        }
    }


    /// <summary>
    /// Unlike the other invokers this one is not virtual, so a subclass cannot override it.
    /// </summary>
    protected void OnRecivedBannerCompleted(bool success)
	{
		if(OnRecivedBannerComplete != null)
		{
			OnRecivedBannerComplete(success);
		}
	
	}
	#endregion

    #region Protected function
    /// <summary>
    /// Compares each entry of the invocation list using delegate equality, which matches the same
    /// method on the same target. Example: after OnEarnedCurrency += Reward, passing a new delegate
    /// built from Reward still returns true; with no subscribers it returns false.
    /// </summary>
    public bool IsFunRegToOnEarnedEvent(HandleOnEarnedCurrency functionToCheck)
	{
		bool bFound = false;

		if(OnEarnedCurrency != null)
		{
			foreach (Delegate d in OnEarnedCurrency.GetInvocationList())
			{
				if(d == (Delegate)functionToCheck)
				{
					bFound = true;
					break;
				}
			}
		}

		return bFound;
	}

	#endregion
}

/*
 * Wraps the configured ad objects behind one lazily created instance. The constructor reads the
 * interstitial, banner, offer wall, app wall and video objects from config data once. It
 * subscribes to the banner and video callbacks and re-raises them as this manager's own events.
 * Each public load, show or query method first checks a config toggle and that the partner type is
 * not None, and only then calls the matching ad object. The interstitial result is stored in
 * adLoadingSuccessfully.
 */
using System;
using UnityEngine;

public class AdvertisementManager : ManagerBase 
{
	private AdvertisementBase interstitial;
	private AdvertisementBase banner;
	private AdvertisementBase offerWallAd;
	private AdvertisementBase video;
	private AdvertisementBase appWallAd;
	public bool _bannerAdInited = false;
	public bool _offerWallAdInited = false;
	/// <summary>
	/// Reports false when config supplies no banner object; otherwise it returns the banner's own
	/// initialized flag.
	/// </summary>
	public bool bannerAdInited
	{
		get{ return banner == null ? false : banner.initialized; }
	}
	public bool offerWallAdInited
	{
		get{ return offerWallAd== null ? false : offerWallAd.initialized; }
	}
	/// <summary>
	/// Outcome of the latest interstitial load: LoadInterstitialAd clears it to false when a load
	/// starts, then OnReciveInterstitialAd sets it to the success value the interstitial reports.
	/// </summary>
	public bool adLoadingSuccessfully = false;
	
	public AdvertisementManager()
	{
		adLoadingSuccessfully = false;
		// The ad objects are read only here, so config must already be loaded when GetInstance
		// first runs; if these config entries are replaced later, this manager does not see the
		// change.
		interstitial = GetGameConfigManager().configData.interstitial;
		banner = GetGameConfigManager().configData.banner;
		if (banner != null)
		{
			// Banner and video callbacks are hooked here only when those objects exist; the
			// interstitial callback is attached per load instead.
			banner.OnRecivedBannerComplete += OnRecivedBanner;
		}
		offerWallAd = GetGameConfigManager().configData.offerWall;
		appWallAd = GetGameConfigManager().configData.appWall;
		video = GetGameConfigManager().configData.video;
		if (video != null)
		{
			video.OnVideoComplete += HandleOnVideoComplete;
			video.OnVideoStartToShow += HandleOnVideoStartToShow;
			video.OnVideoError += HandleOnVideoError;
			video.OnVideoViewDismissed += HandleOnVideoViewDismissed;
		}
	}

	public event Action<bool> OnBannerLoaded;

	public event Action OnVideoComplete;

	public event Action OnVideoStartToShow;

	public event Action<string> OnVideoError;


	public event Action OnVideoViewDismissed;

	static AdvertisementManager _instance;
	/// <summary>
	/// The instance is built on the first call, so the constructor's config reads and event
	/// subscriptions happen at that moment.
	/// </summary>
	public static AdvertisementManager GetInstance()
	{
		if (null == _instance)
		{
			_instance = new AdvertisementManager();
		}
		return _instance;
	}
	#region Ads   handle events
	/// <summary>
	/// Each relay checks for subscribers first, so an ad callback with no listener is dropped
	/// instead of throwing.
	/// </summary>
	private void HandleOnVideoViewDismissed ()
	{
		if (OnVideoViewDismissed != null)
			OnVideoViewDismissed();
	}
	private void HandleOnVideoError ( string msg )
	{
		if (OnVideoError != null)
			OnVideoError(msg);
	}
	private void HandleOnVideoStartToShow ()
	{
		if (OnVideoStartToShow != null)
			OnVideoStartToShow();
	}
	private void HandleOnVideoComplete ()
	{
		if (OnVideoComplete != null)
			OnVideoComplete();
	}
	private void OnRecivedBanner ( bool success)
	{
		if (OnBannerLoaded != null)
			OnBannerLoaded ( success );
	}
	#endregion
	/**
	 * Create an banner to display on screen.
	 * */
	public void CreateBanner()
	{
		// Needs both the banner toggle and a partner type other than None; if either is off, the
		// call does nothing, and the same gate applies to ShowBanner and DestroyBanner.
		if ( GetGameConfigManager().configData.toggleBanner &&  GetGameConfigManager().configData.bannerType !=ADPartnerType.None  )
			banner.CreateBanner();
	}
	/**
	 * Show a banner.
	 * */
	public void ShowBanner( )
	{
		if ( GetGameConfigManager().configData.toggleBanner 
		    && GetGameConfigManager().configData.bannerType != ADPartnerType.None   )
			banner.ShowBanner();
	}
	/**
	 * Destroy banner.
	 * */
	public void DestroyBanner()
	{
		if ( GetGameConfigManager().configData.toggleBanner 
		    && GetGameConfigManager().configData.bannerType != ADPartnerType.None )
			banner.DestroyBanner();
	}
	/**
	 * Load a Interstitial ad. And shows it immediately if the user selected a positve value.
	 * */
	public void LoadInterstitialAd(bool toogleImmediatelyShow )
	{
		if ( GetGameConfigManager().configData.toggleInterstitial &&  GetGameConfigManager().configData.interstitialType != ADPartnerType.None  )
		{
			adLoadingSuccessfully = false;

			// Attached for this load and removed again in OnReciveInterstitialAd once the
			// interstitial reports back.
			interstitial.OnRecivedInterstitialAdComplete += OnReciveInterstitialAd;
			interstitial.LoadInterstitialAd( toogleImmediatelyShow );
		}
	}
	/**
	 * Raised when interstitial ad receiver complete.
	 * */
	private void OnReciveInterstitialAd(bool success)
	{
		adLoadingSuccessfully = success;
		interstitial.OnRecivedInterstitialAdComplete -= OnReciveInterstitialAd;
	}
	/**
	 * Shows the interstitial ad.
	 * */
	public void ShowInterstitialAd()
	{
		if ( GetGameConfigManager().configData.toggleInterstitial &&  GetGameConfigManager().configData.interstitialType != ADPartnerType.None  )
			interstitial.ShowInterstitialAd();
	}
	/**
	 * Loads the offerwall for users to gain coins/gems.
	 * */
	public void LoadOfferWall()
	{
		if ( GetGameConfigManager().configData.toggleOfferWall &&  GetGameConfigManager().configData.offerWallType != ADPartnerType.None  )
			offerWallAd.LoadOfferwall( true );
	}
	/**
	 * Shows the offerwall immediately.
	 * */
	public void ShowOfferWall()
	{
		if ( GetGameConfigManager().configData.toggleOfferWall &&  GetGameConfigManager().configData.offerWallType != ADPartnerType.None  )
			offerWallAd.ShowOfferwall();
	}
	/**
	 * To see the app wall is available to display.
	 * */
	public bool IsAppWallAvailable()
	{
		// Unlike LoadAppWall and ShowAppWall, the toggle here is read from the config manager
		// itself rather than from configData, so the two flags can gate differently.
		if ( GetGameConfigManager().toggleAppWall &&  GetGameConfigManager().configData.appWallType != ADPartnerType.None  )
			return appWallAd.IsAppWallAvailabe();
		return false;
	}
	
	public void LoadAppWall()
	{
		if ( GetGameConfigManager().configData.toggleAppWall &&  GetGameConfigManager().configData.appWallType != ADPartnerType.None )
			appWallAd.LoadMoreAppsAd( false );
	}
	/**
	 * Show the App Wall.
	 * */
	public void ShowAppWall()
	{
		if ( GetGameConfigManager().configData.toggleAppWall &&  GetGameConfigManager().configData.appWallType != ADPartnerType.None )
			appWallAd.ShowMoreAppsAd();
	}
	/**
	 * Check if video is available to show.
	 * */
	public bool IsVideoAvailable()
	{
		// Video gating reads toggleVideo from the config manager itself; a missing video object
		// yields false rather than an exception.
		if ( GetGameConfigManager().toggleVideo &&  GetGameConfigManager().configData.videoType != ADPartnerType.None  )
		{
			if ( null != video )
				return video.IsVideoAvailable();
			else 
				return false;
		}
		return false;
	}
	/**
	 * Loads the video.
	 * */
	public void LoadVideo()
	{
		if ( GetGameConfigManager().toggleVideo &&  GetGameConfigManager().configData.videoType != ADPartnerType.None && null != video )
			video.LoadVideo();
	}
	/**
	 * Shows the video.
	 * */
	public void ShowVideo()
	{
		if ( GetGameConfigManager().toggleVideo &&  GetGameConfigManager().configData.videoType != ADPartnerType.None  )
			video.ShowVideo();
	}
}

using System;

/// <summary>
/// Adv chartboost.
/// </summary>
public class AdvChartboost:AdvertisementBase {
    
    /// <summary>
    /// The app id.
    /// </summary>
    private string key;
    
    /// <summary>
    /// The app secret.
    /// </summary>
    private string secret;

    /// <summary>
    /// The immediate show interstitial.
    /// </summary>
    private bool immediateShowInterstitial;

    /// <summary>
    /// The immediate show more apps.
    /// </summary>
    private bool immediateShowMoreApps;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="AdvChartboost"/> class.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="secret">Secret.</param>
    public AdvChartboost(string key, string secret){
        // Key and secret are stored as given, with no check for null or empty.
        this.key = key;
        this.secret = secret;
		// The instance is marked initialized at construction without any network call, so the flag
		// does not mean an ad can load.
		initialized = true;
    }
    
    #region implemented abstract members
	public override void LoadOffers ()
	{
		
	}
	
	public override void ShowOffers ()
	{
		
	}
	
	/// <summary>
	/// The callback is never invoked, here or in SpendCurrency, so nothing waiting on a balance or
	/// a spend ever hears back.
	/// </summary>
	public override void GetBalance (Action<int> callback)
	{
		
	}
	
	public override void SpendCurrency (int amount, Action<int> callback)
	{
		
	}
	
	/// <summary>
	/// Every availability check in this class returns false, and every load and show call does
	/// nothing.
	/// </summary>
	public override bool IsOfferAvailable ()
	{
		return false;
	}
	
	public override void CreateBanner ()
	{
		
	}
	
	public override void ShowBanner ()
	{
		
	}
	
	public override void DestroyBanner ()
	{
		
	}
	
	public override void LoadInterstitialAd (bool toggleImmediatelyShow)
	{
		
	}
	
	public override void ShowInterstitialAd ()
	{
		
	}
	
	public override void LoadMoreAppsAd (bool toggleImmediatelyShow)
	{
		
	}
	
	public override void ShowMoreAppsAd ()
	{
		
	}
	
	public override void LoadOfferwall (bool toggleImmediatelyShow)
	{
		
	}
	
	public override void ShowOfferwall ()
	{
		
	}
	
	public override void GetOfferWallPoints ()
	{
	
	}

	public override void LoadVideo ()
	{
		
	}
	
	public override void ShowVideo ()
	{
		
	}

	public override bool IsVideoAvailable ()
	{
		return false;
	}

	public override bool IsInterstitialavailable ()
	{
		return false;
	}

	public override bool IsAppWallAvailabe ()
	{
		return false;
	}

	public override void OnDestroy ()
	{
		
	}
	#endregion
}

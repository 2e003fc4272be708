/*
 * Gives AdvertisementBase a no-op implementation. The key passed to the constructor is unused,
 * each void override does nothing, and each availability check is hard-wired to false. Selecting
 * this class for a slot effectively turns that slot off.
 */
using System;

/// <summary>
/// Adv tap for tap.
/// </summary>
public class AdvTapForTap: AdvertisementBase {
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AdvTapForTap"/> class.
	/// </summary>
	/// <param name="key">Key.</param>
	public AdvTapForTap(string key){
	}
	
	#region implemented abstract members

	public override void LoadOffers ()
	{
		
	}
	
	public override void ShowOffers ()
	{
		
	}
	
	/// <summary>
	/// Never calls the callback, so no balance value is ever delivered.
	/// </summary>
	public override void GetBalance (Action<int> callback)
	{
		
	}
	
	/// <summary>
	/// No currency is deducted and the callback is not called.
	/// </summary>
	public override void SpendCurrency (int amount, Action<int> callback)
	{
		
	}
	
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
	
	/// <summary>
	/// The flag is ignored, so no interstitial is loaded or shown.
	/// </summary>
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

	/// <summary>
	/// Nothing is loaded, which is why IsVideoAvailable keeps returning false.
	/// </summary>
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
	
	/// <summary>
	/// Has nothing to release, because no fields or resources are held.
	/// </summary>
	public override void OnDestroy ()
	{
		
	}
	
	#endregion
}

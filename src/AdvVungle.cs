using UnityEngine;
using System;
using Energy;



/// <summary>
/// Video-only adapter. Every offer, currency, banner and interstitial member is a no-op.
/// Availability checks return false.
/// </summary>
public class AdvVungle : AdvertisementBase
{

	private string androidId;
	private string iosId;


	public AdvVungle (string androidId, string iosId)
	{

		initialized = false;

		this.androidId = androidId;
		this.iosId = iosId;

		initialized = true;
			
		RegisterEvents();
	}

	#region AdvertisementBase implementation

	public override void LoadOffers ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers.
	}


	public override void ShowOffers ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers.
	}


	/// <summary>
	/// The callback is never invoked, so callers waiting on a balance get no answer from this
	/// provider.
	/// </summary>
	public override void GetBalance (Action<int> callback)
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers or crediting the player with points of any kind.
	}


	/// <summary>
	/// The callback is never invoked here either, and nothing is spent.
	/// </summary>
	public override void SpendCurrency (int amount, Action<int> callback)
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers or crediting the player with points of any kind.
	}

	public override bool IsOfferAvailable ()
	{
		// This SDK does not support offers at all, so return false
		return false;
	}

	public override void LoadInterstitialAd (bool toggleImmediatelyShow)
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// traditional interstitial ads.
	}


	public override void ShowInterstitialAd ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// traditional interstitial ads.
	}
    public override void LoadMoreAppsAd(bool toggleImmediatelyShow)
    {
        // Vungle Unity SDK only supports playing Video ads and does not support
        // advertising other applications (In App Recommendations).
    }

    public override void ShowMoreAppsAd()
    {
        // Vungle Unity SDK only supports playing Video ads and does not support
        // advertising other applications (In App Recommendations).
    }


	public override void LoadOfferwall (bool toggleImmediatelyShow)
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers, offerwalls, or crediting the player with points of any kind.
	}


	public override void ShowOfferwall ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers, offerwalls, or crediting the player with points of any kind.
	}
    public override void GetOfferWallPoints()
    {
        // Vungle Unity SDK only supports playing Video ads and does not support
        // offers, offerwalls, or crediting the player with points of any kind.
    }

	public override void CreateBanner ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// banners.
	}
    public override void ShowBanner()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// banners.
	}

    public override void DestroyBanner()
    {
        // Vungle Unity SDK only supports playing Video ads and does not support
        // banners.
    }

	public override bool IsInterstitialavailable ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// traditional interstitial ads.
		return false;
	}

	/// <summary>
	/// Only logs. Loading is left to the SDK.
	/// </summary>
	public override void LoadVideo ()
	{

        // Vungle doesn't allow load video manually, vungle manage this everytime,
        Debug.Log("Vungle will automaticly load video.");
	}


	public override void ShowVideo ()
	{
		if (initialized) {
		} else {
		}
	}

	/// <summary>
	/// Both branches return false, so callers never see a video as ready from this provider.
	/// </summary>
	public override bool IsVideoAvailable ()
	{
		if (initialized) {
			return false;
		} else {

			return false;
		}
	}

	public override bool IsAppWallAvailabe ()
	{
		// Vungle Unity SDK only supports playing Video ads and does not support
		// offers, offerwalls, or crediting the player with points of any kind.
		return false;
	}

	public override void OnDestroy ()
	{

		ClearEvents ();
	}



	#endregion

	private void OnAdStartedEvent() {
		Debug.Log("------> onAdStartedEvent");
	}

	private void OnAdEndedEvent() {
		Debug.Log("------> onAdEndedEvent");
	}
	
	/// <summary>
	/// Passes the watched time and total length through unchanged to OnVideoAdViewedWithReward
	/// subscribers.
	/// </summary>
	private void OnAdViewedEvent(double watched, double length) {

		OnVideoAdViewed (watched, length);
		
		Debug.Log("------> onAdViewedEvent. watched: " + watched + ", length: " + length);
	}
	
	private void OnCachedAdAvailableEvent() {
		Debug.Log("------> onCachedAdAvailableEvent");
	}


	void RegisterEvents() {
	}

	void ClearEvents() {
	}




}

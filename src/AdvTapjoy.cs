/*
 * Adapts the Tapjoy SDK to the AdvertisementBase contract: connection, an offer wall shown through
 * Tapjoy.ShowOffers, a video placement named "video_unit", and the virtual currency balance. The
 * constructor subscribes instance handlers to static Tapjoy and TJPlacement events, and only
 * OnDestroy removes them. GetBalance and SpendCurrency each store one callback, which the matching
 * SDK response handler later calls with a balance, or with -1 on failure. Video goes through
 * connection first: LoadVideo connects if needed, the connect handler creates and requests the
 * placement, and content-ready and dismiss events are raised as base-class events. Banner,
 * interstitial, more-apps and offerwall overrides do nothing.
 */
using UnityEngine;
using TapjoyUnity;
using System;
using Energy;



public class AdvTapjoy : AdvertisementBase {



	/// <summary>
	/// Every instance created adds its own set of handlers to the static events, so two live
	/// instances would both react to each SDK event.
	/// </summary>
	public AdvTapjoy() {
		RegisterEvents();
	}

	/// <summary>
	/// Created lazily by _LoadVideo or HandleConnectSuccess; it stays null until then, or if
	/// CreatePlacement returns null.
	/// </summary>
	TJPlacement directPlayPlacement;


	Action<bool> connectCallback;
	/// <summary>
	/// Overwritten by each GetBalance call, so when two requests overlap both responses go to the
	/// newer callback; the same holds for spendCallback.
	/// </summary>
	Action<int> getBalanceCallback;
	Action<int> spendCallback;

	

	/// <summary>
	/// Only one connect callback is held. It is not cleared on success, so any later connect result,
	/// including one started by LoadOffers, invokes it again.
	/// </summary>
	void Connect(Action<bool> callback) {
		connectCallback = callback;
		Tapjoy.Connect();
	}


	#region IAdvertisment

	/// <summary>
	/// Each subscription here has a matching removal in UnregisterEvents; one added here without a
	/// removal there stays attached after OnDestroy.
	/// </summary>
	void RegisterEvents() {

		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;

		// offer
		Tapjoy.OnOffersResponse += HandleShowOffers;
		Tapjoy.OnOffersResponseFailure += HandleShowOffersFailure;


		// video
		Tapjoy.OnVideoStart += HandleVideoStart;
		Tapjoy.OnVideoComplete += HandleVideoComplete;
		Tapjoy.OnVideoError += HandleVideoError;

		// spend currency
		Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;

		// currency balance
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;

		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;

		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
	}

	/// <summary>
	/// Loads nothing itself; once connected, IsOfferAvailable reports true, and
	/// HandleConnectSuccess also starts loading the video placement.
	/// </summary>
	public override void LoadOffers() {

		if (!Tapjoy.IsConnected) {
			Tapjoy.Connect();
		}
	}

	/// <summary>
	/// Does nothing while disconnected; the outcome arrives later through HandleShowOffers or
	/// HandleShowOffersFailure and is raised as OnOfferShowed.
	/// </summary>
	public override void ShowOffers() {
		if (Tapjoy.IsConnected) {

			Tapjoy.ShowOffers();
		}
	}

	/// <summary>
	/// The result reaches only the callback, not the base OnGetBalance event; -1 means the request
	/// failed, not a zero balance.
	/// </summary>
	public override void GetBalance(Action<int> callback) {

		getBalanceCallback = callback;

		Tapjoy.GetCurrencyBalance();
	}

	public override void SpendCurrency(int amount, Action<int> callback) {

		spendCallback = callback;

		Tapjoy.SpendCurrency(amount);
	}



	/// <summary>
	/// When disconnected, the connect success handler already creates the placement and requests
	/// content, and then ConnectAndLoadVideo calls _LoadVideo. Example: connect succeeds, the
	/// placement is created and RequestContent runs; _LoadVideo then finds no ready content and
	/// calls RequestContent a second time.
	/// </summary>
	public override void LoadVideo() {

		if(!Tapjoy.IsConnected) {
			Connect(ConnectAndLoadVideo);
		} else {
			_LoadVideo();
		}
	}

	/// <summary>
	/// On failure it drops the callback. The next LoadVideo call connects again.
	/// </summary>
	void ConnectAndLoadVideo(bool success) {
		if(success) {
			_LoadVideo();
		} else {
			connectCallback = null;
		}
	}

	/// <summary>
	/// Creates the placement if it is missing, then requests content only while no ready video is
	/// held, so calls made after a video is cached send no new request.
	/// </summary>
	void _LoadVideo() {
		if(directPlayPlacement == null) {
			directPlayPlacement = TJPlacement.CreatePlacement("video_unit");

			if(directPlayPlacement != null ) {
				if (!IsVideoAvailable())
				{
					directPlayPlacement.RequestContent();
				}
			}
		} else {
			if(!IsVideoAvailable()) {
				directPlayPlacement.RequestContent();
			}
		}
	}


	/// <summary>
	/// Shows without checking IsVideoAvailable; before the first load, while the placement is null,
	/// it does nothing.
	/// </summary>
	public override void ShowVideo() {
		if (directPlayPlacement != null)
		{
			directPlayPlacement.ShowContent();
		}
	}



	public override bool IsOfferAvailable() {
		return (Tapjoy.IsConnected);
	}

	/// <summary>
	/// True only when connected, the placement exists, and its content is both available and ready.
	/// </summary>
	public override bool IsVideoAvailable() {
		if (!Tapjoy.IsConnected || directPlayPlacement == null)
		{
			return false;
		}
		return directPlayPlacement.IsContentAvailable() && directPlayPlacement.IsContentReady() ? true : false;
	}

	#region Callbacks

	/// <summary>
	/// Creates the placement only on the first successful connect, so a video starts loading even
	/// when the connection came from LoadOffers; later connects request nothing here.
	/// </summary>
	void HandleConnectSuccess() {

		if(directPlayPlacement == null) {
			directPlayPlacement = TJPlacement.CreatePlacement("video_unit");

			if(directPlayPlacement != null) {
				directPlayPlacement.RequestContent();
			}
		}

		if(connectCallback != null) {
			connectCallback(true);
		}
	}

	void HandleConnectFailure() {

		if(connectCallback != null) {
			connectCallback(false);
		}
	}

	void HandleShowOffers() {
		HandleOfferShowBase(true);
	}

	/// <summary>
	/// The error text is dropped; subscribers receive only false.
	/// </summary>
	void HandleShowOffersFailure(string errorMessage) {

		HandleOfferShowBase(false);
	}

	#endregion

	void HandlePlacementRequestSuccess(TJPlacement placement) {
	}

	/// <summary>
	/// A failed request for the video placement is not repeated here. The next LoadVideo call
	/// requests it again.
	/// </summary>
	void HandlePlacementRequestFailure(TJPlacement placement, string error) {

		if(placement.GetName() == "video_unit") {
			// The next LoadVideo call requests content again.
		}
	}

	/// <summary>
	/// TJPlacement events are static and shared by every placement, so the name check keeps other
	/// placements from raising video events.
	/// </summary>
	void HandlePlacementContentReady(TJPlacement placement) {

		if(placement.GetName() == "video_unit") {
			HandleVideoReadyBase();
		}
	}

	void HandlePlacementContentShow(TJPlacement placement) {
	}

	void HandlePlacementContentDismiss(TJPlacement placement) {

		if(placement.GetName() == "video_unit") {

			HandleVideoViewDismissedBase();
		}
	}



	#region Video
	void HandleVideoStart() {
		HandleVideoStartToShowBase();

	}

	void HandleVideoComplete() {

		HandleVideoCompleteBase();
	}

	void HandleVideoError(string errorMessage) {
		HandleVideoErrorBase(errorMessage);
	}
	#endregion



	/// <summary>
	/// The currency name is ignored, and spendCallback is not cleared, so a later spend response
	/// calls the same callback again.
	/// </summary>
	void HandleSpendCurrencyResponse(string currencyName, int balance) {

		if(spendCallback != null) {
			spendCallback(balance);
		}
	}

	/// <summary>
	/// -1 is the failure value callers must test for, as in
	/// HandleGetCurrencyBalanceResponseFailure.
	/// </summary>
	void HandleSpendCurrencyResponseFailure(string errorMessage) {

		if(spendCallback != null) {
			spendCallback(-1);
		}
	}

	void HandleGetCurrencyBalanceResponse(string currencyName, int balance) {

		if(getBalanceCallback != null) {
			getBalanceCallback(balance);
		}
	}

	void HandleGetCurrencyBalanceResponseFailure(string errorMessage) {

		if(getBalanceCallback != null) {
			getBalanceCallback(-1);
		}
	}

	/// <summary>
	/// The amount is tagged with AdvertisementEnum.TapJoy, so listeners subscribed to several
	/// adapters can tell where a reward came from.
	/// </summary>
	void HandleEarnedCurrency(string currencyName, int amount) {
		HandleEarnedCurrencyBase(AdvertisementEnum.TapJoy, amount);
	}

	#endregion

	/// <summary>
	/// Removing a handler that was never added is a no-op in C#, so calling this more than once
	/// does no harm.
	/// </summary>
	void UnregisterEvents() {

		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleConnectFailure;

		// offer
		Tapjoy.OnOffersResponse -= HandleShowOffers;
		Tapjoy.OnOffersResponseFailure -= HandleShowOffersFailure;


		// video
		Tapjoy.OnVideoStart -= HandleVideoStart;
		Tapjoy.OnVideoComplete -= HandleVideoComplete;
		Tapjoy.OnVideoError -= HandleVideoError;

		// spend currency
		Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;

		// currency balance
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;

		Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;

		TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;

		TJPlacement.OnContentReady -= HandlePlacementContentReady;
		TJPlacement.OnContentShow -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
	}

	/// <summary>
	/// Only detaches the handlers; the placement and stored callbacks remain.
	/// </summary>
	public override void OnDestroy() {
		UnregisterEvents();
	}

	public override void CreateBanner() {
	}

	public override void ShowBanner() {
	}

	public override void DestroyBanner() {
	}

	public override void LoadInterstitialAd(bool toggleImmediatelyShow) {
	}

	public override void ShowInterstitialAd() {
	}

	public override void LoadMoreAppsAd(bool toggleImmediatelyShow) {
	}

	public override void ShowMoreAppsAd() {
	}

	public override void LoadOfferwall(bool toggleImmediatelyShow) {
	}

	public override void ShowOfferwall() {
	}

	public override void GetOfferWallPoints() {
	}


	public override bool IsInterstitialavailable() {
		return false;
	}

	public override bool IsAppWallAvailabe() {
		return false;
	}
}

using UnityEngine;
using System;

/// <summary>
/// Game config data.
/// </summary>
[Serializable] public class GameConfigData {
	/// <summary>
	/// The device enum.
	/// </summary>
	public DeviceEnum deviceEnum;
	
	/// <summary>
	/// The version.
	/// </summary>
	public string version;
	
	/// <summary>
	/// The store type.
	/// </summary>
	public StoreEnum storeType;

    /// <summary>
    /// Runtime object for storeType; each ad slot, notify and rate-me below pairs an enum choosing
    /// the provider with the instance built for it.
    /// </summary>
    public StoreBase store;

    /// <summary>
    /// The interstitial type.
    /// </summary>
    public AdvertisementEnum interstitialType;
    /// <summary>
    /// Instance for interstitialType; interstitialKey and interstitialSecret below hold its
    /// credentials.
    /// </summary>
    public AdvertisementBase interstitial;

	/// <summary>
	/// The type of the banner.
	/// </summary>
	public AdvertisementEnum bannerType;
    public AdvertisementBase banner;

    /// <summary>
    /// The type of the offer wall.
    /// </summary>
    public AdvertisementEnum offerWallType;
    public AdvertisementBase offerWall;

    /// <summary>
    /// Video pairs with videoIOSKey and videoAndroidKey instead of a single key and secret.
    /// </summary>
    public AdvertisementEnum videoType;
    public AdvertisementBase video;

    public AdvertisementEnum appWallType;
    public AdvertisementBase appWall;

    public NotifyEnum notifyType;
    public NotifyBase notify;

    public RateMeEnum rateMeType;
    public RateMeBase rateMe;

    /// <summary>
    /// The toggle interstitial.
    /// </summary>
    public bool toggleInterstitial;

    /// <summary>
    /// The toggle banner.
    /// </summary>
    public bool toggleBanner;
	
	/// <summary>
	/// The toggle offer wall.
	/// </summary>
	public bool toggleOfferWall;

    /// <summary>
    /// The toggle notify.
    /// </summary>
    public bool toggleNotify;

    /// <summary>
    /// The toggle rate me.
    /// </summary>
    public bool toggleRateMe;

    /// <summary>
    /// The canPay.
    /// </summary>
    public bool canPay;

    /// <summary>
    /// The toggle video.
    /// </summary>
    public bool toggleVideo;

    /// <summary>
    /// GameConfigJsonData holds every toggle, this one included, as a string, while this class
    /// holds them as bool.
    /// </summary>
    public bool toggleAppWall;

    /// <summary>
    /// The interstitialKey.
    /// </summary>
    public string interstitialKey;

    /// <summary>
    /// The interstitialSecret.
    /// </summary>
    public string interstitialSecret;

    /// <summary>
    /// The bannerKey.
    /// </summary>
    public string bannerKey;

    /// <summary>
    /// The bannerSecret.
    /// </summary>
    public string bannerSecret;
	
	/// <summary>
	/// The offerWallKey.
	/// </summary>
	public string offerWallKey;

    /// <summary>
    /// The offerWallSecret.
    /// </summary>
    public string offerWallSecret;

    /// <summary>
    /// The videoIOSKey.
    /// </summary>
    public string videoIOSKey;

    /// <summary>
    /// The videoAndroidKey.
    /// </summary>
    public string videoAndroidKey;

    /// <summary>
    /// Credentials for the appWall instance above, paired like the other key and secret fields.
    /// </summary>
    public string appWallKey;
    public string appWallSecret;
}

/// <summary>
/// Game config json data.
/// </summary>
[Serializable] public class GameConfigJsonData {
	/// <summary>
	/// The device.
	/// </summary>
	public DeviceEnum device;
	
	/// <summary>
	/// The store.
	/// </summary>
	public StoreEnum store;
	
	/// <summary>
	/// The version.
	/// </summary>
	public string version;
	
	/// <summary>
	/// The interstitial.
	/// </summary>
	public AdvertisementEnum interstitial;
	
	/// <summary>
	/// The banner.
	/// </summary>
	public AdvertisementEnum banner;
	
	/// <summary>
	/// The offerwall.
	/// </summary>
	public AdvertisementEnum offerwall;

    /// <summary>
    /// The appWall.
    /// </summary>
    public AdvertisementEnum appWall;

    /// <summary>
    /// The video.
    /// </summary>
    public AdvertisementEnum video;

	/// <summary>
	/// The rate.
	/// </summary>
	public RateMeEnum rate;
	
	/// <summary>
	/// The notify.
	/// </summary>
	public NotifyEnum notify;


    /// <summary>
    /// The canPay.
    /// </summary>
    public string canPay;

    /// <summary>
    /// The toggle interstitial.
    /// </summary>
    public string toggleInterstitial;

    /// <summary>
    /// The toggle banner.
    /// </summary>
    public string toggleBanner;

    /// <summary>
    /// The toggle offer wall.
    /// </summary>
    public string toggleOfferWall;

    /// <summary>
    /// The toggle rate me.
    /// </summary>
    public string toggleRateMe;

    /// <summary>
    /// The toggle app wall.
    /// </summary>
    public string toggleAppWall;

    /// <summary>
    /// The toggle video.
    /// </summary>
    public string toggleVideo;

    /// <summary>
    /// The toggle notify.
    /// </summary>
    public string toggleNotify;
	
	/// <summary>
	/// The interstitial app id.
	/// </summary>
	public string interstitialKey;
	
	/// <summary>
	/// The interstitialSecret.
	/// </summary>
	public string interstitialSecret;
	
	/// <summary>
	/// The banner key.
	/// </summary>
	public string bannerKey;
	
	/// <summary>
	/// The bannerSecret.
	/// </summary>
	public string bannerSecret;

    /// <summary>
    /// The appWallKey.
    /// </summary>
    public string appWallKey;
    /// <summary>
    /// Names here differ from GameConfigData (device vs deviceEnum, offerwall vs offerWallType), so
    /// the two shapes do not map field-for-field by name.
    /// </summary>
    public string appWallSecret;

    /// <summary>
    /// The videoAndroidKey.
    /// </summary>
    public string videoAndroidKey;

    /// <summary>
    /// The videoIOSKey.
    /// </summary>
    public string videoIOSKey;
	
	/// <summary>
	/// The offerwall app id.
	/// </summary>
	public string offerWallKey;

    /// <summary>
    /// The offer wall secret.
    /// </summary>
    public string offerWallSecret;
}

/// <summary>
/// Each method sets one world-space position component and keeps the other two, assigning position
/// once per call.
/// </summary>
public static class TransformEx{
    public static void SetX(this Transform trans, float x) {
        trans.position = new Vector3(x, trans.position.y, trans.position.z);
    }

    public static void SetY(this Transform trans, float y) {
        trans.position = new Vector3(trans.position.x, y, trans.position.z);
    }

    public static void SetZ(this Transform trans, float z) {
        trans.position = new Vector3(trans.position.x, trans.position.y, z);
    }
}

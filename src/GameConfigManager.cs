/*
 * Holds the game's active configuration as one persistent scene object: which ad, rate-me and
 * notification services are selected, whether each is switched on, their keys and secrets, and the
 * store, device and version. InitGameConfigManager picks a source, either a server request or
 * local data, and ConfigDataCenter turns that source into a GameConfigData.
 * UpdateCurrentProperties then copies that object's values into the serialized fields through the
 * property setters and fires OnGameConfigManagerInitComplete. Most setters also write their value
 * back into configData, so the fields and configData stay equal. A setter that writes into
 * configData needs it to be non-null, which is why Awake creates an empty one.
 */
using UnityEngine;
using System;

public class GameConfigManager : MonoBehaviour {
    /// <summary>
    /// Serialized so the active values show in the Unity inspector; each field with a mirroring
    /// property below is refilled from configData by UpdateCurrentProperties.
    /// </summary>
    [SerializeField]
    private GameConfigEnum _currentConfigName;

    [SerializeField]
    private PlatformBase _currentPlatform;
    [SerializeField]
    private PlatformNameEnum _socialPlatform;
    [SerializeField]
    private GameConfigData _configData;

    [SerializeField]
    private DeviceEnum _currentDevice;
    [SerializeField]
    private StoreEnum _currentStore;
    [SerializeField] 
    private string _remoteVersion;
    [SerializeField]
    private string _localVersion;
    [SerializeField]
    private AdvertisementEnum _currentInterstitial;
    [SerializeField]
    private AdvertisementEnum _currentBanner;
    [SerializeField]
    private AdvertisementEnum _currentOfferwall;
    [SerializeField]
    private AdvertisementEnum _currentAppWall;
    [SerializeField]
    private AdvertisementEnum _currentVideo;
    [SerializeField]
    private RateMeEnum _currentRateMe;
    [SerializeField]
    private NotifyEnum _currentNotify;

    /// <summary>
    /// On/off switches for each service. NotificationManager, for instance, acts only when
    /// toggleNotify is true and the notify type is not None.
    /// </summary>
    [SerializeField]
    private bool _toggleInterstitial;
    [SerializeField]
    private bool _toggleBanner;
    [SerializeField]
    private bool _toggleAppWall;
    [SerializeField]
    private bool _toggleVideo;
    [SerializeField]
    private bool _toggleRateMe;
    [SerializeField]
    private bool _toggleNotify;
    [SerializeField]
    private bool _toggleOfferWall;
    [SerializeField]
    private bool _canPay;
    [SerializeField]
    private bool _isConfigDirty;

    /// <summary>
    /// Per-service keys and secrets, copied from configData by UpdateCurrentProperties and written
    /// back through their setters.
    /// </summary>
    [SerializeField]
    private string _interstitialKey;
    [SerializeField]
    private string _interstitialSecret;
    [SerializeField]
    private string _bannerKey;
    [SerializeField]
    private string _bannerSecret;
    [SerializeField]
    private string _offerWallKey;
    [SerializeField]
    private string _videoAndroidKey;
    [SerializeField]
    private string _videoIOSKey;
    [SerializeField]
    private string _appWallKey;
    [SerializeField]
    private string _appWallSecret;
    [SerializeField]
    private string _offerWallSecret;

    /// <summary>
    /// Public slots, one per ad service, all typed as the shared AdvertisementBase.
    /// </summary>
    public AdvertisementBase chartboost;
    public AdvertisementBase admobIntertstitial;
    public AdvertisementBase admobBanner;
    public AdvertisementBase inmobi;
    public AdvertisementBase tapjoy;
    public AdvertisementBase vungle;
    public AdvertisementBase tapForTap;
    public AdvertisementBase nativeX;

    /// <summary>
    /// Set by the first Awake and read through Instance.
    /// </summary>
    private static GameConfigManager _instance;
    public string userId = string.Empty;
    /// <summary>
    /// Raised from OnApplicationPause with Unity's pause flag; NotificationManager subscribes to
    /// it.
    /// </summary>
    public event Action<bool> OnAppPauseEvent;

    public bool developmentMode = false;
    public bool gameVirginRun = false;
    public string filePath = string.Empty;
    /// <summary>
    /// The remote path is taken only when this is true and the argument to InitGameConfigManager is
    /// also true.
    /// </summary>
    public bool onlineMode = false;

    /// <summary>
    /// Invoked at the end of UpdateCurrentProperties, so it fires once per load, whether the data
    /// came from the server or from local data.
    /// </summary>
    public Action OnGameConfigManagerInitComplete;

    public GameConfigEnum currentConfigName
    {
        get { return _currentConfigName; }
        set { _currentConfigName = value; }
    }

    public PlatformBase currentPlatform
    {
        get { return _currentPlatform; }
        set { _currentPlatform = value; }
    }

    public PlatformNameEnum socialPlatform
    {
        get { return _socialPlatform; }
        set { _socialPlatform = value; }
    }

    /// <summary>
    /// Replacing configData does not refresh the fields; UpdateCurrentProperties has to be called
    /// afterwards, as both Set methods do.
    /// </summary>
    public GameConfigData configData
    {
        get { return _configData; }
        set { _configData = value; }
    }

    /// <summary>
    /// Like the setters below, this one writes the value into configData too, so configData must
    /// not be null when it is set.
    /// </summary>
    public DeviceEnum currentDevice
    {
        get { return _currentDevice; }
        set 
        { 
            _currentDevice = value; 
            configData.deviceEnum = _currentDevice;
        }
    }

    public StoreEnum currentStore
    {
        get { return _currentStore; }
        set 
        {
            _currentStore = value;
            configData.storeType = _currentStore;
        }
    }

    /// <summary>
    /// Stored in configData.version, which is the value GetRemoteVersion returns.
    /// </summary>
    public string remoteVersion
    {
        get { return _remoteVersion; }
        set
        {
            _remoteVersion = value;
            configData.version = _remoteVersion;
        }
    }

    /// <summary>
    /// Not mirrored into configData; it is only set from outside and returned by GetLocalVersion.
    /// </summary>
    public string localVersion
    {
        get { return _localVersion; }
        set { _localVersion = value; }
    }

    public AdvertisementEnum currentInterstitial
    {
        get { return _currentInterstitial; }
        set 
        { 
            _currentInterstitial = value; 
            configData.interstitialType = _currentInterstitial;
        }
    }

    public AdvertisementEnum currentBanner
    {
        get { return _currentBanner; }
        set
        {
            _currentBanner = value;
            configData.bannerType = _currentBanner;
        }
    }

    public AdvertisementEnum currentOfferwall
    {
        get { return _currentOfferwall; }
        set 
        { 
            _currentOfferwall = value;
            configData.offerWallType = _currentOfferwall;
        }
    }

    public AdvertisementEnum currentAppWall
    {
        get { return _currentAppWall; }
        set 
        { 
            _currentAppWall = value;
            configData.appWallType = _currentAppWall;
        }
    }

    public AdvertisementEnum currentVideo
    {
        get { return _currentVideo; }
        set 
        { 
            _currentVideo = value;
            configData.videoType = _currentVideo;
        }
    }

    public RateMeEnum currentRateMe
    {
        get { return _currentRateMe; }
        set 
        { 
            _currentRateMe = value;
            configData.rateMeType = _currentRateMe;
        }
    }

    public NotifyEnum currentNotify
    {
        get { return _currentNotify; }
        set 
        { 
            _currentNotify = value;
            configData.notifyType = _currentNotify;
        }
    }

    public bool toggleInterstitial
    {
        get { return _toggleInterstitial; }
        set 
        { 
            _toggleInterstitial = value;
            configData.toggleInterstitial = _toggleInterstitial; 
        }
    }

    public bool toggleBanner
    {
        get { return _toggleBanner; }
        set 
        { 
            _toggleBanner = value;
            configData.toggleBanner = _toggleBanner;
        }
    }

    public bool toggleAppWall
    {
        get { return _toggleAppWall; }
        set 
        { 
            _toggleAppWall = value;
            configData.toggleAppWall = _toggleAppWall;
        }
    }

    public bool toggleVideo
    {
        get { return _toggleVideo; }
        set 
        { 
            _toggleVideo = value;
            configData.toggleVideo = _toggleVideo;
        }
    }

    public bool toggleRateMe
    {
        get { return _toggleRateMe; }
        set 
        {   
            _toggleRateMe = value;
            configData.toggleRateMe = _toggleRateMe;
        }
    }

    public bool toggleNotify
    {
        get { return _toggleNotify; }
        set 
        { 
            _toggleNotify = value;
            configData.toggleNotify = _toggleNotify;
        }
    }

    public bool toggleOfferwall
    {
        get { return _toggleOfferWall; }
        set 
        { 
            _toggleOfferWall = value;
            configData.toggleOfferWall = _toggleOfferWall;
        }
    }

    public bool canPay
    {
        get { return _canPay; }
        set 
        { 
            _canPay = value;
            configData.canPay = _canPay;
        }
    }

    /// <summary>
    /// A plain flag with no effect inside this class.
    /// </summary>
    public bool isConfigDirty
    {
        get { return _isConfigDirty; }
        set { _isConfigDirty = value; }
    }

    public string interstitialKey
    {
        get { return _interstitialKey; }
        set 
        { 
            _interstitialKey = value;
            configData.interstitialKey = _interstitialKey;
        }
    }

    public string interstitialSecret
    {
        get { return _interstitialSecret; }
        set 
        { 
            _interstitialSecret = value;
            configData.interstitialSecret = _interstitialSecret;
        }
    }

    public string bannerKey
    {
        get { return _bannerKey; }
        set 
        {   
            _bannerKey = value;
            configData.bannerKey = _bannerKey;
        }
    }

    public string bannerSecret
    {
        get { return _bannerSecret; }
        set 
        { 
            _bannerSecret = value;
            configData.bannerSecret = _bannerSecret;
        }
    }

    public string offerWallKey
    {
        get { return _offerWallKey; }
        set 
        { 
            _offerWallKey = value;
            configData.offerWallKey = _offerWallKey;
        }
    }

    public string videoAndroidKey
    {
        get { return _videoAndroidKey; }
        set 
        { 
            _videoAndroidKey = value;
            configData.videoAndroidKey = _videoAndroidKey;
        }
    }

    public string videoIOSKey
    {
        get { return _videoIOSKey; }
        set 
        { 
            _videoIOSKey = value;
            configData.videoIOSKey = _videoIOSKey;
        }
    }

    public string appWallKey
    {
        get { return _appWallKey; }
        set 
        { 
            _appWallKey = value;
            configData.appWallKey = _appWallKey;
        }
    }

    public string appWallSecret
    {
        get { return _appWallSecret; }
        set 
        { 
            _appWallSecret = value;
            configData.appWallSecret = _appWallSecret;
        }
    }

    public string offerWallSecret
    {
        get { return _offerWallSecret; }
        set 
        { 
            _offerWallSecret = value;
            configData.offerWallSecret = _offerWallSecret;
        }
    }

    /// <summary>
    /// Null until the first GameConfigManager wakes; ManagerBase falls back to a scene search when
    /// the game is not playing.
    /// </summary>
    public static GameConfigManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Only the first instance to wake becomes Instance, but every instance still sets filePath,
    /// creates a fresh empty GameConfigData and survives scene loads through DontDestroyOnLoad. The
    /// mirroring setters write into this fresh configData until one of the Set methods replaces it.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        filePath = "/Resources/GameConfig/";

        _configData = new GameConfigData();

        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns; subscribers receive the flag unchanged.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (OnAppPauseEvent != null)
        {
            OnAppPauseEvent(pause);
        }
    }

    /// <summary>
    /// The remote path runs only when both online and onlineMode are true; for example, online =
    /// true with onlineMode = false loads local data. Either path ends in UpdateCurrentProperties
    /// and so in the init-complete callback.
    /// </summary>
    public void InitGameConfigManager(bool online)
    {
        if (online && onlineMode)
        {
            SetGameConfigByRemoteData();
        }
        else
        {
            SetGameConfigByLocalData();
        }
    }

    /// <summary>
    /// Reads configData directly, and this matches remoteVersion once UpdateCurrentProperties has
    /// run.
    /// </summary>
    public string GetRemoteVersion()
    {
        return _configData.version;
    }

    public string GetLocalVersion()
    {
        return _localVersion;
    }
    /// <summary>
    /// The server's answer arrives later in the callback, so the init-complete callback fires after
    /// this method has returned. An empty reply falls back to local data, so initialization still
    /// completes.
    /// </summary>
    public void SetGameConfigByRemoteData()
    {
        string url = "/index.php/api/config";
        ConnectionCenter.GetInstance().ServerAPIRequest(url, 1.5f, 1.5f, (data) =>
            {
                if (data != string.Empty)
                {
                    // The parsed object replaces configData outright; the fields catch up in
                    // UpdateCurrentProperties.
                    configData = ConfigDataCenter.GetInstance().GetConfigDataByRemoteInfo(data);
                    UpdateCurrentProperties();
                }
                else
                {
                    SetGameConfigByLocalData();
                }
            });
    }

    /// <summary>
    /// Synchronous: by the time this returns, the local config is in place and the init-complete
    /// callback has fired.
    /// </summary>
    public void SetGameConfigByLocalData()
    {
        configData = ConfigDataCenter.GetInstance().GetCurrentLocalGameConfigData();
        UpdateCurrentProperties();
    }

    public void SaveCurrentConfigData()
    {
    }

    /// <summary>
    /// Copies every mirrored value from _configData into the fields through the setters. Each
    /// setter then writes the same value back into configData, so configData ends unchanged.
    /// currentConfigName, currentPlatform, socialPlatform, localVersion and isConfigDirty are left
    /// as they were.
    /// </summary>
    public void UpdateCurrentProperties()
    {
        toggleInterstitial = _configData.toggleInterstitial;
        toggleBanner = _configData.toggleBanner;
        toggleOfferwall = _configData.toggleOfferWall;
        toggleAppWall = _configData.toggleAppWall;
        toggleVideo = _configData.toggleVideo;
        toggleRateMe = _configData.toggleRateMe;
        toggleNotify = _configData.toggleNotify;

        canPay = _configData.canPay;

        currentStore = _configData.storeType;
        currentDevice = _configData.deviceEnum;
        remoteVersion = _configData.version; 

        currentInterstitial = _configData.interstitialType;
        currentBanner = _configData.bannerType;
        currentOfferwall = _configData.offerWallType;
        currentAppWall = _configData.appWallType;
        currentVideo = _configData.videoType;
        currentRateMe = _configData.rateMeType;
        currentNotify = _configData.notifyType;

        interstitialKey = _configData.interstitialKey;
        interstitialSecret = _configData.interstitialSecret;
        bannerKey = _configData.bannerKey;
        bannerSecret = _configData.bannerSecret;
        appWallKey = _configData.appWallKey;
        appWallSecret = _configData.appWallSecret;
        videoAndroidKey = _configData.videoAndroidKey;
        videoIOSKey = _configData.videoIOSKey;
        offerWallKey = _configData.offerWallKey;
        offerWallSecret = _configData.offerWallSecret;

        // Fired last so that listeners see every field already updated.
        if (OnGameConfigManagerInitComplete != null)
        {
            OnGameConfigManagerInitComplete();
        }
    }
}

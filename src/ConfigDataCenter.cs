/*
 * Turns game configuration JSON into a GameConfigData object and back, and handles a few
 * player-data and server calls. Config text comes either from a resource named after the config
 * manager's currentConfigName or from a server response passed through
 * ConnectionCenter.ConvertRemoteInfoToLocal. Either text goes through a parser that reads ad keys,
 * on/off toggles, store, device and the chosen provider for each ad slot. The Init helpers attach
 * provider objects, which are kept on the game config manager and shared between slots through the
 * Inited flags on this singleton, so the first slot to create a provider decides the keys it is
 * built with. GetCurrentLocalGameConfigJsonData runs the other way, flattening the manager's
 * current configData into a GameConfigJsonData for saving.
 */
using UnityEngine;
using System.Collections.Generic;
using UniShare.Json;
using System;

public class ConfigDataCenter : CenterBase {
	
	
	//--------------------------------------------------------------------
	
	private string gameConfigPath = Application.dataPath + "/Resources/GameConfig/";
	/// <summary>
	/// Both player files sit under Application.persistentDataPath, the per-user writable folder,
	/// while gameConfigPath above points under Application.dataPath into the Resources/GameConfig
	/// folder.
	/// </summary>
	private string socialPlatformPath = Application.persistentDataPath + "/PlayerInfos/socialPlatform.txt";
	private string playerDataPath = Application.persistentDataPath + "/PlayerInfos/playerData.txt";
	/// <summary>
	/// Set by InitPlayerData and returned by GetPlayerData; it stays null until InitPlayerData
	/// runs.
	/// </summary>
	private PlayerData currentPlayerData;
	public System.Action OnDataCenterInitComplete;
	
	public System.Action<string> requestCallback;//获取服务器端数据的回调
	
	//----------我的广告------------

	private bool chartboostInited = false;		//chartboost是否已经初始化
	/// <summary>
	/// These flags, with chartboostInited above, record whether a provider object has already been
	/// stored on the game config manager. They live on the singleton and nothing in this class
	/// resets them, so once a provider is built its constructor arguments stay fixed for later
	/// parses, including a remote config parsed after the local one.
	/// </summary>
	private bool adMobInterstitialInited = false;	//adMob插屏是否已经初始化
	private bool adMobBannerInited = false;			//admob横幅是否已经初始化
	private bool tapjoyInited = false;				//tapjoy是否已经初始化
	private bool vungleInited = false;				//vungle是否已经初始化
	private bool tapForTapInited = false;			//tapForTap是否已经初始化
	private bool inmobiInited = false;				//inmobi是否已经初始化
	private bool nativeXInited = false;				//nativex是否已经初始化
	
	//----------------------
	private static ConfigDataCenter _instance;
	
	
	
	/// <summary>
	/// Creates the instance on the first call and returns that same object afterwards, so the
	/// Inited flags and productConfigPath carry over from one call to the next.
	/// </summary>
	public static ConfigDataCenter GetInstance(){
		if(_instance == null){
			_instance = new ConfigDataCenter();
		}
		return _instance;
	}
	
	public void InitDataCenter(){
		
	}
	
	/// <summary>
	/// Stores the enum member's name as text in the socialPlatformPath file.
	/// </summary>
	public void SetCurrentSocialPlatformType(SocialPlatformEnum platformType){
		SaveLoadManager.SaveString(platformType.ToString(),socialPlatformPath,true);
	}
	
	/// <summary>
	/// Whatever the id or the saved file, currentPlayerData ends up as a new PlayerData, which
	/// GetPlayerData then returns.
	/// </summary>
	public void InitPlayerData(string id){
		currentPlayerData = new PlayerData();
		if(!SaveLoadManager.Exists(playerDataPath)){
		}else{
			
		}
		
		
	}
	
	/// <summary>
	/// Refreshes currentGameConfigManager first, reads the resource text for its currentConfigName,
	/// and parses it with the local parser, passing developmentMode through as isDeveloping.
	/// </summary>
	public GameConfigData GetCurrentLocalGameConfigData(){
		currentGameConfigManager = GetGameConfigManager();
		string configInfo = GetCurrentLocalConfigInfo();
		return ParseToLocalGameConfigData(currentGameConfigManager.developmentMode, configInfo);
	}
	
	//获取游戏服务器GameConfig
	public void GetCurrentRemoteGameConfig(System.Action<string> callback){
		// The path and the two numeric arguments go to ConnectionCenter unchanged. The raw
		// response is converted to local form before the callback sees it, and a null callback
		// simply drops the result.
		ConnectionCenter.GetInstance ().ServerAPIRequest ("/index.php/api/config", 3f, 5f, (info) => {
			string configInfo = ConnectionCenter.GetInstance ().ConvertRemoteInfoToLocal (info);
			if(callback != null) {
				callback(configInfo);
			}
		});
	}

	public void PostCurrentGameConfig(System.Action<string> callback){
		// Same flow as GetCurrentRemoteGameConfig but with a different API path; the converted
		// response goes to the callback.
		ConnectionCenter.GetInstance ().ServerAPIRequest ("/index.php/api/config_savetyobkda", 3f, 5f, (info) => {
			string configInfo = ConnectionCenter.GetInstance ().ConvertRemoteInfoToLocal (info);
			if(callback != null) {
				callback(configInfo);
			}
		});
	}

	//获取系统Resources下的GameConfig
	public string GetCurrentLocalConfigInfo(){
		currentGameConfigManager = GetGameConfigManager();
		// The resource name is "GameConfig/" plus the enum member's name, so each GameConfigEnum
		// value maps to one text resource in that folder.
		string configInfo = SaveLoadManager.GetResourcesString("GameConfig/" + currentGameConfigManager.currentConfigName.ToString());
		return configInfo;
	}
	
	//解析Json字符串到GameConfig Object
	public GameConfigData GetConfigDataByInfo(string configInfo){
		// Parses text that is already in local form with the remote parser. Raw server text should
		// go through GetConfigDataByRemoteInfo instead, so that it is converted first.
		return ParseToRemoteGameConfigData(configInfo);
	}
	
	public GameConfigData GetConfigDataByRemoteInfo(string rowInfo){
		string configInfo = ConnectionCenter.GetInstance().ConvertRemoteInfoToLocal(rowInfo);
		return GetConfigDataByInfo(configInfo);
	}
	
	//------------------------Json to Object Local------------------------
	
	private GameConfigData ParseToLocalGameConfigData(bool isDeveloping, string data){
		// Fields not set below keep whatever GameConfigData's constructor gives them; for example,
		// version keeps that value when its key is missing.
		GameConfigData configData = new GameConfigData();
		
		// This call is not inside a try, so anything it throws reaches the caller. If it returns
		// null instead, every lookup below throws and is caught, and the result carries only
		// fallbacks: empty keys, false toggles and None for store and device.
		Dictionary<string,object> dataDict = JsonReader.Deserialize<Dictionary<string,object>>(data);
		
		
		//配置Advertisement的keys
		InitAdvInfos(ref configData, dataDict);
		
		try{
			// A toggle is on only when the value's text is exactly "1". A numeric 1 gives "1" and
			// turns it on, while "true" or "yes" turn it off. A missing key or a null value throws
			// and is caught, which also gives false.
			configData.toggleInterstitial = dataDict["toggleInterstitial"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleInterstitial = false;
		}
		
		try{
			configData.toggleBanner = dataDict["toggleBanner"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleBanner = false;
		}

		try{
			configData.toggleOfferWall = dataDict["toggleOfferWall"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleOfferWall = false;
		}
		
		try{
			configData.toggleAppWall = dataDict["toggleAppWall"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleAppWall = false;
		}

		try{
			configData.toggleVideo = dataDict["toggleVideo"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleVideo = false;
		}
		
		try{
			configData.toggleNotify = dataDict["toggleNotify"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleNotify = false;
		}
		
		try{
			configData.toggleRateMe = dataDict["toggleRateMe"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleRateMe = false;
		}
		
		try{
			configData.canPay = dataDict["canPay"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.canPay = false;
		}
		//配置游戏商店
		StoreEnum storeType;
		try{
			// A missing or unparseable store value falls back to StoreEnum.None. InitStore still
			// runs in that case, so storeType is recorded either way.
			storeType = EnumUtil.ParseEnum<StoreEnum>(dataDict["store"]);
		}catch(Exception){
			storeType = StoreEnum.None;
		}
		InitStore(ref configData, storeType);
		
		//配置设备
		DeviceEnum deviceType;
		try{
			deviceType = EnumUtil.ParseEnum<DeviceEnum>(dataDict["device"]);
		}catch(Exception){
			deviceType = DeviceEnum.None;
		}
		InitDevice(ref configData, deviceType);

		//---铺平----------------------------------------------

		AdvertisementEnum interstitialType = AdvertisementEnum.None;
		// A slot is read only when its toggle is on; with the toggle off, the slot's type field
		// and provider keep their constructed values. With the toggle on but the provider name
		// missing or unparseable, the Init helper still runs with None and records that.
		if(configData.toggleInterstitial) {
			try{
				interstitialType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["interstitial"]);
			}catch(Exception){
			}
			// Slots are set up in this order: interstitial, banner, offer wall, app wall, video,
			// notify, rate. The order matters because providers are shared. If both interstitial
			// and banner name AdvertisementEnum.Chartboost, that object is built here with
			// interstitialKey and interstitialSecret, and the banner later reuses it without
			// reading bannerKey.
			InitInterstitial(ref configData, interstitialType);
		}
		
		AdvertisementEnum bannerType = AdvertisementEnum.None;
		if(configData.toggleBanner) {
			try{
				bannerType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["banner"]);
			}catch(Exception){
			}
			InitBanner(ref configData, bannerType);
		}
		
		AdvertisementEnum offerWallType = AdvertisementEnum.None;
		if(configData.toggleOfferWall) {
			try{
				offerWallType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["offerwall"]);
			}catch(Exception){
			}
			InitOfferwall(ref configData, offerWallType);
		}
		
		AdvertisementEnum appWallType = AdvertisementEnum.None;
		if(configData.toggleAppWall) {
			try{
				appWallType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["appWall"]);
			}catch(Exception){
			}
			InitAppWall(ref configData, appWallType);
		}
		
		AdvertisementEnum videoType = AdvertisementEnum.None;

		if(configData.toggleVideo) {
			try{
				videoType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["video"]);
			}catch(Exception){
			}
			InitVideo(ref configData, videoType);
		}
		
		NotifyEnum notifyType = NotifyEnum.None;
		if(configData.toggleNotify) {
			try{
				notifyType = EnumUtil.ParseEnum<NotifyEnum>(dataDict["notify"]);
			}catch(Exception){
			}
			InitNotify(ref configData, notifyType);
		}
		
		RateMeEnum rateType = RateMeEnum.None;
		if(configData.toggleRateMe) {
			try{
				rateType = EnumUtil.ParseEnum<RateMeEnum>(dataDict["rate"]);
			}catch(Exception){
			}
			InitRateMe(ref configData, rateType);
		}
		
		//将版本号保存在配置类中
		try{
			// version is copied as text. When the key is missing, the field keeps its constructed
			// value rather than becoming an empty string.
			configData.version = dataDict["version"].ToString();
		}catch(Exception){
		}
		return configData;
	}
	
	//------------------------Json to Object Remote------------------------
	
	private GameConfigData ParseToRemoteGameConfigData(string data){
		// Runs the same steps as ParseToLocalGameConfigData, with the same keys, fallbacks and
		// slot order. A change to the keys one parser reads needs the same change in the other
		// parser and in GetCurrentLocalGameConfigJsonData to keep saved and parsed config in step.
		GameConfigData configData = new GameConfigData();
		
		Dictionary<string,object> dataDict = JsonReader.Deserialize<Dictionary<string,object>>(data);
		
		
		//配置Advertisement的keys
		InitAdvInfos(ref configData, dataDict);
		
		try{
			configData.toggleInterstitial = dataDict["toggleInterstitial"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleInterstitial = false;
		}
		
		try{
			configData.toggleBanner = dataDict["toggleBanner"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleBanner = false;
		}
		
		try{
			configData.toggleOfferWall = dataDict["toggleOfferWall"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleOfferWall = false;
		}
		
		try{
			configData.toggleAppWall = dataDict["toggleAppWall"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleAppWall = false;
		}
		
		try{
			configData.toggleVideo = dataDict["toggleVideo"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleVideo = false;
		}
		
		try{
			configData.toggleNotify = dataDict["toggleNotify"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleNotify = false;
		}
		
		try{
			configData.toggleRateMe = dataDict["toggleRateMe"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.toggleRateMe = false;
		}
		
		try{
			configData.canPay = dataDict["canPay"].ToString() == "1" ? true : false;
		}catch(Exception){
			configData.canPay = false;
		}
		//配置游戏商店
		StoreEnum storeType;
		try{
			storeType = EnumUtil.ParseEnum<StoreEnum>(dataDict["store"]);
		}catch(Exception){
			storeType = StoreEnum.None;
		}
		InitStore(ref configData, storeType);
		
		//配置设备
		DeviceEnum deviceType;
		try{
			deviceType = EnumUtil.ParseEnum<DeviceEnum>(dataDict["device"]);
		}catch(Exception){
			deviceType = DeviceEnum.None;
		}
		InitDevice(ref configData, deviceType);
		
		//---铺平----------------------------------------------
		
		AdvertisementEnum interstitialType = AdvertisementEnum.None;
		if(configData.toggleInterstitial) {
			try{
				interstitialType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["interstitial"]);
			}catch(Exception){
			}
			InitInterstitial(ref configData, interstitialType);
		}
		
		AdvertisementEnum bannerType = AdvertisementEnum.None;
		if(configData.toggleBanner) {
			try{
				bannerType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["banner"]);
			}catch(Exception){
			}
			InitBanner(ref configData, bannerType);
		}
		
		AdvertisementEnum offerWallType = AdvertisementEnum.None;
		if(configData.toggleOfferWall) {
			try{
				offerWallType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["offerwall"]);
			}catch(Exception){
			}
			InitOfferwall(ref configData, offerWallType);
		}
		
		AdvertisementEnum appWallType = AdvertisementEnum.None;
		if(configData.toggleAppWall) {
			try{
				appWallType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["appWall"]);
			}catch(Exception){
			}
			InitAppWall(ref configData, appWallType);
		}

		AdvertisementEnum videoType = AdvertisementEnum.None;
		if(configData.toggleVideo) {
			try{
				videoType = EnumUtil.ParseEnum<AdvertisementEnum>(dataDict["video"]);
			}catch(Exception){
			}
			InitVideo(ref configData, videoType);
		}
		
		NotifyEnum notifyType = NotifyEnum.None;
		if(configData.toggleNotify) {
			try{
				notifyType = EnumUtil.ParseEnum<NotifyEnum>(dataDict["notify"]);
			}catch(Exception){
			}
			InitNotify(ref configData, notifyType);
		}
		
		RateMeEnum rateType = RateMeEnum.None;
		if(configData.toggleRateMe) {
			try{
				rateType = EnumUtil.ParseEnum<RateMeEnum>(dataDict["rate"]);
			}catch(Exception){
			}
			InitRateMe(ref configData, rateType);
		}
		
		//将版本号保存在配置类中
		try{
			configData.version = dataDict["version"].ToString();
		}catch(Exception){
		}

		return configData;
	}
	
	//-----配置Device-------------------
	
	private void InitDevice(ref GameConfigData config, DeviceEnum deviceType){
		// Only records the type; no device object is created.
		config.deviceEnum = deviceType;
	}
	
	//-------初始化Advertisement的Key-------------------
	
	private void InitAdvInfos(ref GameConfigData config, Dictionary<string,object> json){
		// Each key is read on its own, so one missing or null entry sets just that field to
		// string.Empty and leaves the others intact.
		try{
			string interstitialKey = json["interstitialKey"].ToString();
			config.interstitialKey = interstitialKey;
		}catch(Exception){
			config.interstitialKey = string.Empty;
		}
		
		try{
			string interstitialSecret = json["interstitialSecret"].ToString();
			config.interstitialSecret = interstitialSecret;
		}catch(Exception){
			config.interstitialSecret = string.Empty;
		}
		
		try{
			string bannerKey = json["bannerKey"].ToString();
			config.bannerKey = bannerKey;
		}catch(Exception){
			config.bannerKey = string.Empty;
		}
		
		try{
			string bannerSecret = json["bannerSecret"].ToString();
			config.bannerSecret = bannerSecret;
		}catch(Exception){
			config.bannerSecret = string.Empty;
		}
		
		try{
			string offerWallKey = json["offerWallKey"].ToString();
			config.offerWallKey = offerWallKey;
		}catch(Exception){
			config.offerWallKey = string.Empty;
		}
		
		try{
			string offerWallSecret = json["offerWallSecret"].ToString();
			config.offerWallSecret = offerWallSecret;
		}catch(Exception){
			config.offerWallSecret = string.Empty;
		}
		
		try{
			string videoAndroidKey = json["videoAndroidKey"].ToString();
			config.videoAndroidKey = videoAndroidKey;
		}catch(Exception){
			config.videoAndroidKey = string.Empty;
		}
		
		try{
			string videoIOSKey = json["videoIOSKey"].ToString();
			config.videoIOSKey = videoIOSKey;
		}catch(Exception){
			config.videoIOSKey = string.Empty;
		}
		
		try{
			string appWallKey = json["appWallKey"].ToString();
			config.appWallKey = appWallKey;
		}catch(Exception){
			config.appWallKey = string.Empty;
		}
		
		try{
			string appWallSecret = json["appWallSecret"].ToString();
			config.appWallSecret = appWallSecret;
		}catch(Exception){
			config.appWallSecret = string.Empty;
		}
	}
	
	//ProductConfigPath为unibill的配置路径，需要用不同的商店系统改该路径
	public string productConfigPath;
	
	//-----配置商店-------------------
	
	private void InitStore(ref GameConfigData config, StoreEnum storeType){
		// storeType is recorded even for None and AppStore, which attach no store object.
		// productConfigPath is a singleton field written only by the cases that set it, so after
		// None, AppStore, MacStore or an unknown value it keeps whatever an earlier parse left
		// there.
		config.storeType = storeType;
		switch(storeType){
		case StoreEnum.None:
			break;
		case StoreEnum.AppStore:
			break;
		case StoreEnum.MacStore:
			config.store = new MacStore();
			break;
		case StoreEnum.UnibillStore:
			config.store = new UnibillStore();
			productConfigPath = "UnibillProductConfig";
			break;
		case StoreEnum.GooglePlayStore:
			config.store = new GooglePlayStore();
			productConfigPath = "UnibillProductConfig";
			break;
		case StoreEnum.TestStore:
			config.store = new TestStore();
			productConfigPath = "UnibillProductConfig";
			break;
		case StoreEnum.KYStore:
			config.store = new KYStore();
			productConfigPath = "KYProductConfig";
			break;
		case StoreEnum.YYStore:
			config.store = new YYStore();
			productConfigPath = "YYProductConfig";
			break;
		case StoreEnum.UUStore:
			config.store = new UUStore();
			productConfigPath = "UUProductConfig";
			break;
		case StoreEnum.STStore:
			config.store = new STStore();
			productConfigPath = "STProduct_AndGameConfig";
			break;
		case StoreEnum.BillingStore:
			config.store = new BillingStore();
			// For BillingStore, the product config resource depends on BillingManager's
			// channelEnum. Channels with no case of their own fall through to
			// STProduct_AndGameConfig.
			switch(BillingManager.Instance.channelEnum){
				case BillingChannelEnum.WoStore: 
					productConfigPath = "STProduct_WoConfig"; 	
					break;
				case BillingChannelEnum.AndGame:
					productConfigPath = "STProduct_AndGameConfig";	
					break;
				case BillingChannelEnum.EGame:
					productConfigPath = "STProduct_EGameConfig"; 
					break;
				case BillingChannelEnum.CTEStore:
					productConfigPath = "STProduct_CTEConfig";  
					break;
				case BillingChannelEnum.XiaoMi:
					productConfigPath = "STProduct_XiaoMiConfig";  
					break;
				case BillingChannelEnum.UcStore:
					
					// UcStore and ThreeNet choose by the value of GetTelecomsOperator. DX, LT and
					// YD each map to their own resource, and any other value gets
					// STProduct_AndGameConfig.
					switch(BillingManager.Instance.GetTelecomsOperator()){
						case TelecomsOperatorEnum.DX:
							productConfigPath = "STProduct_EGameConfig"; 	
							break;
						case TelecomsOperatorEnum.LT:
							productConfigPath = "STProduct_WoConfig";	
							break;
						case TelecomsOperatorEnum.YD:
							productConfigPath = "STProduct_AndGameConfig"; 
							break;
						default:
							productConfigPath = "STProduct_AndGameConfig"; 
							break;
					}
					break;
				case BillingChannelEnum.UcAndGameStore:
					productConfigPath = "STProduct_AndGameConfig"; 
					break;
				case BillingChannelEnum.ThreeNet:
					switch(BillingManager.Instance.GetTelecomsOperator()){
						case TelecomsOperatorEnum.DX:
							productConfigPath = "STProduct_EGameConfig"; 	
							break;
						case TelecomsOperatorEnum.LT:
							productConfigPath = "STProduct_WoConfig";	
							break;
						case TelecomsOperatorEnum.YD:
							productConfigPath = "STProduct_AndGameConfig"; 
							break;
						default:
							productConfigPath = "STProduct_AndGameConfig"; 
							break;
					}
					break;
				default: 
					productConfigPath = "STProduct_AndGameConfig";
					break;
			}
			break;
		default:
			break;
		}
	}
	
	private void InitInterstitial(ref GameConfigData config, AdvertisementEnum advType){
		// Each provider case builds an object only when its Inited flag is false, stores it on the
		// game config manager, and then points config.interstitial at that shared object. The
		// AdMob case passes 0 as its second argument, while InitAppWall passes 2 to the same
		// admobIntertstitial field under the same flag. Interstitial runs first, so when both
		// slots choose AdMob the object is built with 0.
		config.interstitialType = advType;
		switch(advType){
		case AdvertisementEnum.None:
			break;
		case AdvertisementEnum.Chartboost:
			if(!chartboostInited){
				GetGameConfigManager().chartboost = new AdvChartboost(config.interstitialKey, config.interstitialSecret);			chartboostInited = true;
			}
			config.interstitial = GetGameConfigManager().chartboost;
			break;
		case AdvertisementEnum.AdMob:
			if(!adMobInterstitialInited){
				GetGameConfigManager().admobIntertstitial = new AdvAdMob(config.interstitialKey, 0);			adMobInterstitialInited = true;
			}
			config.interstitial = GetGameConfigManager().admobIntertstitial;
			break;
		case AdvertisementEnum.TapJoy:
			if(!tapjoyInited){
				GetGameConfigManager().tapjoy = new AdvTapjoy();				tapjoyInited = true;
			}
			config.interstitial = GetGameConfigManager().tapjoy;
			break;
		case AdvertisementEnum.TapForTap:
			if(!tapForTapInited){
				GetGameConfigManager().tapForTap = new AdvTapForTap(config.interstitialKey);	
				tapForTapInited = true;
			}
			config.interstitial = GetGameConfigManager().tapForTap;
			break;
		case AdvertisementEnum.Inmobi:
			if(!inmobiInited){
				Debug.Log("====> inmobi interstitial inited");
				GetGameConfigManager().inmobi = new AdvInMobi(config.interstitialKey);
				inmobiInited = true;
			}
			config.interstitial = GetGameConfigManager().inmobi;
			break;
		case AdvertisementEnum.NativeX:
			if(!nativeXInited){
				Debug.Log("====> nativex interstitial inited");
				GetGameConfigManager().nativeX = new AdvNativeX(config.interstitialKey, config.interstitialSecret);
				nativeXInited = true;
			}
			config.interstitial = GetGameConfigManager().nativeX;
			break;
		default:
			break;
		}
	}
	
	private void InitBanner(ref GameConfigData config, AdvertisementEnum advType){
		// Follows the same build-once-then-share pattern as InitInterstitial, and uses bannerKey
		// and bannerSecret only when this slot is the first to build a provider.
		config.bannerType = advType;
		switch(advType){
		case AdvertisementEnum.None:
			break;
		case AdvertisementEnum.Chartboost:
			if(!chartboostInited){
				GetGameConfigManager().chartboost = new AdvChartboost(config.bannerKey, config.bannerSecret);
				chartboostInited = true;
			}
			config.banner = GetGameConfigManager().chartboost;
			break;
		case AdvertisementEnum.AdMob:
			// This case does not check adMobBannerInited: each call builds a new AdvAdMob from
			// bannerKey and 1 and replaces admobBanner on the manager.
			GetGameConfigManager().admobBanner = new AdvAdMob(config.bannerKey, 1);
			adMobBannerInited = true;
			config.banner = GetGameConfigManager().admobBanner;
			break;
		case AdvertisementEnum.TapJoy:
			if(!tapjoyInited){
				GetGameConfigManager().tapjoy = new AdvTapjoy();
				tapjoyInited = true;
			}
			config.banner = GetGameConfigManager().tapjoy;
			break;
		case AdvertisementEnum.TapForTap:
			if(!tapForTapInited){
				GetGameConfigManager().tapForTap = new AdvTapForTap(config.bannerKey);
				tapForTapInited = true;
			}
			config.banner = GetGameConfigManager().tapForTap;
			break;
		case AdvertisementEnum.Inmobi:
			if(!inmobiInited){
				Debug.Log("====> inmobi banner inited");
				GetGameConfigManager().inmobi = new AdvInMobi(config.bannerKey);
				inmobiInited = true;
			}
			config.banner = GetGameConfigManager().inmobi;
			break;
		default:
			break;
		}
		Debug.Log("banner advertisement is inited as " + advType);
	}
	
	private void InitAppWall(ref GameConfigData config, AdvertisementEnum advType){
		// Shares each provider object with the other slots. The app wall key and secret are used
		// only if this slot is the first to create that provider.
		config.appWallType = advType;
		switch(advType){
		case AdvertisementEnum.None:
			break;
		case AdvertisementEnum.Chartboost:
			if(!chartboostInited){
				GetGameConfigManager().chartboost = new AdvChartboost(config.appWallKey, config.appWallSecret);
				chartboostInited = true;
			}
			config.appWall = GetGameConfigManager().chartboost;
			break;
		case AdvertisementEnum.AdMob:
			if(!adMobInterstitialInited){
				GetGameConfigManager().admobIntertstitial = new AdvAdMob(config.appWallKey, 2);				adMobInterstitialInited = true;
			}
			config.appWall = GetGameConfigManager().admobIntertstitial;
			break;
		case AdvertisementEnum.TapJoy:
			if(!tapjoyInited){
				GetGameConfigManager().tapjoy = new AdvTapjoy();				tapjoyInited = true;
			}
			config.appWall = GetGameConfigManager().tapjoy;
			break;
		case AdvertisementEnum.TapForTap:
			if(!tapForTapInited){
				Debug.Log("====> init 2");
				GetGameConfigManager().tapForTap = new AdvTapForTap(config.appWallKey);
				tapForTapInited = true;
			}
			config.appWall = GetGameConfigManager().tapForTap;
			break;
		case AdvertisementEnum.Inmobi:
			if(!inmobiInited){
				Debug.Log("====> inmobi appwall inited");
				GetGameConfigManager().inmobi = new AdvInMobi(config.appWallKey);
				inmobiInited = true;
			}
			config.appWall = GetGameConfigManager().inmobi;
			break;
		case AdvertisementEnum.NativeX:
			if(!nativeXInited){
				Debug.Log("====> nativex appwall inited");
				GetGameConfigManager().nativeX = new AdvNativeX(config.appWallKey, config.appWallSecret);
				nativeXInited = true;
			}
			config.appWall = GetGameConfigManager().nativeX;
			break;
		default:
			break;
		}
		Debug.Log("App Wall advertisement is inited as " + advType);
	}
	
	private void InitVideo(ref GameConfigData config, AdvertisementEnum advType){
		// For Vungle, the Android key is passed first. The NativeX case passes videoIOSKey then
		// videoAndroidKey, and takes effect only if no earlier slot has already built the NativeX
		// object.
		config.videoType = advType;
		switch(advType){
		case AdvertisementEnum.None:
			break;
		case AdvertisementEnum.TapJoy:
			if(!tapjoyInited){
				GetGameConfigManager().tapjoy = new AdvTapjoy();				tapjoyInited = true;
			}
			config.video = GetGameConfigManager().tapjoy;
			break;
		case AdvertisementEnum.Vungle:
			if(!vungleInited){
				GetGameConfigManager().vungle = new AdvVungle(config.videoAndroidKey, config.videoIOSKey);				vungleInited = true;
			}
			config.video = GetGameConfigManager().vungle;
			break;
		case AdvertisementEnum.NativeX:
			if(!nativeXInited){
				Debug.Log("====> nativex video inited");
				GetGameConfigManager().nativeX = new AdvNativeX(config.videoIOSKey, config.videoAndroidKey);
				nativeXInited = true;
			}
			config.video = GetGameConfigManager().nativeX;
			break;
		default:
			break;
		}
		Debug.Log("Video advertisement is inited as " + advType);
		
	}
	
	private void InitOfferwall(ref GameConfigData config, AdvertisementEnum advType){
		// Only TapJoy and NativeX attach a provider here; any other provider name leaves
		// config.offerWall unset, while offerWallType still records the name.
		config.offerWallType = advType;
		switch(advType){
		case AdvertisementEnum.None:
			break;
		case AdvertisementEnum.TapJoy:
			if(!tapjoyInited){
				GetGameConfigManager().tapjoy = new AdvTapjoy();				tapjoyInited = true;
			}
			config.offerWall = GetGameConfigManager().tapjoy;
			break;
		case AdvertisementEnum.NativeX:
			if(!nativeXInited){
				Debug.Log("====> nativex offerwall inited");
				GetGameConfigManager().nativeX = new AdvNativeX(config.offerWallKey, config.offerWallSecret);
				nativeXInited = true;
			}
			config.offerWall = GetGameConfigManager().nativeX;
			break;
		default:
			break;
		}
		Debug.Log("offerwall advertisement is inited as " + advType);
	}
	
	private void InitRateMe(ref GameConfigData config, RateMeEnum rateType){
		// AppStore, GooglePlay and Universal all attach a new RateMeUniversal, so those three
		// differ only in rateMeType.
		config.rateMeType = rateType;
		switch(rateType){
		case RateMeEnum.None:
			break;
		case RateMeEnum.AppStore:
			config.rateMe = new RateMeUniversal();
			break;
		case RateMeEnum.GooglePlay:
			config.rateMe = new RateMeUniversal();
			break;
		case RateMeEnum.Universal:
			config.rateMe = new RateMeUniversal();
			break;
		default:
			break;
		}
	}
	
	private void InitNotify(ref GameConfigData config, NotifyEnum notifyType){
		// Records the type and, for the two platform cases, attaches a fresh notifier object;
		// unlike the ad slots, nothing here is shared or cached across calls.
		config.notifyType = notifyType;
		switch(notifyType){
		case NotifyEnum.None:
			break;
		case NotifyEnum.IOSNotify:
			config.notify = new IOSNotify();
			break;
		case NotifyEnum.AndroisNotify:
			config.notify = new AndroidNotify();
			break;
		default:
			break;
		}
	}
	
	//----------------------------------Object to Json Local SAVE---------------------------------
	public void SaveCurrentLocalGameConfigDataTo(GameConfigEnum config){
		// The file name is the enum member's name plus ".txt" under gameConfigPath. The content
		// comes from the manager's current configData, not from any earlier parse result.
		string path = gameConfigPath + config.ToString() + ".txt";
		GameConfigJsonData serverJson = GetCurrentLocalGameConfigJsonData();
		string jsonString = JsonWriter.Serialize(serverJson);
		SaveLoadManager.SaveResourcesString(jsonString, path);
	}

	/// <summary>
	/// Gets the current local game config json data.
	/// </summary>
	public GameConfigJsonData GetCurrentLocalGameConfigJsonData(){
		// Booleans are written as "1" or "0" strings, the form the parsers test with == "1", so
		// saved text reads back to the same toggles. The field names mirror the keys the parsers
		// look up, including the lowercase offerwall and the short rate and notify.
		GameConfigJsonData json = new GameConfigJsonData();
		GameConfigData configData = GetGameConfigManager().configData;
		json.device = configData.deviceEnum;
		json.store = configData.storeType;
		json.interstitial = configData.interstitialType;
		json.banner = configData.bannerType;
		json.appWall = configData.appWallType;
		json.video = configData.videoType;
		json.offerwall = configData.offerWallType;
		json.rate = configData.rateMeType;
		json.notify = configData.notifyType;
		json.version = configData.version;
		json.interstitialKey = configData.interstitialKey;
		json.interstitialSecret = configData.interstitialSecret;
		json.appWallKey = configData.appWallKey;
		json.appWallSecret = configData.appWallSecret;
		json.videoAndroidKey = configData.videoAndroidKey;
		json.videoIOSKey = configData.videoIOSKey;
		json.bannerKey = configData.bannerKey;
		json.bannerSecret = configData.bannerSecret;
		json.offerWallKey = configData.offerWallKey;
		json.offerWallSecret = configData.offerWallSecret;
		json.canPay = configData.canPay ? "1" : "0";
		json.toggleInterstitial = configData.toggleInterstitial ? "1" : "0";
		json.toggleBanner = configData.toggleBanner ? "1" : "0";
		json.toggleOfferWall = configData.toggleOfferWall ? "1" : "0";
		json.toggleRateMe = configData.toggleRateMe ? "1" : "0";
		json.toggleNotify = configData.toggleNotify ? "1" : "0";
		json.toggleVideo = configData.toggleVideo ? "1" : "0";
		json.toggleAppWall = configData.toggleAppWall ? "1" : "0";
		return json;
	}

	//--------------------------------------------------------------------------------
	public PlayerData GetPlayerData(){
		// Null until InitPlayerData has run.
		return currentPlayerData;
	}
	
	public string GetLocalPlayerInfo(){
	
		// Returns the fixed string "1"; nothing stored locally is read.
		return "1";
	}
	
	
	
	public void GetRemotePlayerInfo(System.Action<string> callback){
		// The response goes to the callback parameter when given, and to the requestCallback
		// field when that field is set to a different delegate.
		ConnectionCenter.GetInstance().ServerAPIRequest("/index.php/api/login", 3.0f, 5.0f, (info) => { 
			if(callback!=null)
				callback(info);
			// The inequality check stops a delegate passed both as the argument and as the field
			// from being invoked twice for one response.
			if(requestCallback!=null && requestCallback!=callback)
				requestCallback(info);
		});
	}

	
	//创建一个全新数据
	public PlayerData CreatePlayerDataFromTemplate(){
		// This first PlayerData is replaced by the parse result, so the Config/PlayerData resource
		// alone decides the returned data.
		PlayerData playerData = new PlayerData();
		string playerDataSample = SaveLoadManager.GetResourcesString("Config/PlayerData");
		Debug.Log(playerDataSample);
		playerData = ParseToPlayerData(playerDataSample);
		return playerData;
	}
	
	
	private PlayerData ParseToPlayerData(string data){
		PlayerData playerData = new PlayerData();
		Debug.Log(data);
		Dictionary<string,object> dataDict = JsonReader.Deserialize<Dictionary<string,object>>(data);
		// Unlike the config parsers, nothing here is wrapped in try/catch: a missing key, a null
		// value or non-integer text throws out to the caller.
		playerData.playTimesCount = int.Parse(dataDict["playTimesCount"].ToString());

		// levelsPassed must deserialize as an object array. Any other shape, or an empty array,
		// leaves playerData.levelsPassed as constructed.
		object[] levelsPassed = dataDict["levelsPassed"] as object[];
		if(levelsPassed != null && levelsPassed.Length > 0){
			List<LevelPassedData> lpdList = new List<LevelPassedData>();
			foreach(object lpd in levelsPassed){
				// Each element must be a dictionary with id, star and score;
				// {"id":3,"star":2,"score":1500} becomes a LevelPassedData with those three
				// values. A non-dictionary element makes lpdDict null, and the id lookup then
				// throws.
				Dictionary<string,object> lpdDict = lpd as Dictionary<string,object>;
				LevelPassedData lpdData = new LevelPassedData();
				lpdData.id = int.Parse(lpdDict["id"].ToString());
				lpdData.star = int.Parse(lpdDict["star"].ToString());
				lpdData.score = int.Parse(lpdDict["score"].ToString());
				// Skips an entry that the list's Contains already reports as present, which
				// depends on how LevelPassedData defines equality.
				if(!lpdList.Contains(lpdData)){
					lpdList.Add(lpdData);
				}
			}
			playerData.levelsPassed = lpdList;
		}

		return playerData;
	}
	
	public void SavePlayerData(PlayerData data){
		
	}
}

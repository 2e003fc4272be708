/*
 * Acts as the game's server client: builds signed GET URLs, sends them with BestHTTP, and merges
 * the replies into player data held by EasySaveManager and ConfigContext. Awake registers the
 * instance and replays stored delete-user calls. Start then sends an anonymous login whose reply
 * settles device binding and replays other stored calls. Many requests store their parameters and
 * clear them when a reply arrives. Any failure sets the shared connectServerSuc to false, and the
 * next successful reply calls UploadLastRequest to resend what is stored. Login replies are
 * reconciled with local coins, energy size, area locks, keys and level scores, and results reach
 * the UI through NotifyUtil messages.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;
using UniShare;
using System;
public class ConnectionManager : GameBaseBehaviour
{
	/// <summary>
	/// Rebuilt from every successful login reply by LevelGiftFromServer. GetLevelGift later looks
	/// up items in its giftDic and appends each claimed package ID to its levelpackageIds.
	/// </summary>
	public LevelGiftData levelGiftData;
	
	/// <summary>
	/// Sent as the pid query parameter on every request built here, so it is also part of every
	/// signature computed by ConvertDataToUrl.
	/// </summary>
	private string _pID = "1";
	public string PID
	{
		set
		{
			_pID = value;
		}
		get
		{
			return _pID;
		}
	}
	
	/// <summary>
	/// Appended to the device identifier to form the alternate uuid once BandEnable reads "1".
	/// Several login flows compare Uuid with the device identifier plus this suffix to tell which
	/// of the two forms is currently in use.
	/// </summary>
	private const string _idConst = "00002015888";
	private PlatformNameEnum _platformEnum;
	public PlatformNameEnum PlatformEnum 
	{
		set
		{
			_platformEnum = value;
		}
		get
		{
			return _platformEnum;
		}
	}

	private PlatformInterface _currentPlatform;
	public PlatformInterface currentPlatform
	{
		get
		{
			return _currentPlatform;
		}
	}

	private LoginTypeEnum _loginTypeEnum;
	public LoginTypeEnum LoginTypeEnum 
	{
		set
		{
			_loginTypeEnum = value;
		}
		get
		{
			return _loginTypeEnum;
		}
	}

	/// <summary>
	/// Filled by SentDefLoginRequest from the number before ':' in the stored Account string.
	/// OnRequestLoginFinished checks it for LoginTypeEnum.None to detect a move from an anonymous
	/// login to LoginTypeEnum.Facebook.
	/// </summary>
	private LoginTypeEnum _lastloginType;
	public LoginTypeEnum LastloginType 
	{
		set
		{
			_lastloginType = value;
		}
		get
		{
			return _lastloginType;
		}
	}

	private string _openID = string.Empty;
	public string OpenID 
	{
		set
		{
			_openID = value;
		}
		get
		{
			return _openID;
		}
	}

	/// <summary>
	/// Read from Unity's SystemInfo on every access rather than cached. The default login and the
	/// LoginTypeEnum.Facebook paths always send this raw form without the suffix.
	/// </summary>
	private string _deviceIdentifier
	{
		get
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
	private string _uuid = string.Empty;
	/// <summary>
	/// The stored BandEnable flag is read on each access, so the result can change right after that
	/// flag is saved. Example: device id "D" with BandEnable "1" returns "D" followed by _idConst;
	/// with the flag missing or holding any other text it returns "D".
	/// </summary>
	public string Uuid 
	{
		get
		{
			string tempFlag = string.Empty;
			if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"BandEnable"))
			{
				tempFlag = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(),"BandEnable");
			}
			if(tempFlag == "1")
			{
				return _deviceIdentifier+_idConst;
			}
			return _deviceIdentifier;
		}
	}

	[SerializeField]
	private string _account = string.Empty;
	/// <summary>
	/// The setter persists "&lt;login type number&gt;:&lt;value&gt;" under CommonInfo/Account using
	/// LoginTypeEnum as it is at that moment, so the login type must be set before Account.
	/// Example: a type whose integer value is 1 and the value "abc" store "1:abc";
	/// SentDefLoginRequest later parses the number back.
	/// </summary>
	public string Account 
	{
		set
		{
			_account = value;
			string tempStr = (int)LoginTypeEnum+":"+value;
			EasySaveManager.SaveCommonString(tempStr,FileEnum.CommonInfo.ToString(),"Account");
		}
		get
		{
			return _account;
		}
	}
	
	/// <summary>
	/// Sent as the area parameter on every request and signed with the rest.
	/// </summary>
	private string _area = "ke";
	public string Area 
	{
		set
		{
			_area = value;
		}
		get
		{
			return _area;
		}
	}
	
	private List<GiftInfoData> _giftInfoList = new List<GiftInfoData>();
	/// <summary>
	/// Rebuilt by GetDailyGiftInfo with one GiftInfoData per day key in the reward pack;
	/// OnRequestGetDailyInfoFinished scans it for today's entry.
	/// </summary>
	public List<GiftInfoData> GiftInfoList 
	{
		set
		{
			_giftInfoList = value;
		}
		get
		{
			return _giftInfoList;
		}
	}

	private SocialPlayerInfo _selfInfo = new SocialPlayerInfo();
	public SocialPlayerInfo SelfInfo 
	{
		set
		{
			_selfInfo = value;
		}
		get
		{
			return _selfInfo;
		}
	}
	
	private int _today_n;
	/// <summary>
	/// Day number taken from reward.today_n; OnRequestGetDailyInfoFinished compares it with each
	/// GiftInfoData.day to find today's entry.
	/// </summary>
	public int Today_n 
	{
		set
		{
			_today_n = value;
		}
		
		get
		{
			return _today_n;
		}
	}
	
	private int _reward_n;
	/// <summary>
	/// Taken from reward.reward_n by GetDailyGiftInfo when that key is present.
	/// </summary>
	public int Reward_n 
	{
		set
		{
			_reward_n = value;
		}
		get
		{
			return _reward_n;
		}
	}
	
	/// <summary>
	/// Assigned in Awake, so Instance stays null until this component has awoken.
	/// </summary>
	private static ConnectionManager _instance = null;
	internal static ConnectionManager Instance 
	{
		get
		{
			return _instance;
		}
	}
	
	public bool connectFacebookSuc;
	/// <summary>
	/// Shared connection state. Successful replies set it true and failure paths set it false.
	/// While it is false, the next successful reply first calls UploadLastRequest, which is how
	/// stored requests get resent after an outage.
	/// </summary>
	public bool connectServerSuc;
	
	/// <summary>
	/// Reset to false before each parse of a reply and set true by GetDailyGiftInfo only when the
	/// reply holds a reward section, so a reply without one leaves it false.
	/// </summary>
	public bool gettedGiftConfig;
	/// <summary>
	/// Blocks SentLoginRequest while a login is in flight. It is cleared by the login paths that
	/// finish, by AnalyzaLoginJson, and just before the relogin in OnReplaceUserFinished.
	/// </summary>
	public bool isConnecting;
	/// <summary>
	/// Blocks repeated SentDayRewardRequest calls. It is cleared when a day-reward request fails
	/// and when the daily info shows today's login as 0.
	/// </summary>
	public bool isRecivingGift;
	public bool adEnabled;
	/// <summary>
	/// Set true whenever a fresh profile is created. It is recomputed from the server's rmads
	/// value, where "1" makes it false and any other value true.
	/// </summary>
	public bool advEnabled;
	
	/// <summary>
	/// Appended after the sorted parameter values before hashing in ConvertDataToUrl, so changing
	/// it changes the sig of every request.
	/// </summary>
	private string _md5_key = "YOUR_SIGN_KEY";
	
	/// <summary>
	/// Every endpoint path below is appended to this base by ConvertDataToUrl.
	/// </summary>
	private string _baseUrl="http://game-api.example/game/htdocs";
	
	/// <summary>
	/// Login endpoint; SentGetDailyInfoRequest also uses it to refresh only the daily reward
	/// section.
	/// </summary>
	private string _loginUrl = "/index.php/api/login";
	
	private string _levelUrl = "/index.php/api/level";
	
	private string _buyUrl = "/index.php/api/buy";
	
	private string _payUrl = "/index.php/api/pay";
	
	private string _addcoinsUrl = "/index.php/api/addcoins";
	
	private string _dayrewardUrl = "/index.php/api/dayreward";
	
	private string _levelpackageUrl = "/index.php/api/levelpackage";

	private string _levelLeaderUrl = "/index.php/api/forder";

	private string _areaLockUrl = "/index.php/api/area_lock";

	private string _areaKeyUrl = "/index.php/api/areakey";
	
	/// <summary>
	/// Shared by SentEnergyRequest and SentEnergyTimeRequest. They differ only in the parameters
	/// callers pass and the store key used for resending.
	/// </summary>
	private string _energyUrl = "/index.php/api/energy";
	
	private string _energysizeUrl = "/index.php/api/energysize";
	
	private string _toolsUrl = "/index.php/api/tools";
	
	private string _friendProgressUrl = "/index.php/api/friendlevel";
	
	private string _rmadsUrl = "/index.php/api/rmads";
	
	private string _deleteUserUrl = "/index.php/api/deleteuser";
	
	private string _replaceUrl = "/index.php/api/replace";
	
	private string _firstpayUrl = "/index.php/api/set_firstpay";
	
	/// <summary>
	/// Overwritten from the login reply's firstpay value, which is true only for "1"; it keeps its
	/// initial true until a login reply arrives.
	/// </summary>
	public bool firstPaied = true;
	
	/// <summary>
	/// Timeout in seconds applied to every request built in this class.
	/// </summary>
	double waitTime = 3.0;
	
	/// <summary>
	/// Holds a login reply parked while DataRemindPanel asks the player which data to keep.
	/// ToUseFBData reads its data section when the player chooses the server data.
	/// </summary>
	Dictionary<string, object> _jsonLoginDic = new Dictionary<string, object>();
	
	/// <summary>
	/// Gates most logging; the state log on the failure path of OnDefaultRequestFinished is written
	/// regardless.
	/// </summary>
	public bool debugEnable;
	
	/// <summary>
	/// The instance is registered before anything else so code reached from here can use Instance.
	/// Stored delete-user calls are replayed only when the NotFirstInstall preference is nonzero.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		InitPlatform ();
		adEnabled = false;
		if (PlayerPrefs.GetInt ("NotFirstInstall") != 0)
		{
			UploadLastDeleteUserRequest ();
		}
	}

	void Start ()
	{
		// Runs once per component start and sends the anonymous login whose reply drives binding
		// and the first replay of stored requests.
		SentDefLoginRequest ();
	}
	
	private void InitPlatform ()
	{
		switch (_platformEnum) 
		{
		case PlatformNameEnum.IOS:
			break;
		case PlatformNameEnum.ThreeSixty:
			break;
		}
	}
	
	void InitConnection ()
	{	
	}
	
	public void PurchaseItem(string productID)
	{
		_currentPlatform.PurchaseItem(productID);
	}
	
	/// <summary>
	/// Sends the login with the raw device identifier, nickname "me" and an empty openid, whatever
	/// LoginTypeEnum currently holds. With the server switched off it only sends OnLastInfoUpdated,
	/// so screens that wait for that message still get it.
	/// </summary>
	void SentDefLoginRequest()
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLastInfoUpdated);
			return;
		}
		// Recovers the previous login type from the "type:value" string written by the Account
		// setter. Only the text before the first ':' is parsed, so the value may itself contain
		// ':'. A non-numeric prefix makes int.Parse throw.
		if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"Account"))
		{
			string tempAccount = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(),"Account");
			string[] tempStr = tempAccount.Split (new char[]{':'});
			LoginTypeEnum tempLoginType = (LoginTypeEnum)int.Parse(tempStr[0]);
			LastloginType = tempLoginType;
		}
		Dictionary<string,string> tempDic = new Dictionary<string, string>();
		tempDic.Add("pid",PID);
		tempDic.Add("area",Area);
		tempDic.Add("uuid",_deviceIdentifier);
		tempDic.Add("nickname","me");
		tempDic.Add("openid",string.Empty);
		// ConvertDataToUrl adds t to tempDic and signs it, so the dictionary must not already hold
		// a t key.
		string urlStr = ConvertDataToUrl (tempDic,_loginUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnDefaultRequestFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Handles the anonymous login reply. On success it marks the server reachable, handles the
	/// deleteServerData and first-binding cases, and then always replays stored requests. On an
	/// exception or any state other than Finished it may first delete a first-install device
	/// account, then marks the server unreachable and sends OnLastInfoUpdated.
	/// </summary>
	void OnDefaultRequestFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{	
			if (response != null) 
			{
				if(debugEnable)
				{
					Debug.Log ("OnDefaultRequestFinished:  " + response.DataAsText);
				}
				connectServerSuc = true;
				// When the game asks for server data to be dropped, stored requests are discarded
				// first so UploadLastRequest below resends nothing from before. The account whose
				// uuid form matches the binding state is then deleted on the server and reset
				// locally: an openid in the reply pairs with the suffixed uuid, and no openid
				// pairs with the raw device id.
				if(TileGameManager.Instance.deleteServerData)
				{
					ResetLastRequest();
					Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
					if(tempUserDic != null)
					{
						if(tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
						{
							Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
							if(tempDic != null)
							{
								UserData tempUserdata = PlayerInfoFromServer(tempDic);
								if(tempUserdata.openid != null && tempUserdata.openid != string.Empty)
								{
									if(Uuid == _deviceIdentifier+_idConst)
									{
										SentDeleteUserRequest(Uuid);
										InitPlayerInfo(Uuid);
									}
								}
								else
								{
									if(Uuid == _deviceIdentifier)
									{
										SentDeleteUserRequest(Uuid);
										InitPlayerInfo(Uuid);
									}
								}
							}
						}
					}
				}
				// Runs only until BandEnable has been stored once. A reply carrying an openid for
				// the raw device id discards the stored requests and saves BandEnable as "1". From
				// then on Uuid returns the suffixed form.
				if(!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"BandEnable"))
				{
					Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
					if(tempUserDic != null)
					{
						if(tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
						{
							Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
							if(tempDic != null)
							{
								UserData tempUserdata = PlayerInfoFromServer(tempDic);
								if(tempUserdata.openid != null && tempUserdata.openid != string.Empty)
								{
									ResetLastRequest();
									EasySaveManager.SaveCommonString("1",FileEnum.CommonInfo.ToString(),"BandEnable");
									if(debugEnable)
									{
										Debug.Log("---BandEnable---");
									}
									// Uuid rereads BandEnable, so once the flag just saved reads
									// back as "1" this comparison holds and the suffixed account
									// is deleted on the server.
									if(Uuid == _deviceIdentifier+_idConst)
									{
										SentDeleteUserRequest(Uuid);
									}
								}
								else
								{
									// With no openid in the reply, the device account is deleted
									// only on a first install (NotFirstInstall is 0) and only
									// while Uuid is still the raw device id.
									if(PlayerPrefs.GetInt("NotFirstInstall") == 0)
									{
										if(Uuid == _deviceIdentifier)
										{
											SentDeleteUserRequest(Uuid);
										}
									}
								}
							}
						}
					}
				}
				// Replay happens after every successful default login, even when neither branch
				// above ran.
				UploadLastRequest ();
			}
			else if (request.Exception != null) 
			{
				// The failure paths repeat the first-install cleanup before reporting.
				// SentDeleteUserRequest itself returns early when the server is switched off.
				if(PlayerPrefs.GetInt("NotFirstInstall") == 0)
				{
					if(Uuid == _deviceIdentifier)
					{
						SentDeleteUserRequest(Uuid);
					}
				}
				connectServerSuc = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLastInfoUpdated);
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			Debug.Log("OnDefaultRequestFinished:  "+request.State);
			if(PlayerPrefs.GetInt("NotFirstInstall") == 0)
			{
				if(Uuid == _deviceIdentifier)
				{
					SentDeleteUserRequest(Uuid);
				}
			}
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLastInfoUpdated);
		}
	}
	
	/// <summary>
	/// Chooses the uuid sent with account requests. LoginTypeEnum.None uses Uuid, which may carry
	/// the _idConst suffix, and LoginTypeEnum.Facebook uses the raw device identifier. Any other
	/// login type yields an empty string.
	/// </summary>
	private string GetUUidFunction()
	{
		string tempReturn = string.Empty;
		switch(LoginTypeEnum)
		{
		case LoginTypeEnum.None:
			tempReturn = Uuid;
			break;
		case LoginTypeEnum.Facebook:
			tempReturn = _deviceIdentifier;
			break;
		}
		if(debugEnable)
		{
			Debug.Log("---uuid---:  "+tempReturn);
		}
		return tempReturn;
	}
	
	/// <summary>
	/// Adds pid, area and uuid to the caller's dictionary and sends the login; the caller supplies
	/// the other fields, such as openid and nickname in OnReplaceUserFinished. Dictionary.Add
	/// throws if _dic already holds pid, area, uuid or t, so each call needs a fresh dictionary. A
	/// call made while isConnecting is true is dropped, not queued.
	/// </summary>
	public void SentLoginRequest (Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer || isConnecting)
		{
			return;
		}
		isConnecting = true;
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		string urlStr = ConvertDataToUrl (_dic,_loginUrl);
		if(debugEnable)
		{
			Debug.Log("Login url:  "+urlStr);
		}
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnRequestLoginFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Handles a login reply. After fixing Account it either creates a fresh local profile, parks
	/// the reply for the data-choice panel, or merges server data through AnalyzaLoginJson.
	/// Failures fall back to local data for anonymous logins, and for LoginTypeEnum.Facebook they
	/// cancel the data combination.
	/// </summary>
	void OnRequestLoginFinished(HTTPRequest request, HTTPResponse response)
	{
		// Account is set before any state check, so even a failed request persists the chosen
		// identity through the Account setter. Example: LoginTypeEnum.None with BandEnable "1"
		// makes Account the suffixed Uuid.
		switch(LoginTypeEnum)
		{
		case LoginTypeEnum.None:
			Account = Uuid;
			break;
		case LoginTypeEnum.Facebook:
			Account = OpenID;
			break;
		}
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error  && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(debugEnable)
				{
					Debug.Log ("OnRequestLoginFinished:  " + response.DataAsText);
				}
				// Replay runs before the reply is parsed, and only when an earlier call had marked
				// the server unreachable.
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
				if(tempUserDic != null)
				{
					if(tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
					{
						connectServerSuc = true;
						Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
						UserData tempUserdata = PlayerInfoFromServer(tempDic);
						firstPaied = tempUserdata.firstpay;
						// Gift data is rebuilt from each reply. gettedGiftConfig is cleared first
						// so that it ends true only if this reply has a reward section.
						levelGiftData = LevelGiftFromServer(tempDic);
						gettedGiftConfig = false;
						GetDailyGiftInfo(tempDic);
						
						if(debugEnable)
						{
							Debug.Log(LoginTypeEnum+" new_user: "+tempUserdata.new_user+" LastloginType: "+LastloginType+" bindingmatch: "+tempUserdata.bindingmatch);
						}
						
						// Anonymous login. A new server user, or an existing one with no local
						// CurPlayID, gets a fresh default profile and the method returns without
						// merging server data. An existing user with a local profile is also reset
						// on a first install. Otherwise control falls through to the merge below.
						if(LoginTypeEnum == LoginTypeEnum.None)
						{
							if(tempUserdata.new_user)
							{
								advEnabled = true;
								InitPlayerInfo(Account);
								ConfigContext.Instance.SetPlayerInfo(Account);
								NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
								isConnecting = false;
								return;
							}
							else
							{
								if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"CurPlayID"))
								{
									if(PlayerPrefs.GetInt("NotFirstInstall") == 0)
									{
										advEnabled = true;
										InitPlayerInfo(Account);
										ConfigContext.Instance.SetPlayerInfo(Account);
										NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
										isConnecting = false;
										return;
									}
								}
								else
								{
									advEnabled = true;
									InitPlayerInfo(Account);
									ConfigContext.Instance.SetPlayerInfo(Account);
									NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
									isConnecting = false;
									return;
								}
							}
						}
						else if(LoginTypeEnum == LoginTypeEnum.Facebook)
						{
							// LoginTypeEnum.Facebook on a new server user. A bindingmatch only
							// records BandEnable and falls through to the merge. Without a
							// bindingmatch a fresh profile is created and the method returns.
							if(tempUserdata.new_user)
							{
								if(tempUserdata.bindingmatch)
								{
									if(!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"BandEnable"))
									{
										EasySaveManager.SaveCommonString("1",FileEnum.CommonInfo.ToString(),"BandEnable");
									}
									if(debugEnable)
									{
										Debug.Log("---BandEnable---");
									}
								}
								else
								{
									advEnabled = true;
									InitPlayerInfo(Account);
									ConfigContext.Instance.SetPlayerInfo(Account);
									NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
									isConnecting = false;
									return;
								}
							}
							else
							{
								// Existing LoginTypeEnum.Facebook user with a bindingmatch. The
								// local checks below run only when the previous login was
								// anonymous and the suffixed uuid is in use, which is when local
								// anonymous progress and server data can both exist.
								if(tempUserdata.bindingmatch)
								{
									if(!EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"BandEnable"))
									{
										EasySaveManager.SaveCommonString("1",FileEnum.CommonInfo.ToString(),"BandEnable");
										if(debugEnable)
										{
											Debug.Log("---BandEnable---");
										}
									}
									if(LastloginType == LoginTypeEnum.None)
									{
										if(Uuid == _deviceIdentifier+_idConst)
										{
											string tempHasPlayedLevel = string.Empty;
											if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasPlayedLevel"))
											{
												tempHasPlayedLevel = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(),"HasPlayedLevel");
											}
											// If a level was played locally, the reply is kept in
											// _jsonLoginDic and DataRemindPanel is shown. The
											// method returns with isConnecting still true, and
											// ToUseFBData or ToSetUuidDataToFB continue the flow.
											if(tempHasPlayedLevel == "1")
											{
												_jsonLoginDic = tempUserDic;
												NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
												PanelController.DisplayPanel (UIPanelEnum.DataRemindPanel);
												return;
											}
											string tempHasLocalData = string.Empty;
											if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasLocalData"))
											{
												tempHasLocalData = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(),"HasLocalData");
											}
											// Without played levels but with HasLocalData "1", the
											// suffixed profile is reset if it exists and the
											// suffixed server account is deleted. HasLocalData is
											// then saved as "0" so this runs only once.
											if(tempHasLocalData == "1")
											{
												if(EasySaveManager.IsInfoExist(Uuid,FileEnum.PlayerInfo.ToString(),"CurPlayID"))
												{
													InitPlayerInfo(Uuid);
												}
												if(Uuid == _deviceIdentifier+_idConst)
												{
													SentDeleteUserRequest(Uuid);
												}
												EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"HasLocalData");
											}
										}
									}
								}
							}
						}
						// rmads "1" turns advEnabled off and any other value turns it on. A
						// missing key leaves it as it is.
						if(tempDic.ContainsKey("rmads") && tempDic["rmads"] != null)
						{
							advEnabled = tempDic["rmads"].ToString () == "1" ? false : true;
						}
						// Merges server data into local storage. The merge also sends
						// OnUserLogined and clears isConnecting.
						AnalyzaLoginJson(tempUserDic);
					}
					else
					{
						// A reply without a data section is handled like a network failure.
						connectServerSuc = false;
						if(LoginTypeEnum == LoginTypeEnum.None)
						{
							// Anonymous fallback: the local profile is chosen as if offline, and
							// the UI is still told that the user logged in.
							BaseJudgeOfInitInfo();
							FirstInstallJudge ();
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
							isConnecting = false;
						}
						else if(LoginTypeEnum == LoginTypeEnum.Facebook)
						{
							// LoginTypeEnum.Facebook fallback: the loading effect is switched off
							// and the data combination is cancelled, and the method returns
							// without logging in.
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
						}
						return;
					}
				}
				else
				{
					connectServerSuc = false;
					if(LoginTypeEnum == LoginTypeEnum.None)
					{
						BaseJudgeOfInitInfo();
						FirstInstallJudge ();
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
						isConnecting = false;
					}
					else if(LoginTypeEnum == LoginTypeEnum.Facebook)
					{
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
					}
					return;
				}
			} 
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(LoginTypeEnum == LoginTypeEnum.None)
				{
					BaseJudgeOfInitInfo();
					FirstInstallJudge ();
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
					isConnecting = false;
				}
				else if(LoginTypeEnum == LoginTypeEnum.Facebook)
				{
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
				}
				return;
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnRequestLoginFinished:  "+request.State);
			}
			connectServerSuc = false;
			if(LoginTypeEnum == LoginTypeEnum.None)
			{
				BaseJudgeOfInitInfo();
				FirstInstallJudge ();
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
				isConnecting = false;
			}
			else if(LoginTypeEnum == LoginTypeEnum.Facebook)
			{
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
			}
			return;
		}
	}
	
	/// <summary>
	/// Asks the server to move the suffixed anonymous account (device id plus _idConst, empty
	/// openid) to the current identity. new_uuid comes from GetUUidFunction and new_openid from
	/// OpenID.
	/// </summary>
	void ReplaceUserRequest ()
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		Dictionary<string,string>tempDic = new Dictionary<string, string>();
		tempDic.Add("pid",PID);
		tempDic.Add("area",Area);
		tempDic.Add("uuid",_deviceIdentifier+_idConst);
		tempDic.Add("openid",string.Empty);
		
		tempDic.Add("new_uuid",GetUUidFunction());
		tempDic.Add("new_openid",OpenID);
		if(debugEnable)
		{
			Debug.Log("Replace: "+GetUUidFunction()+" "+OpenID);
		}
		string urlStr = ConvertDataToUrl (tempDic,_replaceUrl);
		if(debugEnable)
		{
			Debug.LogError("Replace: "+urlStr);
		}
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnReplaceUserFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// On success, copies the anonymous local data into the Account profile and then logs in again.
	/// Failures cancel the data combination and switch the loading effect off.
	/// </summary>
	void OnReplaceUserFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{	
			if (response != null) 
			{
				if(debugEnable)
				{
					Debug.Log ("OnSwitchUserFinished:  " + response.DataAsText);
				}				
				// Order matters. The Account profile is reset and made current first, then the
				// Local*ToFBUser steps copy Uuid-keyed values into it, and only afterwards is the
				// Uuid profile reset. Resetting the Uuid profile earlier would copy default values
				// instead of the player's.
				InitPlayerInfo(Account);
				ConfigContext.Instance.SetPlayerInfo(Account);
				LocalCoinsToFBUser();
				LocalToolsToFBUser();
				LocalEnergySizeToFBUser();
				LocalAreaLockToFBUser();
				LocalLevelInfoToFB();
				InitPlayerInfo(Uuid);
				if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasPlayedLevel"))
				{
					EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"HasPlayedLevel");
				}
				if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasLocalData"))
				{
					EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"HasLocalData");
				}
				// isConnecting is cleared just before the relogin because SentLoginRequest drops
				// calls while it is set.
				isConnecting = false;
				Dictionary<string,string>tempDic = new Dictionary<string, string>();
				// The relogin sends SelfInfo's id and nickname as openid and nickname.
				tempDic.Add("openid",SelfInfo.id);
				tempDic.Add("nickname",SelfInfo.nickName);
				SentLoginRequest(tempDic);
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
			}
		}
		else
		{
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnCancelDataCombin,true);
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnSetLoadingEffect,false);
		}
	}
	
	/// <summary>
	/// Used when the player keeps the local anonymous data: it starts the server-side replace, and
	/// the rest follows in OnReplaceUserFinished.
	/// </summary>
	public void ToSetUuidDataToFB()
	{
		if(debugEnable)
		{
			Debug.Log("ToSetUuidDataToFB");
		}
		ReplaceUserRequest ();
	}
	
	/// <summary>
	/// Used when the player picks the server data. It applies the reply parked in _jsonLoginDic,
	/// resets and deletes the suffixed anonymous account, and clears the HasPlayedLevel and
	/// HasLocalData flags. It needs the login flow to have parked a reply with a data key first;
	/// the initial empty dictionary would make the lookup throw KeyNotFoundException.
	/// </summary>
	public void ToUseFBData()
	{
		if(debugEnable)
		{
			Debug.Log("ToUseFBData");
		}
		Dictionary<string,object> tempDat = _jsonLoginDic["data"] as Dictionary<string,object>;
		if(tempDat.ContainsKey("rmads") && tempDat["rmads"] != null)
		{
			advEnabled = tempDat["rmads"].ToString () == "1" ? false : true;
		}
		AnalyzaLoginJson(_jsonLoginDic);
		InitPlayerInfo(Uuid);
		if(Uuid == _deviceIdentifier+_idConst)
		{
			SentDeleteUserRequest(Uuid);
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasPlayedLevel"))
		{
			EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"HasPlayedLevel");
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"HasLocalData"))
		{
			EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"HasLocalData");
		}
	}
	
	/// <summary>
	/// Merges a login reply into the Account profile. With a local CurPlayID, coins, energy size
	/// and area keys are compared; without one, a new profile is created and filled from the server
	/// values. Tools, energy, area locks and levels are then applied in both cases, and the UI gets
	/// OnUserLogined.
	/// </summary>
	private void AnalyzaLoginJson(Dictionary<string,object> _jsonDic)
	{
		if(debugEnable)
		{
			Debug.Log("----AnalyzaLoginJson-----");
		}
		Dictionary<string,object> tempUserDic = _jsonDic["data"] as Dictionary<string,object>;
		UserData tempUserdata = PlayerInfoFromServer(tempUserDic);
		List<PlayerLevelData> tempListData = PlayerLevelDataFromServer(tempUserDic);
		if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"CurPlayID"))
		{
			BaseJudgeOfInitInfo();
			FirstInstallJudge ();
			CompareCoin(tempUserdata.money);
			CompareEnergySize(tempUserdata.energySize);
			CompareAreaKey(tempUserdata.areakey);
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("----first-install----");
			}
			ConfigContext.Instance.CreateNewPlayerInfo(Account);
			EasySaveManager.SaveInt(tempUserdata.money,Account,FileEnum.PlayerInfo.ToString(),"Coin");
			EasySaveManager.SaveInt(tempUserdata.energySize,Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
			EasySaveManager.SaveInt(tempUserdata.energy_time,Account,FileEnum.PlayerInfo.ToString(),"LastTime");
			EasySaveManager.SaveInt(tempUserdata.areakey,Account,FileEnum.PlayerInfo.ToString(),"AreaKeyCount");
		}
		// Server tools overwrite the local Item string only when not empty, whereas energy is
		// always overwritten.
		if(!string.IsNullOrEmpty(tempUserdata.tools))
		{
			EasySaveManager.SaveString(tempUserdata.tools,Account,FileEnum.PlayerInfo.ToString(),"Item");
		}
		EasySaveManager.SaveInt(tempUserdata.energy,Account,FileEnum.PlayerInfo.ToString(),"Energy");
		if(!string.IsNullOrEmpty(tempUserdata.area_lock))
		{
			CompareAreaLock(tempUserdata.area_lock);
		}
		
		// Level merge runs last and ends in SetLevelIdOfGame, which decides the current, passed
		// and new level IDs.
		CompareLevelInfo(tempListData);
		NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUserLogined);
		isConnecting = false;
	}

	/// <summary>
	/// Resets the Account profile to defaults when deleteLocalData is set. It also resets once when
	/// NewPassWord reads "1", saving "0" afterwards so the reset does not repeat.
	/// </summary>
	void BaseJudgeOfInitInfo()
	{
		if(TileGameManager.Instance.deleteLocalData)
		{
			InitPlayerInfo(Account);
			ConfigContext.Instance.SetPlayerInfo(Account);
		}		
		if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"NewPassWord"))
		{
			string tempNewPass = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(),"NewPassWord");
			if(tempNewPass == "1")
			{
				InitPlayerInfo(Account);
				ConfigContext.Instance.SetPlayerInfo(Account);
				EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"NewPassWord");
			}
		}
	}

	/// <summary>
	/// Picks the Account profile to use. An existing profile is reset on a first install
	/// (NotFirstInstall 0) or reused when NotFirstInstall is 1; any other value leaves it
	/// unselected here. A missing profile is created.
	/// </summary>
	void FirstInstallJudge ()
	{
		if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"CurPlayID"))
		{
			if(PlayerPrefs.GetInt("NotFirstInstall") == 0)
			{
				InitPlayerInfo(Account);
				ConfigContext.Instance.SetPlayerInfo(Account);
			}
			else if(PlayerPrefs.GetInt("NotFirstInstall") == 1)
			{
				ConfigContext.Instance.SetPlayerInfo(Account);
			}
		}
		else
		{
			ConfigContext.Instance.CreateNewPlayerInfo(Account);
		}
	}
	
	/// <summary>
	/// Calls the login endpoint again only to refresh the reward section. Unlike SentLoginRequest
	/// it ignores isConnecting, and only the daily fields of the reply are used.
	/// </summary>
	public void SentGetDailyInfoRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		string urlStr = ConvertDataToUrl (_dic,_loginUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnRequestGetDailyInfoFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Applies the refreshed reward table. For the entry whose day equals Today_n, a login of 0
	/// resets every daily-gift flag, hides DailyLandingPanel and signals a new day, while any other
	/// value marks a gift to collect. With no reward section, gettedGiftConfig stays false and
	/// nothing changes.
	/// </summary>
	void OnRequestGetDailyInfoFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{	
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnRequestGetDailyInfoFinished:  " + response.DataAsText);
				}
				Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
				if(tempUserDic != null)
				{
					if(tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
					{
						Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
						gettedGiftConfig = false;
						GetDailyGiftInfo(tempDic);
					}
				}
				if(gettedGiftConfig)
				{
					if(GiftInfoList.Count > 0)
					{
						foreach(GiftInfoData tempData in GiftInfoList)
						{
							if(tempData.day == Today_n)
							{
								if(tempData.login == 0)
								{
									if(PanelController.HasPanelOpened(UIPanelEnum.DailyLandingPanel))
									{
										PanelController.HidePanel (UIPanelEnum.DailyLandingPanel);
									}
									Instance.isRecivingGift = false;
									TileGameManager.Instance.hasDailyGiftToGet = false;
									TileGameManager.Instance.hasGettedGift = false;
									TileGameManager.Instance.openedDailyPanel = false;
									NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDailyOpenByAnotherDay);
								}
								else
								{
									TileGameManager.Instance.hasDailyGiftToGet = true;
								}
							}
						}
					}
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log ("OnRequestGetDailyInfoFinished:  " + request.State);
			}
			connectServerSuc = false;
		}
	}
	
	/// <summary>
	/// Uploads one level result. After sending, the dictionary, which now also holds the t that
	/// ConvertDataToUrl added, is serialized with ConvertDicToStringNoT and appended to the
	/// LevelInfoRequest list for a later resend.
	/// </summary>
	public void SentLevelInfoRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_levelUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLevelInfoFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		List<string> tempDicList = new List<string>();
		if(EasySaveManager.IsCommonInfoExist(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString()))
		{
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
		}
		tempDicList.Add(tempDicStr);
		EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
	}
	
	/// <summary>
	/// Each successful reply removes the last stored entry, so the list shrinks by one per success
	/// whichever call the reply answers.
	/// </summary>
	void OnLevelInfoFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{	
			if (response != null) 
			{
				List<string> tempDicList = new List<string>();
				if(EasySaveManager.IsCommonInfoExist(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString()))
				{
					tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
				}
				// The Count check means a reply arriving after a replay emptied the list changes
				// nothing.
				if(tempDicList.Count > 0)
				{
					tempDicList.RemoveAt(tempDicList.Count-1);
					EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
				}
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnLevelInfoFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnLevelInfoFinished:  " +request.State);
			}
			connectServerSuc = false;
		}
	}
	
	/// <summary>
	/// Resends a stored parameter set as it is, without adding pid, area or uuid again;
	/// ConvertDataToUrl still adds t and signs the request.
	/// </summary>
	void SentLastLevelInfoRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_levelUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastLevelInfoFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	/// <summary>
	/// Any non-null response empties the whole LevelInfoRequest list. The request state is not
	/// checked here.
	/// </summary>
	void OnLastLevelInfoFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			List<string> tempDicList = new List<string>();
			EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastLevelInfoFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports a purchase made with in-game currency, using the same store-after-send pattern as
	/// SentLevelInfoRequest under ConsumptionRequest and the buy endpoint.
	/// </summary>
	public void SentConsumptionRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_buyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnConsumptionFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		List<string> tempDicList = new List<string>();
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString()))
		{
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
		}
		tempDicList.Add(tempDicStr);
		EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
	}
	
	/// <summary>
	/// Removes the newest stored consumption entry on success and triggers a replay if the server
	/// had been marked unreachable.
	/// </summary>
	void OnConsumptionFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				List<string> tempDicList = new List<string>();
				if(EasySaveManager.IsCommonInfoExist(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString()))
				{
					tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
				}	
				if(tempDicList.Count > 0)
				{
					tempDicList.RemoveAt(tempDicList.Count-1);
					EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
				}
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnConsumptionFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnConsumptionFinished:  "+request.State);
			}
			connectServerSuc=false;
		}
	}
	
	void SentLastConsumptionRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_buyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastConsumptionFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	/// <summary>
	/// Any non-null reply to a replayed consumption empties the whole ConsumptionRequest list.
	/// </summary>
	void OnLastConsumptionFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			List<string> tempDicList = new List<string>();
			EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastConsumptionFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports a payment and credits coins from the reply. Unlike the other stored requests, the
	/// parameters are stored before sending. id selects the local purchase entry whose addcoins is
	/// used when the reply has no coin value.
	/// </summary>
	public void SentRechargeRequest(Dictionary<string,string> _dic,string id)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);

		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		List<string> tempDicList = new List<string>();
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString()))
		{
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
		}
		tempDicList.Add(tempDicStr);
		EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());

		string urlStr = ConvertDataToUrl (_dic,_payUrl);
		if(debugEnable)
		{
			Debug.Log(urlStr);
		}
		// The callback is a closure so that it can use id for the fallback coin amount.
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,
		                (HTTPRequest req, HTTPResponse resp) =>
		                {
			if (req.State == HTTPRequestStates.Finished && req.State != HTTPRequestStates.Error && 
			    req.State != HTTPRequestStates.Aborted && req.State != HTTPRequestStates.ConnectionTimedOut &&
			    req.State != HTTPRequestStates.TimedOut) 
			{
				if (resp != null) 
				{
					List<string> tempDicList1 = new List<string>();
					if(EasySaveManager.IsCommonInfoExist(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString()))
					{
						tempDicList1 = EasySaveManager.LoadCommonStringList(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
					}
					if(tempDicList1.Count > 0)
					{
						tempDicList1.RemoveAt(tempDicList1.Count-1);
						EasySaveManager.SaveCommonStringList(tempDicList1,FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
					}
					// Coins credited are the reply's data.coin when present, otherwise the
					// product's addcoins. Example: data {coin: 120} credits 120 whatever the
					// product entry says.
					Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (resp.DataAsText);
					if(tempUserDic != null && tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
					{
						Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
						if(tempDic != null && tempDic.ContainsKey("coin"))
						{
							int tempAdd = int.Parse(tempDic["coin"].ToString());
							GameManager.Instance().ItemSystem.AddCoin( tempAdd);
							ShowBuySuccess(tempAdd);
						}
						else
						{
							int temp = GameManager.Instance().ItemSystem.GetPurchasePropertyById(id).addcoins;
							GameManager.Instance().ItemSystem.AddCoin(temp);
							ShowBuySuccess(temp);
						}
					}
					else
					{
						int temp = GameManager.Instance().ItemSystem.GetPurchasePropertyById(id).addcoins;
						GameManager.Instance().ItemSystem.AddCoin(temp);
						ShowBuySuccess(temp);
					}
					if(!connectServerSuc)
					{
						UploadLastRequest();
					}
					connectServerSuc = true;
					if(debugEnable)
					{
						Debug.Log ("OnRechargeFinished:  " + resp.DataAsText);
					}
				}
				else if (req.Exception != null) 
				{ 
					connectServerSuc = false;
					if(debugEnable)
					{
						Debug.LogError (String.Format("{0}: {1}", req.Exception.Message, req.Exception.StackTrace));
					}
				}
			}
			else
			{
				// A state other than Finished still credits the product's addcoins locally, and
				// the stored entry stays for a later resend.
				connectServerSuc = false;
				int temp = GameManager.Instance().ItemSystem.GetPurchasePropertyById(id).addcoins;
				GameManager.Instance().ItemSystem.AddCoin(temp);
				ShowBuySuccess(temp);
				if(debugEnable)
				{
					Debug.Log(id+" OnRechargeFinished:  "+req.State);
				}
			}
		})
		{Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Shows BuySuccessPanel with the credited amount. In the UITest scene, a closed shop delays
	/// 0.1 s and a closing shop 0.5 s, and both first send OnOpenLeavePanel and set MapPanel as the
	/// parent. An open shop, or any other scene, shows the panel at once.
	/// </summary>
	private void ShowBuySuccess(int _add)
	{
		if(Application.loadedLevelName.Equals("UITest"))
		{
			if(!PanelController.HasPanelOpened(UIPanelEnum.ShopPanel))
			{
				ScheduledTaskManager.main.WaitFor(0.1f)
					.Then(()=>{
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnOpenLeavePanel);
					WindowInfo tempInfo = new WindowInfo();
					tempInfo.parentPanel = UIPanelEnum.MapPanel;
					tempInfo.shopTypeEnum = ShopTypeEnum.Coin;
					tempInfo.addCoin = _add;
					PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel,tempInfo);		
				});
			}
			else
			{
				if(TileGameManager.Instance.inClosingShop)
				{
					ScheduledTaskManager.main.WaitFor(0.5f)
						.Then(()=>{
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnOpenLeavePanel);
						WindowInfo tempInfo = new WindowInfo();
						tempInfo.parentPanel = UIPanelEnum.MapPanel;
						tempInfo.shopTypeEnum = ShopTypeEnum.Coin;
						tempInfo.addCoin = _add;
						PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel,tempInfo);		
					});
				}
				else
				{
					WindowInfo tempInfo = new WindowInfo();
					tempInfo.shopTypeEnum = ShopTypeEnum.Coin;
					tempInfo.addCoin = _add;
					PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel,tempInfo);
				}
			}
		}
		else
		{
			WindowInfo tempInfo = new WindowInfo();
			tempInfo.shopTypeEnum = ShopTypeEnum.Coin;
			tempInfo.addCoin = _add;
			PanelController.DisplayPanel(UIPanelEnum.BuySuccessPanel,tempInfo);
		}
	}
	
	/// <summary>
	/// A replayed recharge only clears the stored list when a reply arrives; no coins are credited
	/// on this path.
	/// </summary>
	void SentLastRechargeRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_payUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,
		                (HTTPRequest req, HTTPResponse resp) =>
		                {
			if (resp != null) 
			{
				List<string> tempDicList = new List<string>();
				EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
				if(debugEnable)
				{
					Debug.Log ("OnLastRechargeFinished:  " + resp.DataAsText);
				}
			}
			else if (req.Exception != null) 
			{ 
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}",req.Exception.Message, req.Exception.StackTrace));
				}
				
			}
		})
		{Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Reports coins gained. It uses the same store-after-send pattern as SentLevelInfoRequest
	/// under AddCoinsRequest.
	/// </summary>
	public void SentAddCoinsRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_addcoinsUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnAddCoinsFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		List<string> tempDicList = new List<string>();
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString()))
		{
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
		}
		tempDicList.Add(tempDicStr);
		EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
	}
	
	/// <summary>
	/// Removes the newest stored add-coins entry on success and triggers a replay if the server had
	/// been marked unreachable.
	/// </summary>
	void OnAddCoinsFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				List<string> tempDicList = new List<string>();
				if(EasySaveManager.IsCommonInfoExist(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString()))
				{
					tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
				}
				if(tempDicList.Count > 0)
				{
					tempDicList.RemoveAt(tempDicList.Count-1);
					EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
				}
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnAddCoinsFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{ 
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnAddCoinsFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastAddCoinsRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_addcoinsUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastAddCoinsFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	/// <summary>
	/// Any non-null reply to a replayed add-coins call empties the whole AddCoinsRequest list.
	/// </summary>
	void OnLastAddCoinsFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			List<string> tempDicList = new List<string>();
			EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastAddCoinsFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Requests the leaderboard for a level. It is not stored for resend, and the reply is parsed
	/// in AnalyzaLevelLeaderboardJson.
	/// </summary>
	public void SentLevelLeaderboardRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_levelLeaderUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLevelLeaderboardFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Network failure sends OnLeaderboardFailed. A successful reply is passed on as text, and the
	/// parser decides between success and failure.
	/// </summary>
	void OnLevelLeaderboardFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				if(debugEnable)
				{
					Debug.Log ("OnLevelLeaderboardFinished:  " + response.DataAsText);
				}
				AnalyzaLevelLeaderboardJson(response.DataAsText);
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLeaderboardFailed);
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnLevelLeaderboardFinished:  "+request.State);
			}
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLeaderboardFailed);
		}
	}
	
	/// <summary>
	/// Builds the leaderboard from data.list and appends the player's own row from data.self when
	/// its rank is above 3. Example: a self rank of 7 gives the list rows followed by the rank-7
	/// row, and a rank of 2 adds nothing. data.list must be an array and data.self must hold a
	/// rank, or the parsing throws.
	/// </summary>
	private void AnalyzaLevelLeaderboardJson(string _json)
	{
		if(_json == string.Empty)
		{
			if(debugEnable)
			{
				Debug.LogError("HTTPResponse json is null");
			}
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLeaderboardFailed);
			return;
		}
		Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (_json);
		if(tempUserDic != null && tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
		{
			connectServerSuc = true;
			Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
			// Without a list key no message is sent, neither OnLevelLeaderboardShow nor
			// OnLeaderboardFailed.
			if(tempDic != null && tempDic.ContainsKey("list"))
			{
				object[] tempList = tempDic["list"] as object[];
				List<LeaderboardData> leaderData = new List<LeaderboardData>();
				for(int i=0;i<tempList.Length;i++)
				{
					Dictionary<string,object> tempDatadic = tempList[i] as Dictionary<string,object>;
					LeaderboardData tempLeainfo = new LeaderboardData();
					if(tempDatadic.ContainsKey("openid") && tempDatadic["openid"] != null)
					{
						tempLeainfo.openid = tempDatadic["openid"].ToString();
					}
					if(tempDatadic.ContainsKey("nickname") && tempDatadic["nickname"] != null)
					{
						tempLeainfo.nickname = tempDatadic["nickname"].ToString();
					}
					if(tempDatadic.ContainsKey("score") && tempDatadic["score"] != null)
					{
						tempLeainfo.score = int.Parse(tempDatadic["score"].ToString());
					}
					if(tempDatadic.ContainsKey("rank") && tempDatadic["rank"] != null)
					{
						tempLeainfo.rank = int.Parse(tempDatadic["rank"].ToString());
					}
					leaderData.Add (tempLeainfo);
				}
				Dictionary<string,object> tempDataSetdic = tempDic["self"] as Dictionary<string,object>;
				if(tempDataSetdic != null)
				{
					if(int.Parse(tempDataSetdic["rank"].ToString()) > 3)
					{
						LeaderboardData tempLeainfo = new LeaderboardData();
						if(tempDataSetdic.ContainsKey("openid") && tempDataSetdic["openid"] != null)
						{
							tempLeainfo.openid = tempDataSetdic["openid"].ToString();
						}
						if(tempDataSetdic.ContainsKey("nickname") && tempDataSetdic["nickname"] != null)
						{
							tempLeainfo.nickname = tempDataSetdic["nickname"].ToString();
						}
						if(tempDataSetdic.ContainsKey("score") && tempDataSetdic["score"] != null)
						{
							tempLeainfo.score = int.Parse(tempDataSetdic["score"].ToString());
						}
						if(tempDataSetdic.ContainsKey("rank") && tempDataSetdic["rank"] != null)
						{
							tempLeainfo.rank = int.Parse(tempDataSetdic["rank"].ToString());
						}
						leaderData.Add (tempLeainfo);
					}
				}
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelLeaderboardShow,leaderData);
			}
		}
		else
		{
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLeaderboardFailed);
		}
	}
	
	/// <summary>
	/// Claims the daily reward. isRecivingGift blocks a second claim while one is pending and after
	/// a success.
	/// </summary>
	public void SentDayRewardRequest()
	{
		if(!TileGameManager.Instance.isConnectServer || isRecivingGift)
		{
			return;
		}
		isRecivingGift = true;
		Dictionary<string,string> tempDic = new Dictionary<string, string>();
		tempDic.Add("pid",PID);
		tempDic.Add("area",Area);
		tempDic.Add("uuid",GetUUidFunction());
		tempDic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (tempDic,_dayrewardUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnDayRewardFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	void OnDayRewardFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
				if(tempUserDic != null)
				{
					if(tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
					{
						// Items are granted only when neither hasDailyGiftToGet nor hasGettedGift
						// is set, and both are set afterwards, so a repeated reply grants nothing.
						// Each data key is an item ID and its value a count: {"3": 2} adds two of
						// item 3 without reporting back to the server.
						if(!TileGameManager.Instance.hasDailyGiftToGet && !TileGameManager.Instance.hasGettedGift)
						{
							TileGameManager.Instance.hasDailyGiftToGet = true;
							TileGameManager.Instance.hasGettedGift = true;
							Dictionary<string,object> tempDic = tempUserDic["data"] as Dictionary<string,object>;
							foreach(KeyValuePair<string, object> variable in tempDic)
							{
								ItemType tempType = GameManager.Instance().ItemSystem.GetItemTypeByID(int.Parse(variable.Key));
								GameManager.Instance().ItemSystem.AddItemNotSentServer(tempType,int.Parse(variable.Value.ToString()));
							}
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDailyGiftReceiveSuc);
						}
					}
				}
				if(debugEnable)
				{
					Debug.Log ("OnDayRewardFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				isRecivingGift = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDayRewardFailed);
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnDayRewardFinished:  "+request.State);
			}
			connectServerSuc =false;
			isRecivingGift = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnDayRewardFailed);
		}
	}
	
	/// <summary>
	/// Reports that a level package was claimed. The items themselves are granted locally by
	/// GetLevelGift once the reply succeeds.
	/// </summary>
	public void SentLevelpackageRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_levelpackageUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLevelpackageFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	void OnLevelpackageFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				GetLevelGift();
				if(debugEnable)
				{
					Debug.Log ("OnLevelpackageFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelPackageFailed,true);
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnLevelpackageFinished:  "+request.State);
			}
			connectServerSuc = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelPackageFailed,true);
		}
	}
	
	/// <summary>
	/// Grants the package for TileGameManager.curGiftLevelId. The ID is parsed to an int and back,
	/// so "012" is looked up as "12" in giftDic. A value such as "3_2;5_1" grants two of item 3 and
	/// one of item 5, and a single "3_2" skips the ';' split.
	/// </summary>
	private void GetLevelGift()
	{
		bool canParse = false;
		int tempInt = 0;
		canParse = int.TryParse(TileGameManager.Instance.curGiftLevelId,out tempInt);
		if(canParse)
		{
			
			string giftIdStr = tempInt.ToString();
			levelGiftData.levelpackageIds.Add(giftIdStr);
			
			// levelgiftList is cleared so it lists only this package's items, which the loop below
			// grants and the UI messages refer to.
			TileGameManager.Instance.levelgiftList.Clear();
			foreach(KeyValuePair<string, object> variable in levelGiftData.giftDic)
			{
				if(giftIdStr == variable.Key)
				{
					string tempStr = variable.Value.ToString();
					if(tempStr.Contains(";"))
					{
						string[] tempArray = tempStr.Split(new char[]{';'});
						foreach(string cellStr in tempArray)
						{
							string[] gitfstrarray = cellStr.Split(new char[]{'_'});
							ItemProperty temProp = new ItemProperty();
							temProp.type = GameManager.Instance().ItemSystem.GetItemTypeByID(int.Parse(gitfstrarray[0]));
							temProp.conbinQuantity = int.Parse(gitfstrarray[1]);
							temProp.texture = GameManager.Instance().ItemSystem.GetItemPropertyByType(temProp.type).texture;
							TileGameManager.Instance.levelgiftList.Add(temProp);
						}
					}
					else
					{
						string[] gitfstrarray = tempStr.Split(new char[]{'_'});
						ItemProperty temProp = new ItemProperty();
						temProp.type = GameManager.Instance().ItemSystem.GetItemTypeByID(int.Parse(gitfstrarray[0]));
						temProp.conbinQuantity = int.Parse(gitfstrarray[1]);
						temProp.texture = GameManager.Instance().ItemSystem.GetItemPropertyByType(temProp.type).texture;
						TileGameManager.Instance.levelgiftList.Add(temProp);
					}
				}
			}
			// The message depends on where the claim came from: the map when sentToMap is set,
			// otherwise the level panel, and only if that panel is open.
			if(TileGameManager.Instance.sentToMap)
			{
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelPackageToMap);
			}
			else
			{
				if(PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel))
				{
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelPackageToLevel);
				}
			}
			// Items are added without a server report because the levelpackage request already
			// recorded the claim.
			foreach(ItemProperty var in TileGameManager.Instance.levelgiftList)
			{
				GameManager.Instance().ItemSystem.AddItemNotSentServer(var.type,var.conbinQuantity);
				NotifyUtil.SendNotifyToUI (UIMessageEnum.OnRefreshDestroyerItem,var.type);
			}
			
			// Finds the last index of the claimed ID in giftLevelIds and removes that entry.
			int tempIndex = 0;
			for(int i=0;i<TileGameManager.Instance.giftLevelIds.Count;i++)
			{
				if(TileGameManager.Instance.giftLevelIds[i] == TileGameManager.Instance.curGiftLevelId)
				{
					tempIndex = i;
				}
			}
			TileGameManager.Instance.giftLevelIds.RemoveAt(tempIndex);
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnClosedGiftPic);
		}
		else
		{
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLevelPackageFailed,false);
		}
	}
	
	/// <summary>
	/// Unlike the list-based stores, area lock keeps a single string, so a newer call replaces an
	/// older one that has not been sent.
	/// </summary>
	public void SentAreaLockRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_areaLockUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnAreaLockFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString());
	}
	
	/// <summary>
	/// Success stores an empty string, which UploadLastRequest treats as nothing to send.
	/// </summary>
	void OnAreaLockFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnAreaLockFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnAreaLockFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastAreaLockRRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_areaLockUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastAreaLockFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	/// <summary>
	/// Any non-null reply to the replayed call empties the area-lock slot.
	/// </summary>
	void OnLastAreaLockFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastAreaLockFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports the area key count. It uses the same single-slot store as SentAreaLockRequest under
	/// AreaKeyRequest.
	/// </summary>
	public void SentAreaKeyRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_areaKeyUrl);
		if(debugEnable)
		{
			Debug.Log ("SentAreaKeyRequest url:  " + urlStr);
		}
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnAreaKeyFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString());
	}
	
	/// <summary>
	/// Success empties the area-key slot and triggers a replay if the server had been marked
	/// unreachable.
	/// </summary>
	void OnAreaKeyFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnAreaKeyFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnAreaKeyFinished:  "+request.State);
			}
			connectServerSuc=false;
		}
	}
	
	void SentLastAreaKeyRRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_areaKeyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastAreaKeyFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	void OnLastAreaKeyFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastAreaKeyFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports energy through the energy endpoint and keeps the parameters in the single
	/// EnergyRequest slot until a reply arrives.
	/// </summary>
	public void SentEnergyRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_energyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnEnergyFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString());
	}
	
	void OnEnergyFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnEnergyFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnEnergyFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastEnergyRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_energyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastEnergyFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnLastEnergyFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastEnergyFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Uses the same endpoint as SentEnergyRequest but its own EnergyTimeRequest slot, so the two
	/// can wait for resend independently.
	/// </summary>
	public void SentEnergyTimeRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_energyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnEnergyTimeFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString());
	}
	
	void OnEnergyTimeFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnEnergyTimeFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnEnergyTimeFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastEnergyTimeRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_energyUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastEnergyTimeFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnLastEnergyTimeFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastEnergyTimeFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports the energy size. CompareEnergySize also calls it when the local size is larger than
	/// the server's.
	/// </summary>
	public void SentEnergySizeRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_energysizeUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnEnergySizeFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString());
	}
	
	void OnEnergySizeFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnEnergyFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnEnergySizeFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastEnergySizeRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_energysizeUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastEnergySizeFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnLastEnergySizeFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastEnergySizeFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports the tool inventory through the single ToolsRequest slot, cleared on the first
	/// successful reply.
	/// </summary>
	public void SentToolsRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_toolsUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnToolsFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString());
	}
	
	void OnToolsFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnToolsFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnToolsFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastToolsRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_toolsUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastToolsFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnLastToolsFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastToolsFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Requests friends' level progress. It is not stored for resend, so a failure only marks the
	/// server unreachable.
	/// </summary>
	public void SentFriendProgressRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl(_dic,_friendProgressUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnFriendProgressFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnFriendProgressFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				if(debugEnable)
				{
					Debug.Log ("OnFriendProgressFinished:  " + response.DataAsText);
				}
				Dictionary<string,object> tempUserDic = Json.JsonReader.Deserialize<Dictionary<string,object>> (response.DataAsText);
				if(tempUserDic != null && tempUserDic.ContainsKey("data") && tempUserDic["data"] != null)
				{
					connectServerSuc = true;
					List<FriendsPosInfo> tempPosInfoList = new List<FriendsPosInfo>();
					// data must be an array. Entries lacking openid, star or level are skipped, as
					// is the player's own openid. lastLevel is the reported level plus one: level
					// "12" yields "13".
					object[] tempList = tempUserDic["data"] as object[];
					for(int i=0;i<tempList.Length;i++)
					{
						Dictionary<string,object> tempDatadic = tempList[i] as Dictionary<string,object>;
						if(tempDatadic.ContainsKey("openid") && tempDatadic["openid"] != null 
						   && tempDatadic.ContainsKey("star") && tempDatadic["star"] != null
						   && tempDatadic.ContainsKey("level") && tempDatadic["level"] != null)
						{
							string tempId = tempDatadic["openid"].ToString();
							if(tempId != Instance.OpenID)
							{
								FriendsPosInfo tempFrPosInfo = new FriendsPosInfo();
								tempFrPosInfo.friendId = tempId;
								tempFrPosInfo.lastLevel = (int.Parse(tempDatadic["level"].ToString())+1).ToString();
								tempFrPosInfo.starCount = tempDatadic["star"].ToString();
								tempPosInfoList.Add (tempFrPosInfo);
							}
						}
					}
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGetFriendsProgress,tempPosInfoList);
				}
				else
				{
					connectServerSuc = false;
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log ("OnFriendProgressFinished:  " + request.State);
			}
			connectServerSuc = false;
		}
	}
	
	/// <summary>
	/// Reports ad removal. It is not stored for resend.
	/// </summary>
	public void SentDeleteAdvRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl(_dic,_rmadsUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnDeleteAdvFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
	}
	
	void OnDeleteAdvFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnDeleteAdvFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log ("OnDeleteAdvFinished:  " + request.State);
			}
			connectServerSuc = false;
		}
	}
	
	/// <summary>
	/// Asks the server to delete the account for _uuid with an empty openid. The parameters are
	/// stored only when the DeleteUserRequest list is empty, so this method keeps at most one
	/// waiting entry.
	/// </summary>
	public void SentDeleteUserRequest(string _uuid)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		Dictionary<string,string> _dic = new Dictionary<string, string>();
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		if(debugEnable)
		{
			Debug.Log("SentDeleteUserRequest----"+_uuid);
		}
		_dic.Add("uuid",_uuid);
		_dic.Add("openid",string.Empty);
		string urlStr = ConvertDataToUrl(_dic,_deleteUserUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnDeleteUserFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		List<string> tempDicList = new List<string>();
		if(EasySaveManager.IsCommonInfoExist(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString()))
		{
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
		}
		if(tempDicList.Count == 0)
		{
			tempDicList.Add(tempDicStr);
			EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
		}
	}
	
	/// <summary>
	/// Success removes the stored delete-user entry and triggers a replay of other stores if the
	/// server had been marked unreachable.
	/// </summary>
	void OnDeleteUserFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				List<string> tempDicList = new List<string>();
				if(EasySaveManager.IsCommonInfoExist(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString()))
				{
					tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
				}
				if(tempDicList.Count > 0)
				{
					tempDicList.RemoveAt(tempDicList.Count-1);
					EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
				}
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnDeleteUserFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log ("OnDeleteUserFinished:  " + request.State);
			}
			connectServerSuc = false;
		}
	}
	
	/// <summary>
	/// Called from Awake through UploadLastDeleteUserRequest to resend a delete stored on an
	/// earlier launch.
	/// </summary>
	void SentLastDeleteUserRequest(Dictionary<string,string>_dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_deleteUserUrl);
		if(debugEnable)
		{
			Debug.Log("SentLastDeleteUserRequest----"+urlStr);
		}
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastDeleteUserFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	/// <summary>
	/// Any non-null reply empties the DeleteUserRequest list, so a stored delete is resent until
	/// some reply arrives.
	/// </summary>
	void OnLastDeleteUserFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			List<string> tempDicList = new List<string>();
			EasySaveManager.SaveCommonStringList(tempDicList,FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastDeleteUserFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Reports the first payment. It uses the single FirstPayRequest slot, emptied when a reply
	/// arrives.
	/// </summary>
	public void SentFirstPayRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		_dic.Add("pid",PID);
		_dic.Add("area",Area);
		_dic.Add("uuid",GetUUidFunction());
		_dic.Add("openid",OpenID);
		string urlStr = ConvertDataToUrl (_dic,_firstpayUrl);
		if(debugEnable)
		{
			Debug.Log ("SentFirstPayRequest url:  " + urlStr);
		}
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnFirstPayFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();
		string tempDicStr = ConvertTool.ConvertDicToStringNoT(_dic);
		EasySaveManager.SaveCommonString(tempDicStr,FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString());
	}
	
	void OnFirstPayFinished(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && request.State != HTTPRequestStates.Error && 
		    request.State != HTTPRequestStates.Aborted && request.State != HTTPRequestStates.ConnectionTimedOut &&
		    request.State != HTTPRequestStates.TimedOut) 
		{
			if (response != null) 
			{
				EasySaveManager.SaveCommonString(string.Empty,FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString());
				if(!connectServerSuc)
				{
					UploadLastRequest();
				}
				connectServerSuc = true;
				if(debugEnable)
				{
					Debug.Log ("OnFirstPayFinished:  " + response.DataAsText);
				}
			}
			else if (request.Exception != null) 
			{
				connectServerSuc = false;
				if(debugEnable)
				{
					Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
				}
			}
		}
		else
		{
			if(debugEnable)
			{
				Debug.Log("OnFirstPayFinished:  "+request.State);
			}
			connectServerSuc = false;
		}
	}
	
	void SentLastFirstPayRequest(Dictionary<string,string> _dic)
	{
		if(!TileGameManager.Instance.isConnectServer)
		{
			return;
		}
		string urlStr = ConvertDataToUrl (_dic,_firstpayUrl);
		new HTTPRequest(new Uri(urlStr),HTTPMethods.Get,false,OnLastFirstPayFinished){Timeout = TimeSpan.FromSeconds(waitTime)}.Send ();	
	}
	
	void OnLastFirstPayFinished(HTTPRequest request, HTTPResponse response)
	{		
		if (response != null) 
		{
			EasySaveManager.SaveCommonString(string.Empty,FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString());
			if(debugEnable)
			{
				Debug.Log ("OnLastFirstPayFinished:  " + response.DataAsText);
			}
		}
		else if (request.Exception != null) 
		{ 
			if(debugEnable)
			{
				Debug.LogError (String.Format("{0}: {1}", request.Exception.Message, request.Exception.StackTrace));
			}
		}
	}
	
	/// <summary>
	/// Copies the Uuid profile's coin count into the Account profile. A missing value leaves the
	/// Account value as InitPlayerInfo set it.
	/// </summary>
	private void LocalCoinsToFBUser()
	{
		if(EasySaveManager.IsInfoExist(Uuid,FileEnum.PlayerInfo.ToString(),"Coin"))
		{
			int coin = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"Coin");
			EasySaveManager.SaveInt(coin,Account,FileEnum.PlayerInfo.ToString(),"Coin");
		}
	}
	
	/// <summary>
	/// Copies the Uuid profile's Item string into the Account profile when present.
	/// </summary>
	private void LocalToolsToFBUser()
	{
		if(EasySaveManager.IsInfoExist(Uuid,FileEnum.PlayerInfo.ToString(),"Item"))
		{
			string tools = EasySaveManager.LoadString(Uuid,FileEnum.PlayerInfo.ToString(),"Item");
			EasySaveManager.SaveString(tools,Account,FileEnum.PlayerInfo.ToString(),"Item");
		}
	}
	
	/// <summary>
	/// Copies the Uuid profile's energy size into the Account profile when present.
	/// </summary>
	private void LocalEnergySizeToFBUser()
	{
		if(EasySaveManager.IsInfoExist(Uuid,FileEnum.PlayerInfo.ToString(),"EnergySize"))
		{
			int tempSize = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"EnergySize");
			EasySaveManager.SaveInt(tempSize,Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
		}
	}
	
	/// <summary>
	/// Walks areas 1 to 5, stored as AreaOne to AreaFive in the Uuid profile. Each area with value
	/// 1 is opened for the current player as "01" to "05", and areas are never closed here.
	/// </summary>
	private void LocalAreaLockToFBUser()
	{
		for(int i=0;i<5;i++)
		{
			int areaValue = 0;
			if((i+1) == 1)
			{
				areaValue = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"AreaOne");
			}
			else if((i+1) == 2)
			{
				areaValue = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"AreaTwo");
			}
			else if((i+1) == 3)
			{
				areaValue = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"AreaThree");
			}
			else if((i+1) == 4)
			{
				areaValue = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"AreaFour");
			}
			else if((i+1) == 5)
			{
				areaValue = EasySaveManager.LoadInt(Uuid,FileEnum.PlayerInfo.ToString(),"AreaFive");
			}
			if(areaValue == 1)
			{
				ConfigContext.Instance.OpenAreaByArea ("0"+(i+1),true);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds level records from the Uuid profile, one dictionary per ID in CommonInfo's
	/// LevelIDList. Every level with a positive high score is saved as passed, visible and
	/// unlocked, with stars recomputed from its stage thresholds. Each stored dictionary must
	/// contain id, locked, star, highScore, visiable and passed, or the indexer throws.
	/// </summary>
	private void LocalLevelInfoToFB()
	{
		List<PlayerLevelData> tempDataList = new List<PlayerLevelData>();
		List<string > tempIDList = EasySaveManager.LoadCommonStringList(FileEnum.CommonInfo.ToString(),"LevelIDList");
		List<Dictionary<string,string>> tempDataDicList = new List<Dictionary<string, string>>();
		for(int i=0;i<tempIDList.Count;i++)
		{
			Dictionary<string,string> tempDatadic = EasySaveManager.LoadDic(Uuid,tempIDList[i],tempIDList[i]);
			tempDataDicList.Add(tempDatadic);
		}
		for(int i=0;i<tempDataDicList.Count;i++)
		{
			PlayerLevelData tempData = new PlayerLevelData();
			tempData.id = tempDataDicList[i]["id"];
			// openAllLevels forces locked to false whatever the stored value is.
			if(TileGameManager.Instance.openAllLevels)
			{
				tempData.locked = false;
			}
			else
			{
				tempData.locked = SwitchStringToBool(tempDataDicList[i]["locked"]);
			}
			tempData.star = int.Parse(tempDataDicList[i]["star"]);
			tempData.highScore = int.Parse(tempDataDicList[i]["highScore"]);
			tempData.visiable = SwitchStringToBool(tempDataDicList[i]["visiable"]);
			tempData.passed = SwitchStringToBool(tempDataDicList[i]["passed"]);			
			tempDataList.Add(tempData);
		}
		
		List<PlayerLevelData> tempCleverEasyList = new List<PlayerLevelData>();
		if(tempDataList != null && tempDataList.Count > 0)
		{
			foreach(PlayerLevelData tempLevelData in tempDataList)
			{
				if(tempLevelData.highScore > 0)
				{
					tempCleverEasyList.Add(tempLevelData);
				}
			}
		}
		if(tempCleverEasyList != null && tempCleverEasyList.Count > 0)
		{
			foreach(PlayerLevelData tempLevelData in tempCleverEasyList)
			{
				LevelInfoData tempLevelinfo = ConfigContext.Instance.GetLevelInfoByID(tempLevelData.id);
				tempLevelData.star = TileGameManager.Instance.GetStarCount(tempLevelData.highScore,tempLevelinfo.starStage);
				tempLevelData.visiable = true;
				tempLevelData.passed = true;
				tempLevelData.locked = false;
				ConfigContext.Instance.SavePlayerInfo(tempLevelData);
			}
		}
		// The played list is read again from ConfigContext after saving, and it feeds
		// SetLevelIdOfGame.
		List<PlayerLevelData> currentInfoList = new List<PlayerLevelData>();
		foreach(PlayerLevelData tempData in ConfigContext.Instance.gameLevelData.playerLevelDataList)
		{
			if(tempData.highScore > 0)
			{
				currentInfoList.Add(tempData);
			}
		}
		SetLevelIdOfGame(currentInfoList);
	}

	/// <summary>
	/// Keeps the smaller of the server and local coin counts. Example: server 50 with local 80
	/// saves 50, while server 100 with local 80 keeps 80. With no local value the server value is
	/// stored.
	/// </summary>
	void CompareCoin(int _coin)
	{
		if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"Coin"))
		{
			int localCoin = EasySaveManager.LoadInt(Account,FileEnum.PlayerInfo.ToString(),"Coin");
			if(_coin >= localCoin)
			{				
			}
			else if(_coin < localCoin)
			{
				EasySaveManager.SaveInt(_coin,Account,FileEnum.PlayerInfo.ToString(),"Coin");
			}
		}
		else
		{
			EasySaveManager.SaveInt(_coin,Account,FileEnum.PlayerInfo.ToString(),"Coin");
		}
	}
	
	/// <summary>
	/// The larger size wins. A larger server value is saved locally, and a larger local value is
	/// sent back through SentEnergySizeRequest. Example: server 5 with local 7 sends energysize=7;
	/// equal values do nothing.
	/// </summary>
	void CompareEnergySize(int _size)
	{
		if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"EnergySize"))
		{
			int localEneSize = EasySaveManager.LoadInt(Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
			if(_size > localEneSize)
			{
				EasySaveManager.SaveInt(_size,Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
			}
			else if(_size < localEneSize)
			{
				Dictionary<string,string> tempDic = new Dictionary<string, string>();
				tempDic.Add("energysize",localEneSize.ToString());
				Instance.SentEnergySizeRequest (tempDic);
			}
		}
		else
		{
			EasySaveManager.SaveInt(_size,Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
		}
	}
	
	/// <summary>
	/// Expects comma-separated entries whose part after '_' is 0 or 1, taken in order as areas
	/// "01", "02" and onward. Example: "a_1,b_0" opens area 01 locally if it is closed, and sets
	/// flag if area 02 is open locally. Any area open locally but closed on the server causes the
	/// full local lock string to be uploaded.
	/// </summary>
	void CompareAreaLock(string _area)
	{
		List<int> tempInt = new List<int>();
		string[] tempStr = _area.Split (new char[]{','});
		foreach(string cellStr in tempStr)
		{
			string[] substr = cellStr.Split (new char[]{'_'});
			tempInt.Add (int.Parse(substr[1]));
		}
		bool flag = false;
		for(int i=0;i<tempInt.Count;i++)
		{
			int areaValue = ConfigContext.Instance.GetOpenValueByArea("0"+(i+1));
			if((tempInt[i] == 1) && (areaValue == 0))
			{
				ConfigContext.Instance.OpenAreaByArea ("0"+(i+1),true);
			}
			else if((tempInt[i] == 0) && (areaValue == 1))
			{
				flag = true;
			}
		}
		if(flag)
		{
			Dictionary<string,string> _dic = new Dictionary<string, string>();
			_dic.Add("area_lock",ConfigContext.Instance.GetAreaLockData());
			SentAreaLockRequest(_dic);
		}
	}
	
	/// <summary>
	/// Same rule as CompareEnergySize for AreaKeyCount. A larger server count is saved, and a
	/// larger local count is sent as areakey.
	/// </summary>
	void CompareAreaKey(int _size)
	{
		if(EasySaveManager.IsInfoExist(Account,FileEnum.PlayerInfo.ToString(),"AreaKeyCount"))
		{
			int localEneSize = EasySaveManager.LoadInt(Account,FileEnum.PlayerInfo.ToString(),"AreaKeyCount");
			if(_size > localEneSize)
			{
				EasySaveManager.SaveInt(_size,Account,FileEnum.PlayerInfo.ToString(),"AreaKeyCount");
			}
			else if(_size < localEneSize)
			{
				Dictionary<string,string> tempDic = new Dictionary<string, string>();
				tempDic.Add("areakey",localEneSize.ToString());
				Instance.SentAreaKeyRequest (tempDic);
			}
		}
		else
		{
			EasySaveManager.SaveInt(_size,Account,FileEnum.PlayerInfo.ToString(),"AreaKeyCount");
		}
	}
	
	/// <summary>
	/// Merges server level scores with local played levels (highScore above 0). A higher server
	/// score updates the local record and recomputes its stars; a higher local score is uploaded.
	/// Server-only levels are saved locally as passed, and local-only levels are uploaded. IDs are
	/// compared as integers, so "007" matches "7".
	/// </summary>
	void CompareLevelInfo(List<PlayerLevelData> _serverInfoList)
	{
		List<PlayerLevelData> tempCleverEasyList = new List<PlayerLevelData>();
		foreach(PlayerLevelData tempData in ConfigContext.Instance.gameLevelData.playerLevelDataList)
		{
			if(tempData.highScore > 0)
			{
				tempCleverEasyList.Add(tempData);
			}
		}
		// An empty or missing server list uploads every local played level, and the local list
		// alone sets the level IDs.
		if(_serverInfoList == null || _serverInfoList.Count <= 0)
		{
			if(tempCleverEasyList != null && tempCleverEasyList.Count > 0)
			{
				foreach(PlayerLevelData tempLevelData in tempCleverEasyList)
				{
					Dictionary<string,string> tempDic = new Dictionary<string, string>();
					tempDic.Add("level",tempLevelData.id);
					tempDic.Add("star",tempLevelData.star.ToString());
					tempDic.Add("score",tempLevelData.highScore.ToString());
					tempDic.Add("score_sum",string.Empty);
					tempDic.Add("tools",string.Empty);
					SentLevelInfoRequest(tempDic);
				}
			}
			SetLevelIdOfGame(tempCleverEasyList);
			return;
		}
		// Example: server 001 at 300, local 001 at 200 and local 002 at 150 update 001 to 300 here
		// and upload 002 in the next loop.
		foreach(PlayerLevelData tempData in _serverInfoList)
		{
			bool tempFlag = false;
			foreach(PlayerLevelData tempdata in tempCleverEasyList)
			{
				if(int.Parse(tempData.id) == int.Parse(tempdata.id))
				{
					tempFlag = true;
					if(tempData.highScore > tempdata.highScore)
					{
						tempdata.highScore = tempData.highScore;
						LevelInfoData tempLevelinfo = ConfigContext.Instance.GetLevelInfoByID(tempdata.id);
						tempdata.star = TileGameManager.Instance.GetStarCount(tempdata.highScore,tempLevelinfo.starStage);
						tempdata.visiable = true;
						tempdata.passed = true;
						tempdata.locked = false;
						ConfigContext.Instance.SavePlayerInfo(tempdata);
					}
					else if(tempData.highScore < tempdata.highScore)
					{
						Dictionary<string,string> tempDic = new Dictionary<string, string>();
						tempDic.Add("level",tempdata.id);
						tempDic.Add("star",tempdata.star.ToString());
						tempDic.Add("score",tempdata.highScore.ToString());
						tempDic.Add("score_sum",string.Empty);
						tempDic.Add("tools",string.Empty);
						SentLevelInfoRequest(tempDic);
					}
				}
			}
			if(!tempFlag)
			{
				LevelInfoData tempLevelinfo = ConfigContext.Instance.GetLevelInfoByID(tempData.id);
				tempData.star = TileGameManager.Instance.GetStarCount(tempData.highScore,tempLevelinfo.starStage);
				tempData.visiable = true;
				tempData.passed = true;
				tempData.locked = false;
				ConfigContext.Instance.SavePlayerInfo(tempData);
			}
		}
		foreach(PlayerLevelData tempdata in tempCleverEasyList)
		{
			bool _flag = false;
			foreach(PlayerLevelData tempData in _serverInfoList)
			{
				if(int.Parse(tempData.id) == int.Parse(tempdata.id))
				{
					_flag = true;
				}
			}
			if(!_flag)
			{
				Dictionary<string,string> tempDic = new Dictionary<string, string>();
				tempDic.Add("level",tempdata.id);
				tempDic.Add("star",tempdata.star.ToString());
				tempDic.Add("score",tempdata.highScore.ToString());
				tempDic.Add("score_sum",string.Empty);
				tempDic.Add("tools",string.Empty);
				SentLevelInfoRequest(tempDic);
			}
		}
		// The played list is read again from ConfigContext after the merge instead of reusing
		// tempCleverEasyList.
		List<PlayerLevelData> currentInfoList = new List<PlayerLevelData>();
		foreach(PlayerLevelData tempData in ConfigContext.Instance.gameLevelData.playerLevelDataList)
		{
			if(tempData.highScore > 0)
			{
				currentInfoList.Add(tempData);
			}
		}
		SetLevelIdOfGame(currentInfoList);
	}
	
	/// <summary>
	/// Derives CurPlayID, OldPassedID and NewID from the last list entry and writes each to storage
	/// and to gameLevelData. An empty list sets all three to "001". Otherwise CurPlayID is that
	/// last ID. If the next ID has open value 1, it becomes OldPassedID and NewID and is unlocked
	/// and made visible. The last element is taken, not the highest ID, so list order decides the
	/// result.
	/// </summary>
	void SetLevelIdOfGame(List<PlayerLevelData> currentInfoList)
	{
		string id ="001";
		if(currentInfoList == null || currentInfoList.Count <= 0)
		{
			EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"CurPlayID");
			ConfigContext.Instance.gameLevelData.curPlayID = "001";
			EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
			ConfigContext.Instance.gameLevelData.oldPassedID = "001";
			EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"NewID");
			ConfigContext.Instance.gameLevelData.newID = "001";
		}
		else
		{
			id = currentInfoList[currentInfoList.Count-1].id;
			string tempId = ConfigContext.Instance.GetNextIDByID(id);
			EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"CurPlayID");
			ConfigContext.Instance.gameLevelData.curPlayID = id;
			// When idCount is 95, a next ID of "096" is handled as an empty next ID is handled in
			// the other branch: OldPassedID and NewID stay at the last ID.
			if(TileGameManager.Instance.idCount == 95)
			{
				if(tempId == "096")
				{
					ConfigContext.Instance.gameLevelData.oldPassedID = id;
					EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
					ConfigContext.Instance.gameLevelData.newID = id;
					EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"NewID");
				}
				else
				{
					int openValue = ConfigContext.Instance.GetOpenValueByID(tempId);
					if(openValue == 1)
					{
						ConfigContext.Instance.gameLevelData.oldPassedID = tempId;
						EasySaveManager.SaveString(tempId,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
						ConfigContext.Instance.gameLevelData.newID = tempId;
						EasySaveManager.SaveString(tempId,Account,FileEnum.PlayerInfo.ToString(),"NewID");
						PlayerLevelData newData = ConfigContext.Instance.GetPlayerInfoByID(tempId);
						newData.locked = false;
						newData.visiable = true;
						ConfigContext.Instance.SavePlayerInfo(newData);
					}
					else
					{
						ConfigContext.Instance.gameLevelData.oldPassedID = id;
						EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
						ConfigContext.Instance.gameLevelData.newID = tempId;
						EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"NewID");
					}
				}
			}
			else
			{
				if(tempId == string.Empty)
				{
					ConfigContext.Instance.gameLevelData.oldPassedID = id;
					EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
					ConfigContext.Instance.gameLevelData.newID = id;
					EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"NewID");
				}
				else
				{
					int openValue = ConfigContext.Instance.GetOpenValueByID(tempId);
					if(openValue == 1)
					{
						ConfigContext.Instance.gameLevelData.oldPassedID = tempId;
						EasySaveManager.SaveString(tempId,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
						ConfigContext.Instance.gameLevelData.newID = tempId;
						EasySaveManager.SaveString(tempId,Account,FileEnum.PlayerInfo.ToString(),"NewID");
						PlayerLevelData newData = ConfigContext.Instance.GetPlayerInfoByID(tempId);
						newData.locked = false;
						newData.visiable = true;
						ConfigContext.Instance.SavePlayerInfo(newData);
					}
					else
					{
						ConfigContext.Instance.gameLevelData.oldPassedID = id;
						EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"OldPassedID");
						ConfigContext.Instance.gameLevelData.newID = tempId;
						EasySaveManager.SaveString(id,Account,FileEnum.PlayerInfo.ToString(),"NewID");
					}
				}
			}
		}
	}

	/// <summary>
	/// Resends each stored delete-user entry, skipping entries that convert to an empty dictionary.
	/// </summary>
	void UploadLastDeleteUserRequest()
	{
		if(EasySaveManager.IsCommonInfoExist(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString()))
		{
			List<string> tempDicList = new List<string>();
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
			if(tempDicList != null && tempDicList.Count > 0)
			{
				foreach(string tempStr in tempDicList)
				{
					Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
					if(tempDic.Count > 0)
					{
						SentLastDeleteUserRequest(tempDic);
					}
				}
			}
		}
	}

	/// <summary>
	/// Resends every stored request. The list stores (add coins, recharge, level info, consumption)
	/// send each entry, and the single-slot stores send their string when it is not empty. All
	/// calls go out without waiting for replies, and the OnLast* handlers clear the stores. In the
	/// StartGame scene it also sends OnLastInfoUpdated.
	/// </summary>
	void UploadLastRequest()
	{
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString()))
		{
			List<string> tempDicList = new List<string>();
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.AddCoinsRequest.ToString(),FileEnum.AddCoinsRequest.ToString());
			if(tempDicList != null && tempDicList.Count > 0)
			{
				foreach(string tempStr in tempDicList)
				{
					Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
					if(tempDic.Count > 0)
					{
						SentLastAddCoinsRequest(tempDic);
					}
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString()))
		{
			List<string> tempDicList = new List<string>();
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
			if(tempDicList != null && tempDicList.Count > 0)
			{
				foreach(string tempStr in tempDicList)
				{
					Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
					if(tempDic.Count > 0)
					{
						SentLastRechargeRequest(tempDic);
					}
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString()))
		{
			List<string> tempDicList = new List<string>();
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
			if(tempDicList != null && tempDicList.Count > 0)
			{
				foreach(string tempStr in tempDicList)
				{
					Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
					if(tempDic.Count > 0)
					{
						SentLastLevelInfoRequest(tempDic);
					}
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString()))
		{
			List<string> tempDicList = new List<string>();
			tempDicList = EasySaveManager.LoadCommonStringList(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
			if(tempDicList != null && tempDicList.Count > 0)
			{
				foreach(string tempStr in tempDicList)
				{
					Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
					if(tempDic.Count > 0)
					{
						SentLastConsumptionRequest(tempDic);
					}
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastAreaLockRRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastAreaKeyRRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastEnergyRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastEnergyTimeRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastEnergySizeRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastToolsRequest(tempDic);
				}
			}
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString()))
		{
			string tempStr = EasySaveManager.LoadCommonString(FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString());
			if(tempStr != string.Empty)
			{
				Dictionary<string,string> tempDic = ConvertTool.ConvertStringToDic(tempStr);
				if(tempDic.Count > 0)
				{
					SentLastFirstPayRequest(tempDic);
				}
			}
		}
		if(Application.loadedLevelName.Equals("StartGame"))
		{
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnLastInfoUpdated);
		}
	}
	
	/// <summary>
	/// Empties each store below that already exists. Stores that were never created are left
	/// absent.
	/// </summary>
	void ResetLastRequest()
	{
		if(EasySaveManager.IsCommonInfoExist(FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString()))
		{
			EasySaveManager.SaveCommonStringList(new List<string>(),FileEnum.DeleteUserRequest.ToString(),FileEnum.DeleteUserRequest.ToString());
		}	
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString()))
		{
			EasySaveManager.SaveCommonStringList(new List<string>(),FileEnum.ReChargeRequest.ToString(),FileEnum.ReChargeRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString()))
		{
			EasySaveManager.SaveCommonStringList(new List<string>(),FileEnum.LevelInfoRequest.ToString(),FileEnum.LevelInfoRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString()))
		{
			EasySaveManager.SaveCommonStringList(new List<string>(),FileEnum.ConsumptionRequest.ToString(),FileEnum.ConsumptionRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.AreaLockRequest.ToString(),FileEnum.AreaLockRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.AreaKeyRequest.ToString(),FileEnum.AreaKeyRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.EnergyRequest.ToString(),FileEnum.EnergyRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.EnergyTimeRequest.ToString(),FileEnum.EnergyTimeRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.EnergySizeRequest.ToString(),FileEnum.EnergySizeRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.ToolsRequest.ToString(),FileEnum.ToolsRequest.ToString());
		}
		if(EasySaveManager.IsCommonInfoExist(FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString()))
		{
			EasySaveManager.SaveCommonString("",FileEnum.FirstPayRequest.ToString(),FileEnum.FirstPayRequest.ToString());
		}
	}
	
	/// <summary>
	/// Copies known keys from a data object into a new UserData; missing or null keys leave the
	/// field at its default. Numeric fields use int.Parse, so a non-integer value throws
	/// FormatException. new_user, bindingmatch and firstpay are true only when the value's text is
	/// "1".
	/// </summary>
	UserData PlayerInfoFromServer(Dictionary<string,object> _dataDic)
	{
		UserData tempUserdata = new UserData();
		if(_dataDic.ContainsKey("user_id") && _dataDic["user_id"] != null)
		{
			tempUserdata.user_id = _dataDic["user_id"].ToString();
		}
		if(_dataDic.ContainsKey("nickname") && _dataDic["nickname"] != null)
		{
			tempUserdata.nickname = _dataDic["nickname"].ToString();
		}
		if(_dataDic.ContainsKey("pid") && _dataDic["pid"] != null)
		{
			tempUserdata.pid = _dataDic["pid"].ToString();
		}
		if(_dataDic.ContainsKey("uuid") && _dataDic["uuid"] != null)
		{
			tempUserdata.uuid = _dataDic["uuid"].ToString();
		}
		if(_dataDic.ContainsKey("openid") && _dataDic["openid"] != null)
		{
			tempUserdata.openid = _dataDic["openid"].ToString();
		}
		if(_dataDic.ContainsKey("area") && _dataDic["area"] != null)
		{
			tempUserdata.area = _dataDic["area"].ToString();
		}
		if(_dataDic.ContainsKey("score") && _dataDic["score"] != null)
		{
			tempUserdata.score = int.Parse(_dataDic["score"].ToString());
		}
		if(_dataDic.ContainsKey("money") && _dataDic["money"] != null)
		{
			tempUserdata.money = int.Parse(_dataDic["money"].ToString());
		}
		if(_dataDic.ContainsKey("energy") && _dataDic["energy"] != null)
		{
			tempUserdata.energy = int.Parse(_dataDic["energy"].ToString());
		}
		if(_dataDic.ContainsKey("energy_time") && _dataDic["energy_time"] != null)
		{
			tempUserdata.energy_time = int.Parse(_dataDic["energy_time"].ToString());
		}
		if(_dataDic.ContainsKey("energysize") && _dataDic["energysize"] != null)
		{
			tempUserdata.energySize = int.Parse(_dataDic["energysize"].ToString());
		}
		if(_dataDic.ContainsKey("area_lock") && _dataDic["area_lock"] != null)
		{
			tempUserdata.area_lock = _dataDic["area_lock"].ToString();
		}
		if(_dataDic.ContainsKey("areakey") && _dataDic["areakey"] != null)
		{
			tempUserdata.areakey = int.Parse(_dataDic["areakey"].ToString());
		}
		if(_dataDic.ContainsKey("created") && _dataDic["created"] != null)
		{
			tempUserdata.created = _dataDic["created"].ToString();
		}
		if(_dataDic.ContainsKey("updated") && _dataDic["updated"] != null)
		{
			tempUserdata.updated = _dataDic["updated"].ToString();
		}
		if(_dataDic.ContainsKey("tools") && _dataDic["tools"] != null)
		{
			tempUserdata.tools = _dataDic["tools"].ToString();
		}
		if(_dataDic.ContainsKey("packs") && _dataDic["packs"] != null)
		{
			tempUserdata.packs = _dataDic["packs"].ToString();
		}
		if(_dataDic.ContainsKey("new_user") && _dataDic["new_user"] != null)
		{
			tempUserdata.new_user = _dataDic["new_user"].ToString() == "1" ? true : false;
		}
		if(_dataDic.ContainsKey("bindingmatch") && _dataDic["bindingmatch"] != null)
		{
			tempUserdata.bindingmatch = _dataDic["bindingmatch"].ToString() == "1" ? true : false;
		}
		if(_dataDic.ContainsKey("firstpay") && _dataDic["firstpay"] != null)
		{
			tempUserdata.firstpay = _dataDic["firstpay"].ToString() == "1" ? true : false;
		}
		return tempUserdata;
	}
	
	/// <summary>
	/// levelpackage is split on commas, so "3,7" gives ["3","7"]. packs is a JSON string parsed
	/// into giftDic, whose values GetLevelGift reads as item strings. Both collections start empty
	/// so that later code can use them without null checks.
	/// </summary>
	LevelGiftData LevelGiftFromServer(Dictionary<string,object> _dataDic)
	{
		LevelGiftData tempLevelGiftData = new LevelGiftData();
		tempLevelGiftData.levelpackageIds = new List<string>();
		tempLevelGiftData.giftDic = new Dictionary<string, object>();
		if(_dataDic.ContainsKey("levelpackage") && _dataDic["levelpackage"] != null)
		{
			string tempStr = _dataDic["levelpackage"].ToString();
			string[] tempArray = tempStr.Split(new char[]{','});
			foreach(string cellStr in tempArray)
			{
				tempLevelGiftData.levelpackageIds.Add(cellStr);
			}
		}
		if(_dataDic.ContainsKey("packs") && _dataDic["packs"] != null)
		{
			string tempStr = _dataDic["packs"].ToString();
			tempLevelGiftData.giftDic = Json.JsonReader.Deserialize<Dictionary<string,object>>(tempStr);
		}
		return tempLevelGiftData;
	}
	
	/// <summary>
	/// Reads levels into records holding three-digit IDs and high scores. Example: level 7 becomes
	/// "007" and 42 becomes "042", 123 stays, and level "0" is skipped. Only id and highScore are
	/// set, and every entry with a non-zero level must carry a score.
	/// </summary>
	List<PlayerLevelData> PlayerLevelDataFromServer(Dictionary<string,object> _dataDic)
	{
		List<PlayerLevelData> tempLevelData = new List<PlayerLevelData>();
		if(_dataDic.ContainsKey("levels") && _dataDic["levels"] != null)
		{
			object[] tempArray = _dataDic["levels"] as object[];
			foreach(object tempobj in tempArray)
			{
				Dictionary<string,object> tempGiftdic = tempobj as Dictionary<string,object>;
				PlayerLevelData tempGiftData = new PlayerLevelData();
				if(tempGiftdic.ContainsKey("level") && tempGiftdic["level"] != null)
				{
					string idstr = tempGiftdic["level"].ToString();
					if(idstr != "0")
					{
						if(idstr.Length < 2)
						{
							idstr = "00"+idstr;
						}
						else if(idstr.Length < 3)
						{
							idstr = "0"+idstr;
						}
						tempGiftData.id = idstr;
						tempGiftData.highScore = int.Parse(tempGiftdic["score"].ToString());
						tempLevelData.Add(tempGiftData);
					}
				}
			}
		}
		return tempLevelData;
	}

	/// <summary>
	/// Rebuilds GiftInfoList from reward.pack. The day number is the single character at index 1 of
	/// each key, so "d3" gives 3. Each entry's item map is walked, and giftData ends up holding the
	/// last pair enumerated. reward must contain a pack object or the loop throws.
	/// </summary>
	void GetDailyGiftInfo(Dictionary<string,object> _dataDic)
	{
		if(_dataDic.ContainsKey("reward") && _dataDic["reward"] != null)
		{
			Dictionary<string,object> tempUserDic = _dataDic["reward"] as Dictionary<string,object>;
			if(tempUserDic.ContainsKey("today_n") && tempUserDic["today_n"] != null)
			{
				_today_n = int.Parse (tempUserDic["today_n"].ToString());
			}
			if(tempUserDic.ContainsKey("reward_n") && tempUserDic["reward_n"] != null)
			{
				_reward_n = int.Parse (tempUserDic["reward_n"].ToString());
			}
			Dictionary<string,object> tempList = tempUserDic["pack"] as Dictionary<string,object>;
			_giftInfoList.Clear ();
			foreach(KeyValuePair<string, object> variable in tempList)
			{
				Dictionary<string,object> datadic = variable.Value as Dictionary<string,object>;
				GiftInfoData tempData = new GiftInfoData();
				tempData.day = int.Parse (variable.Key.Substring (1,1));
				if(datadic.ContainsKey("login") && datadic["login"] != null)
				{
					tempData.login = int.Parse(datadic["login"].ToString());
				}
				if(datadic.ContainsKey("status") && datadic["status"] != null)
				{
					tempData.status = int.Parse(datadic["status"].ToString());
				}
				if(datadic.ContainsKey("pack") && datadic["pack"] != null)
				{
					Dictionary<string,object> tempGiftdic = datadic["pack"] as Dictionary<string,object>;
					foreach(KeyValuePair<string, object> gift in tempGiftdic)
					{
						GiftData tempGiftData = new GiftData();
						tempGiftData.giftID = int.Parse (gift.Key);
						tempGiftData.giftCount = int.Parse (gift.Value.ToString());
						tempData.giftData = tempGiftData;
					}
				}
				_giftInfoList.Add(tempData);
			}
			// Set only after the list has been fully rebuilt.
			gettedGiftConfig = true;
		}
	}
	
	/// <summary>
	/// Adds a t timestamp to the caller's dictionary, sorts the keys with the default string
	/// comparer, and builds base+path?key=value&amp; with each value escaped. The sig is the MD5 of
	/// the unescaped values joined in key order, followed by _md5_key. Example: {pid:"1",
	/// area:"ke"} with t 100 hashes "ke"+"1"+"100"+key. A second call with the same dictionary
	/// throws on the duplicate t.
	/// </summary>
	private string ConvertDataToUrl(Dictionary<string,string> _dic, string _interUrl)
	{
		int intTime = (int)Math.Truncate(DateUtil.GetTimeStamp());
		_dic.Add("t",intTime.ToString());
		List<string> tempSortList = new List<string> ();
		foreach(KeyValuePair<string, string> variable in _dic)
		{
			tempSortList.Add (variable.Key);
		}
		tempSortList.Sort();
		string tempMd5 = string.Empty;
		string tempStr = _baseUrl + _interUrl + "?";
		foreach(string cellStr in tempSortList)
		{
			tempMd5 += (_dic[cellStr]);
			// A null value becomes empty text in both the URL and the hashed string.
			tempStr = tempStr + cellStr + "=" + Uri.EscapeDataString(_dic[cellStr] ?? string.Empty) + "&";
		}
		tempMd5 += _md5_key;
		string sigstr = Md5Tool.CalculateMD5Hash(tempMd5);
		tempStr = tempStr + "sig=" + sigstr;
		return tempStr;
	}
	
	/// <summary>
	/// Resets a profile to defaults. It creates the profile through ConfigContext, then writes the
	/// default item string, 88 coins, energy size 5, energy 5 and the current timestamp as
	/// LastTime. An empty account name does nothing.
	/// </summary>
	public void InitPlayerInfo(string _acc)
	{
		if(_acc == string.Empty)
		{
			return;
		}
		ConfigContext.Instance.CreateNewPlayerInfo(_acc);
		EasySaveManager.SaveString("1_1,2_1,3_1,4_1,5_1,7_1,9_1,12_1",_acc,FileEnum.PlayerInfo.ToString(),"Item");
		EasySaveManager.SaveInt(88,_acc,FileEnum.PlayerInfo.ToString(),"Coin");
		EasySaveManager.SaveInt(5,_acc,FileEnum.PlayerInfo.ToString(),"EnergySize");
		EasySaveManager.SaveInt(5,_acc,FileEnum.PlayerInfo.ToString(),"Energy");
		int tempTime = (int)Math.Truncate(DateUtil.GetTimeStamp());
		EasySaveManager.SaveInt(tempTime,_acc,FileEnum.PlayerInfo.ToString(),"LastTime");
	}
	
	/// <summary>
	/// Only "0" maps to false; any other text, including an empty string, maps to true.
	/// </summary>
	private bool SwitchStringToBool(string _str)
	{
		if(_str == "0")
		{
			return false;
		}
		return true;
	}
}

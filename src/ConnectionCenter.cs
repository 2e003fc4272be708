using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using BestHTTP;
using UniShare;

/// <summary>
/// Lazily created singleton that builds signed URLs against one base URL and reports through
/// callbacks; on failure the handlers pass an empty string, null or false rather than throwing.
/// </summary>
public class ConnectionCenter:CenterBase {

	#region Server API
	/// <summary>
	/// Game config request URL
	/// </summary>
	public const string GAME_CONFIG_REQUEST_URL = "/index.php/api/config";
	
	/// <summary>
	/// Game config post URL
	/// </summary>
	public const string GAME_CONFIG_POST_URL = "/index.php/api/config_savetyobkda";
	
	/// <summary>
	/// Login URL
	/// </summary>
	public const string LOGIN_URL = "/index.php/api/login";

	/// <summary>
	/// Post Level Record URL
	/// </summary>
	public const string LEVEL_URL = "/index.php/api/level";

	/// <summary>
	/// Item Purchase URL
	/// </summary>
	public const string PURCHASE_URL = "/index.php/apiy";
	
	/// <summary>
	/// Pay URL
	/// </summary>
	public const string PAY_URL = "/index.php/api/pay";
	
	/// <summary>
	/// Daily Reward URL
	/// </summary>
	public const string DAILY_REWARD_URL = "/index.php/api/dayreward";

	/// <summary>
	/// LevelLeaderBoard URL
	/// </summary>
	public const string LEVEL_LEADERBOARD_URL = "/index.php/api/forder";

	/// <summary>
	/// OverallLeaderboard URL
	/// </summary>
	public const string OVERALL_LEADERBOARD_URL = "/index.php/api/order";
	
	public const string AREA_LOCK_URL = "/index.php/api/area_lock";

	/// <summary>
	/// Energy Exchange URL
	/// </summary>
	public const string ENERGY_URL = "/index.php/api/energy";

    /// <summary>
    /// Pack Booster Members URL
    /// </summary>
    public const string PACKBOOSTERS_URL = "/index.php/api/tools";

    /// <summary>
    /// In Game Friend Progress URL
    /// </summary>
    public const string INGAMEFRIENDSPROGRESS_URL = "/index.php/api/friendlevel";

    /// <summary>
    /// App Request URL
    /// </summary>
    public const string APPREQUEST = "/index.php/api/appRequest";

    /// <summary>
    /// Check Request URL
    /// </summary>
    public const string CHECKREQUEST = "/index.php/api/checkRequest";

    /// <summary>
    /// Delete Request URL
    /// </summary>
    public const string DELETEREQUEST = "/index.php/api/deleteRequest";
	#endregion

	
	
	/// <summary>
	/// Set only by GetInstance; building it changes process-wide HTTPManager settings that then
	/// apply to every BestHTTP request.
	/// </summary>
	private static ConnectionCenter _instance;


	/// <summary>
	/// Is online
	/// </summary>
	public bool isOnline;
    /// <summary>
    /// MD5 encrypt key right now.
    /// </summary>
    private string md5Key;
	/// <summary>
	/// The base URL of the game server
	/// </summary>
	private string baseUrl;

	/// <summary>
	/// The API commands list
	/// The dictionary's key is the request URL and value is the params dictionary, the dictionary's key is the param's key in our server API and its value is the function which will return it.
	/// </summary>
	private Dictionary<string,Dictionary<string,Func<string>>> commandsDic;



    /// <summary>
    /// current level id
    /// </summary>
    private string currentLevelId = string.Empty;



	/// <summary>
	/// The OnConnectionInited callback.
	/// </summary>
	public Action<bool> OnConnectionInited;

	/// <summary>
	/// Raises the game config arrived callback.
	/// </summary>
	public Action<string> OnGameConfigArrived;
	
	/// <summary>
	/// Raises the player data arrived callback.
	/// </summary>
	public Action<string> OnPlayerDataArrived;
	
	/// <summary>
	/// Raises the request data arrived callback.
	/// </summary>
	public Action<string> OnRequestDataArrived;

	/// <summary>
	/// picture request list
	/// </summary>
	List<HTTPRequest> picRequestList;

	/// <summary>
	/// Initializes a new instance of the <see cref="ConnectionCenter"/> class.
	/// </summary>
	public ConnectionCenter ()
	{
		//设置最大连接数为4
		HTTPManager.MaxConnectionPerServer = 4;
		//最大空闲时间为5秒(空闲时间 = 当前时间 - 上次请求时间)
		HTTPManager.MaxConnectionIdleTime = TimeSpan.FromSeconds(5);
		//启用Caching
		HTTPManager.IsCachingDisabled = false;
		//禁用Cookie
		HTTPManager.IsCookiesEnabled = false;
        //set key
        md5Key = "YOUR_SIGNING_KEY";
		//set base URL
		baseUrl = "http://game-server.example/game2/htdocs";
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static ConnectionCenter GetInstance(){
		if (_instance == null){
			// The first call runs the constructor, which sets the shared HTTPManager limits and
			// the base URL.
			_instance = new ConnectionCenter();
		}
		return _instance;
	}

	/// <summary>
	/// Inits the commands.
	/// </summary>
	public void InitCommands(){
		// The table is built only when absent or empty, so later calls reuse it. Every URL passed
		// to ServerAPIRequest must be registered here, even with no extra parameters, or the
		// lookup there throws KeyNotFoundException.
		if (commandsDic == null || commandsDic.Count < 1){
			commandsDic = new Dictionary<string, Dictionary<string, Func<string>>>();

            // Config request, daily reward and check request use only the common parameters, hence
            // their empty sets.
            Dictionary<string, Func<string>> itemDic1 = new Dictionary<string, Func<string>>();
            commandsDic.Add(GAME_CONFIG_REQUEST_URL, itemDic1);
			
			Dictionary<string,Func<string>> itemDic2 = new Dictionary<string, Func<string>>();
			itemDic2.Add("config", GetCurrentLocalConfigInfo);
			commandsDic.Add(GAME_CONFIG_POST_URL, itemDic2);
			
			
			Dictionary<string,Func<string>> itemDic3 = new Dictionary<string,Func<string>> ();
			itemDic3.Add("nickname", GetNickName);
			// This "area" replaces the common "area" of "0" in ServerAPIRequest, so login sends
			// GetLatestArea's empty string instead.
			itemDic3.Add("area", GetLatestArea);
			commandsDic.Add(LOGIN_URL,itemDic3);


			Dictionary<string,Func<string>> itemDic4 = new Dictionary<string,Func<string>> ();
			itemDic4.Add("level", GetLatestLevel);
			itemDic4.Add("score", GetLatestScore);
			itemDic4.Add("score_sum", GetLatestScoreSum);
			itemDic4.Add("tools", GetLatestBoosterConsumed);
			commandsDic.Add(LEVEL_URL,itemDic4);


			Dictionary<string,Func<string>> itemDic5 = new Dictionary<string,Func<string>> ();
			itemDic5.Add("tool_id", GetLastPurchasedBoosterID);
			itemDic5.Add("tool_num", GetLastPurchasedBoosterNumber);
			commandsDic.Add(PURCHASE_URL, itemDic5);


			Dictionary<string,Func<string>> itemDic6 = new Dictionary<string,Func<string>> ();
			itemDic6.Add("shop_id", GetLastChargingID);
			commandsDic.Add(PAY_URL, itemDic6);


            Dictionary<string,Func<string>> itemDic8 = new Dictionary<string,Func<string>> ();
            itemDic8.Add("tools", GetPackBoosters);
            commandsDic.Add(PACKBOOSTERS_URL, itemDic8);


            Dictionary<string,Func<string>> itemDic9 = new Dictionary<string,Func<string>> ();
            // Read while ServerAPIRequest builds the parameters, which is why
            // GetFriendRankDataAtLevel sets currentLevelId first.
            itemDic9.Add("level", GetCurrentLevel);
            itemDic9.Add("f_ids",GetInGameFriendIds);
            commandsDic.Add(LEVEL_LEADERBOARD_URL, itemDic9);


            Dictionary<string,Func<string>> itemDic10 = new Dictionary<string,Func<string>> ();
            itemDic10.Add("limit", GetFriendsLimit);
            commandsDic.Add(OVERALL_LEADERBOARD_URL, itemDic10);


            Dictionary<string,Func<string>> itemDic11 = new Dictionary<string,Func<string>> ();
            commandsDic.Add(DAILY_REWARD_URL, itemDic11);


			Dictionary<string,Func<string>> itemDic12 = new Dictionary<string,Func<string>> ();
			itemDic12.Add("area_lock", GetAreaLockInfo);
			commandsDic.Add(AREA_LOCK_URL, itemDic12);

			Dictionary<string,Func<string>> itemDic13 = new Dictionary<string,Func<string>> ();
			itemDic13.Add("energy", GetEnergy);
			itemDic13.Add("energy_time", GetEnergyTime);
			commandsDic.Add(ENERGY_URL, itemDic13);


            Dictionary<string,Func<string>> itemDic14 = new Dictionary<string,Func<string>> ();
            // Same comma-joined friend ids as f_ids above, sent under a different parameter name.
            itemDic14.Add("f_openids",GetInGameFriendIds);
            commandsDic.Add(INGAMEFRIENDSPROGRESS_URL,itemDic14);

                        
            Dictionary<string,Func<string>> itemDic15 = new Dictionary<string,Func<string>> ();
            commandsDic.Add(CHECKREQUEST, itemDic15);
		}
	}

    /// <summary>
    /// Gets the product ID which is used to distinguish different game on remote service to determine which config is belong to .
    /// </summary>
    /// <returns>The product ID.</returns>
    private string GetPid(){
        // Also refreshes currentGameConfigManager as a side effect. The pid is the enum's numeric
        // value, e.g. a config name with underlying value 3 becomes "3".
        currentGameConfigManager = GetGameConfigManager();
        return ((int)currentGameConfigManager.currentConfigName).ToString();
    }

    /// <summary>
    /// Gets the currennt local config info.
    /// </summary>
    /// <returns>The currennt local config info.</returns>
    private string GetCurrentLocalConfigInfo(){
        // Refreshes currentGameConfigManager the same way GetPid does before reading the config
        // text.
        currentGameConfigManager = GetGameConfigManager();
        return ConfigDataCenter.GetInstance().GetCurrentLocalConfigInfo();
    }

	/// <summary>
	/// Gets the player I.
	/// </summary>
	/// <returns>The player I.</returns>
	private string GetPlayerID(){
        return SocialPlatformManager.GetInstance().GetPlayerId();
	}
	
	/// <summary>
	/// Gets the name of the nick.
	/// </summary>
	/// <returns>The nick name.</returns>
	private string GetNickName(){
        return SocialPlatformManager.GetInstance().GetNickName();
	}

	/// <summary>
	/// Gets the latest area.
	/// </summary>
	/// <returns>The latest area.</returns>
	private string GetLatestArea(){
		return string.Empty;
	}

	/// <summary>
	/// Gets the latest level.
	/// </summary>
	/// <returns>The latest level.</returns>
	private string GetLatestLevel(){
		return "get latest level need to be setup!";
	}

    /// <summary>
    /// Gets current level
    /// </summary>
    /// <returns></returns>
    private string GetCurrentLevel() {
        return currentLevelId;
    }

	/// <summary>
	/// Gets the in game friend ids.
	/// </summary>
	/// <returns>The in game friend ids.</returns>
	private string GetInGameFriendIds(){
        List<string> inGameFriendIdList = SocialPlatformManager.GetInstance().GetInGameFriendsIds(0);
        // Ids are joined by commas with the trailing one dropped: ["a","b"] gives "a,b". A null or
        // empty list gives an empty string.
        string allIds = string.Empty;
        if (inGameFriendIdList != null && inGameFriendIdList.Count > 0) {
            foreach (string idStr in inGameFriendIdList) {
                allIds = allIds + idStr + ",";
            }
            if (allIds.Length > 0) {
                allIds = allIds.Substring(0, allIds.Length - 1);
            }
        }
        return allIds;
	}

	/// <summary>
	/// Gets the latest score.
	/// </summary>
	/// <returns>The latest score.</returns>
	private string GetLatestScore(){
		return "get latest score need to be setup!";
	}

	/// <summary>
	/// Gets the latest score sum.
	/// </summary>
	/// <returns>The latest score sum.</returns>
	private string GetLatestScoreSum(){
		return "get latest score sum need to be setup";
	}

	/// <summary>
	/// Gets the latest booster consumed.
	/// </summary>
	/// <returns>The latest booster consumed.</returns>
	private string GetLatestBoosterConsumed(){
		return "get latest booster consumed need to be setup";
	}

	/// <summary>
	/// Gets the last purchased booster I.
	/// </summary>
	/// <returns>The last purchased booster I.</returns>
	private string GetLastPurchasedBoosterID(){
		return "get booster id need to be setup!";
	}
	
	/// <summary>
	/// Gets the last purchased booster number.
	/// </summary>
	/// <returns>The last purchased booster number.</returns>
	private string GetLastPurchasedBoosterNumber(){
		return "get booster number need to be setup!";
	}

	/// <summary>
	/// Gets the last charging I.
	/// </summary>
	/// <returns>The last charging I.</returns>
	private string GetLastChargingID(){
		return "get last charging id need to be setup!";
	}

    /// <summary>
    /// Gets the pack boosters.
    /// </summary>
    /// <returns>The pack boosters.</returns>
    private string GetPackBoosters() {
        return "get current pack's boosters need to be setup!";
    }

	/// <summary>
	/// Gets the target level.
	/// </summary>
	/// <returns>The target level.</returns>
	private string GetTargetLevel(){
		return "get target level need to be setup!";
	}

	/// <summary>
	/// Gets the friends open I ds.
	/// </summary>
	/// <returns>The friends open I ds.</returns>
	private string GetFriendsOpenIDs(){
		return "get friend openid need to be setup!";
	}

	/// <summary>
	/// Gets the friends limit.
	/// </summary>
	/// <returns>The friends limit.</returns>
	private string GetFriendsLimit(){
		return "1";
	}

	private string GetAreaLockInfo(){
		return "1";
	}

	private string GetEnergy(){
		return "1";
	}

	private string GetEnergyTime(){
		return "1";
	}

	public bool IsWifi(){
		// True only for local-area reachability such as Wi-Fi or cable; cellular or no network
		// returns false.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inits the connection.
	/// </summary>
	public void InitConnection(){
		// Connectivity probe: a HEAD request, so only the status line and headers come back.
		HTTPRequest request = new HTTPRequest(new Uri("http://www.baidu.com"), HTTPMethods.Head, false, (req,resp)=>{
			// Reset first so a failed probe never leaves an earlier true in place; only Finished
			// sets it back to true.
			isOnline = false;
			switch(req.State){
			case HTTPRequestStates.Finished:
				isOnline = true;
				break;
			case HTTPRequestStates.Error:
				break;
			case HTTPRequestStates.Aborted:
				Debug.Log("Request Aborted!");
				break;
			case HTTPRequestStates.ConnectionTimedOut:
				Debug.Log("Connection Time Out!");
				break;
			case HTTPRequestStates.TimedOut:
				Debug.Log("Request Time Out!");
				break;
			}
			
			// Raised for every outcome, timeouts and aborts included, so listeners always get an
			// answer.
			if (OnConnectionInited != null){
				OnConnectionInited(isOnline);
			}
		});
		// Redirects are followed with no practical limit before the probe settles.
		request.MaxRedirects = int.MaxValue;
		// The probe gives up after 8 seconds to connect and 8 seconds overall.
		request.ConnectTimeout = TimeSpan.FromSeconds(8);
		request.Timeout = TimeSpan.FromSeconds(8);
		request.Send();
	}

	/// <summary>
	/// Server's the API request.
	/// </summary>
	/// <param name="requestUrl">Request URL.</param>
	/// <param name="connectTimeout">Connect timeout.</param>
	/// <param name="timeout">Timeout.</param>
	/// <param name="callback">Callback.</param>
	public void ServerAPIRequest(string requestUrl, float connectTimeout, float timeout, Action<string> callback){
		//init commands
		InitCommands();

		//get params
		Dictionary<string, string> paramater = new Dictionary<string, string>();

		// Timestamp truncated to an int; it is sent as "t" and is part of the signed values.
		int t = (int)Math.Truncate(DateUtil.GetTimeStamp());
		// Common parameters for every API call; a command entry with the same key replaces one of
		// these.
		paramater.Add("player_id", GetPlayerID());
        paramater.Add("pid", GetPid());
		paramater.Add("t", t.ToString());
		paramater.Add("area", "0");
        
		// Throws KeyNotFoundException for a URL not registered in InitCommands.
		Dictionary<string,Func<string>> requestDic = commandsDic[requestUrl];
		if (requestDic.Count > 0){
			foreach(KeyValuePair<string,Func<string>> item in requestDic){
                // Getters run here, on the calling thread, so values reflect state at call time
                // and not at send time.
                paramater[item.Key] = item.Value.Invoke();
			}
		}

		string url = GetURLByParams(requestUrl, paramater);
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, false, (req,resp)=>{
			// Stays empty unless the request finished, so callers must treat an empty string as
			// failure.
			string result = string.Empty;

			switch(req.State){
			case HTTPRequestStates.Finished:
				result = resp.DataAsText;
				break;
			case HTTPRequestStates.Error:
				Debug.Log("Request Finished With Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
				break;
			case HTTPRequestStates.Aborted:
				Debug.LogWarning("Request Aborted!");
				break;
			case HTTPRequestStates.ConnectionTimedOut:
				Debug.Log("Connection Time Out!");
				break;
			case HTTPRequestStates.TimedOut:
				Debug.Log("Request Time Out!");
				break;
			}
			
			if (callback != null){
                callback(result);
			}
		});
		// Timeouts are given in seconds, e.g. 5 to connect and 10 overall from the leaderboard and
		// request calls.
		request.ConnectTimeout = TimeSpan.FromSeconds(connectTimeout);
		request.Timeout = TimeSpan.FromSeconds(timeout);
		request.Send();
	}

    /// <summary>
    /// Gets the friend rank data at level.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="callback">Callback.</param>
    public void GetFriendRankDataAtLevel(string level, Action<string> callback){
        // Must be set before the request, because GetCurrentLevel reads it while the parameters
        // are built. It stays set for later leaderboard requests.
        currentLevelId = level;
        ServerAPIRequest(LEVEL_LEADERBOARD_URL, 5, 10, (info) =>{
            if (callback != null){
                callback(info);
            }
        });
    }

    /// <summary>
    /// Sends the app request.
    /// </summary>
    /// <param name="friendIds">Friend identifiers.</param>
    /// <param name="m_type">M type.</param>
    /// <param name="parms">Parms.</param>
    /// <param name="connectTimeout">Connect timeout.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="callback">Callback.</param>
    public void SendAppRequest(List<string> friendIds, string m_type, Dictionary<string, string> parms, float connectTimeout, float timeout, Action<bool> callback){
        //get params
        Dictionary<string, string> paramater = new Dictionary<string, string>();
        
        // Builds the same common parameters as ServerAPIRequest by hand, since APPREQUEST is not
        // in the command table.
        int t = (int)Math.Truncate(DateUtil.GetTimeStamp());
        paramater.Add("player_id", GetPlayerID());
        paramater.Add("pid", GetPid());
        paramater.Add("t", t.ToString());
        paramater.Add("m_type", m_type);
        paramater.Add("area", "0");
        
        string friendIdStr = string.Empty;
        if (friendIds != null && friendIds.Count > 0) {
            foreach (string idStr in friendIds) {
                friendIdStr = friendIdStr + idStr + ",";
            }
            if (friendIdStr.Length > 0) {
                friendIdStr = friendIdStr.Substring(0, friendIdStr.Length - 1);
            }
        }
        // Friend ids joined as "a,b"; empty when the list is null or empty.
        paramater.Add("friendsIds", friendIdStr);
        string contentStr = string.Empty;
        // data is "key:value" pairs joined by commas in dictionary order, e.g. {gift:1, n:2} gives
        // "gift:1,n:2".
        if (parms != null && parms.Count > 0) {
            foreach (KeyValuePair<string,string> item in parms) {
                contentStr += item.Key;
                contentStr += ":";
                contentStr += item.Value;
                contentStr += ",";
            }

            if (contentStr.Length > 0) {
                contentStr = contentStr.Substring(0, contentStr.Length - 1);
            }
        }
        paramater.Add("data", contentStr);
        // Although sent as POST, every parameter goes in the signed query string; no form body is
        // added.
        string url = GetURLByParams(APPREQUEST, paramater);
        Debug.Log(url);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, false, (req, resp) => {
            string result = string.Empty;
            
            switch (req.State) {
            case HTTPRequestStates.Finished:
                result = resp.DataAsText;
                break;
            case HTTPRequestStates.Error:
                Debug.Log("Request Finished With Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.Log("Connection Time Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.Log("Request Time Out!");
                break;
            }
            
            if (callback != null) {
                // An empty reply, which every failed state leaves, reports false.
                if (string.IsNullOrEmpty(result) || result.Contains("0")) {
                    callback(false);
                } else {
                    callback(true);
                }
            }
        });
        request.ConnectTimeout = TimeSpan.FromSeconds(connectTimeout);
        request.Timeout = TimeSpan.FromSeconds(timeout);
        request.Send();
    }

    /// <summary>
    /// Checks the app request.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void CheckAppRequest(Action< string> callback) {
        // Sends only the common parameters, since CHECKREQUEST is registered with an empty set.
        ServerAPIRequest(CHECKREQUEST, 5, 10, callback);
    }

    /// <summary>
    /// Deletes the app request.
    /// </summary>
    /// <param name="m_ids">M identifiers.</param>
    /// <param name="connectTimeout">Connect timeout.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="callback">Callback.</param>
    public void DeleteAppRequest(List<string> m_ids, float connectTimeout, float timeout, Action< bool> callback) {
        //get params
        Dictionary<string, string> paramater = new Dictionary<string, string>();
        
        int t = (int)Math.Truncate(DateUtil.GetTimeStamp());
        paramater.Add("player_id", GetPlayerID());
        paramater.Add("pid", GetPid());
        paramater.Add("t", t.ToString());
        paramater.Add("area", "0");

        string mIDsStr = string.Empty;
        if (m_ids != null && m_ids.Count > 0) {
            foreach (string idStr in m_ids) {
                mIDsStr = mIDsStr + idStr + ",";
            }
            if (mIDsStr.Length > 0) {
                mIDsStr = mIDsStr.Substring(0, mIDsStr.Length - 1);
            }
        }
        // Message ids joined as "a,b"; empty when the list is null or empty.
        paramater.Add("m_ids", mIDsStr);
        
        string url = GetURLByParams(DELETEREQUEST, paramater);
        Debug.Log(url);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, false, (req, resp) => {
            string result = string.Empty;
            
            switch (req.State) {
            case HTTPRequestStates.Finished:
                result = resp.DataAsText;
                break;
            case HTTPRequestStates.Error:
                Debug.Log("Request Finished With Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.Log("Connection Time Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.Log("Request Time Out!");
                break;
            }
            
            if (callback != null) {
                if (string.IsNullOrEmpty(result) || result.Contains("0")) {
                    callback(false);
                } else {
                    callback(true);
                }
            }
        });
        request.ConnectTimeout = TimeSpan.FromSeconds(connectTimeout);
        request.Timeout = TimeSpan.FromSeconds(timeout);
        request.Send();
    }

    /// <summary>
    /// Gets the pic by address.
    /// </summary>
    /// <param name="address">Address.</param>
    /// <param name="connectTimeout">Connect timeout.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="callback">Callback.</param>
    public void GetPicByAddress(string address, float connectTimeout, float timeout, Action<Texture2D> callback){
		// address must be an absolute URI, or the Uri constructor throws before any request is
		// made.
		HTTPRequest request = new HTTPRequest(new Uri(address), HTTPMethods.Get, false, (req,resp)=>{
            // Stays null on any failure, and the callback always receives this value.
            Texture2D resultTexture = null;

			switch(req.State){
			case HTTPRequestStates.Finished:
                resultTexture = resp.DataAsTexture2D;
				break;
			case HTTPRequestStates.Error:
				Debug.Log("Request Finished With Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
				break;
			case HTTPRequestStates.Aborted:
				Debug.LogWarning("Request Aborted!");
				break;
			case HTTPRequestStates.ConnectionTimedOut:
				Debug.Log("Connection Time Out!");
				break;
			case HTTPRequestStates.TimedOut:
				Debug.Log("Request Time Out!");
				break;
			}
			
			if (callback != null){
				callback(resultTexture);
			}
			//remove pic request data
			if (picRequestList != null && picRequestList.Count > 0){
				// Drops the finished request so ClearPicRequestList will not abort it; an emptied
				// list is reset to null below.
				if (picRequestList.Contains(req)){
					picRequestList.Remove(req);
				}
			}
			if (picRequestList != null && picRequestList.Count < 1){
				picRequestList = null;
			}
		});
		request.ConnectTimeout = TimeSpan.FromSeconds(connectTimeout);
		request.Timeout = TimeSpan.FromSeconds(timeout);

		//add request into temp list
		if (picRequestList == null){
			// Tracked before Send so ClearPicRequestList can abort requests still in flight.
			picRequestList = new List<HTTPRequest>();
			picRequestList.Add(request);
		}else{
			picRequestList.Add(request);
		}
		request.Send();
	}


	/// <summary>
	/// clear pic request list.
	/// </summary>
	public void ClearPicRequestList(){
		// Aborts every tracked picture request; the list ends null on both branches.
		if (picRequestList != null && picRequestList.Count > 0){
			foreach(HTTPRequest request in picRequestList){
				request.Abort();
			}
			picRequestList.Clear();
			picRequestList = null;
		}else{
			picRequestList = null;
		}
	}

    /// <summary>
    /// Gets the ingame friends progress.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetIngameFriendsProgress(Action<string> callback){
        // Sends the common parameters plus f_openids from the command table.
        ServerAPIRequest(INGAMEFRIENDSPROGRESS_URL, 5, 10, callback);
    }

    #region tools method
    /// <summary>
    /// Gets the URL by parameters.
    /// </summary>
    /// <returns>The URL by parameters.</returns>
    /// <param name="requestUrl">Request URL.</param>
    /// <param name="paramater">Paramater.</param>
    private string GetURLByParams(string requestUrl, Dictionary<string, string> paramater){
        // Signs the request: the MD5 input is the parameter values in sorted-key order followed by
        // md5Key.
        List<string> allKeys = new List<string>();
        //order key
        foreach(KeyValuePair<string,string> item in paramater){
            allKeys.Add(item.Key);
        }
        // Sorted with the default string comparer; the server has to concatenate values in the
        // same order for the signature to match.
        allKeys.Sort();

        string md5 = string.Empty;
        // Every pair ends with "&", so sig always closes the query. Values are inserted as they
        // are, without URL encoding.
        string url = baseUrl + requestUrl + "?";

        foreach(string key in allKeys){
            // Only values enter the hash, not keys: area=0, pid=2, player_id=p1, t=100 give
            // "02p1100" before md5Key is appended.
            md5 += paramater[key];
            url += key + "=" + paramater[key] + "&";
        }
        // The key is appended to the hash input only and never appears in the URL.
        md5 += md5Key;

        //calculate md5 string
        string signedValue = Md5Tool.CalculateMD5Hash(md5);
		
        //append sig
        url += "sig=" + signedValue;

        return url;
    }

	/// <summary>
	/// Converts the remote info to local.
	/// </summary>
	/// <returns>The remote info to local.</returns>
	/// <param name="rowConfigInfo">Row config info.</param>
	public string ConvertRemoteInfoToLocal(string rowConfigInfo){
		string result = string.Empty;
		var rootDic = Json.JsonReader.Deserialize<Dictionary<string, object>>(rowConfigInfo);
		bool isComplete = false;
		try{
			// Only a status of "1" counts as complete; a missing status or a null root lands in
			// the catch and leaves this false.
			isComplete = rootDic["status"].ToString() == "1" ? true : false;
		}catch(Exception){
			
		}

		if (isComplete){
            try {
                // A missing "data" key throws into the catch, which returns "success" instead of
                // config text.
                Dictionary<string, object> dataDic = rootDic["data"] as Dictionary<string, object>;
                result = UniShare.Json.JsonWriter.Serialize(dataDic);
            }catch(Exception) {
                result = "success";
            }
		}else{
			Debug.Log("empty game config info from server");
		}

		
		// Empty when the status is not complete, serialized data on success, or "success" when
		// data is missing.
		return result;
	}

    #endregion
}

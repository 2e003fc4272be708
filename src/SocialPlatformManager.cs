/*
 * Provides one shared social layer. It is a lazily created singleton that saves the chosen back
 * end (None, Facebook or ShareSdk) in PlayerPrefs and rebuilds that back end whenever it is
 * constructed. Public calls are forwarded to currentPlatform only while a back end is set; with
 * none set they do nothing or return null. Login, publish-permission login, user info and
 * profile-picture requests attach private handlers to the back end's events. Each handler detaches
 * itself and its partner handler, then re-raises the result on this class's own events. Without a
 * back end, the device id and device name serve as the player id and nickname.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SocialPlatformManager {

	/// <summary>
	/// PlayerPrefs key that holds the saved platform as its enum name; when it is missing the value
	/// read is "None".
	/// </summary>
	private const string	kSocialTypeKey 					= "SocialType";
	private static SocialPlatformManager	_instance;
	/// <summary>
	/// The first call constructs the instance, and that construction runs Init, which can create a
	/// back end straight away.
	/// </summary>
	public static SocialPlatformManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new SocialPlatformManager ();
		}
		return _instance;
	}
	private string playerID;
	private string nickName;
    
	/// <summary>
	/// Profile picture fetched after user info arrives; it stays null until that download calls
	/// back.
	/// </summary>
	private Texture2D thum;


    public string pageId = string.Empty;
    /// <summary>
    /// Starts as true and changes only when CheckIfPageLiked's callback reports a value.
    /// </summary>
    public bool isSocialPageLiked = true;
    public SocialPlatformManager()
    {
        // These fields are reset before Init because Init reads PlayerPrefs and may replace the
        // platform type and currentPlatform immediately.
        currentSocialPlatformType = SocialPlatformEnum.None;
        initialized = false;
        loggedin = false;
        isSocialPageLiked = true;
        Init();
    }

    public SocialPlatformEnum currentSocialPlatformType;
    public SocialPlatformBase currentPlatform;

    public event Action OnSocialPlatformInitComplete;
    public event Action OnSocialPlatformLoggedin;
    public event Action<SocialPlayerInfo> OnFriendRankUpdated;
    public event Action OnUserLogedInWithPublishPermissions;
    public event Action<string> OnUserFailedToLogedInWithPublishPermissions;


    public Action<List<SocialPlayerInfo>> rankCallback;
    public bool initialized;
    public bool loggedin;

    public event Action OnPlayerLoggedIn;
    public event Action<string> OnPlayerFailedToLoggIn;
    public event Action<SocialPlayerInfo> OnPlayerInfoArrived;
    public event Action<string> OnFailedToGetUserInfo;
    public event Action<AppRequestData> OnAppRequestReceive;
    public event Action<string,string> OnUserProfilePictureArrived;
	public event Action<string,string> OnFailedToGetUserProfilePicture;


    public void Init()
    {
        // For example, on a first run nothing is saved, so "None" is read and the blank platform
        // is installed. After a Facebook login the key holds "Facebook", and the next launch
        // recreates FacebookSocialPlatform without calling Login.
        string t = PlayerPrefs.GetString(kSocialTypeKey, SocialPlatformEnum.None.ToString());
        currentSocialPlatformType = EnumUtil.ParseEnum<SocialPlatformEnum>(t);
        SetSocialPlatform(currentSocialPlatformType);
    }

    public void SSOLoginStatusCheck(Action<bool> callback)
    {
        // Only a Facebook back end is asked; ShareSdk and None answer false at once.
        if (currentSocialPlatformType == SocialPlatformEnum.Facebook)
        {
            currentPlatform.SSOLoginStatusCheck(callback);
        }
        else
        {
            callback(false);
        }
    }


    public void LoginFacebook()
    {
        // SetSocialPlatform installs a new FacebookSocialPlatform, so the handlers below attach to
        // that new instance, before Login runs, so that a result raised during Login is still
        // caught.
        SetSocialPlatform(SocialPlatformEnum.Facebook);
        currentPlatform.OnUserLoggedIn += OnUserLoggedIn;
        currentPlatform.OnUserFailedToLogIn += OnUserFailedToLogin;
        currentPlatform.OnUserInfoArrived += OnUserInfoArrived;
        currentPlatform.OnFailedToGetUserInfo += OnUserInfoFailed;
        // The app-request handler is removed before it is added so that repeated logins on one
        // back end leave only one subscription. The other handlers remove themselves when they
        // fire.
        currentPlatform.OnAppRequestReceived -= OnAppRequestReceived;
        currentPlatform.OnAppRequestReceived += OnAppRequestReceived;
        currentPlatform.Login();
    }

    public void LoginWithPublishPermissions()
    {
        // When Facebook is on the phone, the existing back end is used as it is, so
        // currentPlatform must already be set. Otherwise a ShareSdk back end is created,
        // initialised and saved as the choice.
        if (TileGameManager.Instance.isFacebookOnPhone)
        {
            currentPlatform.OnUserLogedInWithPublishPermissions += OnUserLoggedInWithPublish;
            currentPlatform.OnUserFailedToLogedInWithPublishPermissions += OnUserFailedToLoginWithPublish;
            currentPlatform.LogInWithPublishPermissions();
        }
        else
        {
            SetSocialPlatform(SocialPlatformEnum.ShareSdk);
            currentPlatform.OnUserLogedInWithPublishPermissions += OnUserLoggedInWithPublish;
            currentPlatform.OnUserFailedToLogedInWithPublishPermissions += OnUserFailedToLoginWithPublish;
            currentPlatform.LogInWithPublishPermissions();
        }
    }

    public void Loggout()
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.Logout();
            // After logout the None choice is written to PlayerPrefs, so the next launch starts
            // without a back end.
            InitBlankPlatform();
        }
    }

    void SetSocialPlatform(SocialPlatformEnum platformType)
    {
        // initialized becomes true for every choice, None included.
        initialized = true;
        switch (platformType)
        {
            case SocialPlatformEnum.None:
                InitBlankPlatform();
                break;
            case SocialPlatformEnum.Facebook:
                currentSocialPlatformType = SocialPlatformEnum.Facebook;
                currentPlatform = new FacebookSocialPlatform();
                PlayerPrefs.SetString(kSocialTypeKey, SocialPlatformEnum.Facebook.ToString());
                PlayerPrefs.Save();
                break;
            case SocialPlatformEnum.ShareSdk:
                currentSocialPlatformType = SocialPlatformEnum.ShareSdk;
                currentPlatform = new ShareSdkSocialPlatform();
                (currentPlatform as ShareSdkSocialPlatform).init();
                PlayerPrefs.SetString(kSocialTypeKey, SocialPlatformEnum.ShareSdk.ToString());
                PlayerPrefs.Save();
                break;
            default:
                InitBlankPlatform();
                break;
        }

        // When this runs from the constructor, nobody can have subscribed yet, so only later calls
        // are heard.
        if (OnSocialPlatformInitComplete != null)
        {
            OnSocialPlatformInitComplete();
        }
    }

    public void InviteFriends(string title, string message, bool frictionless, int limit,
        Action<bool> callback)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.InviteFriends(title, message, frictionless, limit, callback);    
        }
    }


    void InitBlankPlatform()
    {
        currentSocialPlatformType = SocialPlatformEnum.None;
        currentPlatform = null;
		// With no back end, the device's unique identifier and name serve as the player id and
		// nickname.
		playerID = SystemInfo.deviceUniqueIdentifier;
		nickName = SystemInfo.deviceName;
        PlayerPrefs.SetString(kSocialTypeKey, SocialPlatformEnum.None.ToString());
        PlayerPrefs.Save();
    }
    
    public void GetFriendsProgressInfo(Action<Dictionary<string, int>> callback)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.GetFriendsProgress(callback);
        }
    }
    /// <summary>
    /// limit is passed through unchanged. With no back end this returns null, so callers must check
    /// the result.
    /// </summary>
    public List<string> GetInGameFriendsIds(int limit = 0)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            return currentPlatform.GetInGameFriendIds(limit);
        }
        return null;
    }
    public void PostScore(int levelId)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.PostScore(levelId);
        }
    }

    public void PostScreen(string msg = null, Action<bool> callback = null)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.PostScreen(msg, callback);
        }
    }

    public List<string> GetFriendsIds()
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            return currentPlatform.GetInvitableFriendIds();
        }
        return null;
    }

    public SocialPlayerInfo GetFriendInfoById(string id)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            return currentPlatform.GetFriendInfoById(id);
        }
        return null;
    }

    public void GetFriendsRankAtLevel(int levelId)
    {
    }

    public void DoFriendRequest(List<string> friendsList, string title, string msg, Dictionary<string, string> data,
        Action<bool> callback)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.DoFriendRequest(friendsList, title, msg, data, callback);
        }
    }

    public void CheckIfPageLiked(string pageId)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            // The result is only stored in isSocialPageLiked. With no back end, or if the back end
            // never calls back, the flag keeps its last value.
            currentPlatform.CheckIfPageLiked(pageId, (bool liked) =>
            {
                isSocialPageLiked = liked;
            });
        }
    }

    public void LikePage(string pageId)
    {
        if (currentSocialPlatformType != SocialPlatformEnum.None)
        {
            currentPlatform.LikePage(pageId);
        }
    }

	/// <summary>
	/// Right after construction with the None choice, this is the device identifier. With a saved
	/// back end it stays null until user info arrives.
	/// </summary>
	public string GetPlayerId()
	{
		return this.playerID;
	}
	public Texture2D GetPlayerPic()
	{
		return this.thum;
	}
	public string GetNickName()
	{
		return this.nickName;
	}

    public void GetUserProfilePicture(string userId, int width, int height)
	{
		if (currentSocialPlatformType != SocialPlatformEnum.None)
		{
			// Each handler is removed before being added, so repeated requests hold one
			// subscription. Because both handlers are removed again when either fires, only the
			// first answer among overlapping requests is forwarded.
			currentPlatform.OnUserProfilePictureArrived -= OnUserProfilePictureArrive;
			currentPlatform.OnUserProfilePictureArrived += OnUserProfilePictureArrive;
			currentPlatform.OnFailedToGetUserProfilePicture -= OnFailToGetUserProfilePicture;
			currentPlatform.OnFailedToGetUserProfilePicture += OnFailToGetUserProfilePicture;
			currentPlatform.GetUserProfilePicture(userId, width, height);
		}
		
	}
	
	//---------------------------------------------- event handlers
	void OnUserLoggedIn()
    {
        // Only the login pair is detached; the user-info and app-request handlers stay attached
        // for their own events.
        currentPlatform.OnUserLoggedIn -= OnUserLoggedIn;
        currentPlatform.OnUserFailedToLogIn -= OnUserFailedToLogin;
        if (OnPlayerLoggedIn != null)
        {
            OnPlayerLoggedIn();
        }
    }

    void OnUserFailedToLogin(string err)
    {
        currentPlatform.OnUserLoggedIn -= OnUserLoggedIn;
        currentPlatform.OnUserFailedToLogIn -= OnUserFailedToLogin;
        if (OnPlayerFailedToLoggIn != null)
        {
            OnPlayerFailedToLoggIn(err);
        }
    }

    void OnUserLoggedInWithPublish()
    {
        currentPlatform.OnUserLogedInWithPublishPermissions -= OnUserLoggedInWithPublish;
        currentPlatform.OnUserFailedToLogedInWithPublishPermissions -= OnUserFailedToLoginWithPublish;
        if (OnUserLogedInWithPublishPermissions != null)
        {
            OnUserLogedInWithPublishPermissions();
        }
    }

    void OnUserFailedToLoginWithPublish(string err)
    {
        currentPlatform.OnUserLogedInWithPublishPermissions -= OnUserLoggedInWithPublish;
        currentPlatform.OnUserFailedToLogedInWithPublishPermissions -= OnUserFailedToLoginWithPublish;
        if (OnUserFailedToLogedInWithPublishPermissions != null)
        {
            OnUserFailedToLogedInWithPublishPermissions(err);
        }
    }

    void OnUserInfoArrived(SocialPlayerInfo info)
    {
        currentPlatform.OnUserInfoArrived -= OnUserInfoArrived;
        currentPlatform.OnFailedToGetUserInfo -= OnUserInfoFailed;
        
        // The id and nickname replace their earlier values before the picture download starts.
        // thum is set later, so OnPlayerInfoArrived can fire while it is still null.
        playerID = info.id;
        nickName = info.nickName;

        ConnectionCenter.GetInstance().GetPicByAddress(info.profilePictureAddress, 5f, 10f, (pic) => {
            thum = pic;
        });

        if (OnPlayerInfoArrived != null)
        {
            OnPlayerInfoArrived(info);
        }
    }

    void OnUserInfoFailed(string err)
    {
        currentPlatform.OnUserInfoArrived -= OnUserInfoArrived;
        currentPlatform.OnFailedToGetUserInfo -= OnUserInfoFailed;
        if (OnFailedToGetUserInfo != null)
        {
            OnFailedToGetUserInfo(err);
        }
    }

    void OnAppRequestReceived(AppRequestData data)
    {
        // The handler detaches after the first request, so later app requests are not forwarded
        // until LoginFacebook attaches it again.
        currentPlatform.OnAppRequestReceived -= OnAppRequestReceived;
        if (OnAppRequestReceive != null)
        {
            OnAppRequestReceive(data);
        }
    }
   
    void OnUserProfilePictureArrive(string userId,string url)
    {
        currentPlatform.OnUserProfilePictureArrived -= OnUserProfilePictureArrive;
        currentPlatform.OnFailedToGetUserProfilePicture -= OnFailToGetUserProfilePicture;
        if (OnUserProfilePictureArrived != null)
        {
            OnUserProfilePictureArrived(userId,url);
        }
    }

    void OnFailToGetUserProfilePicture(string userId,string err)
    {
        currentPlatform.OnUserProfilePictureArrived -= OnUserProfilePictureArrive;
        currentPlatform.OnFailedToGetUserProfilePicture -= OnFailToGetUserProfilePicture;
        if (OnFailedToGetUserProfilePicture != null)
        {
            OnFailedToGetUserProfilePicture(userId,err);
        }
    }
}

/*
 * Drives the login screen: every login button stays hidden behind a loading effect until three
 * readiness flags are set. Those flags are game data from GameManager's start event, last login
 * info, and on phones the result of a 3-second sign-in status check. Once all three are set, it
 * shows either the regular list buttons or the loginDirectlyButton/switchPlatformButton pair.
 * Platform logins subscribe four SocialPlatformManager events and race a countdown in Update, and
 * whichever finishes first unsubscribes them. Logins end in a ConnectionManager login request or,
 * without a server, in local save data and OnUserLogined, which loads the next scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LoginPanel : GameBasePanel
{
	public List<LoginButtonComponent> buttonList = new List<LoginButtonComponent>();

	public Transform loginDirectlyButton;
	public Transform switchPlatformButton;
	public Transform plantFormButton;
	public Transform aboutUsButton;
	public UITexture splash;
	public Transform loadingTran;
	
	private LoginButtonComponent _currentButton;
	
	/// <summary>
	/// Readiness flags. Whichever of OnGameDataComplete, OnLastInfoUpdated or the sign-in check
	/// sets the last one reveals the buttons, so each path checks the other two before touching the
	/// UI.
	/// </summary>
	private bool _isLastInfoUpdated = false;
	private bool _isGameConfigGetted = false;
	private bool _isLoginChecked = false;
	/// <summary>
	/// True only when the sign-in status check reported success; together with a Facebook last
	/// login type it selects the switch pair instead of the regular buttons.
	/// </summary>
	private bool _isSSOCheckTrue = false;
	private ExceptionTran _excTran = null;
	
	/// <summary>
	/// Two countdowns share countDownSecond: SSOTimeOutCount drives the 3-second check timeout and
	/// loginCountDown the 5-second login timeout, and each start writes countDownSecond first.
	/// </summary>
	private bool SSOTimeOutCount = false;
	private float countDownSecond = 0f;
	private bool loginCountDown = false;
	
	/// <summary>
	/// Scheduled timeout notification, cancelled when the app resumes or by CancelAllNotifications
	/// in OnUserLogined.
	/// </summary>
	PRILANEXLocalNotification notify;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// 监听用户点击
		UIEventListener.Get(loginDirectlyButton.gameObject).onClick += OnClickEvent;
		// 监听用户滚动
		UIEventListener.Get(loginDirectlyButton.gameObject).onDrag += OnDragEvent;
		
		UIEventListener.Get(switchPlatformButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(switchPlatformButton.gameObject).onDrag += OnDragEvent;
		
		UIEventListener.Get(plantFormButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(plantFormButton.gameObject).onDrag += OnDragEvent;
		
		UIEventListener.Get(aboutUsButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(aboutUsButton.gameObject).onDrag += OnDragEvent;

		GetLoadingEffect(loadingTran);

		// Returning here still leaves the four fixed buttons wired; list buttons stay hidden until
		// LoginButtonsEnable(true) runs.
		if(buttonList == null || buttonList.Count <= 0)
		{
			return;
		}
		
		foreach(LoginButtonComponent information in buttonList)
		{			
			WidgetEnable(information.buttonTran, false);
			// 监听用户点击
			UIEventListener.Get(information.buttonTran.gameObject).onClick += OnClickEvent;
			// 监听用户滚动
			UIEventListener.Get(information.buttonTran.gameObject).onDrag += OnDragEvent;
		}
	}
	
	/// <summary>
	/// Routes a clicked object to its handler; a list button is matched by its own GameObject and
	/// handled by StartHandle.
	/// </summary>
	protected override void EventButtonGroup (GameObject go)
	{
		if(go == null)
		{
			return;
		}
		
		if(loginDirectlyButton.gameObject == go)
		{
			LoginDirectlyHandle(go);
		}
		else if(switchPlatformButton.gameObject == go)
		{
			SwitchPlatformHandle(go);
		}
		
		if(plantFormButton.gameObject == go)
		{
			PlantFormHandle(go);
		}
		else if(aboutUsButton.gameObject == go)
		{
			AboutUsHandle(go);
		}
		else
		{
			foreach(LoginButtonComponent button in buttonList)
			{
				if(button.gameObject == go)
				{
					StartHandle(go);
					break;
				}
			}
		}
	}
	
	private void AboutUsHandle(GameObject go)
	{
		PanelController.DisplayPanel(UIPanelEnum.AboutUsPanel);
	}
	
	public override void Open (WindowInfo info)
	{
		base.Open (info);
		
		// This subscription is removed in OnUserLogined before the scene changes.
		GameManager.Instance().OnGameStartEvent += OnGameDataComplete;
	}
	
	protected override void Start ()
	{
		base.Start();
		
		// When billing supplies a splash it covers the screen for 3 seconds through
		// ScheduledTaskManager.
		if (BillingManager.Instance.HasSplash())
		{
			splash.enabled = true;
			ScheduledTaskManager.main.WaitFor(3f).Then(delegate() {
				splash.enabled = false;
			});
		}
		else
		{
			splash.enabled = false;
		}

		if(CurveLibrary.Instance.exceptionTran != null)
		{
			_excTran = CurveLibrary.Instance.exceptionTran;
		}
		// Both button groups start hidden behind the loading effect until the readiness flags line
		// up.
		SetLoadingEffectEnable(true);
		LoginButtonsEnable(false);
		SwitchLoginButtonsEnable(false);

		if(TileGameManager.Instance.isFacebookOnPhone)
		{
			SSOLoginStatusCheck();
		}
		else
		{
			// Without the phone sign-in there is nothing to check, so the check counts as done and
			// Facebook-type list buttons are deactivated outright.
			_isLoginChecked = true;
			foreach(LoginButtonComponent button in buttonList)
			{
				if(button.loginEnum == LoginTypeEnum.Facebook)
				{
					button.gameObject.SetActive(false);
				}
			}
		}
	}
	
	private void Update()
	{
		if(SSOTimeOutCount)
		{
			// At about 60 frames per second a 3-second timeout runs roughly 180 frames (3 /
			// 0.0167) before the else branch fires.
			if(countDownSecond>0)
			{
				countDownSecond-=Time.deltaTime;
			}
			else
			{
				SSOTimeOutCount = false;
				SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
				SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
				SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
				SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
				// If the check callback already set _isLoginChecked the timeout only unsubscribes;
				// otherwise it treats the check as failed and logs out.
				if(!_isLoginChecked)
				{
					Debug.Log("SSO Countdown : false");
					_isLoginChecked = true;
					_isSSOCheckTrue = false;
					// Buttons appear here only if the other two flags are set; otherwise
					// OnGameDataComplete or OnLastInfoUpdated shows them later.
					if(_isGameConfigGetted && _isLastInfoUpdated)
					{
						SocialPlatformManager.GetInstance().Loggout();
						SetLoadingEffectEnable(false);
						SwitchLoginButtonsEnable(false);
						LoginButtonsEnable(true);
					}
				}
			}
		}
		
		// Login timeout: handlers are removed first so a late result cannot act on this panel,
		// then the user is logged out and shown the network exception.
		if(loginCountDown)
		{
			if(countDownSecond>0)
			{
				countDownSecond-=Time.deltaTime;
			}
			else
			{
				loginCountDown = false;
				SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
				SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
				SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
				SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
				
				Debug.Log("GetInfoInTime Countdown : false");
				SocialPlatformManager.GetInstance().Loggout();
				SetLoadingEffectEnable(false);
				SwitchLoginButtonsEnable(false);
				LoginButtonsEnable(true);
				PlayException(_excTran, ExceptionEnum.NeedNetwork);
			}
		}
	}

	/// <summary>
	/// Subscribes all four platform events before starting the check so events raised during it are
	/// caught; the 3-second timer in Update gives up if no answer arrives.
	/// </summary>
	private void SSOLoginStatusCheck()
	{
		SocialPlatformManager.GetInstance().OnPlayerLoggedIn += OnPlayerLoggedIn;
		SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn += OnPlayerFailedToLoggIn;
		SocialPlatformManager.GetInstance().OnPlayerInfoArrived += OnPlayerInfoArrived;
		SocialPlatformManager.GetInstance().OnFailedToGetUserInfo += OnFailedToGetUserInfo;
		countDownSecond = 3f;
		SSOTimeOutCount = true;
		
		SocialPlatformManager.GetInstance().SSOLoginStatusCheck((x)=>{
			// An answer arriving after the timeout is ignored because the timeout already set
			// _isLoginChecked.
			if(!_isLoginChecked)
			{
				SSOTimeOutCount = false;
				_isLoginChecked = true;
				if(x)
				{
					// On success the four handlers stay subscribed, so a login started later from
					// loginDirectlyButton still reports through them.
					_isSSOCheckTrue = true;
					if(_isGameConfigGetted && _isLastInfoUpdated)
					{
						SetLoadingEffectEnable(false);
						LoginButtonsEnable(false);
						SwitchLoginButtonsEnable(true);
					}
				}
				else
				{
					_isSSOCheckTrue = false;
					if(_isGameConfigGetted && _isLastInfoUpdated)
					{
						SetLoadingEffectEnable(false);
						SwitchLoginButtonsEnable(false);
						LoginButtonsEnable(true);
					}
					// On failure the handlers are removed; FaceBookLogin subscribes them again
					// when the user picks that login.
					SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
					SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
					SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
					SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
				}
			}
		});
	}

	/// <summary>
	/// The switch pair is shown only when the last login was Facebook and the check succeeded; for
	/// example LastloginType None with a successful check still gives the regular buttons.
	/// </summary>
	private void OnGameDataComplete()
	{
		_isGameConfigGetted = true;
		if(_isLastInfoUpdated && _isLoginChecked)
		{
			SetLoadingEffectEnable(false);
			
			if(ConnectionManager.Instance.LastloginType == LoginTypeEnum.Facebook && _isSSOCheckTrue)
			{
				LoginButtonsEnable(false);
				SwitchLoginButtonsEnable(true);
			}
			else
			{
				SwitchLoginButtonsEnable(false);
				LoginButtonsEnable(true);
			}
		}
	}
	
	/// <summary>
	/// Same reveal logic as OnGameDataComplete with the roles of the two flags swapped.
	/// </summary>
	private void OnLastInfoUpdated()
	{
		_isLastInfoUpdated = true;
		if(_isGameConfigGetted && _isLoginChecked)
		{
			SetLoadingEffectEnable(false);
			
			if(ConnectionManager.Instance.LastloginType == LoginTypeEnum.Facebook && _isSSOCheckTrue)
			{
				LoginButtonsEnable(false);
				SwitchLoginButtonsEnable(true);
			}
			else
			{
				SwitchLoginButtonsEnable(false);
				LoginButtonsEnable(true);
			}
		}
	}
	
	private void LoginDirectlyHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		if(isExcPlaying && _excTran != null)
		{
			CloseExcepDirectly(_excTran);
		}
		// On a phone this starts the platform login and relies on handlers left subscribed by a
		// successful SSOLoginStatusCheck; the 5-second countdown and the scheduled notification
		// cover a login that never returns.
		if(TileGameManager.Instance.isFacebookOnPhone)
		{
			SwitchLoginButtonsEnable(false);
			SetLoadingEffectEnable(true);
			SocialPlatformManager.GetInstance().LoginFacebook();
			
			countDownSecond = 5f;
			loginCountDown = true;
			notify = NotificationManager.GetInstance().CreateAndScheduleNotification(25,"Facebook Connection Timeout","Connection to facebook timeout, please click to return to game.",true,0);
		}
		else
		{
			// Without phone sign-in the login is simulated with a fixed OpenID and nickname "me"
			// and sent straight to the server.
			SetLoadingEffectEnable(true);
			ConnectionManager.Instance.connectFacebookSuc = true;
			ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.Facebook;
			ConnectionManager.Instance.OpenID = "21230321421101679900123321";
			
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("openid",ConnectionManager.Instance.OpenID);
			dic.Add("nickname","me");
			ConnectionManager.Instance.SentLoginRequest(dic);
		}
	}
	
	private void SwitchPlatformHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		if(isExcPlaying && _excTran != null)
		{
			CloseExcepDirectly(_excTran);
		}
		// Drops the remembered session: logs out, swaps the pair for the regular buttons and
		// detaches the platform handlers so old results are ignored.
		SocialPlatformManager.GetInstance().Loggout();
		SwitchLoginButtonsEnable(false);
		LoginButtonsEnable(true);
		SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
		SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
		SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
		SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
	}
	
	private void PlantFormHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

		SetLoadingEffectEnable(true);
		// Calls BillingManager's login and then continues as a guest login; _currentButton keeps
		// whatever a list button last set, or null.
		BillingManager.Instance.Login(false);
		
		TouristLogin();
	}
	
	private void StartHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		SetLoadingEffectEnable(true);
		
		// loginEnum None means guest login and Facebook means platform login; other values only
		// turn on the loading effect.
		_currentButton = go.GetComponent<LoginButtonComponent>();
		
		// 游客
		if(_currentButton.loginEnum == LoginTypeEnum.None)
		{
			TouristLogin();
		}
		else if(_currentButton.loginEnum == LoginTypeEnum.Facebook)
		{
			FaceBookLogin();
		}
	}
	
	// 匿名登录
	private void TouristLogin()
	{
		// With a server, a request with an empty openid is sent, and a login already in progress
		// makes this return without doing anything.
		if(TileGameManager.Instance.isConnectServer)
		{
			if(ConnectionManager.Instance.isConnecting)return;
			if(isExcPlaying && _excTran != null)
			{
				CloseExcepDirectly(_excTran);
			}
			
			ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.None;
			if(_currentButton != null)
				ConnectionManager.Instance.LoginTypeEnum = _currentButton.loginEnum;

			LoginButtonsEnable(false);
			
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("openid","");
			dic.Add("nickname","me");
			ConnectionManager.Instance.SentLoginRequest(dic);
		}
		else
		{
			// Without a server the device Uuid becomes the account, player data comes from local
			// saves, and OnUserLogined finishes at once.
			ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.None;
			if(_currentButton != null)
				ConnectionManager.Instance.LoginTypeEnum = _currentButton.loginEnum;
			LoginButtonsEnable(false);
			ConnectionManager.Instance.Account = ConnectionManager.Instance.Uuid;
			
			// deleteLocalData forces a fresh InitPlayerInfo for the account on every guest login.
			if(TileGameManager.Instance.deleteLocalData)
			{
				ConnectionManager.Instance.InitPlayerInfo(ConnectionManager.Instance.Account);
			}
			
			// A stored "NewPassWord" value of "1" triggers one reset of the player info; writing
			// "0" back keeps it from repeating.
			if(EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(),"NewPassWord"))
			{
				string tutorial = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(), "NewPassWord");
				if(tutorial == "1")
				{
					ConnectionManager.Instance.InitPlayerInfo(ConnectionManager.Instance.Account);
					EasySaveManager.SaveCommonString("0",FileEnum.CommonInfo.ToString(),"NewPassWord");
				}
			}
			
			// An existing CurPlayID entry means a saved player; otherwise a new one is created for
			// the account.
			if(EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account,FileEnum.PlayerInfo.ToString(),"CurPlayID"))
			{
				ConfigContext.Instance.SetPlayerInfo(ConnectionManager.Instance.Account);
			}
			else
			{
				ConfigContext.Instance.CreateNewPlayerInfo(ConnectionManager.Instance.Account);
			}
			OnUserLogined();
		}
 	}
	
	// Facebook登录
	private void FaceBookLogin()
	{
		// Does nothing when isConnectServer is false, and returns early while a connection is in
		// progress.
		if(TileGameManager.Instance.isConnectServer)
		{
			if(ConnectionManager.Instance.isConnecting) return;
			if(isExcPlaying && _excTran != null)
			{
				CloseExcepDirectly(_excTran);
			}

			if(TileGameManager.Instance.isFacebookOnPhone)
			{
				// Handlers are attached before LoginFacebook so that an immediate result is not
				// missed.
				SocialPlatformManager.GetInstance().OnPlayerLoggedIn += OnPlayerLoggedIn;
				SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn += OnPlayerFailedToLoggIn;
				SocialPlatformManager.GetInstance().OnPlayerInfoArrived += OnPlayerInfoArrived;
				SocialPlatformManager.GetInstance().OnFailedToGetUserInfo += OnFailedToGetUserInfo;
				
				LoginButtonsEnable(false);
				SetLoadingEffectEnable(true);
				SocialPlatformManager.GetInstance().LoginFacebook(); // Facebook登录
				
				countDownSecond = 5f;
				loginCountDown = true;
				notify = NotificationManager.GetInstance().CreateAndScheduleNotification(25,"Facebook Connection Timeout","Connection to facebook timeout, please click to return to game.",true,0);
			}
			else
			{
				// The off-phone path simulates success with the fixed OpenID, as
				// LoginDirectlyHandle does.
				LoginButtonsEnable(false);
				SwitchLoginButtonsEnable(false);
				ConnectionManager.Instance.connectFacebookSuc = true;
				ConnectionManager.Instance.LoginTypeEnum = _currentButton.loginEnum;
				ConnectionManager.Instance.OpenID = "21230321421101679900123321";
				
				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("openid",ConnectionManager.Instance.OpenID);
				dic.Add("nickname","me");
				ConnectionManager.Instance.SentLoginRequest(dic);
			}
		}
	}
	
	private void OnPlayerLoggedIn()
	{
		Debug.Log("====OnPlayerLoggedIn====");
		// Only the login-result handlers are removed here; the profile handlers stay attached for
		// OnPlayerInfoArrived or OnFailedToGetUserInfo.
		SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
		SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
	}
	
	private void OnPlayerFailedToLoggIn(string _str)
	{
		Debug.Log("====OnPlayerFailedToLoggIn====");
		// Stops both countdowns so Update does not repeat the logout, then resets to the regular
		// buttons with a network exception.
		SSOTimeOutCount = false;
		loginCountDown = false;
		
		SocialPlatformManager.GetInstance().OnPlayerLoggedIn -= OnPlayerLoggedIn;
		SocialPlatformManager.GetInstance().OnPlayerFailedToLoggIn -= OnPlayerFailedToLoggIn;
		SocialPlatformManager.GetInstance().Loggout();
		SetLoadingEffectEnable(false);
		SwitchLoginButtonsEnable(false);
		LoginButtonsEnable(true);
		
		PlayException(_excTran, ExceptionEnum.NeedNetwork);
	}
	
	private void OnPlayerInfoArrived(SocialPlayerInfo _info)
	{
		SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
		SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
		// Clearing the countdowns keeps the 5-second timeout from logging out a user whose profile
		// has arrived; a null profile is handled like OnFailedToGetUserInfo.
		SSOTimeOutCount = false;
		loginCountDown = false;
		
		if(_info == null)
		{
			Debug.Log("====OnFailedToGetUserInfo");
			SetLoadingEffectEnable(false);
			LoginButtonsEnable(true);
			SwitchLoginButtonsEnable(false);
			PlayException(_excTran, ExceptionEnum.NeedNetwork);
		}
		else
		{
			Debug.Log("====OnPlayerInfoArrived: " + _info.id + " " + _info.nickName);
			ConnectionManager.Instance.SelfInfo = _info;
			
			LoginButtonsEnable(false);
			SwitchLoginButtonsEnable(false);
			
			FacebookLoginning();
		}
	}
	
	private void OnFailedToGetUserInfo(string _str)
	{
		SocialPlatformManager.GetInstance().OnPlayerInfoArrived -= OnPlayerInfoArrived;
		SocialPlatformManager.GetInstance().OnFailedToGetUserInfo -= OnFailedToGetUserInfo;
		SSOTimeOutCount = false;
		loginCountDown = false;
		
		Debug.Log("====OnFailedToGetUserInfo: " + _str);
		SetLoadingEffectEnable(false);
		LoginButtonsEnable(true);
		SwitchLoginButtonsEnable(false);
		PlayException(_excTran, ExceptionEnum.NeedNetwork);
	}
	
	private void FacebookLoginning()
	{
		// Sends the profile id and nickname from SelfInfo, so OnPlayerInfoArrived must have stored
		// a non-null SelfInfo first.
		ConnectionManager.Instance.connectFacebookSuc = true;
		ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.Facebook;
		ConnectionManager.Instance.OpenID = ConnectionManager.Instance.SelfInfo.id;
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("openid",ConnectionManager.Instance.SelfInfo.id);
		dic.Add("nickname",ConnectionManager.Instance.SelfInfo.nickName);
		ConnectionManager.Instance.SentLoginRequest(dic);
	}

	private void OnSetLoadingEffect(object _obj)
	{
		// A null argument counts as false; a non-bool value makes the cast throw
		// InvalidCastException.
		bool able = false;
		if(_obj != null)
		{
			able = (bool)_obj;
		}
		Debug.Log("OnSetLoadingEffect "+able);
		SetLoadingEffectEnable(able);
	}
	
	private void OnCancelDataCombin(object _obj)
	{
		// After a cancelled login, the network exception shows only for a true argument, a guest
		// last login restores the Uuid account, and the login buttons return.
		if(_obj != null)
		{
			bool need = (bool)_obj;
			if(need)
			{
				PlayException(_excTran, ExceptionEnum.NeedNetwork);
			}
		}
		ConnectionManager.Instance.connectFacebookSuc = false;
		ConnectionManager.Instance.isConnecting = false;
		if(ConnectionManager.Instance.LastloginType == LoginTypeEnum.None)
		{
			ConnectionManager.Instance.LoginTypeEnum = LoginTypeEnum.None;
			ConnectionManager.Instance.Account = ConnectionManager.Instance.Uuid;
		}
		
		SocialPlatformManager.GetInstance().Loggout();
		LoginButtonsEnable(true);
	}

	private void OnUserLogined()
	{
		Debug.Log("User Login");
		LoginButtonsEnable(false);
		SwitchLoginButtonsEnable(false);
		
		// Energy and item data are restored before the scene load; OnGameDataComplete is detached
		// first, and every notification, the timeout one included, is cancelled.
		GameManager.Instance().EnergySystem.DeserializeEnergy();
		GameManager.Instance().EnergySystem.InitNewEnergy();
		
		GameManager.Instance().ItemSystem.DeserializeCoinFactory ();
		GameManager.Instance().ItemSystem.DeserializeBackpack ();
		
		SetLoadingEffectEnable(false);
		
		GameManager.Instance().OnGameStartEvent -= this.OnGameDataComplete;
		Loader.LoadScene("UITest");
		NotificationManager.GetInstance().CancelAllNotifications();
	}
	
	private void LoginButtonsEnable(bool isShow)
	{
		// With an empty buttonList this returns before aboutUsButton and plantFormButton are
		// touched; those two show only when BillingManager allows, and only list buttons and
		// plantFormButton get the 1-second looping curve02 tween.
		if(buttonList == null || buttonList.Count <= 0)
		{
			return;
		}
		
		foreach(LoginButtonComponent information in buttonList)
		{
			WidgetEnable(information.buttonTran, isShow);
		}

		if(BillingManager.Instance.HasAboutUs())
		{
			WidgetEnable(aboutUsButton, isShow);
		}
		else
		{
			WidgetEnable(aboutUsButton, false);
		}
		if(BillingManager.Instance.HasLogin())
		{
			WidgetEnable(plantFormButton, isShow);
		}
		else
		{
			WidgetEnable(plantFormButton, false);
		}
		if(isShow)
		{
			foreach(LoginButtonComponent information in buttonList)
			{
				CurveInfo curveInfo = new CurveInfo();		
				curveInfo.tranObj = information.buttonTran;
				curveInfo.timeObj = 1f;
				curveInfo.curveObj = CurveLibrary.Instance.curve02;
				PlayCurveLoop(curveInfo);
			}
			if(BillingManager.Instance.HasLogin())
			{
				CurveInfo curveInfo = new CurveInfo();		
				curveInfo.tranObj = plantFormButton;
				curveInfo.timeObj = 1f;
				curveInfo.curveObj = CurveLibrary.Instance.curve02;
				PlayCurveLoop(curveInfo);
			}
		}
		else
		{
			foreach(LoginButtonComponent information in buttonList)
			{
				CancelPlayLeanTween(information.buttonTran.gameObject);		
			}
			if(BillingManager.Instance.HasLogin())
			{
				CancelPlayLeanTween(plantFormButton.gameObject);
			}
		}
	}
	
	private void SwitchLoginButtonsEnable(bool isShow)
	{
		// Shows or hides the loginDirectlyButton/switchPlatformButton pair together, with the same
		// 1-second looping tween when shown.
		if(loginDirectlyButton == null || switchPlatformButton == null)
		{
			return;
		}
		
		WidgetEnable(loginDirectlyButton, isShow);
		WidgetEnable(switchPlatformButton, isShow);
		
		if(isShow)
		{
			CurveInfo curveInfo = new CurveInfo();		
			curveInfo.tranObj = loginDirectlyButton;
			curveInfo.timeObj = 1f;
			curveInfo.curveObj = CurveLibrary.Instance.curve02;
			PlayCurveLoop(curveInfo);
			
			CurveInfo curveInfo1 = new CurveInfo();		
			curveInfo1.tranObj = switchPlatformButton;
			curveInfo1.timeObj = 1f;
			curveInfo1.curveObj = CurveLibrary.Instance.curve02;
			PlayCurveLoop(curveInfo1);
		}
		else
		{
			CancelPlayLeanTween(loginDirectlyButton.gameObject);
			CancelPlayLeanTween(switchPlatformButton.gameObject);
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// On resume the pending timeout notification is cancelled so it does not fire after the
		// user returned.
		if(!pause)
		{
			if(notify!=null)
				NotificationManager.GetInstance().CancelNotification(notify);
		}
	}
	
	public override void Close ()
	{
		base.Close ();
	}
}

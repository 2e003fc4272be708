/*
 * Runs the overlay UI of the map screen: the sliding button bars, the lives, coin and star labels,
 * the mail badge, and the ad, app-wall and offerwall buttons. Awake wires every button to
 * OnClickEvent, and EventButtonGroup, which overrides the base panel's hook, sends each click to a
 * handler. Most handlers slide the bars off-screen with OnUnShowMapButtons and open another panel
 * through PanelController, and Open slides the bars back with ShowMapButtons. Shared state ties
 * these together: canClickOrDrag lets only one panel-opening click through at a time,
 * iconSparkActive guards the timed icon spark, and isMoreAppButtonTrue with loadAppWallCount drive
 * the one-second app-wall polling loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniShare.Json;

public class MapPanel : GameBasePanel {
		public Transform _buttonGroup;
		public Transform rightTopTran;		//右上
		public Transform _shopButton;
		public Transform _backPackButton;
		public Transform _starButton;
		public Transform _dailyLoadButton;
		public Transform _addLifeButton;
		public Transform _addCoinButton;
		public Transform _mailButton;
		public Transform firstChargeButton;
		public Transform deleteAdvButton;
		public Transform moreAppButton;
		public Transform kyOfferwallButton;
		public Transform coinTran;				//金币展示的trans
		public Transform lifeTran;				//生命展示的trans
		public GameObject iconEffect;		//生命，金币 闪烁效果

		public TextMeshProController _starLabel;	
		public Transform _ownParent;		//顶部信息栏
		public Transform _mailCountTran;		//邮件个数
		public TextMeshProController _mailcountLabel;
		public TextMeshProController _livesLabel;
		public TextMeshProController _timeToResumeLabel;
		public TextMeshProController _coinLabel;
		public Transform mapLabelTran;			//朋友信息展示的trans

		/// <summary>
		/// Set by the GetMapMail callback, and true only when at least one request remains after
		/// the Send:Key entries are subtracted.
		/// </summary>
		private bool _hasMessage = false;	//是否有信息
		/// <summary>
		/// The raw array taken from the "data" field of the last app-request response, or null when
		/// there was none.
		/// </summary>
		private object [] _friendsMsgs = null; //消息内容
		private BackGroundControl _backGroundControl = null;
		/// <summary>
		/// Friend name labels now on the map; OnShowFriendInfo checks friendId against this list so
		/// each friend gets at most one label.
		/// </summary>
		public List<FriendMapInfo> _friendMapInfoList = null;	//展示当前已加好友的头像
		/// <summary>
		/// Reset to 0 at the start of every GetMapMail pass, then raised once for each Send:Key
		/// request found.
		/// </summary>
		private int _keyCount = 0;		//领取礼物的次数
		/// <summary>
		/// True while one InvokeIconSpark call is pending, so ActiveIconSpark never stacks a second
		/// Invoke.
		/// </summary>
		private bool iconSparkActive = false;	//生命 和 金币 的闪烁效果是否开启
		/// <summary>
		/// Counts consecutive polls in UpdateMoreAppButton that found the app wall unavailable; at
		/// 5 it forces a reload and drops back to 0.
		/// </summary>
		private int loadAppWallCount = 0;
		/// <summary>
		/// Tracks whether moreAppButton is currently enabled by this class, so each show or hide is
		/// applied once per change instead of on every poll.
		/// </summary>
		private bool isMoreAppButtonTrue = false;

		public bool hasMessage
		{
			get { return _hasMessage;}
		}

		public object [] friendsMessages
		{
			get { return _friendsMsgs;}
		}

		protected override void Awake()
		{
			base.Awake();

			PlayerPrefs.SetInt("NotFirstInstall",1);		
			//检查是否保存本地数据
			if(ConnectionManager.Instance.Account == ConnectionManager.Instance.Uuid)
			{
				EasySaveManager.SaveCommonString("1",FileEnum.CommonInfo.ToString(),"HasLocalData");
			}

			ConnectionManager.Instance.isConnecting = false;
			
			// Many methods below use this reference without a null check, so a BackGroundControl
			// must exist in the scene before Awake runs.
			_backGroundControl = GameObjectUtil.FindObjectByType<BackGroundControl>();
			_friendMapInfoList = new List<FriendMapInfo>();
			GetMapMail();
			
			// Opens the click gate; EventButtonGroup closes it before opening a panel, and
			// DailyLoadHandle reopens it when no panel opens.
			canClickOrDrag = true;

			// Every button gets a click and a drag handler, except the star button, which gets
			// only a click handler to StarHandle.
			UIEventListener.Get(_shopButton.gameObject).onClick += OnClickEvent;	//商店
			UIEventListener.Get(_shopButton.gameObject).onDrag += OnDragEvent;
			UIEventListener.Get(_backPackButton.gameObject).onClick += OnClickEvent;	//背包
			UIEventListener.Get(_backPackButton.gameObject).onDrag += OnDragEvent;
			UIEventListener.Get(_starButton.gameObject).onClick += StarHandle;		//会员
			UIEventListener.Get(_dailyLoadButton.gameObject).onClick += OnClickEvent;	//转盘
			UIEventListener.Get(_dailyLoadButton.gameObject).onDrag += OnDragEvent;
			UIEventListener.Get(_addLifeButton.gameObject).onClick += OnClickEvent;		//加命
			UIEventListener.Get(_addLifeButton.gameObject).onDrag += OnDragEvent;
			UIEventListener.Get(_addCoinButton.gameObject).onClick += OnClickEvent;		//加币
			UIEventListener.Get(_addCoinButton.gameObject).onDrag += OnDragEvent;
			UIEventListener.Get(_mailButton.gameObject).onClick += OnClickEvent;			//留言
			UIEventListener.Get(_mailButton.gameObject).onDrag += OnDragEvent;

			UIEventListener.Get(firstChargeButton.gameObject).onClick += OnClickEvent;	//首充
			UIEventListener.Get(firstChargeButton.gameObject).onDrag += OnDragEvent;

			UIEventListener.Get(deleteAdvButton.gameObject).onClick += OnClickEvent;		//删除广告
			UIEventListener.Get(deleteAdvButton.gameObject).onDrag += OnDragEvent;

			UIEventListener.Get(moreAppButton.gameObject).onClick += OnClickEvent;		//右下角moreApp
			UIEventListener.Get(moreAppButton.gameObject).onDrag += OnDragEvent;

			UIEventListener.Get(kyOfferwallButton.gameObject).onClick += OnClickEvent;		//更新版本后，kyOfferwall
			UIEventListener.Get(kyOfferwallButton.gameObject).onDrag += OnDragEvent;

			// Read before the delay, so the lambda uses the play count as it stood at Awake.
			int playTimes = TileGameManager.Instance.playTimes;

			ScheduledTaskManager.main.WaitFor(2.5f).Then(()=>{	//地图上展示一些插屏和橫幅
				//暂定这么几率 
				if(GameConfigManager.Instance.toggleInterstitial && ConnectionManager.Instance.advEnabled)
				{
					// Odd counts show an interstitial, even non-zero counts a banner, zero
					// nothing: playTimes 1 gives (1+1)%2 == 0, an interstitial; playTimes 2 gives
					// 3%2 == 1 and is non-zero, a banner; playTimes 0 gives 1%2 == 1 and fails the
					// second test.
					if((playTimes+1)%2==0)
					{
						AdvertisementManager.GetInstance().ShowInterstitialAd();
					}
					else if(playTimes != 0)
					{
						AdvertisementManager.GetInstance().ShowBanner();
					}	
				}
			});

			// The button stays hidden until the polling started by UpdateMoreAppButton finds the
			// app wall loaded.
			WidgetEnable(moreAppButton,false);		//开启游戏时，将moreApp界面关闭
			isMoreAppButtonTrue = false;
			if(GameConfigManager.Instance.toggleAppWall)		//appwall是否开启
			{
				if(!AdvertisementManager.GetInstance().IsAppWallAvailable())	//Appwall是否已经加载
				{
					AdvertisementManager.GetInstance().LoadAppWall();			//游戏开始就加载apkwall
				}
				UpdateMoreAppButton();
			}	
		}

		/// <summary>
		/// Waiting zero seconds moves the check to a later frame; the cross promotion is shown only
		/// if it has not been shown yet.
		/// </summary>
		IEnumerator DelayShowCrossPromotion()
		{
			Debug.Log("@@@@@@@@@@@@@@@@@@?????????????????");
            yield return new WaitForSeconds(0f);
            Debug.Log("@@@@@@@@@@@@@@@@@@__++++++++++++");
            if(!CrossPromotionManager.Instance.IsCrossPromotionShowed())
			{
				CrossPromotionManager.Instance.ShowCrossPromotion();
			}
		}
		/// <summary>
		/// // 按钮点击事件
		/// </summary>
		/// <param name="go">Go.</param>
		override protected void EventButtonGroup(GameObject go)
		{
			// The first seven buttons share one pattern: reject the click while canClickOrDrag is
			// false, otherwise clear it before the handler runs, so a second tap while a panel is
			// opening is ignored. The delete-ads, more-app and offerwall buttons skip the gate and
			// leave it unchanged.
			if(go == _shopButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				ShopHandle(go);
			}
			else if(go == _backPackButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				BackpackHandle(go);
			}
			else if(go == _dailyLoadButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				DailyLoadHandle(go);
			}
			else if(go == _addLifeButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				AddLifeHandle(go);
			}
			else if(go == _addCoinButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				AddCoinHandle(go);
			}
			else if(go == _mailButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				MailHandle(go);
			}
			else if(go == firstChargeButton.gameObject)
			{
				if(canClickOrDrag == false)
				{
					return;
				}
				canClickOrDrag = false;

				FirstChargeHandle(go);
			}
			else if(go == deleteAdvButton.gameObject)
			{
				DeleteAdvHandle(go);
			}
			else if(go == moreAppButton.gameObject)
			{
				MoreAppHandle(go);
			}
			else if(go == kyOfferwallButton.gameObject)
			{
				KyOfferwallHandle(go);
			}
		}

		/// <summary>
		/// 更新地图
		/// </summary>
		private void OnRefeshAfterFB()
		{
            // Redraws the background map, queries mail again and rewrites the star total.
            RefreshMap();
			GetMapMail();

			OnUpdateStarLabel();
		}

		private void RefreshMap()
		{
			//地图刷新
			_backGroundControl.RefreshMapInBackGround();
		}
		///用于展示
		public int keyCount
		{
			// The number of Send:Key requests counted by the last GetMapMail callback that has
			// run.
			get { return _keyCount;}
		}
		/// <summary>
		///  显示收到礼物邮箱次数
		/// </summary>
		public void GetMapMail()
		{
            // Resets all mail state and shows the mail button with its count badge hidden; the
            // callback may hide the button again. Until the callback runs, hasMessage stays false
            // and keyCount stays 0.
            _friendsMsgs = null;
			_keyCount = 0;

			_hasMessage = false;
			WidgetEnable(_mailButton,true);			//显示邮箱
			WidgetEnable(_mailCountTran,false);

			if(ConnectionManager.Instance.connectFacebookSuc)		//facebook已绑定
			{
				ConnectionCenter.GetInstance().CheckAppRequest(
					delegate (string str)
					{
						Debug.Log("Message : " + str);
						//推送消息为null
						if(string.IsNullOrEmpty(str))
						{
							_hasMessage = false;
							WidgetEnable(_mailButton,false);
							Debug.Log("Has Message = " + _hasMessage);
						}
						else
						{
							// The response is expected to be a JSON object whose "data" field is
							// an array of request objects.
							Dictionary<string,object> data = JsonReader.Deserialize<Dictionary<string, object>>(str);
							object obj;
							if(data.TryGetValue("data", out obj))
							{
								object [] objs = obj as object [];

								if(objs != null && objs.Length > 0)		//有推送消息	
								{
									_hasMessage = true;
									_friendsMsgs = objs;
									if(friendsMessages != null &&  friendsMessages.Length > 0)
									{
										_keyCount = 0;
										foreach(object o in objs)
										{
											Dictionary<string,object> dic = o as Dictionary<string,object>;
											object value;
											
											// Each request's "data" string is split on ':', and
											// requests that read Send:Key while lockingArea is
											// false are deleted on the server by their id and
											// counted. For example, 3 requests of which 2 are
											// Send:Key give keyCount 2 and 3 - 2 = 1, so
											// hasMessage stays true.
											if(dic.TryGetValue("data",out value))
											{
												string desStr = value as string;
												string [] desArray = desStr.Split(':');
												if(desArray[0] == "Send" && desArray[1] == "Key" && TileGameManager.Instance.lockingArea == false)
												{
													if(dic.TryGetValue("id",out value))
													{
														List<string> list = new List<string>();
														list.Add(value as string);
														// The delete callback only logs, so a failed delete
														// leaves keyCount unchanged.
														ConnectionCenter.GetInstance().DeleteAppRequest(list,5,10,
															delegate (bool x)
															{
																Debug.Log("delete Key message");
															});
													}
													_keyCount ++;	//领取礼物的次数
													Debug.Log("keyCount : " + _keyCount);
												}
											}
										}

										//获取-送出=剩余，不大于0则没有未读留言
										if( (_friendsMsgs.Length - _keyCount) <= 0)
										{
											_hasMessage = false;
										}
									}
								}
								else
								{
									_hasMessage = false;
								}

								if(_hasMessage == true)		//有未读的留言
								{
									WidgetEnable(_mailCountTran,true);
									// The badge shows objs.Length, the total number of requests,
									// including the Send:Key ones counted above.
									_mailcountLabel.text = objs.Length.ToString();
								}

								Debug.Log("Has Message = " + _hasMessage);
							}
							else
							{
								// A response without a "data" field hides the mail button.
								WidgetEnable(_mailButton,false);
							}
						}
					}
				);
			}
			else
			{
				WidgetEnable(_mailButton,false);
			}
		}
		/// <summary>
		///   点击好友的头像后，显示好友头像的名字.
		/// </summary>
		/// <param name="_obj">_obj.</param>
		private void OnShowFriendInfo(object _obj)
		{
			// Takes a FriendMapInfo passed as object and returns early if a label already exists
			// for that friendId. Otherwise it instantiates the MapNameLabel prefab under
			// mapLabelTran at the friend's world position and fills in the nickname from
			// SocialPlatformManager, or an empty string. The label is stored on the info so
			// OnUnShowFriendInfo can destroy it later.
			if(_obj == null)
			{
				return;
			}

			FriendMapInfo _info = (FriendMapInfo)_obj;

			if(_friendMapInfoList != null && _friendMapInfoList.Count > 0)
			{
				foreach(FriendMapInfo _temp in _friendMapInfoList)
				{
					if(_temp.friendId == _info.friendId)
					{
						return;
					}
				}
			}
			//生成好友名字标签
			Transform _mapNameLabel = GameObjectUtil.LoadGameObject("Component/MapNameLabel");
			UILabel _mapLabel = GameObjectUtil.InstantiateObject(_mapNameLabel.transform).GetComponent<UILabel>();
			_mapLabel.transform.parent = mapLabelTran;
			_mapLabel.transform.position = _info.infoPos;
			// Setting the parent keeps the world scale, so localScale is reset to one to make the
			// label take the container's scale.
			_mapLabel.transform.localScale = Vector3.one;

			SocialPlayerInfo _socialInfo = SocialPlatformManager.GetInstance().GetFriendInfoById(_info.friendId);
			if(_socialInfo != null && _socialInfo.nickName != null)
			{
				_mapLabel.text = _socialInfo.nickName;
			}
			else
			{
				_mapLabel.text = string.Empty;
			}
			
			_info.mapLabel = _mapLabel;
			_friendMapInfoList.Add(_info);
		}
		/// <summary>
		///  Dismiss friends head portrait..
		/// </summary>
		private void OnUnShowFriendInfo()
		{
			if(_friendMapInfoList == null && _friendMapInfoList.Count <= 0)
			{
				return;
			}
			// Destroys each stored label's GameObject and then clears the list, so the same
			// friends can be labelled again.
			for(int i =0; i<_friendMapInfoList.Count; i++)
			{
				Object.DestroyObject(_friendMapInfoList[i].mapLabel.gameObject);
			}
			_friendMapInfoList.Clear();
		}

		public override void Open (WindowInfo info)	//MapPanel
		{
			// The bars slide back in unless the panel is returning from SureLeavePanel or
			// BuySuccessPanel.
			base.Open(info);
			if(info.parentPanel != UIPanelEnum.SureLeavePanel && info.parentPanel != UIPanelEnum.BuySuccessPanel)
			{
				ShowMapButtons();
			}

			if(ConnectionManager.Instance.connectServerSuc && !TileGameManager.Instance.hasGettedGift)
			{
				StartCoroutine(WaitToOpenDailyAwards());
			}

			// The daily button loops a pulse when the daily panel has already been opened, no gift
			// is flagged and the server is connected. It stops and resets to scale one when a gift
			// is flagged or the server is offline. Any other state leaves the current animation as
			// it is.
			if(TileGameManager.Instance.openedDailyPanel == true && 
				TileGameManager.Instance.hasDailyGiftToGet == false && ConnectionManager.Instance.connectServerSuc == true)
			{
				CurveInfo _curveInfo = new CurveInfo();
				_curveInfo.tranObj = _dailyLoadButton;
				_curveInfo.timeObj = 0.8f;
				_curveInfo.curveObj = CurveLibrary.Instance.curve02;
				PlayCurveLoop(_curveInfo);
			}
			else if(TileGameManager.Instance.hasDailyGiftToGet == true || ConnectionManager.Instance.connectServerSuc == false)
			{
				CancelPlayLeanTween(_dailyLoadButton.gameObject);
				_dailyLoadButton.localScale = Vector3.one;
			}

			//删除广告
			WidgetEnable(deleteAdvButton,true);
			if(ConnectionManager.Instance.advEnabled == false || ConnectionManager.Instance.connectServerSuc == false
				|| GameConfigManager.Instance.toggleInterstitial == false)
			{
				WidgetEnable(deleteAdvButton,false);
			}

			//恢复moreapp
			if(GameConfigManager.Instance.toggleAppWall && AdvertisementManager.GetInstance().IsAppWallAvailable() && !isMoreAppButtonTrue)
			{
				WidgetEnable(moreAppButton,true);
				isMoreAppButtonTrue = true;
				loadAppWallCount = 0;
			}

			//第一充值按钮
			if(ConnectionManager.Instance.firstPaied == true)
			{
				WidgetEnable(firstChargeButton,false);
			}
			else
			{
				WidgetEnable(firstChargeButton,true);
			}
			
			// Lives, coins and stars are read fresh on every Open; the time-to-resume label is not
			// touched here.
			_backGroundControl.UpdateLevelInfo(info);			
			_livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();	//地图界面左上角生命数
			OnUpdateCoinLabel();				//左上角金币数
			OnUpdateStarLabel();				//总星数
		}

		protected override void Start ()
		{
			// The rate popup waits 10 frames and the notification check waits 1 second, while the
			// version check runs at once and can hide the bars before the other panels open. The
			// shop and first-charge buttons start their looping animations here, once per Start.
			base.Start();
			//新的等待Wait For frames
			ScheduledTaskManager.main.WaitForFrame(10).Then(()=>{
				ShowRatePopUpWindow();
			});
			
			CheckVersion();	 //检测版本
			OnUpdateLivesLabel();
            CheckNotificationInfo();	//接收推送/本地通知
			if(ConnectionManager.Instance.connectServerSuc)
			{
				StartCoroutine(WaitToOpenDailyAwards());	//打开转盘(如果是近期打开的，则不打开转盘)
			}

			if(BillingManager.Instance.HasMoreApp() == false)
			{
				WidgetEnable(kyOfferwallButton,false);
			}

			//右侧
			CurveInfo _curveInfo = new CurveInfo();
			_curveInfo.tranObj = _shopButton;
			_curveInfo.timeObj = 1f;
			_curveInfo.curveObj = CurveLibrary.Instance.curve02;
			PlayCurveLoop2(_curveInfo);

			CurveInfo _curve01Info = new CurveInfo();
			_curve01Info.tranObj = firstChargeButton;
			_curve01Info.timeObj = 0.8f;
			_curve01Info.curveObj = CurveLibrary.Instance.curve02;
			PlayCurveLoop3(_curve01Info);
		}

		/// <summary>
		/// 激活左上角 生命和金币 的闪烁效果
		/// </summary>
		void ActiveIconSpark()
		{
			// Schedules a single InvokeIconSpark at a random 5 to 16 seconds later; the flag makes
			// repeated calls do nothing until that call has run or been cancelled.
			if(iconSparkActive)
			{
				return;
			}
			iconSparkActive = true;
			float _time = Random.Range(5f,16f);
			this.Invoke("InvokeIconSpark" ,_time);
		}
		
		void InvokeIconSpark()
		{
			// Returns at once if the spark was cancelled after it was scheduled.
			if(iconSparkActive == false)
			{
				return;
			}
			int _count = 6;
			if(ConnectionManager.Instance.firstPaied == true)
			{
				_count = 5;
			}
			// The integer Random.Range excludes its maximum, so the pick is 0 to 5 normally and 0
			// to 4 after the first payment, which leaves out firstChargeButton (case 5).
			int _temp = Random.Range(0,_count);
			if(_temp == 0)
			{
				iconEffect.transform.parent = _shopButton;
			}
			else if(_temp == 1)
			{
				iconEffect.transform.parent = _backPackButton;
			}
			else if(_temp == 2)
			{
				iconEffect.transform.parent = _dailyLoadButton;
			}
			else if(_temp == 3)
			{
				iconEffect.transform.parent = coinTran;
			}
			else if(_temp == 4)
			{
				iconEffect.transform.parent = lifeTran;
			}
			else if(_temp == 5)
			{
				iconEffect.transform.parent = firstChargeButton;
			}
			iconEffect.transform.localPosition = Vector3.zero;
			// Turning the effect off and then on again restarts it even when it is already showing
			// on another button.
			if(iconEffect.activeSelf == true)
			{
				iconEffect.SetActive(false);
			}
			iconEffect.SetActive(true);
			//bell铃铛声
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("IconBell"));

			// The flag is cleared before the call, because ActiveIconSpark returns early while it
			// is set; this keeps the spark repeating until it is cancelled.
			iconSparkActive = false;
			ActiveIconSpark();
		}

		/// <summary>
		/// 取消 生命和金币 的闪烁效果
		/// </summary>
		void CancelInvokeIconSpark()
		{
			iconSparkActive = false;
			// CancelInvoke with no arguments cancels every pending Invoke on this component, not
			// only the spark.
			this.CancelInvoke();
		}

		#region check client version
		void CheckVersion()
		{
		// Only a plain string comparison is made, so when both versions are non-empty any
		// difference between them opens UpdateVersionPanel; if either is null or empty, nothing
		// happens.
		string _localVersion = GameConfigManager.Instance.GetLocalVersion();
            string _remoteVersion = GameConfigManager.Instance.GetRemoteVersion();
            if(_localVersion != null && _localVersion != string.Empty &&
				_remoteVersion != null && _remoteVersion != string.Empty &&
				_localVersion != _remoteVersion)
			{
                _backGroundControl.OutEasyTouch();
				OnUnShowMapButtons();
				PanelController.DisplayPanel(UIPanelEnum.UpdateVersionPanel);
			}
		}
		#endregion

		/// <summary>
		///  弹出评分窗口
		/// </summary>
		private void ShowRatePopUpWindow()
		{
			// The popup appears only when the rating toggle is on and RateMeManager allows it; the
			// result callback takes no action for any result.
			if(GameConfigManager.Instance.toggleRateMe && RateMeManager.GetInstance().IsAbleToRate())	//是否开启评论
			{
				RateMeManager.GetInstance().RateMe(	//调用评论窗口
					delegate( RateMeResultEnum res )
					{
						switch(res)	//评论的回调函数
						{
						case RateMeResultEnum.RATED:
							break;
						case RateMeResultEnum.REMIND:
							break;
						case RateMeResultEnum.DECLINED:
							break;
						default:
							break;
						}
					}
				);
			}
		}

		private void OnRefreshAreaKey()
		{
			//刷新areaKey				//（查询钥匙，钥匙锁，城堡，相框）
			_backGroundControl.OnRefreshAreaKey();
		}

		private void OnClosedGiftPic()
		{
			//删除了领取礼物箱子
			_backGroundControl.ClosedGiftPic();
		}

		/// <summary>
		/// 更新已合成的所有星数
		/// </summary>
		private void OnUpdateStarLabel()
		{
            // Fills the localized stars text with two numbers: the current star sum and the stars
            // of the opened areas.
            _starLabel.text = Language.Get("MapPanel.Label.stars",
			                               ConfigContext.Instance.GetCurrentStarsSum(),
			                               ConfigContext.Instance.GetOpenedAreaStars());
		}

		private void OnOpenLockCloud(CloudLock _cloudLock)
		{
			_backGroundControl.OpenLockCloud(_cloudLock);
		}

		private void OnOpenLeavePanel()
		{
			_backGroundControl.OutEasyTouch();
		}


		/// <summary>
		/// Waits 1.2 seconds, then yields frame by frame for as long as gettedGiftConfig stays
		/// false. It stops if there are no gift entries or if UpdateVersionPanel or RewardPanel is
		/// open. For each entry matching Today_n, login 0 opens DailyLandingPanel, but only if it
		/// has not been opened this session, first closing LevelInfoPanel and hiding the bars. Any
		/// other login value sets hasDailyGiftToGet.
		/// </summary>
		private IEnumerator WaitToOpenDailyAwards()
		{
            yield return new WaitForSeconds(1.2f);

			while (ConnectionManager.Instance.gettedGiftConfig == false) 
			{
				yield return null;
			}

			if(ConnectionManager.Instance.GiftInfoList.Count <= 0)
			{
				yield break;
            }
            if(PanelController.HasPanelOpened(UIPanelEnum.UpdateVersionPanel) || 
                PanelController.HasPanelOpened(UIPanelEnum.RewardPanel))
			{
				yield break;
			}
            List<GiftInfoData> _dailyGiftData = ConnectionManager.Instance.GiftInfoList;
			foreach(GiftInfoData _data in _dailyGiftData)
			{
				if(_data.day == ConnectionManager.Instance.Today_n)	//转盘数据里面，按天号号对应的礼物
				{
                    if(_data.login == 0)		//0：未领取
					{
                        if(TileGameManager.Instance.openedDailyPanel == false)
						{
                            if(PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel) == true)
							{
                                PanelController.HidePanel(UIPanelEnum.LevelInfoPanel);
							}
							_backGroundControl.OutEasyTouch();
							OnUnShowMapButtons();
							WindowInfo info = new WindowInfo();
							info.parentPanel = UIPanelEnum.MapPanel;
							PanelController.DisplayPanel(UIPanelEnum.DailyLandingPanel,info);
						}
					}
					else	//1：已领取
					{
						TileGameManager.Instance.hasDailyGiftToGet = true;
					}
				}
			}
		}

		/// <summary>
		/// Makes the same decision as WaitToOpenDailyAwards, but without waiting: it acts only if
		/// the gift config has already arrived, and it does not close LevelInfoPanel.
		/// </summary>
		private void OnDailyPanelCanOpen()		//第一次进来，检测是否有每日礼物要领取，是否打开飞机转盘界面
		{
			if(ConnectionManager.Instance.connectServerSuc && ConnectionManager.Instance.gettedGiftConfig &&
				ConnectionManager.Instance.GiftInfoList.Count > 0)
			{
				List<GiftInfoData> _dailyGiftData = ConnectionManager.Instance.GiftInfoList;
				foreach(GiftInfoData _data in _dailyGiftData)
				{
					if(_data.day == ConnectionManager.Instance.Today_n)
					{
                        if(_data.login == 0)		//未领取
						{
                            if(TileGameManager.Instance.openedDailyPanel == false)
							{
                                _backGroundControl.OutEasyTouch();
								OnUnShowMapButtons();
								WindowInfo info = new WindowInfo();
								info.parentPanel = UIPanelEnum.MapPanel;
								PanelController.DisplayPanel(UIPanelEnum.DailyLandingPanel,info);
							}
						}
						else
						{
							TileGameManager.Instance.hasDailyGiftToGet = true;
						}
					}
				}
			}
			
		}

		/// <summary>
		/// Hides the bars and opens GiftPanel with MapPanel as its parent.
		/// </summary>
		private void OnLevelPackageToMap()
		{
			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
			
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.MapPanel;
			PanelController.DisplayPanel(UIPanelEnum.GiftPanel,info);
		}


		private void OnGetFriendsProgress(object _obj)
		{
			_backGroundControl.OnShowProgress(_obj);
		}

		/// <summary>
		/// 判断推送消息是否带有金币或代金券
		/// </summary>
		/// <param name="_text">_text.</param>
		private void OnAddVoucherAndCoin(string _text)
		{
			// The notification text is parsed as JSON, and its "u" value is turned into a string
			// and parsed again, so "u" must carry JSON text. int.Parse throws if "coins" or
			// "voucher" is not an integer.
			int _coinNumber = 0;
			
			int _voucher = 0;

			string _tempId = string.Empty;
			Dictionary<string,object> data = JsonReader.Deserialize<Dictionary<string, object>>(_text);
			
			if(data.ContainsKey("u") && data["u"] != null)
			{
				Dictionary<string,object> _dicData = JsonReader.Deserialize<Dictionary<string, object>>(data["u"].ToString());
				if(_dicData.ContainsKey("coins") && _dicData["coins"] != null)	//金币
				{
					_coinNumber = int.Parse(_dicData["coins"].ToString());
				}
				
				if(_dicData.ContainsKey("voucher") && _dicData["voucher"] != null)
				{
					_voucher = int.Parse(_dicData["voucher"].ToString());
				}
				if(_dicData.ContainsKey("id") && _dicData["id"] != null)
				{
					_tempId = _dicData["id"].ToString();
				}
			}
			// The id serves as a PlayerPrefs key marked "exist", so each notification pays out
			// once. A missing key reads as an empty string and passes the test. The id is marked
			// even when both amounts are zero.
			if(_tempId != string.Empty)
			{
			    string _str = PlayerPrefs.GetString(_tempId);
			    if(_str != null && _str != "exist")
			    {	
				    PlayerPrefs.SetString(_tempId,"exist");
				    PlayerPrefs.Save();
                    if(_coinNumber > 0 || _voucher > 0)
					{
						StatisticsManager.Instance.LogPushClicked(_tempId);
					 
                        // Coins are added locally and reported to the server; the voucher amount
                        // is only passed on to RewardPanel.
                        if(_coinNumber > 0)
						{
							GameManager.Instance().ItemSystem.AddCoin(_coinNumber);	//加钱
							//保存金币更新信息
							Dictionary<string,string> _parameter = new Dictionary<string, string>();
							_parameter.Add("coin",_coinNumber.ToString());
							ConnectionManager.Instance.SentAddCoinsRequest(_parameter);
						}

						WindowInfo info = new WindowInfo();
						// When none of these panels is open, the bars are hidden and MapPanel
						// becomes the reward panel's parent; otherwise RewardPanel opens with no
						// parent, over whatever is showing.
						if(!PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.SureBuyPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.ShopPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.RemoveAdsPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.BuyAreaPanel) &&
							
							!PanelController.HasPanelOpened(UIPanelEnum.DailyLandingPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.BackpackPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.FirstChargePanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.SureUsePanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.ClearancePanel) &&
							
							!PanelController.HasPanelOpened(UIPanelEnum.TipsforBuyCoinPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.UpdateVersionPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.GiftPanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.SureLeavePanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.MessagePanel) &&
							!PanelController.HasPanelOpened(UIPanelEnum.BuySuccessPanel))
						{
							_backGroundControl.OutEasyTouch();
							OnUnShowMapButtons();
							info.parentPanel = UIPanelEnum.MapPanel;
						}

						info.addCoin = _coinNumber;
						info.addVoucher = _voucher;
						PanelController.DisplayPanel(UIPanelEnum.RewardPanel,info);
					}
				}
			}
		}


		/// <summary>
		/// Shop and backpack share one sequence: button sound, OutEasyTouch, hide the bars, open
		/// the panel without a WindowInfo.
		/// </summary>
		void ShopHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
			PanelController.DisplayPanel(UIPanelEnum.ShopPanel);
		}

		void BackpackHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			_backGroundControl.OutEasyTouch();
			
			OnUnShowMapButtons();
			PanelController.DisplayPanel(UIPanelEnum.BackpackPanel);
		}

		void StarHandle(GameObject go)
		{
		}

		/// <summary>
		/// Without a loaded gift config or with an empty gift list, the handler shows the
		/// NeedNetwork notice and reopens the click gate itself, because no panel will open to
		/// close it.
		/// </summary>
		void DailyLoadHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			if(ConnectionManager.Instance.gettedGiftConfig == false 
				|| ConnectionManager.Instance.GiftInfoList.Count <= 0)
			{
				ExceptionTran _tran = CurveLibrary.Instance.exceptionTran;
				PlayException(_tran,ExceptionEnum.NeedNetwork);
				canClickOrDrag = true;

				return;
			}

			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.MapPanel;
			PanelController.DisplayPanel(UIPanelEnum.DailyLandingPanel,info);
		}

		/// <summary>
		/// hasClickedMapButton is true only for the next two frames, then ResetClickedButton clears
		/// it. This button opens BackpackPanel with MapPanel as its parent.
		/// </summary>
		void AddLifeHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			TileGameManager.Instance.hasClickedMapButton = true;
			ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
				ResetClickedButton();
			});
			
			_backGroundControl.OutEasyTouch();
			
			OnUnShowMapButtons();
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.MapPanel;
			PanelController.DisplayPanel(UIPanelEnum.BackpackPanel,info);
		}

		/// <summary>
		/// Opens ShopPanel on the coin tab with BackpackPanel set as its parent, and raises
		/// hasClickedMapButton for two frames in the same way as AddLifeHandle.
		/// </summary>
		void AddCoinHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			TileGameManager.Instance.hasClickedMapButton = true;
			ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
				ResetClickedButton();
			});
			
			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.BackpackPanel;
			info.shopTypeEnum = ShopTypeEnum.Coin;
			PanelController.DisplayPanel(UIPanelEnum.ShopPanel,info);
		}
		
		/// <summary>
		/// Passes this panel to MessagePanel through info.obj.
		/// </summary>
		void MailHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
			WindowInfo info = new WindowInfo();
			info.obj = this;
            PanelController.DisplayPanel(UIPanelEnum.MessagePanel,info);
		}
		
		void FirstChargeHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			_backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();
            PanelController.DisplayPanel(UIPanelEnum.FirstChargePanel);
		}

		void DeleteAdvHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
            _backGroundControl.OutEasyTouch();
			OnUnShowMapButtons();

			PanelController.DisplayPanel(UIPanelEnum.RemoveAdsPanel);
		}

		/// <summary>
		/// HasMoreApp is checked again at click time before the offerwall is opened.
		/// </summary>
		void KyOfferwallHandle(GameObject go)	//kyOfferwallHandle
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
            if(BillingManager.Instance.HasMoreApp())
			{
                BillingManager.Instance.MoreApp();
			}
		}

		/// <summary>
		/// The button is hidden before the app wall is shown. After one second, if the toggle is
		/// still on, the wall is reloaded if needed and the polling loop starts again.
		/// </summary>
		void MoreAppHandle(GameObject go)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			WidgetEnable(moreAppButton,false);
			isMoreAppButtonTrue = false;
            AdvertisementManager.GetInstance().ShowAppWall();
			
			ScheduledTaskManager.main.WaitFor(1f).Then(()=>{
				
				if(GameConfigManager.Instance.toggleAppWall)	
				{
					if(!AdvertisementManager.GetInstance().IsAppWallAvailable())		
					{
						AdvertisementManager.GetInstance().LoadAppWall();			
					}
					UpdateMoreAppButton();	//更新appwall按钮状态
				}
			});
		}
		/// <summary>
		/// 更新moreApp按钮
		/// </summary>
		void UpdateMoreAppButton()
		{
			// Each call schedules one check a second later. An available wall shows the button and
			// resets the miss count. A miss hides the button if it was shown and counts up, and on
			// the fifth miss in a row reloads the wall and resets the count. The call reschedules
			// itself while the wall is unavailable, so it polls once a second and stops after the
			// first check that finds the wall loaded.
			ScheduledTaskManager.main.WaitFor(1f).Then(()=>{
				if(AdvertisementManager.GetInstance().IsAppWallAvailable())	//加载完成，出现more按钮（否则不出）
				{
					if(isMoreAppButtonTrue == false)
					{
						WidgetEnable(moreAppButton,true);
						isMoreAppButtonTrue = true;
						loadAppWallCount = 0;
					}
				}
				else
				{
					if(isMoreAppButtonTrue == true)
					{
						WidgetEnable(moreAppButton,false);
						isMoreAppButtonTrue = false;
					}
					
					loadAppWallCount ++;
					if(loadAppWallCount >= 5)	//尝试5次，就再加载一次
					{
						loadAppWallCount = 0;
						AdvertisementManager.GetInstance().LoadAppWall();
					}
				}
				if(!AdvertisementManager.GetInstance().IsAppWallAvailable())
				{
					UpdateMoreAppButton();	//递归
				}
			});
		}
		
		/// <summary>
		/// Clears the flag that AddLifeHandle and AddCoinHandle raise for two frames.
		/// </summary>
		void ResetClickedButton()
		{
			TileGameManager.Instance.hasClickedMapButton = false;
		}

		/// <summary>
		/// Shows the TimeOut notice half a second later.
		/// </summary>
		private void OnDayRewardFailed()
		{
			ScheduledTaskManager.main.WaitFor(0.5f).Then(()=>{
				ExceptionTran _tran = CurveLibrary.Instance.exceptionTran;		//通知网络超时提示
				PlayException(_tran,ExceptionEnum.TimeOut);
			});
		}
 
		/// <summary>
		/// The time label is set to the Full text only when energy is full; otherwise it keeps
		/// whatever OnUpdateTimeToResumeLabel last wrote.
		/// </summary>
		private void OnUpdateLivesLabel() 
		{
			_livesLabel.text = GameManager.Instance().EnergySystem.GetCurrentEnergyCount().ToString();	//体力
		
			if(GameManager.Instance().EnergySystem.IsEnergySpaceFull())//体力是否满了
			{
				_timeToResumeLabel.text = Language.Get("MapPanel.Label.Full");
			}
		}

		private void OnUpdateCoinLabel()
		{
			_coinLabel.text = GameManager.Instance().ItemSystem.GetAllCoin().ToString();	//金币
		}

		/// <summary>
		/// The argument must be a string; the cast throws for any other type.
		/// </summary>
		private void OnUpdateTimeToResumeLabel(object obj)
		{
			string _str = string.Empty;
			_str = (string)obj;
			_timeToResumeLabel.text = _str;
		}

		/// <summary>
		/// Starts the icon spark and slides three groups in over 0.4 seconds on curve06: the right
		/// bar from 112 to -120, the top-right group from 200 to -55, and the top-left info bar
		/// from 450 to -45 by its top anchor. OnUnShowMapButtons uses the same numbers in reverse,
		/// so both must change together.
		/// </summary>
		private void ShowMapButtons()
		{
			ActiveIconSpark();	//左上角，生命，金币闪烁
			CurveInfo _curveInfo = new CurveInfo();	//右侧callinfo设置
			_curveInfo.tranObj = _buttonGroup;
			_curveInfo.curveObj = CurveLibrary.Instance.curve06;
			_curveInfo.timeObj = 0.4f;
			_curveInfo.fromValue = 112;
			_curveInfo.toValue = -120;
			MoveAnchorByRight(_curveInfo);	//右侧界面弹出来

			CurveInfo _curveInfo01 = new CurveInfo();	//右上角callinfo设置
			_curveInfo01.tranObj = rightTopTran;
			_curveInfo01.curveObj = CurveLibrary.Instance.curve06;
			_curveInfo01.timeObj = 0.4f;
			_curveInfo01.fromValue = 200;
			_curveInfo01.toValue = -55 ;
			MoveAnchorByRight(_curveInfo01);

			CurveInfo _curveInfo02 = new CurveInfo();	//左上角callinfo设置
			_curveInfo02.tranObj = _ownParent;
			_curveInfo02.curveObj = CurveLibrary.Instance.curve06;
			_curveInfo02.timeObj = 0.4f;
			_curveInfo02.fromValue = 450;
			_curveInfo02.toValue = -45;
			MoveAnchorByTop(_curveInfo02);
		}
		/// <summary>
		/// 右侧 + 右上角 + 左上角界面，全部移动出屏幕外
		/// </summary>
		private void OnUnShowMapButtons()
		{
			// Cancels the spark first, then slides each group back off-screen over 0.3 seconds,
			// without setting a curve.
			CancelInvokeIconSpark();
			//右侧
			CurveInfo _curveInfo = new CurveInfo();
			_curveInfo.tranObj = _buttonGroup;
			_curveInfo.timeObj = 0.3f;
			_curveInfo.fromValue = -120;
			_curveInfo.toValue = 112;
			MoveAnchorByRight(_curveInfo);

			//右上角
			CurveInfo _curveInfo01 = new CurveInfo();
			_curveInfo01.tranObj = rightTopTran;
			_curveInfo01.timeObj = 0.3f;
			_curveInfo01.fromValue = -55;
			_curveInfo01.toValue = 200;
			MoveAnchorByRight(_curveInfo01);

			//左上角
			CurveInfo _curveInfo02 = new CurveInfo();
			_curveInfo02.tranObj = _ownParent;
			_curveInfo02.timeObj = 0.3f;
			_curveInfo02.fromValue = -45;
			_curveInfo02.toValue = 450;
			MoveAnchorByTop(_curveInfo02);
		}
		/// <summary>
		/// Ons the button enable.
		/// </summary>
		/// <param name="_obj">_obj = true.</param>
		private void OnButtonEnable(object _obj)
		{
			// The argument must be a boxed bool. The BoxColliders of ten buttons are switched
			// together; kyOfferwallButton is not among them.
			bool _flag = (bool)_obj;
			(_shopButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_backPackButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_starButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_dailyLoadButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_addLifeButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_addCoinButton.GetComponent<BoxCollider>()).enabled = _flag;
			(_mailButton.GetComponent<BoxCollider>()).enabled = _flag;
			(firstChargeButton.GetComponent<BoxCollider>()).enabled = _flag;
			(deleteAdvButton.GetComponent<BoxCollider>()).enabled = _flag;
			(moreAppButton.GetComponent<BoxCollider>()).enabled = _flag;
		}

		/// <summary>
		/// Acts only on resume: it checks notifications again and, if a daily gift is flagged, asks
		/// the server for daily info. A Facebook login sends the player's own id and nickname; any
		/// other login sends an empty openid and the nickname "me".
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if(pause == false)
			{
                CheckNotificationInfo();//从后台回来，第一次接受推送
                if(TileGameManager.Instance.hasDailyGiftToGet) //从后台回来的话，上check转盘每日签到是否有礼物
				{
                    Dictionary<string,string> _parameter = new Dictionary<string, string>();
					if(ConnectionManager.Instance.LoginTypeEnum == LoginTypeEnum.Facebook)
					{
						_parameter.Add("openid",ConnectionManager.Instance.SelfInfo.id);
						_parameter.Add("nickname",ConnectionManager.Instance.SelfInfo.nickName);
                    }
					else
					{
						_parameter.Add("openid",string.Empty);
						_parameter.Add("nickname","me");
                    }

					ConnectionManager.Instance.SentGetDailyInfoRequest(_parameter);	//发送每日签到的请求
				}
			}
		}
		/// <summary>
		/// 打开每日转盘
		/// </summary>
		private void OnDailyOpenByAnotherDay()
		{
			// DailyLandingPanel always opens. The bars are hidden and MapPanel set as its parent
			// only when none of the listed panels is open. This list includes RewardPanel and
			// leaves out DailyLandingPanel, unlike the one in OnAddVoucherAndCoin.
			WindowInfo info = new WindowInfo();
            if(PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.SureBuyPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.ShopPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.RemoveAdsPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.BuyAreaPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.RewardPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.BackpackPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.FirstChargePanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.SureUsePanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.ClearancePanel) == false &&
			   
			   PanelController.HasPanelOpened(UIPanelEnum.TipsforBuyCoinPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.UpdateVersionPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.GiftPanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.SureLeavePanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.MessagePanel) == false &&
			   PanelController.HasPanelOpened(UIPanelEnum.BuySuccessPanel) == false)
			{
				_backGroundControl.OutEasyTouch();
				OnUnShowMapButtons();
				info.parentPanel = UIPanelEnum.MapPanel;
			}
			PanelController.DisplayPanel(UIPanelEnum.DailyLandingPanel,info);
		}
		/// <summary>
		/// //接受推送/本地通知
		/// </summary>
		private void CheckNotificationInfo()
		{
			// Waits one second, then reads the pending notification text and passes any non-empty
			// text to OnAddVoucherAndCoin, whose per-id PlayerPrefs mark keeps a repeated read
			// from paying twice.
			ScheduledTaskManager.main.WaitFor(1f).Then(()=>{
			string _text = string.Empty;
			_text = RemotePushNotificator.Instance.GetNotificationInfo();
                if(_text  != string.Empty && _text != string.Empty)
				{
                    OnAddVoucherAndCoin(_text);
				}
			});
		}
		
		public override void Close ()
		{
			// Adds nothing to the base panel's Close; the bars and the spark are not reset here.
			base.Close();
		}
}

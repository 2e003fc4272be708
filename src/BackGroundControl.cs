/*
 * Runs a vertically scrolling level map. It builds level markers from config data and places them
 * along a path through PhotoPath, then lets touch drags move the main camera between bounds taken
 * from the first and last markers. A second cloud camera follows at _cloudDelay times the main
 * camera's height. Three background tiles and three cloud tiles are recycled whenever either
 * camera enters a new band. After a level result, UpdateLevelInfo and UpdatePlayerMapInfo rebuild
 * the area-lock clouds, place the camera, and chain timed steps that unlock the next level, move
 * the player's marker and open the level panel. Touch handlers stay subscribed only between
 * InEasyTouch and OutEasyTouch.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackGroundControl: MonoBehaviour
{
	/// <summary>
	/// The local player's own marker. Start sets its playerID to OpenID, and AddMeToPlayerPos and
	/// AddMeToNewPlayerPos attach it to a PlayerPosParent group.
	/// </summary>
	public PlayerPosInfo _playerSelf;
	
	public Transform _levelParent;
	public Transform _bgParent;
	public Transform _cloudsParent;
	public Transform _giftTran;
	public Transform friendParent;
	
	/// <summary>
	/// One PlayerPosParent group per level id, holding the player's own marker and friends'
	/// markers. Lookups compare levelID after int.Parse, so "007" and "7" match.
	/// </summary>
	private List<PlayerPosParent> _friendPosList;
	
	/// <summary>
	/// The last non-empty friend progress list received through OnShowProgress.
	/// </summary>
	private List<FriendsPosInfo> _infoList;
	
	private Transform _self;
	
	/// <summary>
	/// InitLevelInfo indexes _levelList, _levelInfoData and _playerLevelData with the same i, so
	/// entry i of each must describe the same level.
	/// </summary>
	private List<LevelChoose> _levelList;
	private List<LevelInfoData> _levelInfoData;
	private List<PlayerLevelData> _playerLevelData;
	/// <summary>
	/// Holds up to three background tiles: index 0 below the camera's band, 1 on it, 2 above it.
	/// Once all three exist, CreateNewTexture only moves and re-skins them.
	/// </summary>
	private List<BgTk2dComponent> _bgGroup = new List<BgTk2dComponent>();
	/// <summary>
	/// Holds three cloud tiles ordered low to high. CreateBGTexture rotates the list instead of
	/// creating new tiles when the cloud camera changes band.
	/// </summary>
	private List<CloudMoveTk2dComponent> _cloudBgList = new List<CloudMoveTk2dComponent>();
	
	/// <summary>
	/// Height of one background band in local units. Band index and tile offsets are multiples of
	/// this value.
	/// </summary>
	private float defaultHeight = 14.79f;
	
	/// <summary>
	/// Band last laid out for the main camera (currentIndex) and the cloud camera
	/// (currentCloudIndex). The initial 0 is never a valid band, so the first CreateBGTexture
	/// always lays tiles out.
	/// </summary>
	private int currentIndex = 0;
	private int currentCloudIndex = 0;
	
	private Transform _cameraTran;
	private Transform _cameraCloudTran;
	
	/// <summary>
	/// velocity is the SmoothDamp state carried between frames. targetPos is the point the glide
	/// after a quick swipe heads to; only its y matters to the glide.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	private Vector3 targetPos = new Vector3();
	
	/// <summary>
	/// Scales the per-event finger distance into extra glide distance; see OnSwipe.
	/// </summary>
	private float swipeDelta = 240f;
	
	/// <summary>
	/// Gap between the hard limits (_minY, _maxY) and the rebound limits (_downY, _upY).
	/// </summary>
	private float defaultLength = 2f;
	
	/// <summary>
	/// reboundTime is the tween length back to a rebound limit. dampTime is the SmoothDamp
	/// smoothing time. dumpMax caps the glide distance added per swipe event.
	/// </summary>
	private float reboundTime = 0.3f;
	private float dampTime = 0.4f;
	private float dumpMax = 20f;
	/// <summary>
	/// Parallax factor for the cloud camera: with 0.5, a main camera at y 10 puts the cloud camera
	/// at y 5.
	/// </summary>
	public float _cloudDelay = 0.5f;
	
	/// <summary>
	/// World position of the finger at the previous swipe event. Vector3.zero is read as "no
	/// previous point".
	/// </summary>
	private Vector3 _oldV = Vector3.zero;
	
	private List<LevelGiftComponent> _giftComponentList;
	
	/// <summary>
	/// Area-lock clouds built by CreateClouds, which destroys and rebuilds them on every call.
	/// </summary>
	private List<CloudLock> _cloudsList;
	
	/// <summary>
	/// True while Update glides the camera toward targetPos after a short swipe. Any tap, touch,
	/// swipe start or OutEasyTouch clears it.
	/// </summary>
	private bool isDump = false;
	
	/// <summary>
	/// _hasGetProgress becomes true once CreateFriends has filled the friend lists.
	/// _hasGetPlayerPhoto becomes true only when the player's own picture has arrived.
	/// UpdateLevelInfo uses both to decide which picture requests to repeat.
	/// </summary>
	private bool _hasGetProgress = false;
	private bool _hasGetPlayerPhoto = false;
	/// <summary>
	/// _playerPosList keeps every marker info for later picture re-requests. _plaList is a working
	/// queue that SetNextComponent empties after use.
	/// </summary>
	private List<PlayerPosInfo> _playerPosList = new List<PlayerPosInfo>();
	private List<PlayerPosInfo> _plaList = new List<PlayerPosInfo>();

	private WindowInfo _winInfo;

	private Vector2 _fingerPos = Vector2.zero;
	
	/// <summary>
	/// Extra height added above the last level to both upper camera limits. Awake sets it to 1.7
	/// only when idCount is 95.
	/// </summary>
	private float _addLength = 0f;
	
	/// <summary>
	/// Guards InEasyTouch and OutEasyTouch so handlers are added and removed once each; subscribing
	/// twice would run every handler twice per event.
	/// </summary>
	private bool isIn = false;
	
	/// <summary>
	/// Camera limits set in InitLevelInfo. Example: first level at y 0, last at y 200, _addLength 0
	/// gives _minY 0, _downY 2, _upY 198, _maxY 200. They stay 0 until InitLevelInfo runs.
	/// </summary>
	private float _maxY;
	private float _upY;
	private float _minY;
	private float _downY;
	
	/// <summary>
	/// The gesture from the last swipe end whose direction was Up or Down. Update reads its
	/// direction while gliding.
	/// </summary>
	private Gesture _swipeEndGes;
		
	void Awake()
	{
		// CreateLevels needs the lists created here and _levelInfoData read below, so it must stay
		// last in Awake.
		_self = transform;
		_winInfo = new WindowInfo();
		
		_levelList = new List<LevelChoose>();
		_cloudsList = new List<CloudLock>();
		_giftComponentList = new List<LevelGiftComponent>();
		
		_friendPosList = new List<PlayerPosParent>();
		
		_infoList = new List<FriendsPosInfo>();
		
		_cameraTran = Camera.main.transform;
		
		// The cloud camera is found by the object name "cloudCamera"; Awake fails if no such
		// object exists.
		_cameraCloudTran = GameObject.Find("cloudCamera").transform;
		
		if(_self != null)
		{
			// This is only a starting value. Every touch handler later overwrites targetPos with
			// the camera's own position.
			targetPos = _self.localPosition;
		}
		
		if(TileGameManager.Instance.idCount == 95)
		{
			_addLength = 1.7f;
		}
		
		_levelInfoData = ConfigContext.Instance.gameLevelData.levelInfoDataList;
		_playerLevelData = ConfigContext.Instance.gameLevelData.playerLevelDataList;
		
		CreateLevels();
	}
	
	void Start()
	{
		// Registers this map with PhotoPath before anything below asks PhotoPath to place objects.
		PhotoPath._instance.GetBackGroundControl(this);
		
		if(_playerSelf != null)
		{
			_playerSelf.playerID = ConnectionManager.Instance.OpenID;
			
			// Starts the marker at 1.1 by 1 and ping-pongs it to 1.05 by 1.05, giving a constant
			// pulse.
			_playerSelf.transform.localScale = new Vector3(1.1f, 1f, 1f);
			LeanTween.scale(_playerSelf.gameObject, new Vector3(1.05f, 1.05f, 1f), 1f).setEase(CurveLibrary.Instance.curve02).setLoopPingPong();
		}

		ShowLevelGift(ConnectionManager.Instance.levelGiftData);
		
		// Own-picture and friend requests are sent only when the Facebook conditions inside
		// SentProgressRequest hold.
		SentProgressRequest();
	}
	
	/// <summary>
	/// Destroys the friend groups and gift markers first (ResetGround), so rebuilding them here
	/// does not duplicate them. The clouds are rebuilt inside UpdatePlayerMapInfo.
	/// </summary>
	public void RefreshMapInBackGround()
	{
		if(_playerSelf != null)
		{
			_playerSelf.playerID = ConnectionManager.Instance.OpenID;
		}
		ResetGround();
		UpdatePlayerMapInfo();
		ShowLevelGift(ConnectionManager.Instance.levelGiftData);
		SentProgressRequest();
	}

	private void SentProgressRequest()
	{
		// Requests the player's own picture, then sends the in-game friend ids joined by
		// ConvertTool into a single "f_openids" value. The request is skipped when there are no
		// friends.
		if(TileGameManager.Instance.isFacebookOnPhone && ConnectionManager.Instance.connectFacebookSuc) {
			SetPlayerPicture();

			List<string> tmpList = new List<string>();

			tmpList = SocialPlatformManager.GetInstance().GetInGameFriendsIds(0);
			if(tmpList != null && tmpList.Count > 0) {
				Dictionary<string, string> tmpDic = new Dictionary<string, string>();
				tmpDic.Add("f_openids", ConvertTool.GetListStringToString(tmpList));

				ConnectionManager.Instance.SentFriendProgressRequest(tmpDic);
			}
		}
	}

	//显示关卡礼包
	private void ShowLevelGift(LevelGiftData _data)
	{
		// No gift data returns before giftLevelIds is cleared, so the previous contents stay. A
		// passed id matches a gift key after its leading zeros are stripped, e.g. passed "007"
		// matches key "7", and it is stored in its padded form.
		if(_data.giftDic == null || _data.giftDic.Count <= 0) return;
		
		TileGameManager.Instance.giftLevelIds.Clear();
		
		List<string> tmpIds = new List<string>();
		
		List<string> passIds = ConfigContext.Instance.GetPassedLevelIds();
		// With no passed levels, giftLevelIds has already been cleared, so it stays empty and no
		// markers are made.
		if(passIds == null || passIds.Count <= 0) return;
		
		foreach(string id in passIds) {
			foreach(KeyValuePair<string, object> item in _data.giftDic) {
				if(int.Parse(id).ToString() == item.Key) {
					tmpIds.Add(id);
				}
			}
		}
		
		// Any passed id whose stripped form is in levelpackageIds gets no marker and is not added
		// to giftLevelIds.
		if(_data.levelpackageIds != null && _data.levelpackageIds.Count > 0) {
			foreach(string id in tmpIds) {
				bool isExist = false;
				foreach(string item in _data.levelpackageIds) {
					if(int.Parse(id).ToString() == item) {
						isExist = true;
					}
				}
				if(!isExist) {
					// giftLevelIds keeps the padded id. WaitToUpdatePos compares it with newID,
					// and ClosedGiftPic compares it with com.id.
					TileGameManager.Instance.giftLevelIds.Add(id);

					Transform tmp = GameObjectUtil.LoadGameObject("Component/LevelGiftComponent");
					LevelGiftComponent com = GameObjectUtil.InstantiateObject(tmp).GetComponent<LevelGiftComponent>();
					com.transform.parent = _giftTran;
					
					com.id = id;
					
					_giftComponentList.Add(com);
					
					// Places the gift on the map path at the level's pathPercent.
					PhotoPath._instance.SetTransformPos(com.transform, GetLevelPercent(id), id);
					
					com.transform.localScale = new Vector3(1.1f, 1f, 1f);
					// Opposite-phase scale tweens on Y and X make the gift bob in place.
					LeanTween.scaleY(com.gameObject, 1.1f, 0.9f).setEase(CurveLibrary.Instance.curve02).setLoopPingPong();
					LeanTween.scaleX(com.gameObject, 1f, 0.9f).setEase(CurveLibrary.Instance.curve02).setLoopPingPong();
				}
			}
		} else {
			// With no exclusion list, every matched passed level becomes a gift.
			TileGameManager.Instance.giftLevelIds.AddRange(tmpIds);
			
			foreach(string id in tmpIds) {
				Transform tmp = GameObjectUtil.LoadGameObject("Component/LevelGiftComponent");
				LevelGiftComponent com = GameObjectUtil.InstantiateObject(tmp).GetComponent<LevelGiftComponent>();
				com.transform.parent = _giftTran;
				
				com.id = id;
				
				_giftComponentList.Add(com);
				
				PhotoPath._instance.SetTransformPos(com.transform, GetLevelPercent(id), id);
				
				com.transform.localScale = new Vector3(1.1f, 1f, 1f);
				LeanTween.scaleY(com.gameObject, 1.1f, 0.9f).setEase(CurveLibrary.Instance.curve02).setLoopPingPong();
				LeanTween.scaleX(com.gameObject, 1f, 0.9f).setEase(CurveLibrary.Instance.curve02).setLoopPingPong();
			}
		}
	}
	
	/// <summary>
	/// Expects a List&lt;FriendsPosInfo&gt;; any other type makes the cast throw. A null or empty
	/// payload returns early and keeps the previous _infoList.
	/// </summary>
	public void OnShowProgress(object _obj)
	{
		List<FriendsPosInfo> tmpObj = new List<FriendsPosInfo>();
		
		if(_obj != null)
		{
			tmpObj = (List<FriendsPosInfo>)_obj;
		}
		
		if(tmpObj == null || tmpObj.Count <= 0) return;
		
		// Clear empties the old list object itself before the field is repointed, so any other
		// holder of that reference also sees it empty.
		_infoList.Clear();
		
		_infoList = tmpObj;
		
		CreateFriends(_infoList);
	}
	
	public void InEasyTouch()
	{
		// Map input stays off while any panel in this list is open, so a drag on a dialog does not
		// scroll the map.
		if(isIn) return;
		
		if(PanelController.HasPanelOpened(UIPanelEnum.LevelInfoPanel) || PanelController.HasPanelOpened(UIPanelEnum.SureBuyPanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.ShopPanel) || PanelController.HasPanelOpened(UIPanelEnum.RemoveAdsPanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.BuyAreaPanel) || PanelController.HasPanelOpened(UIPanelEnum.DailyLandingPanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.BackpackPanel) || PanelController.HasPanelOpened(UIPanelEnum.FirstChargePanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.SureUsePanel) || PanelController.HasPanelOpened(UIPanelEnum.ClearancePanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.TipsforBuyCoinPanel) || PanelController.HasPanelOpened(UIPanelEnum.UpdateVersionPanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.GiftPanel) || PanelController.HasPanelOpened(UIPanelEnum.RewardPanel) 
			|| PanelController.HasPanelOpened(UIPanelEnum.MessagePanel) || PanelController.HasPanelOpened(UIPanelEnum.BuySuccessPanel))
		{
			return;
		}
		
		isIn = true;
		
		LevelChooseEnable(true);
		
		CloudLockEnable(true);
		
		EasyTouch.On_SimpleTap += SimpleTap;
		// Touch events and swipe events go to the same handlers, so a plain press also starts drag
		// tracking.
		EasyTouch.On_TouchDown += OnSwipe;
		EasyTouch.On_TouchStart += OnSwipeStart;
		EasyTouch.On_TouchUp += OnSwipeEnd;
		
		EasyTouch.On_Swipe += OnSwipe;
		EasyTouch.On_SwipeStart += OnSwipeStart;
		EasyTouch.On_SwipeEnd += OnSwipeEnd;
	}
	
	public void OutEasyTouch()
	{
		// Also stops any running glide, so the camera freezes where it is.
		if(!isIn) return;
		
		isIn = false;
		isDump = false;
		
		LevelChooseEnable(false);
		
		CloudLockEnable(false);
		
		EasyTouch.On_SimpleTap -= SimpleTap;
		EasyTouch.On_TouchDown -= OnSwipe;
		EasyTouch.On_TouchStart -= OnSwipeStart;
		EasyTouch.On_TouchUp -= OnSwipeEnd;
		
		EasyTouch.On_Swipe -= OnSwipe;
		EasyTouch.On_SwipeStart -= OnSwipeStart;
		EasyTouch.On_SwipeEnd -= OnSwipeEnd;
	}
	
	public void UpdateLevelInfo(WindowInfo info)
	{
		// Kept for WaitToUpdatePos, which reads parentPanel to decide whether to replay the
		// previous level's stars.
		_winInfo = info;
		
		InEasyTouch();
		
		if(TileGameManager.Instance.isFacebookOnPhone && ConnectionManager.Instance.connectFacebookSuc) {
			// Without the player's own photo, it is requested again; friend pictures are requested
			// again only once progress data exists. SetPlayerPicture clears pending picture
			// requests, which is why friend requests are re-queued after it.
			if(!_hasGetPlayerPhoto) {
				SetPlayerPicture();

				if(_hasGetProgress) GetPhotoContinue();
			} else {
				if(_hasGetProgress) {
					// The own photo is already loaded, so pending requests are dropped and every
					// friend picture is requested again.
					ConnectionCenter.GetInstance().ClearPicRequestList();

					GetPhotoContinue();
				}
			}
		}
		
		// The map is rebuilt only when returning from the pass-level panel.
		if(info.parentPanel == UIPanelEnum.PassLevelPanel)
		{
			UpdatePlayerMapInfo();
			
			CreateVirtualCloud();
		}
		
		OnRefreshAreaKey();
	}
	
	public void OnRefreshAreaKey()
	{
		// Only clouds with a visible lock shake. Their key display refreshes only while Facebook
		// is connected.
		if(_cloudsList != null && _cloudsList.Count > 0) {
			foreach(CloudLock com in _cloudsList) {
				if(com.showLock) {
					if(ConnectionManager.Instance.connectFacebookSuc) com.RefreshKeyShow();
					
					com.PlayShakeAnimation();
				}
			}
		}
	}
	
	private void UpdatePlayerMapInfo()
	{
		// Re-reads both lists, because the config may have replaced them since Awake.
		_levelInfoData = ConfigContext.Instance.gameLevelData.levelInfoDataList;
		_playerLevelData = ConfigContext.Instance.gameLevelData.playerLevelDataList;
		
		CreateClouds();
		
		// InitLevelInfo positions markers and sets the camera limits. It must run before
		// SetCameraPosByLevel and CreateBGTexture, which read those positions and the camera
		// height.
		InitLevelInfo();
		
		// The camera centres on the played level when a new level was reached, or when the played
		// level is more than one behind oldPassedID (played 5, oldPassed 8: 6 < 8). Otherwise it
		// centres on newID without move state, which puts low levels at y -9.
		if(ConfigContext.Instance.gameLevelData.oldPassedID != ConfigContext.Instance.gameLevelData.newID) {
			SetCameraPosByLevel(ConfigContext.Instance.gameLevelData.curPlayID, true);
		} else if(int.Parse(ConfigContext.Instance.gameLevelData.curPlayID) + 1 < int.Parse(ConfigContext.Instance.gameLevelData.oldPassedID)) {
			SetCameraPosByLevel(ConfigContext.Instance.gameLevelData.curPlayID, true);
		} else {
			SetCameraPosByLevel(ConfigContext.Instance.gameLevelData.newID, false);
		}
		
		CreateBGTexture();
		
		// The played level, the current level and the last passed level all equal idCount on a new
		// start. Input turns off, and 1s later the map buttons hide, ClearancePanel opens and
		// isNewStart clears.
		if(int.Parse(TileGameManager.Instance.currentID) == TileGameManager.Instance.idCount &&
			int.Parse(ConfigContext.Instance.gameLevelData.curPlayID) == TileGameManager.Instance.idCount &&
			int.Parse(ConfigContext.Instance.gameLevelData.oldPassedID) == TileGameManager.Instance.idCount &&
			TileGameManager.Instance.isNewStart) {
			OutEasyTouch();
			
			ScheduledTaskManager.main.WaitFor(1f).Then(() => {
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUnShowMapButtons, null);
				PanelController.DisplayPanel(UIPanelEnum.ClearancePanel);
				
				TileGameManager.Instance.isNewStart = false;
			});
		} else {
			WaitToUpdatePos(_winInfo);
		}
	}
	
	private void WaitToUpdatePos(WindowInfo info)
	{
		// Equal ids mean no new level opened: the player's marker sits on oldPassedID. Otherwise
		// it starts on newID's predecessor and UpdatePos later moves it forward.
		if(ConfigContext.Instance.gameLevelData.oldPassedID == ConfigContext.Instance.gameLevelData.newID) {
			AddMeToPlayerPos(ConfigContext.Instance.gameLevelData.oldPassedID);
			
			// A new start away from the final level disables input and buttons; WaitToOpenPanel
			// then opens the level panel 2s + 1s later.
			if(TileGameManager.Instance.isNewStart && int.Parse(TileGameManager.Instance.currentID) != TileGameManager.Instance.idCount && int.Parse(ConfigContext.Instance.gameLevelData.curPlayID) != TileGameManager.Instance.idCount) {
				OutEasyTouch();
				
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, false);
				
				ScheduledTaskManager.main.WaitFor(2f).Then(() => {
					WaitToOpenPanel(1f);
				});
			} else if(TileGameManager.Instance.isBackFromGame) { 
				TileGameManager.Instance.isBackFromGame = false;
				
				OutEasyTouch();
				
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, false);
				
				ScheduledTaskManager.main.WaitFor(2f).Then(() => {
					InEasyTouch();
					
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, true);
				});
			}
		} else {
			// The player's marker starts on the level before newID, so the move animation has a
			// start point.
			string preId = ConfigContext.Instance.GetPreIDByID(ConfigContext.Instance.gameLevelData.newID);
			AddMeToPlayerPos(preId);
			
			if(TileGameManager.Instance.isNewStart) {
				OutEasyTouch();
				
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, false);
					
				// With open value 1 for currentID and 0 for newID, the unlock and move animation
				// is skipped and only the level panel opens, 2s + 1s later.
				if(ConfigContext.Instance.GetOpenValueByID(TileGameManager.Instance.currentID) == 1 && ConfigContext.Instance.GetOpenValueByID(ConfigContext.Instance.gameLevelData.newID) == 0) {
					ScheduledTaskManager.main.WaitFor(2f).Then(() => {
						WaitToOpenPanel(1f);
					});
					
					return;
				}
			} else {
				// When newID is a pending gift level, a package request is sent with the
				// zero-stripped id, e.g. "012" becomes "12".
				foreach(string id in TileGameManager.Instance.giftLevelIds) {
					if(id == ConfigContext.Instance.gameLevelData.newID) {
						TileGameManager.Instance.sentToMap = true;
						TileGameManager.Instance.curGiftLevelId = id;
						string tmpS = int.Parse(id).ToString();
						Dictionary<string, string> tmpDic = new Dictionary<string, string>();
						tmpDic.Add("level", tmpS);
						ConnectionManager.Instance.SentLevelpackageRequest(tmpDic);
					}
				}
			}
			
			// An open value of 0 for newID skips the unlock animation. A new start re-enables
			// input at once; a return from a game locks it for 2s.
			if(ConfigContext.Instance.GetOpenValueByID(ConfigContext.Instance.gameLevelData.newID) == 0) {
				if(TileGameManager.Instance.isNewStart) {
					TileGameManager.Instance.isNewStart = false;
					
					InEasyTouch();
					
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, true);
				} else if(TileGameManager.Instance.isBackFromGame) { 
					TileGameManager.Instance.isBackFromGame = false;
					
					OutEasyTouch();
					
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, false);

					ScheduledTaskManager.main.WaitFor(2f).Then(() => {
						InEasyTouch();
						
						NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, true);
					});
				}
				
				return;
			}
			
			// Reached when newID's open value is not 0. A return from a game locks input for 2s
			// while the unlock runs.
			if(!TileGameManager.Instance.isNewStart && TileGameManager.Instance.isBackFromGame) { 
				TileGameManager.Instance.isBackFromGame = false;
				
				OutEasyTouch();
				
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, false);
				
				ScheduledTaskManager.main.WaitFor(2f).Then(() => {
					InEasyTouch();
					
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, true);
				});
			}
			
			float tmpLength = 0f;
			
			// Coming from BuyAreaPanel (via OpenLockCloud) the predecessor's stars are not
			// replayed. Otherwise they are hidden and shown again after 1.6s.
			if(info.parentPanel == UIPanelEnum.BuyAreaPanel) {
				tmpLength = 0f;
			} else {
				LevelChoose tmpLevel = GetLevelByID(preId);

				tmpLevel.StarEnable (false);
				
				WaitToOpenStar (tmpLevel, 1.6f);
			}
			
			if(GetLevelByID(ConfigContext.Instance.gameLevelData.newID) != null)
			{
				LevelChoose tmpLevel = GetLevelByID(ConfigContext.Instance.gameLevelData.newID);
				
				// Shows newID's lock until OpenTheLevelLock removes it, so the unlock can be seen.
				tmpLevel.showLock = true;
			}
			
			// Timeline: at 1.8s the lock opens and is saved; 0.5s later the marker moves. On a new
			// start the panel opens 0.5s after the move ends. A 1.2s move opens it at 1.8 + 0.5 +
			// 1.2 + 0.5 = 4.0s.
			ScheduledTaskManager.main.WaitFor(1.8f - tmpLength).Then(() => {
				OpenTheLevelLock();
				
				ScheduledTaskManager.main.WaitFor(.5f).Then(() => {
					float _time = UpdatePos();
					if(TileGameManager.Instance.isNewStart) {
						WaitToOpenPanel(_time + .5f);
					}
				});
			});
		}
	}
	
	private void OpenTheLevelLock()
	{
		PlayerLevelData _info = new PlayerLevelData();
		// Marks newID visible and unlocked and saves it through ConfigContext before the lock icon
		// is hidden.
		_info = ConfigContext.Instance.GetPlayerInfoByID(ConfigContext.Instance.gameLevelData.newID);
		
		_info.visiable = true;
		_info.locked = false;
		
		ConfigContext.Instance.SavePlayerInfo(_info);
		
		LevelChoose tmpLevel = GetLevelByID(ConfigContext.Instance.gameLevelData.newID);
		
		tmpLevel.showLock = false;
	}
	
	private float UpdatePos()
	{
		// Records newID as oldPassedID after the move starts, so a later WaitToUpdatePos sees
		// equal ids and takes the no-new-level branch.
		float time = UpdateSelfPos(ConfigContext.Instance.gameLevelData.newID);
		ConfigContext.Instance.gameLevelData.oldPassedID = ConfigContext.Instance.gameLevelData.newID;
		
		return time;
	}
	
	private void WaitToOpenPanel(float delay = 0f)
	{
		// Opens LevelInfoPanel for currentID with MapPanel as parent, clears isNewStart and
		// re-enables buttons. Map touch stays off until InEasyTouch runs again.
		ScheduledTaskManager.main.WaitFor(delay).Then(() => {
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.MapPanel;
			info.id = TileGameManager.Instance.currentID;
			
			TileGameManager.Instance.isNewStart = false;
			
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnButtonEnable, true);
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUnShowMapButtons, null);
				
			PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, info);
		});
	}
	
	private void WaitToOpenStar(LevelChoose _choose, float delay = 0f)
	{
		// Re-enables the level's stars after the delay.
		ScheduledTaskManager.main.WaitFor(delay).Then(() => {
			_choose.StarEnable(true);
		});
	}
	
	void Update()
	{
		// Handles the inertial glide. First, a camera already past a rebound limit in the swipe
		// direction stops gliding and tweens back to that limit. Otherwise the camera takes one
		// SmoothDamp step toward targetPos and is clamped to the hard limits.
		if(isDump)
		{
			// An Up swipe lowers camera y and a Down swipe raises it, so each rebound check looks
			// at the limit in that direction.
			if(_swipeEndGes.swipe == EasyTouch.SwipeType.Up)
			{
				if(_cameraTran.localPosition.y <= _downY)
				{
					isDump = false;
					
					LeanTween.moveLocalY(_cameraTran.gameObject, _downY, reboundTime).setEase(LeanTweenType.linear);
				}
			}
			
			if(_swipeEndGes.swipe == EasyTouch.SwipeType.Down)
			{
				if(_cameraTran.localPosition.y >= _upY)
				{
					isDump = false;
					
					LeanTween.moveLocalY(_cameraTran.gameObject, _upY, reboundTime).setEase(LeanTweenType.linear);
				}
			}
			
			// Re-checked because the rebound tests above may have just cleared the flag.
			if(isDump)
			{
				
				if(_swipeEndGes.swipe == EasyTouch.SwipeType.Up)
				{
					Vector3 tmpV3 = Vector3.SmoothDamp(_cameraTran.localPosition, targetPos, ref velocity, dampTime);
					// The damped step is applied only if it moves the camera further in the swipe
					// direction. Frames that would reverse it leave the camera still.
					if(tmpV3.y < _cameraTran.localPosition.y)
					{
						_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, tmpV3.y, _cameraTran.localPosition.z);

						if(_cameraTran.localPosition.y < _minY)
						{
							_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, _minY, _cameraTran.localPosition.z);
						}
						
						// The cloud camera is recomputed from the main camera's height times
						// _cloudDelay, not moved by a delta, so the two cannot drift apart; its z
						// stays at -8.
						_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _cameraTran.localPosition.y * _cloudDelay, -8);
						
						if(_cameraCloudTran.localPosition.y < _downY)
						{
							_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _downY, _cameraCloudTran.localPosition.z);
						}

						// Exact equality ends the glide. Otherwise it runs until the next touch or
						// a rebound limit.
						if(_cameraTran.localPosition.y == targetPos.y)
						{
							isDump = false;
						}
						
						// Re-lays background and cloud tiles if the new height crossed into
						// another band.
						CreateBGTexture();
					}
				}
				else if(_swipeEndGes.swipe == EasyTouch.SwipeType.Down)
				{
					Vector3 tmpV3 = Vector3.SmoothDamp(_cameraTran.localPosition, targetPos, ref velocity, dampTime);

					if(tmpV3.y > _cameraTran.localPosition.y)
					{
						_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, tmpV3.y, _cameraTran.localPosition.z);
						
						if(_cameraTran.localPosition.y > _maxY)
						{
							_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, _maxY, _cameraTran.localPosition.z);
						}
						
						_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _cameraTran.localPosition.y * _cloudDelay, -8);
						
						if(_cameraCloudTran.localPosition.y > (_upY * _cloudDelay))
						{
							_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _upY * _cloudDelay, _cameraCloudTran.localPosition.z);
						}

						if(_cameraTran.localPosition.y == targetPos.y)
						{
							isDump = false;
						}
						
						CreateBGTexture();
					}
				}
			}
		}
	}
	
	private void SimpleTap(Gesture gesture)
	{
		// The first map interaction of any kind calls ReSetPlayer once; the flag lives in
		// TileGameManager, so the reset happens once per flag value.
		if(!TileGameManager.Instance.hasClickedPlayerButton) {
			TileGameManager.Instance.hasClickedPlayerButton = true;

			ReSetPlayer();
		}
		
		isDump = false;
		
		if(_cameraTran != null)
		{
			// Resets the glide target to the current position, so a later glide starts from here.
			targetPos = _cameraTran.localPosition;
		}
	}
	
	/// <summary>
	/// Drags the camera 1:1 with the finger's world distance and clamps it to the hard limits. It
	/// also pushes targetPos by dis * swipeDelta * deltaTime for the glide: dis 0.1 at 60 fps adds
	/// 0.1 * 240 / 60 = 0.4, capped at dumpMax.
	/// </summary>
	private void OnSwipe(Gesture gesture)
	{
		if(!TileGameManager.Instance.hasClickedPlayerButton) {
			TileGameManager.Instance.hasClickedPlayerButton = true;

			ReSetPlayer();
		}
		
		isDump = false;

		float dis = 0f;
		
		Vector3 _worldV = Vector3.zero;
		
		// If reading the finger fails, the previous _fingerPos is used.
		try {
			_fingerPos = EasyTouch.GetFingerPosition(0);
		} catch(System.Exception) {
		}
		
		// Without a previous point, _worldV and _oldV are both zero, so dis is 0 and the first
		// event only records a start point.
		if(_oldV != Vector3.zero) {
			_worldV = Camera.main.ScreenToWorldPoint(new Vector3(_fingerPos.x, _fingerPos.y, 0));
		}
		
		dis = Vector3.Distance(_worldV, _oldV);
		
		if(gesture.swipe == EasyTouch.SwipeType.Up)
		{
			if(_cameraTran.localPosition.y > _minY)
			{
				float tmp1 = dis * swipeDelta * Time.deltaTime;

				if(tmp1 >= dumpMax) tmp1 = dumpMax;

				targetPos -= new Vector3(0, tmp1, 0);
				
				if(_cameraTran.localPosition.y - dis < _minY)
				{
					_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, _minY, _cameraTran.localPosition.z);
				}
				else
				{
					_cameraTran.localPosition -= new Vector3(0, dis, 0);
				}

				// The cloud camera moves by dis * _cloudDelay, unless that would take it below
				// _downY, where it is pinned.
				if(_cameraCloudTran.localPosition.y - dis * _cloudDelay < _downY)
				{
					_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _downY, _cameraCloudTran.localPosition.z);
				}
				else if(_cameraTran.localPosition.y - dis >= _downY)
				{
					_cameraCloudTran.localPosition -= new Vector3(0, dis * _cloudDelay, 0);
				}
				
				// _oldV updates only when the camera was inside the limit, so distance keeps
				// adding up while the camera is pinned at _minY.
				_oldV = Camera.main.ScreenToWorldPoint(new Vector3(_fingerPos.x, _fingerPos.y, 0));
			}
		}
		
		if(gesture.swipe == EasyTouch.SwipeType.Down)
		{
			if(_cameraTran.localPosition.y < _maxY)
			{
				float tmp2 = dis * swipeDelta * Time.deltaTime;
				
				if(tmp2 >= dumpMax) tmp2 = dumpMax;
				targetPos += new Vector3(0, tmp2, 0);
				
				if(_cameraTran.localPosition.y + dis > _maxY)
				{
					_cameraTran.localPosition = new Vector3(_cameraTran.localPosition.x, _maxY, _cameraTran.localPosition.z);
				}
				else
				{
					_cameraTran.localPosition += new Vector3(0, dis, 0);
				}

				if(_cameraCloudTran.localPosition.y + dis * _cloudDelay > _upY * _cloudDelay)
				{
					_cameraCloudTran.localPosition = new Vector3(_cameraCloudTran.localPosition.x, _upY * _cloudDelay, _cameraCloudTran.localPosition.z);
				}
				else if(_cameraTran.localPosition.y + dis <= _levelList[_levelList.Count - 1].transform.localPosition.y + _addLength - defaultLength)
				{
					_cameraCloudTran.localPosition += new Vector3(0, dis * _cloudDelay, 0);
				}

				_oldV = Camera.main.ScreenToWorldPoint(new Vector3(_fingerPos.x, _fingerPos.y, 0));
			}
		}
		
		// Runs even when the gesture was neither Up nor Down.
		CreateBGTexture();
	}
	
	private void OnSwipeStart(Gesture gesture)
	{
		try {
			_fingerPos = EasyTouch.GetFingerPosition(0);
		} catch(System.Exception) {
		}
		
		// Records the world start point so the first OnSwipe measures distance from here.
		_oldV = Camera.main.ScreenToWorldPoint(new Vector3(_fingerPos.x, _fingerPos.y, 0));
		
		isDump = false;
		
		if(_cameraTran != null)
		{
			targetPos = _cameraTran.localPosition;
		}
	}
	
	private void OnSwipeEnd(Gesture gesture)
	{
		// On release past a rebound limit, the camera tweens back to the limit and no glide
		// starts.
		if(_cameraTran != null && gesture.swipe == EasyTouch.SwipeType.Up)
		{
			if(_cameraTran.localPosition.y <= _downY)
			{
				isDump = false;
				
				LeanTween.moveLocalY(_cameraTran.gameObject, _downY, reboundTime).setEase(LeanTweenType.linear);
				
				return;
			}
		}
		
		if(_cameraTran != null && gesture.swipe == EasyTouch.SwipeType.Down)
		{
			if(_cameraTran.localPosition.y >= _upY)
			{
				isDump = false;
				
				LeanTween.moveLocalY(_cameraTran.gameObject, _upY, reboundTime).setEase(LeanTweenType.linear);
				
				return;
			}
		}
		
		if(gesture.swipe == EasyTouch.SwipeType.Up || gesture.swipe == EasyTouch.SwipeType.Down)
		{
			_swipeEndGes = gesture;
			// Only a quick flick glides: an action time of 0.3s starts a glide, while 0.8s or
			// 0.005s stops the camera where it is.
			if(gesture.actionTime < 0.5f && gesture.actionTime > 0.01f)
			{
				isDump = true;
			}
			else
			{
				isDump = false;
			}
		}
	}
	
	/// <summary>
	/// 创建背景
	/// </summary>
	public void CreateBGTexture()
	{
		// Band count for the clamp below: idCount 90 gives 14, or 16 with a virtual level; idCount
		// 95 gives 15, or 17; any other idCount gives 19.
		int tmpCount = 0;
		
		if(TileGameManager.Instance.idCount == 90)
		{
			if(TileGameManager.Instance.addVirtualLevel == 0)
			{
				tmpCount = 14;
			}
			else
			{
				tmpCount = 16;
			}
		}
		else if(TileGameManager.Instance.idCount == 95)
		{
			if(TileGameManager.Instance.addVirtualLevel == 0)
			{
				tmpCount = 15;
			}
			else
			{
				tmpCount = 17;
			}
		}
		else
		{
			tmpCount = 19;
		}
		
		int tmpDex = 0;
		
		// Band index rounds to the nearest band, one-based: y 20 gives (20 + 7.395) / 14.79 =
		// 1.85, then 1 + 1 = 2. The cast truncates toward zero, so y -10 gives 0 + 1 = 1, and y
		// -30 gives 0, which the clamp raises to 1.
		tmpDex = (int)((_cameraTran.transform.localPosition.y + defaultHeight /2) / defaultHeight) + 1;
		
		if(tmpDex < 1)
		{
			tmpDex = 1;
		}
		else if(tmpDex > tmpCount)
		{
			tmpDex = tmpCount;
		}
		
		if(currentIndex != tmpDex)
		{
			// Tiles sit at (band - 1) * h and one band below and above it. The bottom band puts
			// castle_down under it, the top band puts castle_top above it, and all others are
			// castle_mid.
			if(tmpDex == 1)
			{
				CreateNewTexture(0, new Vector3(0, defaultHeight * (tmpDex - 1) - defaultHeight, 0), "castle_down");
				CreateNewTexture(1, new Vector3(0, defaultHeight * (tmpDex - 1), 0), "castle_mid");
				CreateNewTexture(2, new Vector3(0, defaultHeight * (tmpDex - 1) + defaultHeight, 0), "castle_mid");
			}
			else if(tmpDex == tmpCount)
			{
				CreateNewTexture(0, new Vector3(0, defaultHeight * (tmpDex - 1) - defaultHeight, 0), "castle_mid");
				CreateNewTexture(1, new Vector3(0, defaultHeight * (tmpDex - 1), 0), "castle_mid");
				CreateNewTexture(2, new Vector3(0, defaultHeight * (tmpDex - 1) + defaultHeight, 0), "castle_top");
			}
			else
			{
				CreateNewTexture(0, new Vector3(0, defaultHeight * (tmpDex - 1) - defaultHeight, 0), "castle_mid");
				CreateNewTexture(1, new Vector3(0, defaultHeight * (tmpDex - 1), 0), "castle_mid");
				CreateNewTexture(2, new Vector3(0, defaultHeight * (tmpDex - 1) + defaultHeight, 0), "castle_mid");
			}
			
			currentIndex = tmpDex;
		}
		
		int tmpCDex = 0;
		
		// Same band calculation for the cloud camera, clamped with the same band count.
		tmpCDex = (int)((_cameraCloudTran.transform.localPosition.y + defaultHeight /2) / defaultHeight) + 1;
		
		if(tmpCDex < 1)
		{
			tmpCDex = 1;
		}
		else if(tmpCDex > tmpCount)
		{
			tmpCDex = tmpCount;
		}
		
		if(currentCloudIndex != tmpCDex)
		{
			// Until three cloud tiles exist, all three are created.
			if(_cloudBgList == null || _cloudBgList.Count < 3)
			{
				CreateNewCloudTexture(0, new Vector3(0, defaultHeight * (tmpCDex - 1) - defaultHeight, 0));
				CreateNewCloudTexture(1, new Vector3(0, defaultHeight * (tmpCDex - 1), 0));
				CreateNewCloudTexture(2, new Vector3(0, defaultHeight * (tmpCDex - 1) + defaultHeight, 0));
			}
			else if(currentCloudIndex < tmpCDex)
			{
				// Moving up, the lowest tile (index 0) is moved above the new band and rotated to
				// the end, so the list stays ordered low to high.
				CreateNewCloudTexture(0, new Vector3(0, defaultHeight * (tmpCDex - 1) + defaultHeight, 0));

				CloudMoveTk2dComponent tmpCom = _cloudBgList[0];
				_cloudBgList.RemoveAt(0);
				_cloudBgList.Add(tmpCom);
			}
			else
			{
				// Moving down, the highest tile (index 2) is moved below the new band and rotated
				// to the front.
				CreateNewCloudTexture(2, new Vector3(0, defaultHeight * (tmpCDex - 1) - defaultHeight, 0));

				List<CloudMoveTk2dComponent> tmpList = new List<CloudMoveTk2dComponent>();

				tmpList.Add(_cloudBgList[0]);
				tmpList.Add(_cloudBgList[1]);

				CloudMoveTk2dComponent tmpCom = _cloudBgList[2];
				_cloudBgList.Clear();

				_cloudBgList.Add(tmpCom);
				_cloudBgList.AddRange(tmpList);
			}
			
			currentCloudIndex = tmpCDex;
		}
	}
	
	private void CreateNewTexture(int _dex, Vector3 position, string _picName)
	{
		// Once three tiles exist, the tile at _dex is re-placed and re-skinned. The middle tile
		// picks the bird effect or the PuGongYing effect at random (Random.Range(0, 2) gives 0 or
		// 1).
		if(_bgGroup != null && _bgGroup.Count == 3)
		{
			if (_dex == 1) {
				int tmpI = Random.Range (0, 2);
				
				if (tmpI == 1) {
					_bgGroup [_dex].SetPuGongYingEffectActive (false, _bgParent);
					
					_bgGroup [_dex].SetBirdEffectActive (true, _bgParent);
				} else {
					_bgGroup [_dex].SetBirdEffectActive (false, _bgParent);
					
					_bgGroup [_dex].SetPuGongYingEffectActive (true, _bgParent);
				}
			}
			
			_bgGroup[_dex].transform.localPosition = position;
			_bgGroup[_dex].transform.localScale = Vector3.one;
			_bgGroup[_dex].transform.localEulerAngles = Vector3.zero;
				
			_bgGroup[_dex].bg.SetSprite(_picName);
			
			// Flags depend on the sprite: castle_mid shows two at fixed offsets, castle_down shows
			// none, and castle_top shows only flag 01.
			if(_picName == "castle_mid")
			{
				_bgGroup[_dex].SetFlagEnable(true, true);
				_bgGroup[_dex].SetFlag01Pos(new Vector3(-4.2f, -2.7f, 0f));
				_bgGroup[_dex].SetFlag02Pos(new Vector3(3.5f, 1.4f, 0f));
			}
			else if(_picName == "castle_down")
			{
				_bgGroup[_dex].SetFlagEnable(false, false);
			}
			else if(_picName == "castle_top")
			{
				_bgGroup[_dex].SetFlagEnable(true, false);
				_bgGroup[_dex].SetFlag01Pos(new Vector3(-4.2f, -3.1f, 0f));
			}
			
			return;
		}
		
		// Creation path used while fewer than three tiles exist. The callers pass _dex 0, 1, 2 in
		// that order, so the list index matches _dex.
		Transform _move = GameObjectUtil.LoadGameObject("Component/BG2dSprite");
		
		Transform _boneTran = GameObjectUtil.InstantiateObject(_move);
		BgTk2dComponent _com = _boneTran.GetComponent<BgTk2dComponent>();
		_com.transform.parent = _bgParent;
		
		_com.transform.localPosition = position;
		_com.transform.localScale = Vector3.one;
		_com.transform.localEulerAngles = Vector3.zero;
		_com.name = "BgTexture";
			
		_com.bg.SetSprite(_picName);
		
		if (_dex == 1) {
			int tmpI = Random.Range (0, 2);
			
			if (tmpI == 1) {
				_com.SetPuGongYingEffectActive (false, _bgParent);
				_com.SetBirdEffectActive (true, _bgParent);
			} else {
				_com.SetBirdEffectActive (false, _bgParent);
				_com.SetPuGongYingEffectActive (true, _bgParent);
			}
		} else {
			// Only the middle tile carries an effect; the tiles above and below start with both
			// effects off.
			_com.pugongyingParent.gameObject.SetActive (false);
			_com.birdParent.gameObject.SetActive (false);
		}
		
		if(_picName == "castle_mid")
		{
			_com.SetFlagEnable(true, true);
			_com.SetFlag01Pos(new Vector3(-4.2f, -2.7f, 0f));
			_com.SetFlag02Pos(new Vector3(3.5f, 1.4f, 0f));
		}
		else if(_picName == "castle_down")
		{
			_com.SetFlagEnable(false, false);
		}
		else if(_picName == "castle_top")
		{
			_com.SetFlagEnable(true, false);
			_com.SetFlag01Pos(new Vector3(-4.2f, -3.1f, 0f));
		}

		_bgGroup.Add(_com);
	}
	
	/// <summary>
	/// 创建云
	/// </summary>
	private void CreateNewCloudTexture(int _dex, Vector3 position)
	{
		// Once three cloud tiles exist, the one at _dex is re-placed and SetNewCloud is called on
		// it; before that a new tile is created and appended.
		if(_cloudBgList != null && _cloudBgList.Count == 3)
		{
			_cloudBgList[_dex].transform.localPosition = position;
			_cloudBgList[_dex].transform.localScale = Vector3.one;
			_cloudBgList[_dex].transform.localEulerAngles = Vector3.zero;
				
			_cloudBgList[_dex].SetNewCloud();
			
			return;
		}
		
		Transform _move = GameObjectUtil.LoadGameObject("Component/Cloud2dSprite");
		
		Transform _boneTran = GameObjectUtil.InstantiateObject(_move);
		CloudMoveTk2dComponent _com = _boneTran.GetComponent<CloudMoveTk2dComponent>();
		_com.transform.parent = _bgParent;
		
		_com.transform.localPosition = position;
		_com.transform.localScale = Vector3.one;
		_com.transform.localEulerAngles = Vector3.zero;
		_com.name = "Cloud";
			
		_com.SetNewCloud();
		
		_cloudBgList.Add(_com);
	}
	
	/// <summary>
	/// 创建云关卡
	/// </summary>
	private void CreateClouds()
	{
		// Old clouds are destroyed first, so repeated calls do not stack them.
		ResetClouds(_cloudsList);
		
		List<AreaData> _areaDataList = ConfigContext.Instance.GetAreaDataList();
		if(_areaDataList != null && _areaDataList.Count > 0) {
			for(int i = 0; i < _areaDataList.Count; i ++) {
				// Only areas with open value 0 get a cloud, placed at the area's first level, e.g.
				// first id 7 is placed at "007".
				if(ConfigContext.Instance.GetOpenValueByArea(_areaDataList[i].area) == 0) {
					int tmpFirstId = ConfigContext.Instance.GetFirstIDByArea(_areaDataList[i].area);
					// The loop stops at the first closed area whose first level is not below
					// idCount.
					if(tmpFirstId < TileGameManager.Instance.idCount) {
						string id = GetLevelIdStringByInt(tmpFirstId);
						
						float tmpPercent = GetLevelPercent(id);
						
						// CloudLockLast is used when no next area exists or the next one starts at
						// or beyond idCount.
						if(i + 1 < _areaDataList.Count && ConfigContext.Instance.GetFirstIDByArea(_areaDataList[i + 1].area) < TileGameManager.Instance.idCount) {
							CreateCloudTexture(id, tmpPercent, _areaDataList[i].area, false);
						} else {
							CreateCloudTexture(id, tmpPercent, _areaDataList[i].area, true);
						}
					} else {
						break;
					}
				}
			}
		}
	}
	
	private void CreateCloudTexture(string _id, float _position, string _area, bool _isLastArea)
	{
		Transform _move;
		
		if(!_isLastArea) {
			_move = GameObjectUtil.LoadGameObject("Component/CloudLock");
		} else {
			_move = GameObjectUtil.LoadGameObject("Component/CloudLockLast");
		}
		
		// Gives up quietly when the prefab does not load.
		if(_move == null) return;
		
		Transform _boneTran = GameObjectUtil.InstantiateObject(_move);
		CloudLock _com = _boneTran.GetComponent<CloudLock>();
		_com.transform.parent = _cloudsParent;
		
		_com.transform.localScale = Vector3.one;
		_com.transform.localEulerAngles = Vector3.zero;
		_com.transform.name = "CloudLock";
			
		// Placed through PhotoPath.SetMiddlePos using the area's first level id and its
		// pathPercent.
		PhotoPath._instance.SetMiddlePos(_id, _com.transform, _position);

		_com.area = _area;
		_com.SetCloud(_area);
		_com.locked = true;
		
		string preId = ConfigContext.Instance.GetPreIDByID(_id);
		
		PlayerLevelData tmpInfo = ConfigContext.Instance.GetPlayerInfoByID(preId);
		
		// The lock is shown only once the level before the area is passed. It also sets the global
		// lockingArea flag, which this method never clears.
		if(tmpInfo.passed) {
			_com.showLock = true;
			
			TileGameManager.Instance.lockingArea = true;
		} else {
			_com.showLock = false;
		}
		
		_cloudsList.Add(_com);
	}
	
	private void ResetClouds(List<CloudLock> _com)
	{
		// Deletes every cloud object and empties the list that CreateClouds refills.
		if(_com == null || _com.Count <= 0) return;
		
		for(int i = 0; i < _com.Count; i ++)
		{
			GameObject.DestroyObject(_com[i].gameObject);
		}
		
		_com.Clear();
	}
	
	// 创建虚拟关卡云
	private void CreateVirtualCloud()
	{
		// Builds one cloud only when addVirtualLevel is nonzero, at level idCount + 1; idCount 90
		// gives "091".
		if(TileGameManager.Instance.addVirtualLevel == 0) return;
		
		string id = GetLevelIdStringByInt(TileGameManager.Instance.idCount + 1);
		CreateVirtualCloudTexture(id);
	}
	
	private void CreateVirtualCloudTexture(string _id)
	{
		Transform _move = GameObjectUtil.LoadGameObject("Component/VirtualCloud");
		
		Transform _boneTran = GameObjectUtil.InstantiateObject(_move);
		_boneTran.transform.parent = _cloudsParent;
		
		_boneTran.transform.localScale = Vector3.one;
		_boneTran.transform.localEulerAngles = Vector3.zero;
		_boneTran.transform.name = "VirtualCloud";
			
		PhotoPath._instance.SetMiddlePos(_id, _boneTran.transform, GetLevelPercent(_id));
	}
	
	private string GetLevelIdStringByInt(int _id)
	{
		// Zero-pads to three digits: 5 gives "005" and 42 gives "042", while 120 and longer ids
		// are unchanged.
		string tmpCurrentId = ((int)_id).ToString();
		
		if(tmpCurrentId.Length > 2)
		{
			
		}
		else if(tmpCurrentId.Length > 1)
		{
			tmpCurrentId = "0" + tmpCurrentId;
		}
		else if(tmpCurrentId.Length > 0)
		{
			tmpCurrentId = "00" + tmpCurrentId;
		}
		
		return tmpCurrentId;
	}
	
	/// <summary>
	/// 移动自己
	/// </summary>
	public float UpdateSelfPos(string _newID)
	{
		// Returns the player-move time so callers can chain after it. With no predecessor, the
		// player's marker is attached at "001" and 0 is returned.
		float time = 0f;
		
		string tmpS = ConfigContext.Instance.GetPreIDByID(_newID);
		
		if(tmpS == string.Empty)
		{
			AddMeToPlayerPos("001");
			
			return time;
		}
		// Ids up to 97 move along path 01 and larger ids along path 02. The camera follows only
		// when it is below the target point, so it never scrolls down here.
		if(int.Parse(_newID) <= 97)
		{
			time = PhotoPath._instance.PlayerMove(_playerSelf.transform, GetLevelPercent(tmpS), GetLevelPercent(_newID), false);
		
			if(_cameraTran.localPosition.y < PhotoPath._instance.GetPath01().point(GetLevelPercent(_newID)).y)
			{
				PhotoPath._instance.CameraMove(_cameraTran, _cameraCloudTran, GetLevelPercent(tmpS), GetLevelPercent(_newID), false);
			}
		}
		else
		{
			time = PhotoPath._instance.PlayerMove(_playerSelf.transform, GetLevelPercent(tmpS), GetLevelPercent(_newID), true);
		
			if(_cameraTran.localPosition.y < PhotoPath._instance.GetPath02().point(GetLevelPercent(_newID)).y)
			{
				PhotoPath._instance.CameraMove(_cameraTran, _cameraCloudTran, GetLevelPercent(tmpS), GetLevelPercent(_newID), true);
			}
		}
		
		return time;
	}
	
	public float GetLevelPercent(string _levelID)
	{
		// Ids are compared as integers, so "7" matches "007". An unknown id or a null list returns
		// 0, the start of the path.
		if(_levelInfoData != null)
		{
			for(int i = 0; i < _levelInfoData.Count; i ++)
			{
				if(int.Parse( _levelInfoData[i].id ) == int.Parse( _levelID ))
				{
					return _levelInfoData[i].pathPercent;
				}
			}
		}

		return 0;
	}
	
	/// <summary>
	/// 画初始化关卡
	/// </summary>
	public void CreateLevels()
	{
		// Creates one marker per config entry, up to idCount + addVirtualLevel; 90 + 2 gives 92
		// when the config has that many. Markers get their place and data later in InitLevelInfo.
		// The prefab is loaded once and reused.
		if(_levelInfoData == null || _levelInfoData.Count <= 0) return;
		
		Transform _move = GameObjectUtil.LoadGameObject("Component/TkChooseLevel");
		
		for(int i = 0; i < _levelInfoData.Count; i ++)
		{
			if(i < TileGameManager.Instance.idCount + TileGameManager.Instance.addVirtualLevel)
			{
				Transform _boneTran = GameObjectUtil.InstantiateObject(_move);
				LevelChoose _com = _boneTran.GetComponent<LevelChoose>();
				_com.transform.parent = _levelParent;
				_com.transform.localScale = Vector3.one;
				// The "TkChooseLevel" name prefix is what ChooseLevelHandle checks to tell a level
				// tap from a cloud tap.
				_com.transform.name = "TkChooseLevel-" + i;
				
				_levelList.Add(_com);
			}
			else
			{
				break;
			}
		}
	}
	
	private void InitLevelInfo()
	{
		// Both config lists need at least as many entries as _levelList, because all three are
		// read at index i.
		if(_levelList == null || _levelList.Count <= 0) return;
		
		for(int i = 0; i < _levelList.Count; i ++)
		{
			if(_levelInfoData[i].levelType == LevelEnum.Battle)
			{
				_levelList[i].SetIsBattle(true);
			}
			
			_levelList[i].SetLevel(_playerLevelData[i]);
			
			PhotoPath._instance.SetTransformPos(_levelList[i].transform, _levelInfoData[i].pathPercent, _levelInfoData[i].id);
		}
		
		// The limits come from marker positions, so they are only valid after SetTransformPos
		// above has run for every marker.
		_maxY = _levelList[_levelList.Count - 1].transform.localPosition.y + _addLength;
		_upY = _levelList[_levelList.Count - 1].transform.localPosition.y + _addLength - defaultLength;
		_minY = _levelList[0].transform.localPosition.y;
		_downY = _levelList[0].transform.localPosition.y + defaultLength;
	}
	
	private LevelChoose GetLevelByID(string _levelID)
	{
		// Compares ids as exact strings, unlike GetLevelPercent. Returns the last matching marker,
		// or null when none matches.
		LevelChoose tmpChoose = null;
		
		if(_levelList == null || _levelList.Count <= 0) return tmpChoose;
		
		for(int i = 0; i < _levelList.Count; i ++)
		{
			if(_levelList[i].playerInfo.id == _levelID)
			{
				tmpChoose = _levelList[i];
			}
		}
		
		return tmpChoose;
	}
	
	/// <summary>
	/// 是否可点击关卡
	/// </summary>
	private void LevelChooseEnable(bool isOpen)
	{
		// Switches tap handling on every level marker together with map input.
		if(_levelList == null || _levelList.Count <= 0) return;
		
		for(int i = 0; i < _levelList.Count; i ++)
		{
			_levelList[i].GetComponent<tk2dUIItem>().enabled = isOpen;
		}
	}
	
	private void CloudLockEnable(bool isOpen)
	{
		// Only clouds with a visible lock are switched, both the tk2dUIItem and the BoxCollider.
		if(_cloudsList == null || _cloudsList.Count <= 0) return;
		
		for(int i = 0; i < _cloudsList.Count; i ++)
		{
			if(_cloudsList[i].showLock) {
				_cloudsList[i].GetComponent<tk2dUIItem>().enabled = isOpen;
				_cloudsList[i].GetComponent<BoxCollider>().enabled = isOpen;
			}
		}
	}
	
	private void SetCameraPosByLevel(string levelID, bool inMoveState)
	{
		if(_levelList == null || _levelList.Count <= 0) return;
		
		// The last marker's height caps the camera.
		float tmpolateY = _levelList[_levelList.Count - 1].transform.localPosition.y;
		
		for(int i = 0; i < _levelList.Count; i ++)
		{
			if(_levelList[i].playerInfo.id == levelID)
			{
				// Levels below y -5 centre exactly when inMoveState is set; otherwise the camera
				// sits at -9. Example: a level at -7 without move state gives camera y -9.
				if(_levelList[i].transform.localPosition.y < -5f)
				{
					if(inMoveState)
					{
						_cameraTran.localPosition = new Vector3(0, _levelList[i].transform.localPosition.y, -15);
					}
					else
					{
						_cameraTran.localPosition = new Vector3(0, -9f, -15);
					}
				}
				else if(_levelList[i].transform.localPosition.y > tmpolateY)
				{
					_cameraTran.localPosition = new Vector3(0, tmpolateY, -15);
				}
				else
				{
					_cameraTran.localPosition = new Vector3(0, _levelList[i].transform.localPosition.y, -15);
				}

				// The cloud camera is derived from the new height, with z fixed at -8.
				_cameraCloudTran.localPosition = new Vector3(0, _cameraTran.localPosition.y * _cloudDelay, -8);
			}
		}
	}
	
	public void ChooseLevelHandle(tk2dUIItem go)
	{
		// Taps are ignored entirely while hasClickedMapButton is set.
		if(TileGameManager.Instance.hasClickedMapButton) return;
		
		if(!TileGameManager.Instance.hasClickedPlayerButton) {
			TileGameManager.Instance.hasClickedPlayerButton = true;
			
			ReSetPlayer();
		}
		
		isDump = false;
		
		if(_cameraTran != null)
		{
			targetPos = _cameraTran.localPosition;
		}

		// The tapped item's name chooses the action. A locked level does nothing; an unlocked one
		// plays the button sound, disables map input and opens the level panel.
		if(go.transform.name.Contains("TkChooseLevel"))
		{
			LevelChoose tmpLevel = go.GetComponent<LevelChoose>();
			
			string tmpS = tmpLevel.playerInfo.id;
			if(!tmpLevel.playerInfo.locked)
			{
				SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
				
				OutEasyTouch();
				
				WindowInfo info = new WindowInfo();
				info.id = tmpS;
				info.parentPanel = UIPanelEnum.MapPanel;

				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUnShowMapButtons, null);
				PanelController.DisplayPanel(UIPanelEnum.LevelInfoPanel, info);
			}
		}
		else if(go.transform.name.Contains("CloudLock"))
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
			
			CloudLock tmpCloudLock = go.GetComponent<CloudLock>();
			string tmpAreaS = tmpCloudLock.area;
			
			// Pads the area's first id to three digits, the same way as GetLevelIdStringByInt.
			int tmpFirstID = ConfigContext.Instance.GetFirstIDByArea(tmpAreaS);
			string tmpCurrentId = tmpFirstID.ToString();
			
			if(tmpCurrentId.Length > 2)
			{
				
			}
			else if(tmpCurrentId.Length > 1)
			{
				tmpCurrentId = "0" + tmpFirstID;
			}
			else if(tmpCurrentId.Length > 0)
			{
				tmpCurrentId = "00" + tmpFirstID;
			}
			
			// A closed area opens when the star total reaches the target or the saved key count
			// reaches the required keys; stars are checked first. The area is saved, the cloud
			// unlocks and the area lock state is sent.
			if(ConfigContext.Instance.GetOpenValueByArea(tmpAreaS) == 0)
			{
				int currentStarsSum = ConfigContext.Instance.GetCurrentStarsSum();
				int targetStars = ConfigContext.Instance.GetTargetStars();
				
				int needKey = ConfigContext.Instance.GetNeedKeyByArea();
				
				int keySum = 0;
				
				// Without a saved AreaKeyCount, the count is 0, so keys suffice only when no keys
				// are needed.
				if(EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaKeyCount")) {
					keySum = EasySaveManager.LoadInt(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "AreaKeyCount");
				}
				
				if(currentStarsSum >= targetStars)
				{
					ConfigContext.Instance.OpenAreaByID(tmpCurrentId);
					
					OpenLockCloud(tmpCloudLock);
					
					Dictionary<string, string> tmpDic = new Dictionary<string, string>();
					
					tmpDic.Add("area_lock", ConfigContext.Instance.GetAreaLockData());
					
					ConnectionManager.Instance.SentAreaLockRequest(tmpDic);
				}
				else if(keySum >= needKey)
				{
					ConfigContext.Instance.OpenAreaByID(tmpCurrentId);
					
					OpenLockCloud(tmpCloudLock);
					
					Dictionary<string, string> tmpDic = new Dictionary<string, string>();
					
					tmpDic.Add("area_lock", ConfigContext.Instance.GetAreaLockData());
					
					ConnectionManager.Instance.SentAreaLockRequest(tmpDic);
				}
				else
				{
					// Without enough stars or keys, input is disabled and BuyAreaPanel opens with
					// this cloud.
					OutEasyTouch();
					
					WindowInfo info = new WindowInfo();
					info.parentPanel = UIPanelEnum.MapPanel;
					info.id = tmpCurrentId;
					info.cloudLock = tmpCloudLock;
					
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUnShowMapButtons, null);
					PanelController.DisplayPanel(UIPanelEnum.BuyAreaPanel, info);
					
					return;
				}
			}
		}
	}
	
	public void OpenLockCloud(CloudLock _cloudLock)
	{
		// The camera moves to the point of the level before newID, on path 01 below 97 and path 02
		// otherwise.
		string tmpPreId = ConfigContext.Instance.GetPreIDByID(ConfigContext.Instance.gameLevelData.newID);
		
		float time = 0f;
		
		Vector3 tmpEndPoint = Vector3.zero;
		
		if(int.Parse(tmpPreId) < 97)
		{
			tmpEndPoint = PhotoPath._instance.GetPath01().point(GetLevelPercent(tmpPreId));
		}
		else
		{
			tmpEndPoint = PhotoPath._instance.GetPath02().point(GetLevelPercent(tmpPreId));
			
		}
		
		time = PhotoPath._instance.CameraMovefromAnyPos(_cameraTran, _cameraCloudTran, _cameraTran.localPosition, tmpEndPoint);
		
		// After the camera arrives, the unlock animation plays and WaitToUpdatePos runs again.
		// Passing BuyAreaPanel as parent skips the star replay.
		ScheduledTaskManager.main.WaitFor(time).Then(() => {
			
			_cloudLock.PlayUnLockAnimation();
			
			WindowInfo info = new WindowInfo();
			info.parentPanel = UIPanelEnum.BuyAreaPanel;
			
			WaitToUpdatePos(info);
		});
	}
	
	/// <summary>
	/// 添加位置
	/// </summary>
	private void AddMeToPlayerPos(string _id)
	{
		// Attaches the player's own marker to an existing group for the level, compared
		// numerically, or creates a group placed on the path. It does not detach the marker from
		// any earlier group.
		bool tmpIsAdd = false;
		
		if(_friendPosList != null && _friendPosList.Count > 0)
		{
			foreach(PlayerPosParent pos in _friendPosList)
			{
				if(int.Parse(pos.levelID) == int.Parse(_id))
				{
					tmpIsAdd = true;
					
					pos.AddMePlayer(_playerSelf);
					
					break;
				}
			}
		}
		
		if(!tmpIsAdd)
		{
			Transform _player = GameObjectUtil.LoadGameObject("Component/PlayerPosParent");
			PlayerPosParent _com = GameObjectUtil.InstantiateObject(_player).GetComponent<PlayerPosParent>();
			_com.transform.parent = friendParent;
			
			_com.transform.localScale = Vector3.one;
			_com.transform.localPosition = Vector3.zero;

			_com.levelID = _id;
			_com.AddMePlayer(_playerSelf);
			_friendPosList.Add(_com);
			
			PhotoPath._instance.SetTransformPos(_com.transform, GetLevelPercent(_id), _id);
		}
	}

	public void AddMeToNewPlayerPos(string _id)
	{
		// Detaches the player's own marker from the predecessor level's group first, then attaches
		// it the same way as AddMeToPlayerPos.
		string preId = ConfigContext.Instance.GetPreIDByID(_id);

		if(preId != string.Empty && _friendPosList != null && _friendPosList.Count > 0) {
			foreach(PlayerPosParent pos in _friendPosList) {
				if(int.Parse(pos.levelID) == int.Parse(preId)) {	
					pos.RemoveMePlayer(_playerSelf);
					
					break;
				}
			}
		}
		
		bool tmpIsAdd = false;
		
		if(_friendPosList != null && _friendPosList.Count > 0) {
			foreach(PlayerPosParent pos in _friendPosList) {
				if(int.Parse(pos.levelID) == int.Parse(_id)) {
					tmpIsAdd = true;
					
					pos.AddMePlayer(_playerSelf);
					
					break;
				}
			}
		}
		
		if(!tmpIsAdd) {
			Transform _player = GameObjectUtil.LoadGameObject("Component/PlayerPosParent");
			PlayerPosParent _com = GameObjectUtil.InstantiateObject(_player).GetComponent<PlayerPosParent>();
			_com.transform.parent = friendParent;
			
			_com.transform.localScale = Vector3.one;
			_com.transform.localPosition = Vector3.zero;

			_com.levelID = _id;
			_com.AddMePlayer(_playerSelf);
			_friendPosList.Add(_com);
			
			PhotoPath._instance.SetTransformPos(_com.transform, GetLevelPercent(_id), _id);
		}
	}
	
	private void CreateFriends(List<FriendsPosInfo> _infoList)
	{
		// Each friend is added to every existing group whose level equals the parsed lastLevel.
		// When no group matches, a new group is created and later friends on that level join it.
		if(_infoList == null || _infoList.Count <= 0) return;
		
		Transform _player = GameObjectUtil.LoadGameObject("Component/PlayerPosParent");
		
		for(int i = 0; i < _infoList.Count; i ++)
		{
			bool tmpIsAdd = false;
			
			if(_friendPosList != null && _friendPosList.Count > 0)
			{
				foreach(PlayerPosParent pos in _friendPosList)
				{
					int _level = 0;
					
					bool isTry = int.TryParse(_infoList[i].lastLevel, out _level);
					
					if(isTry) {
						if(int.Parse(pos.levelID) == _level)
						{
							tmpIsAdd = true;
							
							pos.AddPlayer(_infoList[i]);
						}
					} else {
						// When there are groups but lastLevel cannot be parsed, the friend counts
						// as added, so no group is created for it.
						tmpIsAdd = true;
					}
				}
			}
			
			if(!tmpIsAdd)
			{
				PlayerPosParent _com = GameObjectUtil.InstantiateObject(_player).GetComponent<PlayerPosParent>();
				_com.transform.parent = friendParent;
				
				_com.transform.localScale = Vector3.one;
				_com.transform.localPosition = Vector3.zero;
				
				_com.levelID = _infoList[i].lastLevel;
				_com.AddPlayer(_infoList[i]);
				_friendPosList.Add(_com);
				
				PhotoPath._instance.SetTransformPos(_com.transform, GetLevelPercent(_infoList[i].lastLevel), _infoList[i].lastLevel);
			}
		}
		
		if(_friendPosList == null || _friendPosList.Count <= 0) return;
		
		// Both lists are rebuilt from every group's infoList. This can include the player's own
		// entry, which SetFriendPicture skips by OpenID.
		_plaList.Clear();
		_playerPosList.Clear();
		
		foreach(PlayerPosParent par in _friendPosList)
		{
			if(par.infoList != null && par.infoList.Count > 0)
			{
				_plaList.AddRange(par.infoList);
				
				_playerPosList.AddRange(par.infoList);
			}
		}

		// UpdateLevelInfo reads this to know friend pictures can be requested again.
		_hasGetProgress = true;

		SetNextComponent();
	}
	
	private void GetPhotoContinue()
	{
		// Re-queues every saved marker info and requests pictures again, used after pending
		// requests were cleared.
		if(_playerPosList != null && _playerPosList.Count > 0)
		{
			_plaList.Clear();
			
			_plaList.AddRange(_playerPosList);
			
			SetNextComponent();
		}
	}
	
	private void SetNextComponent()
	{
		// Requests a picture for each queued info, then empties the queue.
		if(_plaList != null && _plaList.Count > 0)
		{
			foreach(PlayerPosInfo info in _plaList)
			{
				SetFriendPicture(info);
			}
			
			_plaList.Clear();
		}
	}
	
	private void SetFriendPicture(PlayerPosInfo _player)
	{
		if(_player == null)
		{
			SetNextComponent();
			return;
		}

		// The player's own entry is skipped. Friends need a known picture address, and a null
		// texture leaves the current picture.
		if(_player.playerID != ConnectionManager.Instance.OpenID) {
			SocialPlayerInfo tmpInfo = SocialPlatformManager.GetInstance().GetFriendInfoById(_player.playerID);

			if(tmpInfo != null && tmpInfo.profilePictureAddress != null) {
				
				ConnectionCenter.GetInstance().GetPicByAddress(tmpInfo.profilePictureAddress, 5, 10, delegate (Texture2D obj)
				{
					if(obj == null) {
						return;
					} else {
						if(_player != null) _player.PlayerPicture = obj;
					}
				});
			}
		}
	}
	
	private void ReSetPlayer()
	{
		// Asks every group to reset its markers; the first map interaction triggers this.
		if(_friendPosList == null || _friendPosList.Count <= 0) return;
		
		foreach(PlayerPosParent par in _friendPosList)
		{
			par.ResetPlayerPos();
		}
	}
	
	private void SetPlayerPicture()
	{
		// Clears all pending picture requests, friends' included, before asking for the player's
		// own.
		ConnectionCenter.GetInstance().ClearPicRequestList();
		
		if(ConnectionManager.Instance.SelfInfo != null && ConnectionManager.Instance.SelfInfo.profilePictureAddress != null) {
			ConnectionCenter.GetInstance().GetPicByAddress(ConnectionManager.Instance.SelfInfo.profilePictureAddress, 5, 10, delegate (Texture2D obj)
			{
				if(obj == null) {
					return;
				} else {
					if(_playerSelf != null) {
						_playerSelf.PlayerPicture = obj;

						// The flag is set only when a texture actually arrives.
						_hasGetPlayerPhoto = true;
					}
				}
			});
		}
	}
	
	/// <summary>
	/// 关闭礼包
	/// </summary>
	public void ClosedGiftPic()
	{
		// Hides and removes the last gift marker whose id is no longer in giftLevelIds. If none
		// qualifies, tmpI stays 0 and the first marker is taken. Only one marker is handled per
		// call, and it is hidden, not destroyed.
		int tmpI = 0;
		for(int i = 0; i < _giftComponentList.Count; i ++)
		{
			bool tmpB = true;
			
			foreach(string id in TileGameManager.Instance.giftLevelIds)
			{
				if(id == _giftComponentList[i].id) {
					tmpB = false;
				}
			}
			
			
			if(tmpB) {
				tmpI = i;
			}
		}
		
		_giftComponentList[tmpI].gameObject.SetActive(false);
		_giftComponentList.RemoveAt(tmpI);
	}
	
	private void ResetLevelGift(List<LevelGiftComponent> _com)
	{
		// Destroys every gift marker and empties the list, so ShowLevelGift can rebuild it.
		if(_com == null || _com.Count <= 0) return;
		
		for(int i = 0; i < _com.Count; i ++)
		{
			GameObject.DestroyObject(_com[i].gameObject);
		}
		
		_com.Clear();
	}
	
	private void ResetPlayerPosParent(List<PlayerPosParent> _com)
	{
		if(_com == null || _com.Count <= 0) return;
		
		// Every group gets ClearFriend with the player's own marker before any group is destroyed
		// in the second pass.
		for(int i = 0; i < _com.Count; i ++)
		{
			_com[i].ClearFriend(_playerSelf);
		}
		
		for(int i = 0; i < _com.Count; i ++)
		{
			GameObject.DestroyObject(_com[i].gameObject);
		}
		
		_com.Clear();
	}
	
	private void ResetGround()
	{
		// Clears friend groups and gift markers only; clouds and level markers are rebuilt or
		// reused elsewhere.
		ResetPlayerPosParent(_friendPosList);
		
		ResetLevelGift(_giftComponentList);
	}
}

/*
 * Controls a cloud that covers a map area, with a lock button and a row of key icons.
 * PlayShakeAnimation shakes the lock every 4 s once the star total or the saved "AreaKeyCount"
 * meets the area's requirement. PlayUnLockAnimation wobbles the lock, swaps it to the unlocked
 * sprite, then clears showLock and locked, which fades and hides the cloud sprites. Awake must run
 * before either property setter, because the setters use the button and UI item it looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudLock : MonoBehaviour {

	public string area;
	
	public tk2dSprite _cloud;
	public Transform _virtualCloudTran;
	/// <summary>
	/// Filled once in Awake from every tk2dSprite under _virtualCloudTran; faded and toggled
	/// together with _cloud.
	/// </summary>
	private List<tk2dSprite> _virtualCloudList;

	public tk2dSprite _lockSprite;
	public tk2dSprite _unLockSprite;

	public Transform keyGroup;
	private List<CloudKey> _cloudKeyList;

	private tk2dUIItem tk2dUIItem;

	private tk2dUITweenItem _cloudButton;
	private GameObject targetObj;

	/// <summary>
	/// The saved key count last applied to the key icons; CreateKey resets it to 0.
	/// </summary>
	private int currentKey;

	private bool _showLock;
	/// <summary>
	/// Turns the button, its tween, the UI item and its BoxCollider on or off together; key icons
	/// are rebuilt only while the Facebook connection flag is set.
	/// </summary>
	public bool showLock {
		set {
			_showLock = value;
			_cloudButton.gameObject.SetActive(value);	
			_cloudButton.enabled = value;
			tk2dUIItem.enabled = value;
			tk2dUIItem.GetComponent<BoxCollider>().enabled = value;
			if(ConnectionManager.Instance.connectFacebookSuc){
				CreateKey(value);
			}
		}
		get {
			return _showLock;
		}
	}
	private bool _locked;
	/// <summary>
	/// Locking shows the clouds at once; unlocking fades them and hides them only after the fade
	/// ends.
	/// </summary>
	public bool locked {
		set {
			_locked = value;
			if(value){
				_cloud.gameObject.SetActive(value);							
				if(_virtualCloudList != null && _virtualCloudList.Count > 0){
					foreach(tk2dSprite sprite in _virtualCloudList){
						sprite.gameObject.SetActive(value);
					}
				}
			}else{
				// Alpha goes from 1 to 0 over 0.5 s through UpdateValue; the 0.5 s wait below
				// matches it, so objects deactivate when the fade is done.
				LeanTween.value(_cloud.gameObject, UpdateValue, 1f, 0f, 0.5f).setDelay(0f);
				ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate() {
					_cloud.gameObject.SetActive(value);							
					if(_virtualCloudList != null && _virtualCloudList.Count > 0){
						foreach(tk2dSprite sprite in _virtualCloudList){
							sprite.gameObject.SetActive(value);
						}
					}
				});
			}			
		}
		get {
			return _locked;
		}
	}
	/// <summary>
	/// Set while the repeating shake is scheduled, so PlayShakeAnimation does not start a second
	/// InvokeRepeating.
	/// </summary>
	private bool isShake;
	private void Awake () {
		_cloudKeyList = new List<CloudKey>();
		_virtualCloudList = new List<tk2dSprite>();
		_cloudButton = transform.GetComponentInChildren<tk2dUITweenItem>();
		tk2dUIItem = transform.GetComponent<tk2dUIItem>();
		// Without both lock sprites Awake stops here, so _virtualCloudList stays empty and only
		// _cloud is faded.
		if(_lockSprite == null || _unLockSprite == null){
			return;
		}
		_lockSprite.gameObject.SetActive(true);
		_unLockSprite.gameObject.SetActive(false);
		if(_virtualCloudTran != null){
			tk2dSprite[] sprites = _virtualCloudTran.GetComponentsInChildren<tk2dSprite>();
			if(sprites != null && sprites.Length > 0){
				_virtualCloudList.AddRange(sprites);
			}
		}
	}
	
	void Start () {
		targetObj = transform.root.gameObject;
		// UI item messages go to the root object of this hierarchy.
		this.tk2dUIItem.sendMessageTarget = targetObj;
	}
	
	public void SetCloud(string _area){
		// The number picks one of three sprites: area "4" gives 4 % 3 + 1 = 2, so
		// "VirtualCloud02"; a non-numeric area makes int.Parse throw.
		int num = int.Parse(_area) % 3 + 1;
		_cloud.SetSprite("VirtualCloud0" + num);
	}
	
	private void UpdateValue(float value){
		_cloud.color = new Color(1f, 1f, 1f, value);
		if(_virtualCloudList != null && _virtualCloudList.Count > 0){
			foreach(tk2dSprite sprite in _virtualCloudList){
				sprite.color = new Color(1f, 1f, 1f, value);
			}
		}
	}
	/// <summary>
	/// Plaies the un lock animation.
	/// </summary>
	public void PlayUnLockAnimation(){
		if(_lockSprite == null || _unLockSprite == null){
			return;
		}
		CurveInfo curveInfo;
		curveInfo = new CurveInfo();
		curveInfo.tranObj = _cloudButton.transform;
		curveInfo.timeObj = .1f;
		PlayCurveByRotate(curveInfo);		
	}
	
	private void PlayCurveByRotate(CurveInfo _info){
		// Stops the repeating shake and any running tween, so the unlock wobble starts from a
		// clean state.
		isShake = false;
		CancelInvoke();
		CancelPlayCurve(_info.tranObj.gameObject);		
		_lockSprite.gameObject.SetActive(true);
		_unLockSprite.gameObject.SetActive(false);		
		_info.tranObj.localEulerAngles = new Vector3(0, 0, 10);
		// Rocks between +10 and -10 degrees, 0.1 s per swing, until the 0.5 s callback below
		// cancels it.
		LeanTween.rotate(_info.tranObj.gameObject, new Vector3(0, 0, -10), _info.timeObj).setDelay(_info.delayObj).setLoopPingPong();			
		ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate() {
			CancelPlayCurve(_info.tranObj.gameObject);		
			_info.tranObj.localEulerAngles = new Vector3(0, 0, 0);		
			_lockSprite.gameObject.SetActive(false);
			_unLockSprite.gameObject.SetActive(true);
			// 0.4 s after the unlocked sprite appears, the lock UI is hidden, the cloud fade
			// starts and the star label is told to update.
			ScheduledTaskManager.main.WaitFor(0.4f).Then(delegate() {
				showLock = false;
				locked = false;
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateStarLabel, null);
			});
		});
	}
	
	/// <summary>
	/// Plaies the shake animation.
	/// </summary>
	public void PlayShakeAnimation(){
		if(_cloudButton == null){
			return;
		}
		bool starEnough = false;
		bool keyEnough = false;
		int currentStars = ConfigContext.Instance.GetCurrentStarsSum();
		int targetStars = ConfigContext.Instance.GetTargetStars();	
		if(currentStars >= targetStars){
			starEnough = true;
		}
		// Keys count only with a Facebook connection and a saved "AreaKeyCount"; otherwise enough
		// stars alone allow the shake.
		if(ConnectionManager.Instance.connectFacebookSuc && EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account
				, FileEnum.PlayerInfo.ToString(), "AreaKeyCount")){
			int keyCount = 0;
			keyCount = EasySaveManager.LoadInt(ConnectionManager.Instance.Account
				, FileEnum.PlayerInfo.ToString(), "AreaKeyCount");	
			int needKey = ConfigContext.Instance.GetNeedKeyByArea();
			if(keyCount >= needKey){
				keyEnough = true;
			}				
		}		
		if(!starEnough && !keyEnough){
			return;
		}
		if(isShake){
			return;
		}
		isShake = true;
		// Starts at once and repeats every 4 s until CancelInvoke in PlayCurveByRotate.
		InvokeRepeating("InVokeShake", 0, 4);
	}	
	
	
	private void InVokeShake(){
		_cloudButton.transform.localEulerAngles = new Vector3(0, 0, 4);
		// Starts at +4 degrees and ping-pongs to -5 for 8 loops of 0.07 s, then OnShakeComplete
		// sets the angle back to 0.
		LeanTween.rotate(_cloudButton.gameObject, new Vector3(0, 0, -5), 0.07f).setLoopPingPong().setLoopCount(8).setOnComplete(OnShakeComplete);																
	}
	
	private void OnShakeComplete(){
		_cloudButton.transform.localEulerAngles = new Vector3(0, 0, 0);	
	}	

	private void CancelPlayCurve(GameObject _obj){
		LeanTween.cancel(_obj);
	}
	
	private void CreateKey(bool isShow){
		keyGroup.gameObject.SetActive(isShow);
		if(isShow){
			// Old icons are destroyed first, so calling this again does not leave extra keys in
			// keyGroup.
			foreach(CloudKey oldKey in _cloudKeyList){
				Destroy(oldKey.gameObject);
			}
			_cloudKeyList.Clear();
			// With currentKey at 0, RefreshKeyShow updates the new icons unless the saved count is
			// also 0.
			currentKey = 0;
			int num = ConfigContext.Instance.GetNeedKeyByArea();
			Transform tran = GameObjectUtil.LoadGameObject("Component/CloudKey");
			for(int i = 0; i < num; i ++){
				CloudKey key = GameObjectUtil.InstantiateObject(tran).GetComponent<CloudKey>();
				key.transform.parent = keyGroup;
				key.transform.localPosition = Vector3.zero;
				key.transform.localScale = Vector3.one;
				key.name = "CloudKey-" + i;
				_cloudKeyList.Add(key);
			}
			SetKeyPos();
			RefreshKeyShow();			
		}
	}
	
	private void SetKeyPos(){
		if(_cloudKeyList == null || _cloudKeyList.Count <= 0){
			return;
		}
		float distance = 0.7f;
		// Icons are 0.7 apart and centred on x = 0: 3 keys give mid 1 and x = -0.7, 0, 0.7.
		if(_cloudKeyList.Count % 2 == 1){
			int mid = (_cloudKeyList.Count - 1) / 2;
			for(int i = 0; i < _cloudKeyList.Count; i ++){
				_cloudKeyList[i].transform.localPosition = new Vector3((i - mid) * distance, 0, 0);
			}
		}else{
			// With an even count, the half-step shift keeps the icons centred: 4 keys give mid 2
			// and x = -1.05, -0.35, 0.35, 1.05.
			int mid = _cloudKeyList.Count / 2;
			for(int i = 0; i < _cloudKeyList.Count; i ++){
				if(i < mid){
					_cloudKeyList[i].transform.localPosition = new Vector3((i - mid) * distance + distance / 2, 0, 0);
				}else{
					_cloudKeyList[i].transform.localPosition = new Vector3((i + 1 - mid) * distance - distance / 2, 0, 0);
				}
			}	
		}
	}
	
	public void RefreshKeyShow(){
		if(_cloudKeyList == null || _cloudKeyList.Count <= 0){
			return;
		}
		if(EasySaveManager.IsInfoExist(ConnectionManager.Instance.Account
				, FileEnum.PlayerInfo.ToString(), "AreaKeyCount")){
			int keyCount = 0;
			keyCount = EasySaveManager.LoadInt(ConnectionManager.Instance.Account
				, FileEnum.PlayerInfo.ToString(), "AreaKeyCount");
			Debug.Log("RefreshKeyShow---: " + keyCount + " " + currentKey);
			if(keyCount == currentKey){
				return;
			}
			currentKey = keyCount;
			for(int i = 0; i < _cloudKeyList.Count; i ++){				
				// The first keyCount icons are shown and the rest hidden: 3 icons and a count of 2
				// show keys 0 and 1; a count above the icon total shows them all.
				if(i < currentKey){
					_cloudKeyList[i].ShowKey = true;
				}else{
					_cloudKeyList[i].ShowKey = false;
				}				
			}
		}		
	}
}

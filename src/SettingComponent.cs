/*
 * Runs a settings drawer that slides open and closed and toggles music, sound effects and
 * notifications, saving each through GameManager's player settings. Start brings SoundManager's
 * mute state in line with the saved settings and with BillingManager's sound setting when one
 * exists. It sets the indicator sprites, picks the layout by platform and routes each button's
 * click and drag events into EventButtonGroup. Each toggle has its own cooldown flag, which a
 * ScheduledTaskManager callback resets. Opening and closing share canClickOrDrag, which stays
 * false, with colliders off, until the slide tween completes.
 */
using UnityEngine;
using System.Collections;

public class SettingComponent : GameBaseComponent
{
	public Transform		_settingGroup;
	public Transform		_musicButton;
	public Transform		_soundButton;
	public Transform		_notifyButton;
	public Transform		_settingButton;
	public Transform		_cancelButton;
	public Transform		quitButton;
	
	public UISprite			_settingButtonSprite;
	public UISprite			_musicMute;
	public UISprite			_soundMute;
	public UISprite			_notifyEnable;
	
	public UISprite			background;
	
	/// <summary>
	/// True while the drawer is open; SettingHandle and CancelHandle read it to choose the slide
	/// direction.
	/// </summary>
	bool					setting;
	/// <summary>
	/// Vertical distance the drawer's top anchor moves when it opens or closes.
	/// </summary>
	float height;
	
	bool 					canNotify;
	bool 					canToggleMusic;
	bool 					canToggleSFX;
	bool 					canQuit;
	
	/// <summary>
	/// Start lowers this to 0.3 s before any toggle can run.
	/// </summary>
	float clickCoolDown = 0.6f;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		GameManager.SettingEnableStruct _enableStruct = GameManager.Instance().GetPlayerSetting();
		
		// When the saved enable flag equals the muted flag, the two disagree, so the mute state is
		// flipped; for example, soundEnable true while SFX is muted gets unmuted.
		if(_enableStruct.soundEnable == SoundManager.IsSFXMuted())
		{
			SoundManager.MuteSFX();
		}
		
		if(_enableStruct.musicEnable == SoundManager.IsMusicMuted())
		{
			SoundManager.MuteMusic();
		}
		
		// The billing sound setting is applied after the player setting, so when present it
		// decides the final mute state of both channels.
		if(BillingManager.Instance.HasSoundSetting())
		{
			if(BillingManager.Instance.GetSoundSetting() == SoundManager.IsSFXMuted())
			{
				SoundManager.MuteSFX();
			}
			
			if(BillingManager.Instance.GetSoundSetting() == SoundManager.IsMusicMuted())
			{
				SoundManager.MuteMusic();
			}
		}
		
		// The notify sprite is visible when notifications are disabled.
		_notifyEnable.enabled = !_enableStruct.notifyEnable;
		
		_musicMute.enabled = SoundManager.IsMusicMuted();
		_soundMute.enabled = SoundManager.IsSFXMuted();
		
		quitButton.gameObject.SetActive(false);
		
		// On iPhone the quit button stays hidden and the slide distance is 850. Other platforms
		// show the quit button, use a taller background and slide 970.
		height = 850.0f;
		
		if(Application.platform != RuntimePlatform.IPhonePlayer)
		{
			quitButton.gameObject.SetActive(true);
			
			background.height = 364;
			height = 970.0f;
			
		}
		canClickOrDrag = true;
		canNotify = true;
		canQuit = true;
		canToggleMusic = true;
		canToggleSFX = true;
		
		// Cooldown between repeated presses of the same toggle.
		clickCoolDown = 0.3f;
		UIEventListener.Get(_notifyButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_notifyButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_musicButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_musicButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_soundButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_soundButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_settingButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_settingButton.gameObject).onDrag += OnDragEvent;
		UIEventListener.Get(_cancelButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(_cancelButton.gameObject).onDrag += OnDragEvent;
		
		
		// The quit button only gets handlers on platforms where it is shown.
		if(Application.platform != RuntimePlatform.IPhonePlayer)
		{
			UIEventListener.Get(quitButton.gameObject).onClick += OnClickEvent;
			UIEventListener.Get(quitButton.gameObject).onDrag += OnDragEvent;
		}
	}
	
	protected override void EventButtonGroup(GameObject go)
	{
		// Buttons are matched by GameObject identity, and a null sender is ignored.
		if(go == null)
		{
			return;
		}
		
		if(_notifyButton.gameObject == go)
		{
			Notify(go);
		}
		
		else if(_musicButton.gameObject == go) 
		{
			ToggleMusic(go);
		}
		
		else if(_soundButton.gameObject == go) 
		{
			ToggleSFX(go);
		}
		
		else if(_settingButton.gameObject == go) 
		{
			SettingHandle(go);
		}
		
		else if(_cancelButton.gameObject == go) 
		{
			CancelHandle(go);
		}
		
		else if(quitButton.gameObject == go) 
		{
			Quit(go);
		}
	}
	
	void Notify(GameObject go)
	{
		if(!canNotify)
		{
			return;
		}
		
		canNotify = false;
		
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		GameManager.SettingEnableStruct _enableStruct = GameManager.Instance().GetPlayerSetting();
		// The sprite being visible means notifications are off, so saving its state flips the
		// setting; a visible sprite saves true, and the next line hides it.
		_enableStruct.notifyEnable = _notifyEnable.enabled;
		GameManager.Instance().SavePlayerSetting(_enableStruct);
		_notifyEnable.enabled = !_enableStruct.notifyEnable;
		
		// Further presses are ignored until the cooldown callback restores the flag.
		ScheduledTaskManager.main.WaitFor(clickCoolDown).Then(delegate()
			                                                      {
			canNotify = true;
		}
		);
	}
	
	void ToggleMusic(GameObject go)
	{
		if(!canToggleMusic)
		{
			return;
		}
		
		canToggleMusic = false;
		
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		// MuteMusic's return value drives the indicator. The saved flag is read back from
		// IsMusicMuted so both agree with SoundManager.
		_musicMute.enabled = SoundManager.MuteMusic();
		
		GameManager.SettingEnableStruct _enableStruct = GameManager.Instance().GetPlayerSetting();
		_enableStruct.musicEnable = !SoundManager.IsMusicMuted();
		GameManager.Instance().SavePlayerSetting(_enableStruct);
		
		ScheduledTaskManager.main.WaitFor(clickCoolDown).Then(delegate()
			                                                      {
			canToggleMusic = true;
		}
		);
	}
	
	void ToggleSFX(GameObject go)
	{
		if(!canToggleSFX)
		{
			return;
		}
		
		canToggleSFX = false;
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		_soundMute.enabled = SoundManager.MuteSFX();
		
		GameManager.SettingEnableStruct _enableStruct = GameManager.Instance().GetPlayerSetting();
		_enableStruct.soundEnable = !SoundManager.IsSFXMuted();
		GameManager.Instance().SavePlayerSetting(_enableStruct);
		
		ScheduledTaskManager.main.WaitFor(clickCoolDown).Then(delegate()
			                                                      {
			canToggleSFX = true;
		}
		);
	}
	
	void Quit(GameObject go)
	{
		
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		// The billing exit window is preferred when available; otherwise the in-game leave panel
		// is shown.
		if(BillingManager.Instance.HasExitWindow())
		{
			BillingManager.Instance.ShowExitWindow();
		}
		else
		{
			PanelController.DisplayPanel(UIPanelEnum.SureLeavePanel);
		}
		
	}
	
	void CancelHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		// Cancel only acts while the drawer is open. It closes it through SettingHandle with a
		// null sender, which SettingHandle does not use.
		if(setting)
		{
			SettingHandle(null);
		}
	}

	/// <summary>
	/// Turns every collider on the root and its children on or off; a null root is ignored.
	/// </summary>
	void ColliderEnable(Transform rootObj, bool enable)
	{
		if(rootObj == null)
		{
			return;
		}
		Collider[] _colliders = rootObj.GetComponentsInChildren<Collider>();
		foreach(Collider _collider in _colliders)
		{
			_collider.enabled = enable;
		}
	}
	
	void SettingHandle(GameObject go)
	{
		// Ignored while a slide is in progress; OpenSettingCollider clears the lock when the tween
		// ends.
		if(!canClickOrDrag)
		{
			return;
		}
		
		canClickOrDrag = false;
		
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		CurveInfo _curveInfo = default(CurveInfo);
		_curveInfo = new CurveInfo();
		_curveInfo.tranObj = _settingGroup;
		_curveInfo.delayObj = 0.1f;
		_curveInfo.timeObj = 0.4f;
		// Drawer colliders stay off during the slide so its buttons can't be pressed mid-move.
		ColliderEnable(_settingGroup, false);
		if(setting)
		{
			setting = false;
			_settingButtonSprite.spriteName = "Pic_126";
			// The cancel button's colliders are turned off on close; OpenSettingCollider turns
			// them back on only while the drawer is open.
			ColliderEnable(_cancelButton, false);
			// Closing slides by −height, undoing the +height of the open branch, so the anchor
			// returns to where it started.
			SettingAnimation(_curveInfo, -height);
		}
		else
		{
			setting = true;
			_settingButtonSprite.spriteName = "Pic_126";
			
			SettingAnimation(_curveInfo, height);
		}
	}
	
	void OpenSettingCollider()
	{
		// Called on tween completion; re-enables the colliders turned off during the slide and
		// unlocks further slides.
		ColliderEnable(_settingButton, true);
		ColliderEnable(_settingGroup, true);
		if(setting)
		{
			ColliderEnable(_cancelButton, true);
		}
		canClickOrDrag = true;
	}
	
	protected void SettingAnimation(CurveInfo _info, float b)
	{
		ColliderEnable(_settingButton, false);
		Hashtable hash = new Hashtable();
		hash.Add("tranObj", _info.tranObj);
		
		// Tweens the widget's top anchor offset from its current value to value + b through
		// UpdateTopValueByAnchor, with the transform passed in the hash. The tween waits 0.1 s,
		// runs 0.4 s with circular easing, and the setting button stays unclickable until it
		// completes.
		float begin = _info.tranObj.GetComponent<UIWidget>().topAnchor.absolute;
		LeanTween.value(_info.tranObj.gameObject, UpdateTopValueByAnchor, begin, begin + b, _info.timeObj).setOnUpdateParam(hash).setEase(LeanTweenType.easeInOutCirc).setDelay(_info.delayObj).setOnComplete(()=>{
			OpenSettingCollider();
		});
	}
}

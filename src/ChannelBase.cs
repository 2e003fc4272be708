/*
 * Abstract base for payment channels. Subclasses must supply Init, Pay and MoreApp, and may
 * override the other hooks, which by default do nothing, return false or return their input
 * unchanged. Capability flags start false and are exposed read-only. Subclasses set them in Init,
 * and callers can change four of them through the SetHas setters.
 */
using UnityEngine;

public abstract class ChannelBase {
	protected string _activityName = "com.unity3d.player.UnityPlayerNativeActivity";
	
	/// <summary>
	/// Holds the Java billing object that some subclasses fetch in Init. It stays null until a
	/// subclass assigns it.
	/// </summary>
	protected AndroidJavaObject billingInstance;
	
	public bool hasSplash{ get{ return _hasSplash; }}
	protected bool _hasSplash = false;
	
	public bool hasMoreApp{ get{ return _hasMoreApp; }}
	protected bool _hasMoreApp = false;
	
	public bool hasAboutUs{ get{ return _hasAboutUs; }}
	protected bool _hasAboutUs = false;
	
	public bool hasExit{ get{ return _hasExit; }}
	protected bool _hasExit = false;
	
	public bool hasExitWindow{ get{ return _hasExitWindow; }}
	protected bool _hasExitWindow = false;
	
	public bool hasSoundSetting{ get{ return _hasSoundSetting; }}
	protected bool _hasSoundSetting = false;
	
	public bool hasLogin{get{return _hasLogin;}}
	protected bool _hasLogin = false;
	
	public bool mustLogin{get{return _mustLogin;}}
	protected bool _mustLogin = false;
	
	public string activityName{ get{ return _activityName; } }
	
	/// <summary>
	/// Defaults come from the static type, so calls made through a ChannelBase reference get empty
	/// strings even when an override declares no defaults.
	/// </summary>
	public abstract void Init(string _appId = "", string _appKey = "");
	
	public abstract void Pay(string _productId);
	
	public abstract void MoreApp();
	
	public virtual void Exit()
	{
	}

	public virtual void ShowExitWindow()
	{
	}
	
	public virtual string ConvertResult(string r)
	{
		return r;
	}
	
	public virtual bool GetSoundSetting()
	{
		return false;
	}
	
	public virtual void SetHasExitWindow(bool b)
	{
		_hasExitWindow = b;
	}
	
	public virtual void SetHasMoreApp(bool b)
	{
		_hasMoreApp = b;
	}
	
	public virtual void SetHasAboutUs(bool b)
	{
		_hasAboutUs = b;
	}

	public virtual void SetHasExit(bool b)
	{
		_hasExit = b;
	}

	public virtual void OnPause()
	{
	}
	public virtual void OnResume()
	{
	}
}

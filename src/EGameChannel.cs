/*
 * Wraps a Java billing singleton. Init sets the splash, more-apps, about-us and exit-window flags
 * on every platform. On Android only, it calls the class's static Init and keeps its static
 * Instance. Pay, ShowExitWindow, MoreApp, OnPause and OnResume forward to that object only on
 * Android, where it has been set.
 */
using UnityEngine;

public class EGameChannel : ChannelBase {
	public EGameChannel()
	{
	}
	
	public override void Init(string _appId = "", string _appKey = "")
	{
		_hasSplash = _hasMoreApp = _hasAboutUs = _hasExitWindow = true;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.company.egame.EgameBilling");
			jc.CallStatic("Init");
			billingInstance = jc.GetStatic<AndroidJavaObject>("Instance");
			Debug.Log("EgameChannel Init");
		}
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
            billingInstance.Call("Pay", new object[] { _productId, string.Empty });
		}
	}

	public override void ShowExitWindow()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			billingInstance.Call("Exit");
		}
	}
	
	public override void MoreApp()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			billingInstance.Call("MoreApp");
		}
	}

	/// <summary>
	/// base.OnPause does nothing. The Android check keeps billingInstance, which is null elsewhere,
	/// from being called.
	/// </summary>
	public override void OnPause()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			base.OnPause();
			billingInstance.Call("OnPause");
		}
	}
	public override void OnResume()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			base.OnResume();
			billingInstance.Call("OnResume");
		}
	}
}

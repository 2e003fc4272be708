/*
 * Login channel. Init marks login as available and, on Android, stores the activity's static
 * mainActivity object. Login calls doSdkLogin on it with false, whatever isLandScape is. Pay and
 * MoreApp do nothing.
 */
using UnityEngine;

public class QiHuChannel : ChannelBase , LoginInterface {
	public QiHuChannel()
	{
	}
	
	private AndroidJavaClass jc;
	
	public override void Init(string _appId = "", string _appKey = "")
	{
		_hasLogin = true;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			jc = new AndroidJavaClass("com.company.qihu360.QiHuActivity");
			billingInstance = jc.GetStatic<AndroidJavaObject>("mainActivity");
		}
	}
	
	public override void Pay(string _productId)
	{
	}
	
	public override void MoreApp()
	{
	}
		
	#region LoginInterface implementation
	public	void	Login(bool isLandScape)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			billingInstance.Call("doSdkLogin", new object[] {false});
		}
	}
	
	#endregion
	
}

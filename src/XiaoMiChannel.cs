/*
 * Channel that requires login. Init sets both login flags and, on Android, binds the XiaoMi Java
 * class. Pay and Login call that class without checking jc, so both need Init to have run on
 * Android.
 */
using UnityEngine;

public class XiaoMiChannel : ChannelBase , LoginInterface {
	public XiaoMiChannel()
	{
	}
	
	private AndroidJavaClass jc;
	public override void Init(string _appId = "", string _appKey = "")
	{
		_hasLogin = true;
		_mustLogin = true;
		if (Application.platform == RuntimePlatform.Android)
		{
			jc = new AndroidJavaClass("com.company.xiaomi.XiaoMi");
		}
	}
	
	public override void Pay(string _productId)
	{
		jc.CallStatic("Pay" , new object[]{_productId});
	}
	
	public override void MoreApp()
	{
	}
	#region LoginInterface implementation

	public	void	Login(bool isLandScape)
	{	
		jc.CallStatic("Login");
	}
	#endregion
}

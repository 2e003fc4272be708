/*
 * On Android, Init binds the UniPay Java class. Pay, OnPause and OnResume forward to its static
 * methods only after that binding.
 */
using UnityEngine;

public class WoStoreChannel: ChannelBase
{
	public WoStoreChannel()
	{
	}
	
	private AndroidJavaClass jc;
	
	public override void Init(string _appId, string _appKey)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			jc = new AndroidJavaClass("com.company.wostore.UniPay");
		}
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android && jc != null)
		{
			jc.CallStatic("Pay", new object[] {_productId});
		}
	}
	
	public override void MoreApp()
	{
	}
	public override void OnPause()
	{
		base.OnPause();
		
		// jc is null before Init or off Android, so the forward is skipped.
		if ( jc != null )
		{
			jc.CallStatic("OnPause");
		}
	}
	public override void OnResume()
	{
		base.OnResume();
		
		if ( jc != null )
		{
			jc.CallStatic("OnResume");
		}
	}
}

/*
 * Starts the Wpay Java class on every platform and, two frames later, takes its wpayBilling
 * object.
 */
using UnityEngine;

public class WpayChannel : ChannelBase {
	public WpayChannel()
	{
	}
	
	public override void Init(string _appId, string _appKey)
	{
        Debug.Log("Init Wpay Channel");
		AndroidJavaClass jc = new AndroidJavaClass("com.telleren.wpay.WpayBilling");

		jc.CallStatic("Init");
		ScheduledTaskManager.main.WaitForFrame(2).Then(delegate() {
			billingInstance = jc.GetStatic<AndroidJavaObject>("wpayBilling");
		});
	}
	
	public override void Pay(string _productId)
	{
		// Drops purchases made before the delayed lookup has set the object.
		if (billingInstance != null)
		{
			billingInstance.Call("Pay", new object[] { _productId });
		}
	}
	
	public override void MoreApp()
	{
	}
}

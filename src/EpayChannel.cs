/*
 * On Android, starts the Java Epay class and, two frames later, reads its epayBilling object. Pay
 * forwards product ids only once that object is set.
 */
using UnityEngine;

public class EpayChannel : ChannelBase {
	public EpayChannel()
	{
	}
	
	public override void Init(string _appId, string _appKey)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.telleren.epay.EpayBilling");
			jc.CallStatic("Init");
			ScheduledTaskManager.main.WaitForFrame(2).Then(delegate() {
				billingInstance = jc.GetStatic<AndroidJavaObject>("epayBilling");
				// Leaves billingInstance null, so Pay ignores every later request.
				if( billingInstance == null )
				{
					Debug.Log("billing Intance == null");
					return;
				}
				
			});
		}
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android && billingInstance != null)
		{
			billingInstance.Call("Pay" , new object[]{_productId});
		}
	}
	
	public override void MoreApp()
	{
	}
}

/*
 * Starts the MM Java billing class. Two frames later it fetches the mmBilling object and passes it
 * the app id and key.
 */
using UnityEngine;

public class MMChannel : ChannelBase {

	public MMChannel () {
	}

	public override void Init (string _appId, string _appKey) {
		AndroidJavaClass mmBilling = new AndroidJavaClass ("com.telleren.mmbill.MMBillInstance");
		mmBilling.CallStatic ("Init");
		ScheduledTaskManager.main.WaitForFrame(2).Then(delegate() {
			billingInstance = mmBilling.GetStatic<AndroidJavaObject>("mmBilling");
			billingInstance.Call("Unity_Init" , new object[]{_appId , _appKey});
			Debug.Log("MM Init");
		});
	}

	public override void Pay (string _productId ) {
		// Covers Pay calls made before the delayed init has run.
		if (billingInstance == null) {
			Debug.Log ("mmBillingIntance == null");
			return;
		}
		billingInstance.Call ("Unity_Order", new object[]{_productId});
	}

	public override void MoreApp () {
	}
}

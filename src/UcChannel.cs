/*
 * On Android, Init sets the exit flag and starts the UC Java pay class. Pay logs the product id
 * and sends a fixed title, price, fee code and the product id twice. Exit calls the Java Exit and
 * then quits.
 */
using UnityEngine;

public class UcChannel : ChannelBase {
	public UcChannel()
	{
	}
	
	private AndroidJavaClass jc;
	
	public override void Init(string _appId, string _appKey)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			_hasExit = true;
			jc = new AndroidJavaClass("com.company.uc.UcPay");
			jc.CallStatic("Init");
		}
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android && jc != null)
		{
			string feeUrl = GameManager.Instance().ItemSystem.GetPurchaseMarkById(_productId);
			string price = GameManager.Instance().ItemSystem.GetPurchasePropertyById(_productId).price.ToString();
			
			Debug.Log("ProductId :" + _productId);
			jc.CallStatic("Pay", new object[] { "魔法奇缘", price, feeUrl, _productId, _productId });
		}
	}
	public override void MoreApp()
	{
	}
	
	/// <summary>
	/// Needs jc from Init on Android, the only place hasExit is turned on.
	/// </summary>
	public override void Exit()
	{
		base.Exit();
		jc.CallStatic("Exit");
		Application.Quit();
    }
}
